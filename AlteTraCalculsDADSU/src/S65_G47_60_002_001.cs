using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_002_001 : SxxDonneeIdentiteNom
	{
		/// <summary>
		/// The two flags go to SxxDonneeIdentiteNom unchanged.
		/// </summary>
		public S65_G47_60_002_001(SxxGroupe parent, XmlElement element)
			: base(parent, element, true, true)
		{
		}
		/// <summary>
		///   <para>S65.G47.60.002.001 et S65.G47.60.002.002 doivent être tous les deux vides pour S65.G47.60.003.001 et S65.G47.60.003.002 soient renseignés. (regle metier)</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Siblings are looked up from the parent, so all five fields come from the same group.
			RubriqueGroupe groupeParent = rubrique.Parent;
			// Own value read directly; the other fields are found by their numbers.
			String nomPatronymique = ((RubriqueDonnee)rubrique).Valeur;
			String prenomSalarie = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.002", message, rubriquesFiltrees, action);
			String siren = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.001", message, rubriquesFiltrees, action);
			String numeroEtablissement = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.002", message, rubriquesFiltrees, action);
			String numeroIndividuel = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.003", message, rubriquesFiltrees, action);


			// Mandatory only when a name or first name is given and all three identifiers are
			// empty; any identifier makes it optional.
			return (!String.IsNullOrEmpty(nomPatronymique) || !String.IsNullOrEmpty(prenomSalarie)) //Le champ S65.G47.60.002.002 peut ne pas être rempli seulement si S65.G47.60.002.001 ne l'est pas, car il s'agit d'un cas particulier décrit explicitement par la norme
				   && String.IsNullOrEmpty(numeroIndividuel)
				   && String.IsNullOrEmpty(siren)
				   && String.IsNullOrEmpty(numeroEtablissement);
		}
	}
}
