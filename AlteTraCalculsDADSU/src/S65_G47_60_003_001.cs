using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// SIREN identifier; excluded by a name or first name, checked for format by CSL12.
	/// </summary>
	[Serializable]
	public class S65_G47_60_003_001 : SxxDonnee
	{
		public S65_G47_60_003_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// CSL12, index 2, delegates the SIREN check to SxxControleSiren.
			Controles.Add(new CSL12(this));
		}

		/// <summary>
		///     	<para>Ce champ n'est pas renseigné si S65.G47.60.002.001 est renseigné.</para>
		///     	<para>Il est obligatoire si les champs S65.G47.60.003.002 et S65.G47.60.003.003 ne sont pas renseignés.</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// All lookups from the parent so the fields of one group are compared.
			RubriqueGroupe groupeParent = rubrique.Parent;
			String nomPatronymique = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.001", message, rubriquesFiltrees, action);
			String prenomSalarie = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.002", message, rubriquesFiltrees, action);
			// Own value read directly from the rubrique.
			String siren = ((RubriqueDonnee)rubrique).Valeur;
			String numeroEtablissement = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.002", message, rubriquesFiltrees, action);
			String numeroIndividuel = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.003", message, rubriquesFiltrees, action);
			// Mandatory only when name and first name are both empty and at least one of the three
			// identifiers, this one included, is set; when all are empty it stays optional.
			return String.IsNullOrEmpty(nomPatronymique)
				   && String.IsNullOrEmpty(prenomSalarie)
				   && (!String.IsNullOrEmpty(numeroIndividuel)
				       || !String.IsNullOrEmpty(siren)
				       || !String.IsNullOrEmpty(numeroEtablissement));

		}
		//------------------------------------------------------------------------------------------------
		/// <summary>
		///     	<para>CSL-12 - Erreur bloquante</para>
		///     	<para>-	S65.G47.60.003.001 doit couple avec la valeur du champ S65.G47.60.003.002 correspondre à un n°SIREN de 9 chiffres suivi de 5 zéros.</para>
		/// </summary>
		[Serializable]
		class CSL12 : SxxControleSiren
		{
			internal CSL12(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
			internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
		}
	}
}
