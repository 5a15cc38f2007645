using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S49_G61_05 : SxxGroupe
    {
        public S49_G61_05(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        /// <summary>
        /// Conditionally mandatory only for Complete and TDS messages, and only when one of the two
        /// S40.G20.00.018 reason codes under the nearest S40.G01.00 ancestor equals "134". There is
        /// no ancestor check for other messages, so they return false.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message,
            List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
            {
                RubriqueGroupe s40g01 = rubrique.FindAncetre("S40.G01.00");

                if (s40g01 != null)
                {
                    // Date de départ de la fonction publique
                    string motifSortieEmploi = s40g01.FindValeurDonneeDescendant_AsString(
                        "S40.G20.00.018.002", message, rubriquesFiltrees, action);
                    // Fin d'emploi - Mise en disponibilité (congé parental, convenance personnelle)
                    if (motifSortieEmploi == "134")
                        return true;

                    // Date de départ de la fonction publique
                    motifSortieEmploi = s40g01.FindValeurDonneeDescendant_AsString(
                        "S40.G20.00.018.004", message, rubriquesFiltrees, action);
                    // Fin d'emploi - Mise en disponibilité (congé parental, convenance personnelle)
                    if (motifSortieEmploi == "134")
                        return true;
                }
            }

            return false;
        }
    }
}
