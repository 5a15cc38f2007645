/*
 * One row of a reference table: a code, a label, a payroll code that defaults to the code, and
 * lists of item numbers the row is limited to (inclusions) or barred from (exclusions). The lists
 * are read from and written to XML children, and exposed as '|'-joined strings. SxxTable uses
 * these lists to filter rows per item.
 */
using System.Collections.Generic;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class SxxLigneTable
    {
        private string _code;
        public string Code
        {
            get { return _code; }
        }
        internal static string GetCodeFromXml(XmlElement element)
        {
            return element.GetAttribute("Code");
        }

        private string _libelle;
        public string Libelle
        {
            get { return _libelle; }
            set { _libelle = value; }
        }
        internal static string GetLibelleFromXml(XmlElement element)
        {
            return element.GetAttribute("Libelle");
        }

        /// <summary>
        /// Payroll code; both constructors set it to Code when none is given.
        /// </summary>
        private string _codePaie;
        public string CodePaie
        {
            get { return _codePaie; }
        }
        internal static string GetCodePaieFromXml(XmlElement element)
        {
            return element.GetAttribute("CodePaie");
        }

        /// <summary>
        /// Item numbers this row is limited to (inclusions) or barred from (exclusions); an empty
        /// inclusion list means no limit.
        /// </summary>
        protected List<string> rubriquesInclues = new List<string>();
        protected List<string> rubriquesExclues = new List<string>();

        /// <summary>
        /// Joins the entries with '|': ["A","B"] gives "A|B", and an empty list gives "".
        /// </summary>
        private string _getRubriquesToString(List<string> listRubriques)
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            foreach (string rubrique in listRubriques)
            {
                if (s.Length > 0)
                {
                    s.Append('|');
                }
                s.Append(rubrique);
            }

            return s.ToString();
        }

        private void _setRubriquesFromString(string stringRubriques, List<string> listRubriques)
        {
            // Replaces the whole list. Null or empty input leaves it empty, and "A||B" adds an
            // empty entry between A and B.
            listRubriques.Clear();
            if (!string.IsNullOrEmpty(stringRubriques))
            {
                string[] rubriques = stringRubriques.Split('|');
                foreach (string numeroRubrique in rubriques)
                {
                    listRubriques.Add(numeroRubrique);
                }
            }
        }

        public string ListeRubriquesInclues
        {
            get
            {
                return this._getRubriquesIncluesToString();
            }
            set
            {
                this._setRubriquesIncluesFromString(value);
            }
        }

        private string _getRubriquesIncluesToString()
        {
            return this._getRubriquesToString(this.rubriquesInclues);
        }

        private void _setRubriquesIncluesFromString(string listeRubriques)
        {
            this._setRubriquesFromString(listeRubriques, this.rubriquesInclues);
        }
        public bool PresenceRubriquesInclues()
        {
            return this.rubriquesInclues.Count > 0;
        }
        public bool PresenceRubriqueInclue(string numeroRubrique)
        {
            // Exact, case-sensitive match against each stored number.
            return this.rubriquesInclues.Find(item => item == numeroRubrique) != null;
        }

        public string ListeRubriquesExclues
        {
            get
            {
                return this._getRubriquesExcluesToString();
            }
            set
            {
                this._setRubriquesExcluesFromString(value);
            }
        }

        protected string _getRubriquesExcluesToString()
        {
            return this._getRubriquesToString(this.rubriquesExclues);
        }

        protected void _setRubriquesExcluesFromString(string listeRubriques)
        {
            this._setRubriquesFromString(listeRubriques, this.rubriquesExclues);
        }
        public bool PresenceRubriquesExclues()
        {
            return this.rubriquesExclues.Count > 0;
        }
        public bool PresenceRubriqueExclue(string numeroRubrique)
        {
            return this.rubriquesExclues.Find(item => item == numeroRubrique) != null;
        }

        internal void EcritureElementXml(XmlElement elementParent, string nomTable)
        {
            // Writes a Valeur element with Code and Libelle, then one child per exclusion and per
            // inclusion. The nomTable argument is not used.
            XmlElement element = elementParent.OwnerDocument.CreateElement("Valeur");
            elementParent.AppendChild(element);
            element.SetAttribute("Code", this.Code);
            element.SetAttribute("Libelle", this.Libelle);
            // CodePaie is written only when it differs from Code, since reading restores Code as
            // the default.
            if (!string.IsNullOrEmpty(this.CodePaie) && this.CodePaie != this.Code)
            {
                element.SetAttribute("CodePaie", this.CodePaie);
            }

            foreach (string numeroRubrique in this.rubriquesExclues)
            {
                XmlElement elementRubrique = element.OwnerDocument.CreateElement("RubriqueExclue");
                element.AppendChild(elementRubrique);
                elementRubrique.SetAttribute("Numero", numeroRubrique);
            }

            foreach (string numeroRubrique in this.rubriquesInclues)
            {
                XmlElement elementRubrique = element.OwnerDocument.CreateElement("RubriqueInclue");
                element.AppendChild(elementRubrique);
                elementRubrique.SetAttribute("Numero", numeroRubrique);
            }
        }

        // Constructeur dédié au reading du XML
        internal SxxLigneTable(XmlElement element)
        {
            // A null element leaves code, label and payroll code null, with empty lists.
            if (element != null)
            {
                this._code = GetCodeFromXml(element);
                this._libelle = GetLibelleFromXml(element);
                this._codePaie = GetCodePaieFromXml(element);
                if (string.IsNullOrEmpty(this._codePaie))
                {
                    this._codePaie = this._code;
                }

                // Only child elements named RubriqueExclue or RubriqueInclue with a non-empty
                // Numero are kept; anything else is ignored.
                foreach (XmlNode node in element)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        XmlElement tmpElement = (XmlElement)node;
                        if (tmpElement.Name == "RubriqueExclue")
                        {
                            string numeroRubrique = tmpElement.GetAttribute("Numero");
                            if (!string.IsNullOrEmpty(numeroRubrique))
                            {
                                this.rubriquesExclues.Add(numeroRubrique);
                            }
                        }
                        else if (tmpElement.Name == "RubriqueInclue")
                        {
                            string numeroRubrique = tmpElement.GetAttribute("Numero");
                            if (!string.IsNullOrEmpty(numeroRubrique))
                            {
                                this.rubriquesInclues.Add(numeroRubrique);
                            }
                        }
                    }
                }
            }
        }

        public SxxLigneTable(string code, string libelle)
        {
            this._code = code;
            this._libelle = libelle;
            // _codePaie is always null at this point, so the payroll code always becomes the code.
            if (string.IsNullOrEmpty(this._codePaie))
            {
                this._codePaie = this._code;
            }
        }
    }
}
