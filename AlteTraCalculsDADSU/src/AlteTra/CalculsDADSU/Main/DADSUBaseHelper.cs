/*
 * Static entry points over DADSUBase. The two listing methods wrap each query between
 * BeginRecherche and EndRecherche. The other methods test whether a fixed group number exists for
 * a message and action.
 */
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Main
{
    public static class DADSUBaseHelper
    {
        /// <summary>
        /// Character set name, ISO-8859-1 (Latin-1).
        /// </summary>
        public const string EncodingName = "ISO-8859-1";

        public static ListeRubriquesBases GetListeRubriques_PourAffichage_APlat(DADSUBase dadsu, MessageDADSU_Cahier? message, bool erreursSeules)
        {
            // The finally block makes EndRecherche run even if the listing throws, keeping
            // Begin/End calls paired.
            dadsu.BeginRecherche();
            try
            {
                // Returns the items as a flat list; erreursSeules is passed straight to DADSUBase.
                return dadsu.GetListeRubriques_PourMessageEtAffichage_APlat(message, erreursSeules);
            }
            finally
            {
                dadsu.EndRecherche();
            }
        }

        public static ListeRubriquesBases GetListeRubriques_PourAffichage_Arbre(DADSUBase dadsu, MessageDADSU_Cahier? message, bool erreursSeules)
        {
            dadsu.BeginRecherche();
            try
            {
                // Returns the root items for tree display instead of a flat list.
                return dadsu.GetListeRacines_PourMessageEtAffichage_Arbre(message, erreursSeules);
            }
            finally
            {
                dadsu.EndRecherche();
            }
        }

        internal static bool ExisteGroupeSalarie_S30(DADSUBase dadsu, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            // Each check passes a fixed group number to ExisteGroupe.
            return dadsu.ExisteGroupe("S30.G01.00", message, action);
        }

        internal static bool ExisteGroupeAGIRCARCCO_S44(DADSUBase dadsu, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            return dadsu.ExisteGroupe("S44.G03.00", message, action);
        }

        internal static bool ExisteGroupePrevoyance_S45(DADSUBase dadsu, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            return dadsu.ExisteGroupe("S45.G01.00", message, action);
        }

        internal static bool ExisteGroupeHonoraires_S70(DADSUBase dadsu, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            return dadsu.ExisteGroupe("S70.G05.00", message, action);
        }
    }
}
