/*
 * Builds the error entry attached to a declaration rubrique. Each constructor funnels into
 * _RubriqueErreur. That method first composes a plain message: either a standard format, or the
 * caller's template filled with the rubrique's value, number, name and extra args. It then loads
 * an RTF text for CodeErreur and fills its escaped placeholders. Finally it replaces the plain
 * message with the text DADSUBase holds for CodeErreur, when there is one. The fields are set only
 * during construction and exposed read-only.
 */
using System;
using System.Text;
using AlteTra.CalculsDADSU.Cahier;
using System.IO;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Donnees
{
    [Serializable]
    public class RubriqueErreur
    {
        #region Membres

        private string _codeControle;
        private string _codeErreur;
        private string _messageErreur;
        private string _messageErreurRtf;

        #endregion

        #region Propriétés

        public string CodeControle
        {
            get { return _codeControle; }
        }

        public string CodeErreur
        {
            get { return _codeErreur; }
        }

        public string MessageErreur
        {
            get { return _messageErreur; }
        }

        public string MessageErreurRtf
        {
            get { return _messageErreurRtf; }
        }

        #endregion

        #region Constructeurs

        public RubriqueErreur(RubriqueBase rubrique, string codeControle, string codeErreur)
        {
            _RubriqueErreur(rubrique, codeControle, codeErreur, null, null);
        }

        /// <summary>
        /// With no messageErreur, args do not shape the plain message, which takes the standard
        /// format; they still feed the RTF text and the DADSUBase text.
        /// </summary>
        public RubriqueErreur(RubriqueBase rubrique, string codeControle, string codeErreur, params object[] args)
        {
            _RubriqueErreur(rubrique, codeControle, codeErreur, null, args);
        }

        public RubriqueErreur(RubriqueBase rubrique, string codeControle, string codeErreur, string messageErreur)
        {
            _RubriqueErreur(rubrique, codeControle, codeErreur, messageErreur, null);
        }

        public RubriqueErreur(RubriqueBase rubrique, string codeControle, string codeErreur, string messageErreur, params object[] args)
        {
            _RubriqueErreur(rubrique, codeControle, codeErreur, messageErreur, args);
        }

        /// <summary>
        /// Placeholders {0}, {1} and {2} are reserved for the value, the record number and name (as
        /// the DADSUMessages texts use them), and the caller's args start at {3}. Example: args
        /// {"X"} gives _args {Valeur, Numero, Nom, "X"}.
        /// </summary>
        private void _RubriqueErreur(RubriqueBase rubrique, string codeControle, string codeErreur, string messageErreur, params object[] args)
        {
            // CodeErreur and CodeControle are read by _lireMessageErreurRtf_old and
            // _lireMessageErreur further down, so both must be assigned before those calls.
            _codeControle = codeControle;
            _codeErreur = codeErreur;

            // le message d'erreur est fourni directement s'il n'est pas dans le fichier DADSU_Cahier_S*.xml
            if (messageErreur == null)
            {
                // format standard
                _messageErreur = string.Format(DADSUMessages.RubriqueErreurFormatStandard,
                    rubrique.Numero, _codeControle, DADSUMessages.RubriqueErreurMessageStandard);
            }
            else
            {
                // Three leading slots plus the caller's args; with args null the array holds only
                // value, number and name.
                object[] _args = new object[3 + (args != null ? args.Length : 0)]; ;
                int ind = 0;
                RubriqueDonnee donnee = rubrique as RubriqueDonnee;
                // Only data rubriques carry a value; for any other rubrique {0} is rendered as an
                // empty string, since string.Format prints a null argument as empty.
                _args[ind++] = (donnee != null) ? donnee.Valeur : null;
                _args[ind++] = rubrique.Numero;
                _args[ind++] = rubrique.Nom;
                if (args != null)
                {
                    foreach (object arg in args)
                        _args[ind++] = arg;
                }
                _messageErreur = string.Format(messageErreur,_args);
            }

            // The RTF text numbers its slots differently from the plain template: \{0\} is the
            // number, \{1\} the name, and the caller's args start at \{2\}, with no value slot.
            _makeMessageErreurRtf(rubrique, args);
            // The text DADSUBase holds for CodeErreur takes precedence; the message composed above
            // survives only when that lookup yields null or empty.
            _messageErreur = _lireMessageErreur(args);
        }

        #endregion

        #region Message d'erreur Rtf

        private void _makeMessageErreurRtf(RubriqueBase rubrique)
        {
            _makeMessageErreurRtf(rubrique, null);
        }

        /// <summary>
        /// Leaves _messageErreurRtf null when no RTF resource exists for CodeErreur, and null args
        /// become empty strings. Example: Numero "N", Nom "M" and args {"X"} replace \{0\} by N,
        /// \{1\} by M and \{2\} by X.
        /// </summary>
        private void _makeMessageErreurRtf(RubriqueBase rubrique, params object[] args)
        {
            _messageErreurRtf = _lireMessageErreurRtf_old();
            if (_messageErreurRtf != null)
            {
                int ind = 0;
                _messageErreurRtf = _formatArgument(_messageErreurRtf, ind++, rubrique.Numero);
                _messageErreurRtf = _formatArgument(_messageErreurRtf, ind++, rubrique.Nom);
                if (args != null)
                {
                    foreach (object arg in args)
                        _messageErreurRtf = _formatArgument(_messageErreurRtf, ind++, arg != null ? arg.ToString() : string.Empty);
                }
            }
        }

        private string _formatArgument(string _message, int numeroArgument, string argument)
        {
            // RTF writes literal braces as \{ and \}, so placeholders are matched as that escaped
            // text and replaced verbatim. string.Format would misread the RTF group braces.
            // Example: index 1 searches for \{1\}.
            string _numeroArgument = "\\{" + numeroArgument + "\\}";
            return _message.Replace(_numeroArgument, argument);
        }

        private void _makeMessageErreurRtf(object[] args)
        {
            string _messageErreurRtfComplet = _lireMessageErreurRtf_old();

            if (_messageErreurRtfComplet != null)
                _messageErreurRtf = string.Format(_messageErreurRtfComplet, args);
        }

        private string _lireMessageErreurRtf_old()
        {
            string _result = null;

            // Null here means no RTF resource for CodeErreur, and the method then returns null.
            Stream stream = DADSUBase.GetErreurRubrique(CodeErreur);

            if (stream != null)
            {
                byte[] buffer = new byte[stream.Length];
                int longueurATlire = (int)stream.Length;
                int positionLecture = 0;
                // Read may return fewer bytes than requested, so the loop continues until the
                // declared length is filled. A zero return ends it early, leaving the rest of the
                // buffer as zero bytes.
                while (longueurATlire > 0)
                {
                    int lng = stream.Read(buffer, positionLecture, longueurATlire);
                    if (lng == 0)
                        break;
                    positionLecture += lng;
                    longueurATlire -= lng;
                }
                stream.Close();

                // ASCII decoding turns every byte above 127 into '?', so non-ASCII characters
                // survive only when written as RTF escapes.
                _result = System.Text.Encoding.ASCII.GetString(buffer);
            }

            return _result;
        }

        /// <summary>
        /// Here args fill {0} onward directly, without the value, number and name slots of the
        /// constructor template. Example: CodeControle "C1", text "Bad {0}" and args {"X"} give "C1
        /// : Bad X"; an empty CodeControle gives "Bad X". With args null the text is used as is.
        /// </summary>
        private string _lireMessageErreur(params object[] args)
        {
            string _result = DADSUBase.GetTexteErreurRubrique(CodeErreur);

            if (!string.IsNullOrEmpty(_result))
            {
                if (args != null)
                    _result = string.Format(_result, args);

                if (string.IsNullOrEmpty(CodeControle))
                    return _result;

                return string.Format("{0} : {1}", CodeControle, _result);
            }

            // Falls back to the message composed in _RubriqueErreur.
            return _messageErreur;
        }

        #endregion
    }
}
