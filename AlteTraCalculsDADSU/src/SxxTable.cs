/*
 * Reference table: a name, its rows, and the item numbers that use it. It can be written to XML,
 * and a filtered copy can be made for one item by applying each row's include and exclude lists.
 * Lookups convert between code, payroll code and label, falling back to the input when no row
 * matches.
 */
using System.Collections.Generic;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class SxxTable : System.IComparable<SxxTable>
    {
        private string _nom;
        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        /// <summary>
        /// Item numbers attached to this table, written under Rubriques. Neither the XML
        /// constructor nor the filtering copy fills them.
        /// </summary>
        private List<string> _numerosRubrique = new List<string>();
        public List<string> NumerosRubrique
        {
            get { return _numerosRubrique; }
        }
        internal static string GetNomFromXml(XmlElement element)
        {
            return element.GetAttribute("Nom");
        }

        internal static string GetNumeroRubriqueFromXml(XmlElement element)
        {
            return element.GetAttribute("Numero");
        }

        internal static readonly string TableCivilite = "Civilité";

        private ListeSxxLignesTable _valeurs = new ListeSxxLignesTable();
        public ListeSxxLignesTable Valeurs
        {
            get { return this._valeurs; }
        }

        public void EcritureElementXml(XmlElement elementParent)
        {
            // Writes a Table element holding a Valeurs child with every row and a Rubriques child
            // with every item number.
            XmlElement element = elementParent.OwnerDocument.CreateElement("Table");
            elementParent.AppendChild(element);
            element.SetAttribute("Nom", this.Nom);

            XmlElement elementLignesTable = element.OwnerDocument.CreateElement("Valeurs");
            element.AppendChild(elementLignesTable);
            foreach (SxxLigneTable row in this.Valeurs)
            {
                row.EcritureElementXml(elementLignesTable, this.Nom);
            }

            // Ecriture des rubriques
            XmlElement elementRubriques = element.OwnerDocument.CreateElement("Rubriques");
            element.AppendChild(elementRubriques);
            foreach (string numeroRubrique in this.NumerosRubrique)
            {
                XmlElement elementRubrique = elementRubriques.OwnerDocument.CreateElement("Rubrique");
                elementRubriques.AppendChild(elementRubrique);
                elementRubrique.SetAttribute("Numero", numeroRubrique);
            }
        }

        internal SxxTable(XmlElement element)
        {
            // Only the name is read here; rows and item numbers stay empty.
            if (element != null)
            {
                _nom = GetNomFromXml(element);
            }
        }

        public SxxTable(string nom)
        {
            this.Nom = nom;
        }

        /// <summary>
        /// Copy limited to the rows valid for one item. A row is dropped if it excludes the number.
        /// A row with inclusions is kept only if it includes the number. For example, a row
        /// including only "X" is kept for "X" and dropped for "Y", while a row with no lists is
        /// always kept. The same row objects are shared with the source table.
        /// </summary>
        public SxxTable(SxxTable tableOriginale, string numeroRubrique)
        {
            this.Nom = tableOriginale.Nom;

            // Recalcul la table des valeurs possibles en fonction de la rubrique associée à la rubrique
            foreach (SxxLigneTable row in tableOriginale.Valeurs)
            {
                if (!row.PresenceRubriqueExclue(numeroRubrique))
                {
                    if (!row.PresenceRubriquesInclues() || row.PresenceRubriqueInclue(numeroRubrique))
                    {
                        this._valeurs.Add(row);
                    }
                }
            }
        }

        public string CodeToCodePaie(string code)
        {
            // Unknown codes pass through unchanged.
            SxxLigneTable row = this.FindCode(code);
            if (row != null)
            {
                return row.CodePaie;
            }
            return code;
        }

        public string CodePaieToCode(string codePaie)
        {
            // Returns the first row whose payroll code matches; unknown values pass through
            // unchanged.
            SxxLigneTable row = this.FindCodePaie(codePaie);
            if (row != null)
            {
                return row.Code;
            }
            return codePaie;
        }

        // Méthodes liées aux valeurs possibles
        public string LibelleFromCode(string code)
        {
            SxxLigneTable row = FindCode(code);
            if (row != null)
            {
                return row.Libelle;
            }
            // With no matching row the code itself is returned, which ValeurEtLibelle relies on to
            // detect a missing label.
            return code;
        }

        internal bool ExistsCode(string code)
        {
            return this.Valeurs.Exists(item => item.Code == code);
        }

        public SxxLigneTable FindCode(string code)
        {
            return this.Valeurs.Find(item => item.Code == code);
        }

        internal SxxLigneTable FindCodePaie(string codePaie)
        {
            return this.Valeurs.Find(item => item.CodePaie == codePaie);
        }
        public int CompareTo(SxxTable other)
        {
            // Orders tables by name using string.CompareTo, which compares with the current
            // culture.
            return this.Nom.CompareTo(other.Nom);
        }
    }
}
