/*
 * Declares a data item whose presence and obligation both depend on the bank type in the sister
 * item S80.G62.05.003. The item belongs in the message and is required only when that type is
 * "01". Both conditional overrides share one private rule. A nested control, CCH11 (gravity 1,
 * index 1), checks that the value is filled exactly when that type is "01".
 */
using System;
using System.Collections.Generic;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S80_G62_05_004 : SxxDonnee
    {
        public S80_G62_05_004(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        private bool _estDansMessageEtObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            // Uses the filtered list for the lookup. An empty or missing type is not "01", so the
            // item is then treated as absent and optional.
            string typeBanque = rubrique.FindValeurDonneeSoeur_AsString("S80.G62.05.003", message, rubriquesFiltrees, action);
            return (typeBanque == "01");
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
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            #region Obtient le numéro du contrôle de rubrique.

            protected override int Indice
            {
                get
                {
                    return 1;
                }
            }
            #endregion

            #region Valider: la rubrique doit être saisie dès lors que le type de banque porté par la rubrique S80.G62.05.003 est égal à 01.

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                string typeBanque = rubrique.FindValeurDonneeSoeur_AsString("S80.G62.05.003", message, null, action);
                // Error whenever "type is 01" and "value is filled" disagree. Example: type "01"
                // with no value fails, any other type with a value fails, and type "01" with a
                // value passes.
                if ((typeBanque == "01") != !String.IsNullOrEmpty(valeur))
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
