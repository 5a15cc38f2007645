/*
 * Holds one deposit line for the invoice report: a date and an amount kept as strings, plus an
 * optional link back to the owning invoice.
 */
using System.Data.Common;

namespace Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc
{
    public class InvoiceLineDataReportAcompte
    {
        private string _date;
        private string _montantAcompte;

        /// <summary>
        /// Null unless the constructor taking a parent was used.
        /// </summary>
        private InvoiceDataReport _parent;

        public InvoiceLineDataReportAcompte()
        {
        }

        public InvoiceLineDataReportAcompte(InvoiceDataReport parent)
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
        public string MontantAcompte
        {
            get { return _montantAcompte; }
            set { _montantAcompte = value; }
        }
    }//fin class
}
