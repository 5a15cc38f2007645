using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Reflection;

using AlteTra.GenerationCOPLAT.Main;
using AlteTra.GenerationCOPLAT.Cahier;
using AlteTra.GenerationCOPLAT.Donnees;

namespace AlteTra.GenerationCOPLAT.WelviRix
{
    /// <summary>
    /// Turns a DUCS declaration into its COPLAT records, one block a message, each wrapped in a tag
    /// for its recipient body. The DUCS holds one element a message, named after the body
    /// (MessageDUCS_Cahier), holding one element a record, named after its class, holding one element
    /// a field, named after the record's COPLAT field property:
    /// &lt;DUCS&gt;&lt;Urssaf&gt;&lt;EN4Unite&gt;&lt;Quantite1&gt;12&lt;/Quantite1&gt;&lt;/EN4Unite&gt;&lt;/Urssaf&gt;&lt;/DUCS&gt;
    /// </summary>
    public static class WelviRixDUCSHelper
    {
        private static Encoding _encodage = Encoding.GetEncoding("ISO-8859-1");

        private static string _addTag(MessageDUCS_Cahier message, bool debut)
        {
            return (debut ? "<DUCS_" : "</DUCS_") + message.ToString().ToUpperInvariant() + ">";
        }

        /// <summary>
        /// A line that is not well-formed XML, or an element that names no message, record or writable
        /// field, stops the reading with an XmlException giving its line and position.
        /// </summary>
        public static string Eclater(XmlTextReader reader)
        {
            StringBuilder messagesEclates = new StringBuilder();
            reader.MoveToContent();
            bool vide = reader.IsEmptyElement;
            reader.ReadStartElement("DUCS");
            if (vide)
                return messagesEclates.ToString();
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (!Enum.IsDefined(typeof(MessageDUCS_Cahier), reader.LocalName))
                    throw _erreur(reader, "Message DUCS inconnu : " + reader.LocalName);
                MessageDUCS_Cahier message = (MessageDUCS_Cahier)Enum.Parse(typeof(MessageDUCS_Cahier), reader.LocalName);
                DUCSContexte contexte = new DUCSContexte(message, TypeOperationDUCS.Generation);
                MemoryStream flux = new MemoryStream();
                StreamWriter coplat = new StreamWriter(flux, _encodage);
                vide = reader.IsEmptyElement;
                reader.ReadStartElement();
                if (!vide)
                {
                    while (reader.MoveToContent() == XmlNodeType.Element)
                        _lireEnregistrement(reader, contexte).Sauve(coplat);
                    reader.ReadEndElement();
                }
                coplat.Flush();
                messagesEclates.AppendLine(_addTag(message, true));
                messagesEclates.Append(_encodage.GetString(flux.ToArray()));
                messagesEclates.AppendLine(_addTag(message, false));
            }
            reader.ReadEndElement();
            return messagesEclates.ToString();
        }

        /// <summary>
        /// Creates the record named by the current element and fills its fields from the child elements.
        /// </summary>
        private static EnregBase _lireEnregistrement(XmlTextReader reader, DUCSContexte contexte)
        {
            EnregBase enreg;
            switch (reader.LocalName)
            {
                case "EN4Unite":
                    enreg = new EN4Unite(contexte, TypeStatutEnregPropriete.Statut_Obligatoire);
                    break;
                case "EN4Unite2":
                    enreg = new EN4Unite2(contexte);
                    break;
                case "Intervenant3":
                    enreg = new Intervenant3(contexte, DUCSCst.CodeEnrIntervenant3, TypeStatutEnregPropriete.Statut_Facultatif);
                    break;
                default:
                    throw _erreur(reader, "Enregistrement COPLAT inconnu : " + reader.LocalName);
            }
            bool vide = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (vide)
                return enreg;
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                PropertyInfo champ = enreg.GetType().GetProperty(reader.LocalName);
                if (champ == null || !champ.CanWrite || !champ.IsDefined(typeof(AttributeChampsLigneCOPLAT), true))
                    throw _erreur(reader, "Champ inconnu de l'enregistrement " + enreg.GetType().Name + " : " + reader.LocalName);
                champ.SetValue(enreg, reader.ReadElementString(), null);
            }
            reader.ReadEndElement();
            return enreg;
        }

        private static XmlException _erreur(XmlTextReader reader, string message)
        {
            return new XmlException(message, null, reader.LineNumber, reader.LinePosition);
        }
    }
}
