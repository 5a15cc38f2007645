/*
 * Holds one due-date line for the invoice report: date, payment method and amount as unformatted
 * strings, plus an optional link to the owning invoice.
 */
using System.Data.Common;

namespace Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc
{
    public class InvoiceLineDataReportEcheance
    {
        private string _date;
        private string _modereglement;
        private string _montant;

        /// <summary>
        /// Only the constructor taking an InvoiceDataReport sets this; the parameterless one leaves
        /// ParentData null.
        /// </summary>
        private InvoiceDataReport _parent;

        public InvoiceLineDataReportEcheance()
        {
        }

        public InvoiceLineDataReportEcheance(InvoiceDataReport parent)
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


        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }
        public string ModeReglement
        {
            get { return _modereglement; }
            set { _modereglement = value; }
        }
        public string Montant
        {
            get { return _montant; }
            set { _montant = value; }
        }
    }//fin class
}
