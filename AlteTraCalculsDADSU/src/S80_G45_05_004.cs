/*
 * Declares a data item whose presence and obligation both depend on the sister item
 * S80.G45.05.002. Only when that sister holds "02" is the item part of the message and required.
 * Both conditional overrides delegate to one private rule. A nested control, CCH01 (gravity 0),
 * checks the value against the same sister code.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S80_G45_05_004 : SxxDonnee
    {
        public S80_G45_05_004(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            // Passes null rather than rubriquesFiltrees to the sister lookup. A missing or empty
            // sister value is not "02", so the item is then absent and optional.
            string rib_IdentifiantBanque = rubrique.FindValeurDonneeSoeur_AsString("S80.G45.05.002", message, null, action);
            return (rib_IdentifiantBanque == "02");
        }

        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            return _estDansMessageEtObligatoire(rubrique, message, rubriquesFiltrees, action, pourEclatement);
        }

        [Serializable]
        private class CCH01 : SxxControleDonnee
        {
            internal CCH01(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 0; } }
            #region Obtient le numéro du contrôle de rubrique.

            protected override int Indice
            {
                get
                {
                    return 1;
                }
            }
            #endregion

            #region Valider: la rubrique doit être saisie uniquement si le code identifiant identifiant est égale à 02.

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                string codeIdentifiantBanque = rubrique.FindValeurDonneeSoeur_AsString("S80.G45.05.002", message, null, action);
                // Fails when the code test and the emptiness test agree: code "02" with an empty
                // value, or any other code with a filled value. Code "02" with a value, or another
                // code with no value, passes.
                if ((codeIdentifiantBanque == "02") == String.IsNullOrEmpty(valeur))
                {
                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                    return false;
                }
                return true;
            }

            #endregion
        }
    }
}
