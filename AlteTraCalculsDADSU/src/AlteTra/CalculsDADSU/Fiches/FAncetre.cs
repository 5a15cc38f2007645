/*
 * Abstract base for record views over a RubriqueGroupe: it keeps the DADSUBase and group given to
 * its constructor, lets subclasses read values memorised on the group by key through GetValeur,
 * and requires each subclass to supply a Label.
 */
using System;

using System.Xml.Serialization;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Fiches

{
    [System.SerializableAttribute()]
    public abstract class FAncetre
    {
        #region Membres

        private RubriqueGroupe _groupe;
        private DADSUBase _dadsu;

        #endregion

        #region Properties

        public abstract String Label { get;}

        public RubriqueGroupe Groupe { get { return _groupe; } }
        protected DADSUBase Dadsu { get { return _dadsu; } }

        #endregion

        public FAncetre(DADSUBase dadsu, RubriqueGroupe groupe)
        {
            _dadsu = dadsu;
            _groupe = groupe;
        }

        protected String GetValeur(string key)
        {
            return _groupe.GetValeurMemorise(key);
        }
    }
}
