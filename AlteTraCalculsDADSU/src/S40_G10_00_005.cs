/*
 * Checks the contract nature code against a list of allowed values that depends on the message
 * kind, and mirrors each change into the enclosing S40.G01.00 group. CSL11 is the only control,
 * and its Validation switches on the message kind. OnValeurChanged stores the current value in the
 * group through MemoriseValeur, keyed by the item's number.
 */
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_00_005 : SxxDonnee
	{
		// ------------------------------------------------------------------
		[Serializable]
		private class CSL11 : SxxControleDonnee
		{
			// --------------------------------------------------------------
			internal CSL11(SxxDonnee rubrique)
				: base(rubrique)
			{ }

			// --------------------------------------------------------------
			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CSL; }
			}

			// --------------------------------------------------------------
			internal override int Gravite
			{
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override int Indice
			{
				get { return 1; }
			}

			// --------------------------------------------------------------
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G10.00.005] Code nature de contrat est renseigné, alors les valeurs autorisées sont :
				if (!string.IsNullOrEmpty(valeur))
				{
					MessageDADSU_Cahier id = message;
					// The switch has no default branch, so message kinds not named in any case
					// accept any non-empty value, just as Complete, TDS and HonorairesSeuls do.
					switch (id)
					{
						case MessageDADSU_Cahier.Complete:
						case MessageDADSU_Cahier.TDS:
						case MessageDADSU_Cahier.HonorairesSeuls:
							break;
						case MessageDADSU_Cahier.CaissesCongesIntemperiesBTP:
							// For CaissesCongesIntemperiesBTP only "10" is allowed, so "11" fails
							// with the value-not-allowed code.
							if (valeur != "10")
							{
								// The value itself is passed in so the error can show it.
								rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurNonAutorisee, DADSUMessages.ValeurNonAutorisee, valeur);
								return false;
							}
							break;
						case MessageDADSU_Cahier.IRC:
							if (valeur != "10" && valeur != "11" && valeur != "13")
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurNonAutorisee, DADSUMessages.ValeurNonAutorisee, valeur);
								return false;
							}
							break;
						case MessageDADSU_Cahier.MSA:
							if (valeur != "10" && valeur != "43")
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurNonAutorisee, DADSUMessages.ValeurNonAutorisee, valeur);
								return false;
							}
							break;
						case MessageDADSU_Cahier.AttestationEmployeur:
							// AttestationEmployeur has the widest list, with six codes; for
							// example, "40" passes here but would fail under MSA or IRC.
							if (valeur != "10" && valeur != "14" && valeur != "11" && valeur != "13" && valeur != "40" && valeur != "43")
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurNonAutorisee, DADSUMessages.ValeurNonAutorisee, valeur);
								return false;
							}
							break;
					}
				}

				return true;
			}
		}

		// ------------------------------------------------------------------
		public S40_G10_00_005(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CSL11(this));
		}

		// ------------------------------------------------------------------
		public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
		{
			// The value stored is read from rubrique.Valeur, and the oldValeur and newValeur
			// arguments are not used. Without an S40.G01.00 ancestor, nothing is stored.
			Donnees.RubriqueGroupe rubriqueS4001 = rubrique.FindAncetre("S40.G01.00");
			if (rubriqueS4001 != null)
				rubriqueS4001.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
		}
	}
}
