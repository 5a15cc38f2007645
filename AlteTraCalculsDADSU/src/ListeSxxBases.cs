/*
 * Filters and lookups over a flat list of SxxBase items. Each method is a predicate run through
 * List.FindAll or List.Find. Items are selected by profile (data or group), by group source, by
 * having no parent, or by their Numero string. Nothing is cached, so every call scans the whole
 * list in order.
 */
using System;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class ListeSxxBases : List<SxxBase>
    {
        public List<SxxBase> FindAllDonnees()
        {
            return FindAll(delegate(SxxBase item)
            {
                return item.ProfilRubrique == TypeProfilRubrique.Donnee;
            });
        }

        internal List<SxxBase> FindAllGroupes()
        {
            return FindAll(delegate(SxxBase item)
            {
                return item.ProfilRubrique == TypeProfilRubrique.Groupe;
            });
        }

        /// <summary>
        /// The profile test comes first, so the cast to SxxGroupe is only applied to items whose
        /// profile is Groupe.
        /// </summary>
        internal List<SxxBase> FindAllGroupesBySource(SourceDADSU_Cahier source)
        {
            return FindAll(delegate(SxxBase item)
            {
                if (item.ProfilRubrique != TypeProfilRubrique.Groupe)
                    return false;
                return ((SxxGroupe)item).Source == source;
            });
        }

        /// <summary>
        /// Roots are items whose Parent is null. Their order follows the list.
        /// </summary>
        public List<SxxBase> FindRacines()
        {
            return FindAll(delegate(SxxBase item)
            {
                return item.Parent == null;
            });
        }

        /// <summary>
        /// Find returns the first data item in list order whose Numero matches exactly, or null if
        /// none does.
        /// </summary>
        public SxxBase FindDonneeByNumero(string numero)
        {
            return Find(delegate(SxxBase item)
            {
                return item.ProfilRubrique == TypeProfilRubrique.Donnee && item.Numero == numero;
            });
        }

        public SxxBase FindGroupeByNumero(string numero)
        {
            return Find(delegate(SxxBase item)
            {
                return item.ProfilRubrique == TypeProfilRubrique.Groupe && item.Numero == numero;
            });
        }

        /// <summary>
        /// Ignores the profile. If a data item and a group share a number, whichever comes first in
        /// the list is returned.
        /// </summary>
        public SxxBase FindByNumero(string numero)
        {
            return Find(delegate(SxxBase item)
            {
                return item.Numero == numero;
            });
        }
    }
}
