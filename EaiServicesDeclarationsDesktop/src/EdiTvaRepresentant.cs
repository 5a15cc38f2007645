/*
 * Holds the representative's address, name, capacity, phone, e-mail and legal form, plus
 * properties that read and write the address parts directly. CreateToTva writes the address first,
 * then each non-null string field, onto an IEdiTVARepresentant object.
 */
namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaRepresentant
    {
        #region Attributs
        private EdiTvaAdresse _adresse;
        private string _nom;
        private string _qualite;
        private string _telephone;
        private string _eMail;
        private string _formeJuridique;
        #endregion

        #region Constructeur
        /// <summary>
        /// Only the address is read from the source. The name, capacity, phone, e-mail and legal
        /// form stay null until set through their properties, so CreateToTva leaves those fields of
        /// the target unchanged unless they were assigned here.
        /// </summary>
        public EdiTvaRepresentant(SageEdiTvaLib.IEdiTVARepresentant representant)
        {
            this._adresse = new EdiTvaAdresse(representant.Adresse);
        }
        #endregion

        #region Methodes internes
        public void CreateToTva(SageEdiTvaLib.IEdiTVARepresentant representant)
        {
            _adresse.CreateToTva(representant.Adresse);
            if (_eMail != null)
            {
                representant.EMail = _eMail;
            }
            if (_formeJuridique != null)
            {
                representant.FormeJuridique = _formeJuridique;
            }
            if (_nom != null)
            {
                representant.Nom = _nom;
            }
            if (_qualite != null)
            {
                representant.Qualite = _qualite;
            }
            if (_telephone != null)
            {
                representant.Telephone = _telephone;
            }
        }
       #endregion

        #region Propriétés
        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        public string Qualite
        {
            get { return _qualite; }
            set { _qualite = value; }
        }

        public string Telephone
        {
            get { return _telephone; }
            set { _telephone = value; }
        }

        public string EMail
        {
            get { return _eMail; }
            set { _eMail = value; }
        }

        public string FormeJuridique
        {
            get { return _formeJuridique; }
            set { _formeJuridique = value; }
        }

        public EdiTvaAdresse Adresse
        {
            get { return _adresse; }
            set { _adresse = value; }
        }

        /// <summary>
        /// Voie, Pays, Ville, NumeroVoie and CodePostal go straight to the current _adresse object.
        /// They need Adresse to be non-null, and after Adresse is replaced they act on the new
        /// address.
        /// </summary>
        public string Voie
        {
            get { return _adresse.Voie; }
            set { _adresse.Voie = value; }
        }

        public string Pays
        {
            get { return _adresse.Pays; }
            set { _adresse.Pays = value; }
        }

        public string Ville
        {
            get { return _adresse.Ville; }
            set { _adresse.Ville = value; }
        }

        /// <summary>
        /// Maps to the address's Numero property.
        /// </summary>
        public string NumeroVoie
        {
            get { return _adresse.Numero; }
            set { _adresse.Numero = value; }
        }

        public string CodePostal
        {
            get { return _adresse.CodePostal; }
            set { _adresse.CodePostal = value; }
        }
        #endregion

    }
}
