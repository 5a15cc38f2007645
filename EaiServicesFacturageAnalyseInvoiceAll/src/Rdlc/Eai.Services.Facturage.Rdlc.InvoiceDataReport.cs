/*
 * Holds one invoice for report binding: header, company and supplier fields as string properties,
 * four line lists (items, due dates, taxes, deposits) and a name-to-string dictionary of dynamic
 * values. Through ICustomTypeDescriptor, GetProperties exposes the declared properties followed by
 * 26 fixed Bloc columns. Each Bloc descriptor reads and writes the dictionary under its own name,
 * so SetValue("BlocTotal1", ...) fills that column and unset columns read as empty strings. The
 * class can be enumerated as any of its four line types; non-generic enumeration yields the item
 * lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Collections;

using System.Reflection;

namespace Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc
{
    /// <summary>
    /// Facture.
    /// </summary>
    public class InvoiceDataReport : IEnumerable<InvoiceLineDataReport>, IEnumerable<InvoiceLineDataReportEcheance>, IEnumerable<InvoiceLineDataReportTaxe>, IEnumerable<InvoiceLineDataReportAcompte>, ICustomTypeDescriptor
    {
        /// <summary>
        /// All header values are plain strings stored as given, with no formatting or validation;
        /// unset ones stay null.
        /// </summary>
        private string _reference;
        private string _tiers;
        private string _tva;
        private string _titre;
        private string _numero;
        private string _date;
        private string _devise;
        private string _commentaire;

        private string _identFournisseur;
        private string _identClient;
        private string _numPiece;

        private string _siret;
        private string _telephone;
        private string _email;
        private string _internet;

        private string _fourCapital;
        private string _fourSIRET;
        private string _fourTVA;
        private string _fourTelephone;
        private string _fourMail;
        private string _fourInternet;

        private string _tvaClient;

        private string _dateLivraison;
        private string _titreDateLivraison;
        private string _beneficiaire;

        public InvoiceDataReport()
        {
            // Every collection is created up front, so Lines, LinesEcheance, LinesTaxe and
            // LinesAcompte are never null and start empty.
            _lines = new List<InvoiceLineDataReport>();
            _linesEcheance = new List<InvoiceLineDataReportEcheance>();
            _linesTaxe = new List<InvoiceLineDataReportTaxe>();
            _linesAcompte = new List<InvoiceLineDataReportAcompte>();

            // Backing store for the Bloc columns; keys are compared case-sensitively, so
            // "bloctotal1" and "BlocTotal1" are different entries.
            _values = new Dictionary<string, string>();
        }

        #region Proprietes généraux
        /// <summary>
        /// Identifiant fournisseur.
        /// </summary>
        public string IdentFournisseur
        {
            get { return _identFournisseur; }
            set { _identFournisseur = value; }
        }

        /// <summary>
        /// Numéro de pièce.
        /// </summary>
        public string NumPiece
        {
            get { return _numPiece; }
            set { _numPiece = value; }
        }

        /// <summary>
        /// Identifiant client.
        /// </summary>
        public string IdentClient
        {
            get { return _identClient; }
            set { _identClient = value; }
        }
        #endregion

        #region Propriétés entête de facture.
        /// <summary>
        /// Référence du document.
        /// </summary>
        public string Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }
        /// <summary>
        /// Code du tiers associé au document (client).
        /// </summary>
        public string Tiers
        {
            get { return _tiers; }
            set { _tiers = value; }
        }
        /// <summary>
        /// Code du régime de TVA associé au document.
        /// </summary>
        public string Tva
        {
            get { return _tva; }
            set { _tva = value; }
        }
        /// <summary>
        /// Libellé.
        /// </summary>
        public string Titre
        {
            get { return _titre; }
            set { _titre = value; }
        }
        /// <summary>
        /// Numéro du document.
        /// </summary>
        public string Numero
        {
            get { return _numero; }
            set { _numero = value; }
        }
        /// <summary>
        /// Date du document.
        /// </summary>
        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }
        /// <summary>
        /// Code devise ISO.
        /// </summary>
        public string Devise
        {
            get { return _devise; }
            set { _devise = value; }
        }
        /// <summary>
        /// Commentaire.
        /// </summary>
        public string Commentaire
        {
            get { return _commentaire; }
            set { _commentaire = value; }
        }
        #endregion

        #region Propriétés société.
        /// <summary>
        /// Siret de la société.
        /// </summary>
        public string Siret
        {
            get { return _siret; }
            set { _siret = value; }
        }
        /// <summary>
        /// Téléphone de la société.
        /// </summary>
        public string Telephone
        {
            get { return _telephone; }
            set { _telephone = value; }
        }
        /// <summary>
        /// Email de la société.
        /// </summary>
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }
        /// <summary>
        /// Site internet de la société.
        /// </summary>
        public string Internet
        {
            get { return _internet; }
            set { _internet = value; }
        }
        #endregion

        #region Propriétés fournisseur/Société.
        /// <summary>
        /// Capital du fournisseur.
        /// </summary>
        public string FourCapital
        {
            get { return _fourCapital; }
            set { _fourCapital = value; }
        }
        /// <summary>
        /// Siret du fournisseur.
        /// </summary>
        public string FourSIRET
        {
            get { return _fourSIRET; }
            set { _fourSIRET = value; }
        }
        /// <summary>
        /// TVA du fournisseur.
        /// </summary>
        public string FourTVA
        {
            get { return _fourTVA; }
            set { _fourTVA = value; }
        }
        /// <summary>
        /// Téléphone du fournisseur.
        /// </summary>
        public string FourTelephone
        {
            get { return _fourTelephone; }
            set { _fourTelephone = value; }
        }
        /// <summary>
        /// Email du fournisseur.
        /// </summary>
        public string FourMail
        {
            get { return _fourMail; }
            set { _fourMail = value; }
        }
        /// <summary>
        /// Site internet du fournisseur.
        /// </summary>
        public string FourInternet
        {
            get { return _fourInternet; }
            set { _fourInternet = value; }
        }
        #endregion


        #region Propriétés autre, Client.
        /// <summary>
        /// TVA client.
        /// </summary>
        public string TvaClient
        {
            get { return _tvaClient; }
            set { _tvaClient = value; }
        }
        #endregion

        #region Propriétés autre.
        /// <summary>
        /// Date de livraison.
        /// </summary>
        public string DateLivraison
        {
            get { return _dateLivraison; }
            set { _dateLivraison = value; }
        }
        /// <summary>
        /// Titre de la date de livraison.
        /// </summary>
        public string TitreDateLivraison
        {
            get { return _titreDateLivraison; }
            set { _titreDateLivraison = value; }
        }
        /// <summary>
        /// Code iban du benéficiaire associé au règlement.
        /// </summary>
        public string Beneficiaire
        {
            get { return _beneficiaire; }
            set { _beneficiaire = value; }
        }
        #endregion

        #region Lignes
        /// <summary>
        /// Collection des lignes de la facture.
        /// </summary>
        public List<InvoiceLineDataReport> Lines
        {
            // Returns the live list; callers fill it directly, and FactureRapportEdition binds
            // this same list as a data source.
            get { return _lines; }
        }
        #endregion

        #region LinesEcheance
        /// <summary>
        /// Collection des lignes de la facture.
        /// </summary>
        public List<InvoiceLineDataReportEcheance> LinesEcheance
        {
            // Holds the due-date entries, bound by FactureRapportEdition as the Echeance data
            // source.
            get { return _linesEcheance; }
        }
        #endregion
    

        #region LinesTaxe
        /// <summary>
        /// Collection des lignes de la facture.
        /// </summary>
        public List<InvoiceLineDataReportTaxe> LinesTaxe
        {
            // Holds the tax entries, bound by FactureRapportEdition as the Taxe data source.
            get { return _linesTaxe; }
        }
        #endregion

        #region LinesAcompte
        /// <summary>
        /// Collection des lignes de la facture.
        /// </summary>
        public List<InvoiceLineDataReportAcompte> LinesAcompte
        {
            // Holds the deposit entries, bound by FactureRapportEdition as the Acompte data
            // source.
            get { return _linesAcompte; }
        }
        #endregion

        #region ICustomDescriptor

        /// <summary>
        /// Each standard member passes noCustomTypeDesc as true, so TypeDescriptor reads the type's
        /// own metadata instead of calling back into this implementation.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Returns the same declared-plus-Bloc set as the overload taking attributes.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // Don't pass along any attributes.  All we need are
            // properties that represent the dynamic columns.
            return GetProperties(null);
        }

        /// <summary>
        /// Bloc descriptors report the parent's own runtime type as ComponentType, so for them this
        /// check returns this instance.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Are we looking at this object?
            if (pd.ComponentType == this.GetType())
                return this;

            // If not, then we're looking at a row.  We're creatig on the
            // fly, so just recreate a new row object as our owner.
            return new InvoiceLineDataReport(this);
        }

        /// <summary>
        /// Ignores the attributes filter. The result is the declared properties first, then 26 Bloc
        /// columns (8 totals, 6 due dates, 6 VAT, 6 deposits), built anew on each call.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<MyPropertyDescriptor> props = new List<MyPropertyDescriptor>();
            // Only these names become columns; a value stored under any other name, say
            // BlocTotal9, stays in the dictionary but is never exposed.
            props.Add(new MyPropertyDescriptor(this, "BlocTotal1", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTotal2", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTotal3", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTotal4", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTotal5", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTotal6", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTotal7", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTotal8", typeof(string)));

            props.Add(new MyPropertyDescriptor(this, "BlocEcheance1", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocEcheance2", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocEcheance3", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocEcheance4", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocEcheance5", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocEcheance6", typeof(string)));

            props.Add(new MyPropertyDescriptor(this, "BlocTVA1", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTVA2", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTVA3", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTVA4", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTVA5", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocTVA6", typeof(string)));

            props.Add(new MyPropertyDescriptor(this, "BlocAcompte1", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocAcompte2", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocAcompte3", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocAcompte4", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocAcompte5", typeof(string)));
            props.Add(new MyPropertyDescriptor(this, "BlocAcompte6", typeof(string)));

            // Retrieve the normal, declared properties of this class.
            PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(this.GetType());

            // Create a new collection and add our dynamic properties plus
            // the baseclass properties.
            PropertyDescriptorCollection propCollection = new PropertyDescriptorCollection(null);

            // Add the regular properties first (columns first)
            foreach (PropertyDescriptor prop in baseProps)
                propCollection.Add(prop);

            // Add our dynamic properties.
            foreach (PropertyDescriptor prop in props)
                propCollection.Add(prop);

            return propCollection;
        }

        // This class implementas a PropertyDescriptor for our dynamically
        // added properties/columns.
        private class MyPropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// Each descriptor is tied to the InvoiceDataReport that created it; GetValue and
            /// SetValue ignore their component argument and always use this parent.
            /// </summary>
            private InvoiceDataReport _parent;
            private string _name;
            private Type _type;

            /// <summary>
            /// Passing null attributes gives the descriptor no attributes; the name given here
            /// becomes the dictionary key through Name.
            /// </summary>
            public MyPropertyDescriptor(InvoiceDataReport dr, string name, Type type)
                : base(name, null)
            {
                _parent = dr;
                _name = name;
                _type = type;
            }

            public override bool CanResetValue(object component)
            {
                return true;
            }

            public override Type ComponentType
            {
                get { return _parent.GetType(); }
            }

            public override object GetValue(object component)
            {
                return _parent._getValue(this);
            }

            /// <summary>
            /// Routes through _setValue, which turns null into an empty string before storing.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                _parent._setValue(this, value);
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type PropertyType
            {
                get { return _type; }
            }

            public override void ResetValue(object component) { }

            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }
        }

        /// <summary>
        /// Stores the value's ToString text, so a double 12.5 is stored as current-culture text and
        /// null becomes "".
        /// </summary>
        private void _setValue(MyPropertyDescriptor desc, object value)
        {
            string s = value == null ? "" : value.ToString();
            this.SetValue(desc.Name, s);
        }

        /// <summary>
        /// Looks up the descriptor's Name, which is the Bloc name given to its constructor; a name
        /// never set gives "".
        /// </summary>
        private object _getValue(MyPropertyDescriptor desc)
        {
            return this.GetValue(desc.Name);
        }
        #endregion

        #region ClassMetier
        /// <summary>
        /// Ajoute une valeur dynamique.
        /// </summary>
        public void SetValue(string name, string value)
        {
            // Adds or replaces, so a second call with the same name overwrites the first. Unlike
            // _setValue, a null value is stored as null here, and a null name makes the dictionary
            // throw.
            if (_values.ContainsKey(name))
                _values[name] = value;
            else
                _values.Add(name, value);
        }
        /// <summary>
        /// REtourne la valeur dynamique du bloc.
        /// </summary>
        public string GetValue(string name)
        {
            // An unknown name returns an empty string instead of throwing, so unfilled Bloc
            // columns show blank.
            if (_values.ContainsKey(name))
                return _values[name];
            return "";
        }
        #endregion

        #region IEnumerable<SubReportDataReport> Members

        /// <summary>
        /// Each line type has its own explicit enumerator, so the element type the caller casts to
        /// picks the list; casting to IEnumerable&lt;InvoiceLineDataReportTaxe&gt;, for example,
        /// yields the tax lines.
        /// </summary>
        System.Collections.Generic.IEnumerator<InvoiceLineDataReport> IEnumerable<InvoiceLineDataReport>.GetEnumerator()
        {
            return ((IEnumerable<InvoiceLineDataReport>)_lines).GetEnumerator();
        }



        System.Collections.Generic.IEnumerator<InvoiceLineDataReportEcheance> IEnumerable<InvoiceLineDataReportEcheance>.GetEnumerator()
        {
            return ((IEnumerable<InvoiceLineDataReportEcheance>)_linesEcheance).GetEnumerator();
        }


        System.Collections.Generic.IEnumerator<InvoiceLineDataReportTaxe> IEnumerable<InvoiceLineDataReportTaxe>.GetEnumerator()
        {
            return ((IEnumerable<InvoiceLineDataReportTaxe>)_linesTaxe).GetEnumerator();
        }


        System.Collections.Generic.IEnumerator<InvoiceLineDataReportAcompte> IEnumerable<InvoiceLineDataReportAcompte>.GetEnumerator()
        {
            return ((IEnumerable<InvoiceLineDataReportAcompte>)_linesAcompte).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Non-generic enumeration yields the item lines only, not the due-date, tax or deposit
        /// lines.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_lines).GetEnumerator();
        }

        #endregion
        /// <summary>
        /// Assigned in the constructor and never replaced, so the lists handed out by the
        /// properties stay the same objects for the instance's lifetime.
        /// </summary>
        private List<InvoiceLineDataReport> _lines;
        private List<InvoiceLineDataReportEcheance> _linesEcheance;
        private List<InvoiceLineDataReportTaxe> _linesTaxe;
        private List<InvoiceLineDataReportAcompte> _linesAcompte;


        private Dictionary<string, string> _values;
    }
}
