using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_004_002 : SxxDonnee
	{
		public S40_G10_10_004_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CSL11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.004.002.CCH11 :
		/// Si ce champ  S40.G10.10.002.001 est = '21' alors ce champ est obligatoire.
		/// </summary>
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// A filled value always passes. Only an empty or null field leads to the sibling
				// lookup.
				if (string.IsNullOrEmpty(valeur))
				{
					string assiette = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
					// The match must be exact, so a missing sibling or any other code, such as
					// "22", raises no error.
					if (assiette == "21")
					{
						// The error uses the mandatory-value code and message instead of the
						// control's default ones.
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Controle S40.G10.10.004.002.CSL11 :
		/// L'année doit être cohérente.
		/// </summary>
		[Serializable]
		class CSL11 : SxxControleDonnee
		{
			internal CSL11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				int annee;
				// A non-numeric or empty value skips the range check entirely.
				if (int.TryParse(valeur, out annee))
				{
					// Bounds are inclusive: 100 through 2500 is accepted. For example, 50 is
					// rejected and 1999 passes.
					if ((annee < 100) || (annee > 2500))
					{
						// A year outside the range gets the control's default error, with no
						// specific code or message.
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}
	}
}
