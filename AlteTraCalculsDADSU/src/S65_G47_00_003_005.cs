using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Field mandatory when an S40.G01.00 under S30.G01.00 carries code "302".
	/// </summary>
	[Serializable]
	public class S65_G47_00_003_005 : SxxDonnee
	{
		public S65_G47_00_003_005(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		/// <summary>
		///     	<para>Champ obligatoire si la DN concernée est une DNM sur la fillière simplifiée (S30.G01.00.001.001 = 24)</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// No S30.G01.00 ancestor means the field is never mandatory.
			RubriqueGroupe DADSParent = rubrique.FindAncetre("S30.G01.00");
			return (DADSParent != null ? DADSParent.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G28.20.001", "302", message, rubriquesFiltrees, action) : false);
		}
	}
}
