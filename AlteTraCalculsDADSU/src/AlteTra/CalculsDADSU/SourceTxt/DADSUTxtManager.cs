/*
 * Holds one DADSUTxt declaration loaded from a text stream and passes display, validation, save,
 * send-flux and splitting requests on to it. Charger must run first. Every other method reads the
 * Dadsu field, and Sauvegarder, GetFluxEnvoi and Eclater also cast it to DADSUTxt, so calling any
 * of them before a successful load throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.SourceTxt
{
    public class DADSUTxtManager
    {
        #region Champs.
        /// <summary>
        /// Set only by Charger, and only when the stream passed in is non-null; it stays null until
        /// then.
        /// </summary>
        protected DADSUBase Dadsu;
        #endregion

        #region Accesseurs.

        public ListeRubriquesBases GetListeRubriques_PourAffichage_APlat(MessageDADSU_Cahier message, bool erreursSeules)
        {
            return DADSUBaseHelper.GetListeRubriques_PourAffichage_APlat(Dadsu, message, erreursSeules);
        }
        public ListeRubriquesBases GetListeRubriques_PourAffichage_Arbre(MessageDADSU_Cahier message, bool erreursSeules)
        {
            return DADSUBaseHelper.GetListeRubriques_PourAffichage_Arbre(Dadsu, message, erreursSeules);
        }

        #endregion
        #region Méthodes.
        #region Méthodes publiques.
        /// <summary>
        /// A null stream keeps the previously built DADSUTxt and reloads it with its own
        /// MessageInitial. With no earlier load the call does nothing.
        /// </summary>
        public void Charger(StreamReader fichierDADSU)
        {
            if (fichierDADSU != null)
                Dadsu = new DADSUTxt(fichierDADSU);
            if (Dadsu != null)
                Dadsu.Charger(null, Dadsu.MessageInitial);
        }
        /// <summary>
        /// Works like the other overload but loads for the given message rather than for
        /// MessageInitial; a null stream reloads the existing declaration.
        /// </summary>
        public void Charger(StreamReader fichierDADSU, MessageDADSU_Cahier message)
        {
            if (fichierDADSU != null)
                Dadsu = new DADSUTxt(fichierDADSU);
            if (Dadsu != null)
                Dadsu.Charger(null, message);
        }

        public void Sauvegarder(string fichierDADSU, MessageDADSU_Cahier message)
        {
            ((DADSUTxt)Dadsu).SauvegarderDonnees(message);
        }

        public int Valider(List<ControleGenerique> controlesGeneriques, List<Int32> gravites, MessageDADSU_Cahier message)
        {
            return Dadsu.Valider(controlesGeneriques, gravites, message);
        }

        public string GetFluxEnvoi(MessageDADSU_Cahier message)
        {
            // The send flag comes from the loaded DADSUTxt itself, so the flux depends on how that
            // declaration was built.
            return Dadsu.GetFluxEnvoi(message, null, (((DADSUTxt)Dadsu).EnvoiReel));
        }

        public Hashtable Eclater()
        {
            return ((DADSUTxt)Dadsu).Eclater();
        }

        #endregion
        #endregion
    }
}
