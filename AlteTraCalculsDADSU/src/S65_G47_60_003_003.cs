using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_003_003 : SxxDonnee
	{
		public S65_G47_60_003_003(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		//------------------------------------------------------------------------------------------------
		/// <summary>
		///     	<para>Ce champ n'est pas renseigné si S65.G47.60.002.001 est renseigné.</para>
		///     	<para>Il est obligatoire si les champs S65.G47.60.003.001 et S65.G47.60.003.002 ne sont pas renseignés.</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe groupeParent = rubrique.Parent;
			String nomPatronymique = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.001", message, rubriquesFiltrees, action);
			String prenomSalarie = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.002", message, rubriquesFiltrees, action);
			String siren = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.001", message, rubriquesFiltrees, action);
			String numeroEtablissement = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.002", message, rubriquesFiltrees, action);
			// The field's own value counts as one of the identifiers, so filling it alone already
			// makes it mandatory once both names are empty.
			String numeroIndividuel = ((RubriqueDonnee)rubrique).Valeur;
			// Example: names empty with only SIREN filled gives true; all identifiers empty gives
			// false, as does any filled name part.
			return String.IsNullOrEmpty(nomPatronymique)
				   && String.IsNullOrEmpty(prenomSalarie)
				   && (!String.IsNullOrEmpty(numeroIndividuel)
				       || !String.IsNullOrEmpty(siren)
				       || !String.IsNullOrEmpty(numeroEtablissement));

		}
	}
}
