/*
 * Holds a refund request's bank details, requester name, capacity, title, town and two
 * payment-option flags. It reads them from an IEdiTVARemboursement4 object and writes them back
 * through CreateToTva. The two flags are integers on that object and booleans here.
 */
namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaRemboursement
    {
        #region Attributs
        private EdiTvaRib _rib;
        private string _nom;
        private string _qualite;
        private string _titre;
        private string _ville;
        private bool _modaliteACrediter;
        private bool _modaliteEcheanceFuture;
        #endregion

        #region Constructeurs
        public EdiTvaRemboursement(SageEdiTvaLib.IEdiTVARemboursement4 ediRemboursement)
        {
            this._rib = new EdiTvaRib(ediRemboursement.Rib);
            this._nom = ediRemboursement.Nom;
            this._qualite = ediRemboursement.Qualite;
            this._ville = ediRemboursement.Ville;
            this._titre = ediRemboursement.Titre;
            // Any non-zero value counts as true, so a source value of 2 comes back as 1 after
            // CreateToTva.
            this._modaliteACrediter = (ediRemboursement.ModaliteACrediter == 0 ? false : true);
            this._modaliteEcheanceFuture = (ediRemboursement.ModaliteEcheanceFuture == 0 ? false : true);
        }
        #endregion

        #region Methodes internes
        /// <summary>
        /// Every field is written without a null check, so a null Nom, Qualite, Ville or Titre
        /// reaches the target as null. The Rib property must not be null, because its CreateToTva
        /// runs first.
        /// </summary>
        public void CreateToTva(SageEdiTvaLib.IEdiTVARemboursement4 ediRemboursement)
        {
            _rib.CreateToTva(ediRemboursement.Rib);
            ediRemboursement.Nom = _nom;
            ediRemboursement.Qualite = _qualite;
            ediRemboursement.Ville = _ville;
            // true is written as 1 and false as 0.
            ediRemboursement.ModaliteACrediter = (_modaliteACrediter ? 1 : 0);
            ediRemboursement.ModaliteEcheanceFuture = (_modaliteEcheanceFuture ? 1 : 0);
            ediRemboursement.Titre = _titre;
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

        public string Titre
        {
            get { return _titre; }
            set { _titre = value; }
        }

        public string Ville
        {
            get { return _ville; }
            set { _ville = value; }
        }

        public bool ModaliteACrediter
        {
            get { return _modaliteACrediter; }
            set { _modaliteACrediter = value; }
        }

        public bool ModaliteEcheanceFuture
        {
            get { return _modaliteEcheanceFuture; }
            set { _modaliteEcheanceFuture = value; }
        }

        public EdiTvaRib Rib
        {
            get { return _rib; }
            set { _rib = value; }
        }
        #endregion


    }
}
