/*
 * Base for SIREN controls: a filled value must pass VerifyFrenchSIREN, and failures carry the
 * SIREN error code and message. Subclasses such as CSL11 in S40_G05_00_070 supply only
 * TypeControle, Gravite and Indice.
 */
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using System;
using Valdera.Kernel.Core.Helper;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	internal abstract class SxxControleSiren : SxxControleDonnee
	{
		// ------------------------------------------------------------------
		internal override string CodeErreur
		{
			// Overridden so that every failure of this control reports the SIREN error code.
			get { return DADSUMessages.CodeErreurSIRENInvalide; }
		}

		// ------------------------------------------------------------------
		internal SxxControleSiren(SxxDonnee rubrique)
			: base(rubrique)
		{ }

		// ------------------------------------------------------------------
		protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
		{
			// Si la valeur est renseignée, elle doit être un SIREN valide
			if (!string.IsNullOrEmpty(valeur) && !VallaraString.VerifyFrenchSIREN(valeur))
			{
				rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.SIRENInvalide);
				return false;
			}

			// Empty or null values reach this point without the verifier being called.
			return true;
		}
	}
}
