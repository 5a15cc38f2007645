/*
 * Counts the data items reachable through a list of display items, descending into groups. Each
 * entry that is a RubriqueDonnee counts as one. Any other entry is handled as a RubriqueGroupe,
 * and its EnfantsAffichage list is counted recursively.
 */
using System;
using System.Collections.Generic;

namespace AlteTra.CalculsDADSU.Donnees
{
    [Serializable]
    public class ListeRubriques<TRubrique> : List<TRubrique> where TRubrique : RubriqueBase
    {
        public ListeRubriques()
        {
            
        }
    }

    [Serializable]
    public class ListeRubriquesBases : ListeRubriques<RubriqueBase>
    {
        /// <summary>
        /// Recursive helper that receives the list to count. For example, two data items plus one
        /// group holding three data items gives 2 + 3 = 5.
        /// </summary>
        private int _getCountDonneesAffichees(ListeRubriquesBases liste)
        {
            int ret = 0;
            foreach (RubriqueBase r in liste)
            {
                RubriqueDonnee d = r as RubriqueDonnee;
                if (d != null)
                {
                    ret += 1;
                }
                else
                {
                    // Entries that are not data items are cast to RubriqueGroupe so their
                    // displayed children can be walked.
                    RubriqueGroupe g = r as RubriqueGroupe;
                    ret += _getCountDonneesAffichees(g.EnfantsAffichage);
                }
            }
            return ret;
        }

        public int GetCountDonneesAffichees()
        {
            return _getCountDonneesAffichees(this);
        }
    }
}
