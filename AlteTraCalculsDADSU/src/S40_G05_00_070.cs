/*
 * Defines the signatory SIRET item and attaches three controls to it in its constructor. CCH11
 * rejects a value equal to S20.G01.00.001 found under the enclosing S20.G01.00 group. CSL11
 * inherits the SIREN check from SxxControleSiren, and CSL12 inherits its check from
 * SxxControleChaineAZero. Each control is a nested private class that sets TypeControle, Gravite
 * and Indice, and overrides Validation only where its rule belongs to this item alone.
 */
using AlteTra.CalculsDADSU.Main;
using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// SIRET signataire si différent de celui de l'établissement (certifiée conforme Chorus : XX)
	/// </summary>
	[Serializable]
	public class S40_G05_00_070 : SxxDonnee
	{
		// ------------------------------------------------------------------
		[Serializable]
		private class CCH11 : SxxControleDonnee
		{
			// --------------------------------------------------------------
			internal CCH11(SxxDonnee rubrique)
				: base(rubrique)
			{ }

			// --------------------------------------------------------------
			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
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
			protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Si [S40.G05.00.070] SIRET_SIGNATAIRE est renseigné (cf. Cahier de charges)
				if (!string.IsNullOrEmpty(valeur))
				{
					// Alors [S40.G05.00.070] SIRET_SIGNATAIRE doit être différent de [S20.G01.00.001] IDENTIFIANT_DADS (cf. Cahier de charges)
					Donnees.RubriqueGroupe rubriqueS2000 = rubrique.FindAncetre("S20.G01.00");
					// With no S20.G01.00 ancestor there is nothing to compare against, so the
					// control passes rather than failing.
					if (rubriqueS2000 != null)
					{
						string idDads = rubriqueS2000.FindValeurDonneeDescendant_AsString("S20.G01.00.001", message, rubrique, action);
						// This is plain ordinal string equality: the exact same text fails, but
						// any difference in spacing or leading zeros lets the value pass.
						if (idDads == valeur)
						{
							// The default error form is used here, with no specific code or
							// message.
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}

				// An empty value skips every comparison and is accepted by this control.
				return true;
			}
		}

		// ------------------------------------------------------------------
		[Serializable]
		private class CSL11 : SxxControleSiren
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
		}

		// ------------------------------------------------------------------
		[Serializable]
		private class CSL12 : SxxControleChaineAZero
		{
			// --------------------------------------------------------------
			internal CSL12(SxxDonnee rubrique)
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
				// CSL11 and CSL12 share TypeControle CSL and Gravite 1 and differ only by Indice.
				get { return 2; }
			}
		}

		// ------------------------------------------------------------------
		public S40_G05_00_070(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			// All three controls are registered on every instance, and they sit in Controles in
			// the order they are added.
			Controles.Add(new CCH11(this));
			Controles.Add(new CSL11(this));
			Controles.Add(new CSL12(this));
		}
	}
}
