/*
 * Holds one invoice item line for the report: article, description, billed and pricing quantities,
 * unit price, discount, net amount and VAT. All of them are strings stored exactly as given.
 */
using System.Data.Common;

namespace Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc
{
    public class InvoiceLineDataReport
    {
        private string _article;
        private string _designation;
        private string _qtFact;
        private string _qtTarif;
        private string _pu;
        private string _remise;
        private string _montant;
        private string _tva;

        /// <summary>
        /// Only the constructor taking a parent sets this; lines built with the parameterless
        /// constructor have a null ParentData.
        /// </summary>
        private InvoiceDataReport _parent;

        public InvoiceLineDataReport()
        {
        }

        /// <summary>
        /// InvoiceDataReport.GetPropertyOwner uses this constructor to create a fresh owner row, so
        /// every field of that row starts null.
        /// </summary>
        public InvoiceLineDataReport(InvoiceDataReport parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Retourne le parent.
        /// </summary>
        public InvoiceDataReport ParentData
        {
            get { return _parent; }
        }

        public string Article
        {
            get { return _article; }
            set { _article = value; }
        }
        public string Designation
        {
            get { return _designation; }
            set { _designation = value; }
        }
        public string QuantiteFact
        {
            get { return _qtFact; }
            set { _qtFact = value; }
        }
        public string QuantiteTarif
        {
            get { return _qtTarif; }
            set { _qtTarif = value; }
        }
        public string PU
        {
            get { return _pu; }
            set { _pu = value; }
        }
        public string Remise
        {
            get { return _remise; }
            set { _remise = value; }
        }
        public string MontantHT
        {
            get { return _montant; }
            set { _montant = value; }
        }
        public string TVA
        {
            get { return _tva; }
            set { _tva = value; }
        }
    }//fin class
}
