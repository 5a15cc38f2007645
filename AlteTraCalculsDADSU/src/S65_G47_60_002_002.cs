using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_002_002 : SxxDonneeIdentitePrenom
	{
		public S65_G47_60_002_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Adds CCH12 to whatever checks SxxDonneeIdentitePrenom registers.
			Controles.Add(new CCH12(this));
		}

		/// <summary>
		///   <para>S65.G47.60.002.001 et S65.G47.60.002.002 doivent être tous les deux vides pour S65.G47.60.003.001 et S65.G47.60.003.002 soient renseignés. (regle metier)</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe groupeParent = rubrique.Parent;
			String nomPatronymique = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.001", message, rubriquesFiltrees, action);
			// The field's own value is read directly rather than searched for among the siblings.
			String prenomSalarie = ((RubriqueDonnee)rubrique).Valeur;
			String siren = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.001", message, rubriquesFiltrees, action);
			String numeroEtablissement = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.002", message, rubriquesFiltrees, action);
			String numeroIndividuel = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.003", message, rubriquesFiltrees, action);


			// Example: name filled, first name empty and no identifiers gives true, so the first
			// name becomes required; adding any SIREN value makes it false.
			return (!String.IsNullOrEmpty(nomPatronymique) || !String.IsNullOrEmpty(prenomSalarie))
				   && String.IsNullOrEmpty(numeroIndividuel)
				   && String.IsNullOrEmpty(siren)
				   && String.IsNullOrEmpty(numeroEtablissement);
		}

		//------------------------------------------------------------------------------------------------
		/// <summary>
		///     	<para>-	Vérifier que si S65.G47.60.002.001 ou S65.G47.60.002.002 sont renseignés alors S65.G47.60.003.001, S65.G47.60.003.002 et S65.G47.60.003.003 doivent obligatoirement être vides.</para>
		/// </summary>
		[Serializable]
		class CCH12 : SxxControleDonnee
		{
			internal CCH12(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 2; } }
			protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				RubriqueGroupe groupeParent = rubrique.Parent;
				String nomPatronymique = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.001", message, rubrique, action);
				// The first name is taken from the value under validation.
				String prenomSalarie = valeur;
				String siren = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.001", message, rubrique, action);
				String numeroEtablissement = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.002", message, rubrique, action);
				String numeroIndividuel = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.003", message, rubrique, action);

				// Example: name "A" with SIREN filled gives an error; when both name parts are
				// empty the check always passes, whatever the identifiers hold.
				if (!String.IsNullOrEmpty(nomPatronymique) || !String.IsNullOrEmpty(prenomSalarie))
					if (!String.IsNullOrEmpty(numeroIndividuel)
						|| !String.IsNullOrEmpty(siren)
				        || !String.IsNullOrEmpty(numeroEtablissement))
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				return true;
			}

		}
	}
}
