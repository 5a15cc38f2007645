using System;
using System.Data.Common;

namespace Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc
{
    /// <summary>
    /// One tax summary row: the base, rate, tax type and tax amount, all held as formatted text
    /// rather than numbers. Nothing here is calculated.
    /// </summary>
    public class InvoiceLineDataReportTaxe
    {
        private string _base;
        private string _taux;
        private string _taxeType;
        private string _montantTaxe;

        private InvoiceDataReport _parent;
        public InvoiceLineDataReportTaxe()
        {
        }
        /// <summary>
        /// ParentData is set only by this constructor. The parameterless one leaves it null.
        /// </summary>
        public InvoiceLineDataReportTaxe(InvoiceDataReport parent)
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

        /// <summary>
        /// Base TVA.
        /// </summary>
        public string Base
        {
            get { return _base; }
            set { _base = value; }
        }
        /// <summary>
        /// TAux TVA.
        /// </summary>
        public string Taux
        {
            get { return _taux; }
            set { _taux = value; }
        }
        /// <summary>
        /// Montan de la TVA.
        /// </summary>
        public string MontantTaxe
        {
            get { return _montantTaxe; }
            set { _montantTaxe = value; }
        }
        /// <summary>
        /// Type de la TVA.
        /// </summary>
        public string TaxeType
        {
            get { return _taxeType; }
            set { _taxeType = value; }
        }
    }//fin class
}
