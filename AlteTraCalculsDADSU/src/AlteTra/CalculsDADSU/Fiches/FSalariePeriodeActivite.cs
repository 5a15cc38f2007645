/*
 * Wraps an employee activity-period group as a form. On creation, it finds the enclosing employee
 * (S30.G01.00) and registers itself with that employee. Date, reason, establishment and population
 * fields are read by item number through GetValeur. The Est* checks tell which scheme groups exist
 * under this period for a given message, filter list and action.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Fiches
{
    [Serializable]
    public class FSalariePeriodeActivite : FAncetre
    {
        private FSalarie _salarie;
        public FSalarie Salarie
        {
            get { return _salarie; }
        }

        public FSalariePeriodeActivite(DADSUBase dadsu, RubriqueGroupe groupe)
            : base(dadsu, groupe)
        {
            // The group must sit under an S30.G01.00 group known to dadsu, because the employee
            // found here is used without a null check.
            _salarie = dadsu.GetSalarieOfGroupe(groupe.FindAncetre("S30.G01.00"));
            _salarie.AddPeriodeActivite(this);
        }

        public string DateDebutAffichee
        {
            get
            {
                // Display form of the raw start date, converted by DADSUDateHelper.AfficheDate.
                return Cahier.DADSUDateHelper.AfficheDate(DateDebut);
            }
        }

        public string DateDebut
        {
            get { return GetValeur("S40.G01.00.001"); }
        }

        public string MotifDebut
        {
            get { return GetValeur("S40.G01.00.002.001"); }
        }

        public string DateFinAffichee
        {
            get
            {
                return Cahier.DADSUDateHelper.AfficheDate(DateFin);
            }
        }

        public string DateFin
        {
            get { return GetValeur("S40.G01.00.003"); }
        }

        public string MotifFin
        {
            get { return GetValeur("S40.G01.00.004.001"); }
        }

        public string NicEtablissement
        {
            get { return GetValeur("S40.G01.00.005"); }
        }

        public string CodePopulation
        {
            get { return GetValeur("S40.G10.00.005"); }
        }

        public string CodeDecalagePaie
        {
            get { return GetValeur("S40.G10.00.009.001"); }
        }

        public override string Label
        {
            get
            {
                // Combines the two display dates, so the label follows AfficheDate's output for
                // empty or missing dates.
                return string.Format("Du {0} au {1}", DateDebutAffichee, DateFinAffichee);
            }
        }

        internal bool EstAgircArrco(MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            // Each Est* check asks whether a descendant group with a fixed number exists under
            // this period, scoped by message, filter list and action.
            return Groupe.ExistsGroupeDescendant("S44.G03.05", message, rubriquesFiltrees, action);
        }

        internal bool EstIrcantec(MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            return Groupe.ExistsGroupeDescendant("S42.G05.05", message, rubriquesFiltrees, action);
        }

        internal bool EstCNRACL(MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            return Groupe.ExistsGroupeDescendantContenantValeur("S43.G05.05", "S43.G05.05.001.001", "01", message, rubriquesFiltrees, action);
        }

        internal bool EstCNBF(MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            return Groupe.ExistsGroupeDescendant("S54.G05.05", message, rubriquesFiltrees, action);
        }

        internal bool EstPrevoyance(MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            return Groupe.ExistsGroupeDescendant("S45.G01.00", message, rubriquesFiltrees, action);
        }

        internal bool EstCIBTP(MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            return Groupe.ExistsGroupeDescendant("S56.G01.00", message, rubriquesFiltrees, action);
        }
    }
}
