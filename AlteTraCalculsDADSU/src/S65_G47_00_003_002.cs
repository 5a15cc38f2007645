using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_00_003_002 : SxxDonnee
	{
		public S65_G47_00_003_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		/// <summary>
		///     	<para>Champ obligatoire si renseigné S65.G47.00.001.002</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// A null result and an empty string both count as absent, so either one leaves this
			// field optional.
			string valeurNIC = rubrique.FindValeurDonneeSoeur_AsString("S65.G47.00.001.002", message, rubriquesFiltrees, action);
			return !string.IsNullOrEmpty(valeurNIC);
		}
	}
}
