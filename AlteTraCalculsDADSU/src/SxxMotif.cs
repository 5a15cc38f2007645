/*
 * Holds the start and end motif codes read from a cahier XML description and classifies each motif
 * by which codes it has. SxxMotif copies its attributes at construction through the static
 * GetXxxFromXml helpers. ListeSxxMotifs is filled by FillMotifs with one motif per child element,
 * in document order. The default motif is named by a code on the parent element and resolved
 * lazily against that list, matching either a start or an end code.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class SxxMotif
    {
        /// <summary>
        /// XmlElement.GetAttribute returns an empty string for a missing attribute, so once read
        /// from an element the codes and _sens are empty rather than null. They stay null only when
        /// the constructor gets a null element.
        /// </summary>
        private string _codeDebut;
        private string _codeFin;
        private bool _periodeIsolee;
        private Nullable<int> _nombreJoursPeriode = null;
        /// <summary>
        /// Starts as false but becomes null when an element lacks AvecInterruptionDefaut; it stays
        /// false only when the constructor receives a null element.
        /// </summary>
        private Nullable<bool> _avecInterruptionDefaut = false;
        private string _sens;

        #region Propriétés

        public string CodeDebut
        {
            get { return _codeDebut; }
        }

        internal static string GetCodeDebutFromXml(XmlElement element)
        {
            return element.GetAttribute("CodeDebut");
        }

        public string CodeFin
        {
            get { return _codeFin; }
        }

        internal static string GetCodeFinFromXml(XmlElement element)
        {
            return element.GetAttribute("CodeFin");
        }

        public bool PeriodeIsolee
        {
            get { return _periodeIsolee; }
        }

        internal static bool GetPeriodeIsoleeFromXml(XmlElement element)
        {
            string b = element.GetAttribute("PeriodeIsolee");
            // Only the exact text "1" counts as true; "true", "01" or a missing attribute give
            // false.
            return (!string.IsNullOrEmpty(b) && b == "1");
        }

        public Nullable<int> NombreJoursPeriode
        {
            get { return _nombreJoursPeriode; }
        }

        internal static Nullable<int> GetNombreJoursPeriodeFromXml(XmlElement element)
        {
            string nombreJoursPeriode = element.GetAttribute("NombreJoursPeriode");
            int val = 0;
            // Example: "30" gives 30, while a missing attribute or "abc" gives null.
            // Int32.TryParse also accepts a leading sign and surrounding whitespace, so " -2"
            // gives -2.
            if (Int32.TryParse(nombreJoursPeriode, out val))
                return val;
            return null;
        }

        public Nullable<bool> AvecInterruptionDefaut
        {
            get { return _avecInterruptionDefaut; }
        }

        internal static Nullable<bool> GetAvecInterruptionDefautFromXml(XmlElement element)
        {
            string avecInterruptionDefaut = element.GetAttribute("AvecInterruptionDefaut");
            if (!string.IsNullOrEmpty(avecInterruptionDefaut))
                return (avecInterruptionDefaut.Equals("1"));
            return null;
        }

        internal static string GetSensFromXml(XmlElement element)
        {
            return element.GetAttribute("Sens");
        }

        /// <summary>
        /// Example: CodeDebut "A" with an empty CodeFin gives DebutSeul. When both codes are set,
        /// the result is AmisDebutFin only if Sens is exactly "DebutFin", otherwise AmisFinDebut,
        /// which two empty codes also give.
        /// </summary>
        public TypeMotif Type
        {
            get
            {
                if (! string.IsNullOrEmpty(CodeDebut) && string.IsNullOrEmpty(CodeFin))
                    return TypeMotif.DebutSeul;
                if (string.IsNullOrEmpty(CodeDebut) && ! string.IsNullOrEmpty(CodeFin))
                    return TypeMotif.FinSeul;
                if (!string.IsNullOrEmpty(_sens) && _sens == "DebutFin")
                    return TypeMotif.AmisDebutFin;
                return TypeMotif.AmisFinDebut;
            }
        }

        #endregion

        internal SxxMotif(XmlElement element)
        {
            if (element != null)
            {
                _codeDebut = GetCodeDebutFromXml(element);
                _codeFin = GetCodeFinFromXml(element);
                _periodeIsolee = GetPeriodeIsoleeFromXml(element);
                _nombreJoursPeriode = GetNombreJoursPeriodeFromXml(element);
                _avecInterruptionDefaut = GetAvecInterruptionDefautFromXml(element);
                _sens = GetSensFromXml(element);
            }
        }

        public enum TypeMotif
        {
            DebutSeul,
            FinSeul,
            AmisDebutFin,
            AmisFinDebut
        }
    }

    [Serializable]
    public class ListeSxxMotifs : List<SxxMotif>
    {
        private SxxMotif _motifDefaut;
        private string _codeMotifDefaut;

        public SxxMotif MotifDefaut
        {
            get
            {
                // A null result is not cached, so resolution is retried on each read until a match
                // exists; an empty CodeMotifDefaut always gives null.
                if (_motifDefaut == null && !string.IsNullOrEmpty(_codeMotifDefaut))
                    _motifDefaut = FindMotifByCode(_codeMotifDefaut);
                return _motifDefaut;
            }
        }

        #region Recherche

        /// <summary>
        /// Returns the first motif, in list order, whose start or end code equals code.
        /// </summary>
        public SxxMotif FindMotifByCode(string code)
        {
            return Find(
                delegate(SxxMotif item)
                {
                    return item.CodeDebut == code || item.CodeFin == code;
                });
        }

        public SxxMotif FindMotifByCodeDebut(string code)
        {
            return Find(
                delegate(SxxMotif item)
                {
                    return item.CodeDebut == code;
                });
        }

        public SxxMotif FindMotifByCodeFin(string code)
        {
            return Find(
                delegate(SxxMotif item)
                {
                    return item.CodeFin == code;
                });
        }

        #endregion

        private SxxMotif _addMotif(XmlElement element)
        {
            SxxMotif result = new SxxMotif(element);
            Add(result);
            return result;
        }

        /// <summary>
        /// Every child element becomes a motif whatever its name, and calling this again appends to
        /// the existing entries. The default code is stored here, so MotifDefaut returns null when
        /// read before filling and resolves only afterwards.
        /// </summary>
        internal void FillMotifs(XmlElement elementParent)
        {
            _codeMotifDefaut = elementParent.GetAttribute("CodeMotifDefaut");

            foreach (XmlNode node in elementParent)
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement) node;
                    _addMotif(element);
                }
        }
    }
}
