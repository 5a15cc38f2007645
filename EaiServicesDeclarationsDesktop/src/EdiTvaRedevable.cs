/*
 * Carries the data of the taxpayer named in a declaration between an IEdiTVARedevable2 object and
 * editable properties. The constructor copies the address, correction date, contact, company and
 * identification fields once. Callers change them through the properties, then CreateToTva pushes
 * the current state back onto a target object. The address travels as an EdiTvaAdresse, which
 * reads and writes its own part of the target.
 */
using System;
using SageEdiTvaLib;
using Eai.Services.Declarations.Desktop;
using Valdera.Kernel.Core;

namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaRedevable
    {
        #region Attributs
        private EdiTvaAdresse _adresse;
        private DateTime _dateRedressement;
        private string _eMail;
        private string _fonction;
        private string _frp;
        private string _nomSociete;
        private string _ocfi;
        private string _representant;
        private string _siret;
        private string _telephone;
        private string _tvaIntracom;
        #endregion

        #region Constructeur
        /// <summary>
        /// The address is wrapped in a new EdiTvaAdresse, and every other value is stored as read,
        /// null strings included.
        /// </summary>
        public EdiTvaRedevable(SageEdiTvaLib.IEdiTVARedevable2 redevable)
        {
            this._adresse = new EdiTvaAdresse(redevable.Adresse);
            this._dateRedressement = redevable.DateRedressement;
            this._eMail = redevable.EMail;
            this._fonction = redevable.Fonction;
            this._frp = redevable.FRP;
            this._nomSociete = redevable.NomSociete;
            this._ocfi = redevable.OCFI;
            this._representant = redevable.Representant;
            this._siret = redevable.SIRET;
            this._telephone = redevable.Telephone;
            this._tvaIntracom = redevable.TVAIntracom;
        }
        #endregion

        #region Propriétés
        /// <summary>
        /// Must hold an address when CreateToTva runs, since that method calls it without a null
        /// check.
        /// </summary>
        public EdiTvaAdresse Adresse
        {
            get { return _adresse; }
            set { _adresse = value; }
        }

        /// <summary>
        /// A DateTime cannot be null, so unlike the string fields this value is written back on
        /// every CreateToTva call.
        /// </summary>
        public DateTime DateRedressement
        {
            get { return _dateRedressement; }
            set { _dateRedressement = value; }
        }

        public string EMail
        {
            get { return _eMail; }
            set { _eMail = value; }
        }

        public string Fonction
        {
            get { return _fonction; }
            set { _fonction = value; }
        }

        public string FRP
        {
            get { return _frp; }
            set { _frp = value; }
        }

       public string NomSociete
        {
            get { return _nomSociete; }
            set { _nomSociete = value; }
        }

        public string OCFI
        {
            get { return _ocfi; }
            set { _ocfi = value; }
        }

        public string Representant
        {
            get { return _representant; }
            set { _representant = value; }
        }

        public string SIRET
        {
            get { return _siret; }
            set { _siret = value; }
        }

        public string Telephone
        {
            get { return _telephone; }
            set { _telephone = value; }
        }

        public string TVAIntracom
        {
            get { return _tvaIntracom; }
            set { _tvaIntracom = value; }
        }
        #endregion
        #region Méthodes internes
        /// <summary>
        /// Writes the address first, then the correction date, then each string field that is not
        /// null. A null field leaves the target's existing value in place, so setting a property to
        /// null cannot clear it on the target, while an empty string does overwrite it.
        /// </summary>
        public void CreateToTva(SageEdiTvaLib.IEdiTVARedevable2 redevable)
        {
            _adresse.CreateToTva(redevable.Adresse);
            redevable.DateRedressement = _dateRedressement;
            if (_eMail != null)
            {
                redevable.EMail = _eMail;
            }
            if (_fonction != null)
            {
                redevable.Fonction = _fonction;
            }
            if (_frp != null)
            {
                redevable.FRP = _frp;
            }
            if (_nomSociete != null)
            {
                redevable.NomSociete = _nomSociete;
            }
            if (_ocfi != null)
            {
                redevable.OCFI = _ocfi;
            }
            if (_representant != null)
            {
                redevable.Representant = _representant;
            }
            if (_siret != null)
            {
                redevable.SIRET = _siret;
            }
            if (_telephone != null)
            {
                redevable.Telephone = _telephone;
            }
            if (_tvaIntracom != null)
            {
                redevable.TVAIntracom = _tvaIntracom;
            }
        }
        #endregion
    }
}
