/*
 * Splits a DADS-U text declaration into one block per message and wraps each block in a start and
 * end tag chosen from its message type. Eclater loads a fresh DADSUTxtManager from the stream and
 * asks it for the split. It then calls _addTag twice per message to frame that message's text.
 */
using System.Collections;
using System.IO;
using System.Text;

using AlteTra.CalculsDADSU.SourceTxt;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.WelviRix
{
    public static class WelviRixDADSUHelper
    {
        /// <summary>
        /// Maps a message name to a tag through SxxBase.MessageStringToEnum. TDS and
        /// HonorairesSeuls share the DADSU_TDS tag. Any other message yields an empty string, so
        /// its block is written between two blank lines instead of tags.
        /// </summary>
        private static string _addTag(string message, bool debut)
        {
            if ((SxxBase.MessageStringToEnum(message) == MessageDADSU_Cahier.TDS)||
                (SxxBase.MessageStringToEnum(message) == MessageDADSU_Cahier.HonorairesSeuls))
            {
                if (debut)
                    return "<DADSU_TDS>";
                else
                    return "</DADSU_TDS>";
            }
            else if (SxxBase.MessageStringToEnum(message) == MessageDADSU_Cahier.IRC)
            {
                if (debut)
                    return "<DADSU_IRC>";
                else
                    return "</DADSU_IRC>";
            }
            else if (SxxBase.MessageStringToEnum(message) == MessageDADSU_Cahier.IP)
            {
                if (debut)
                    return "<DADSU_IP>";
                else
                    return "</DADSU_IP>";
            }
            else if (SxxBase.MessageStringToEnum(message) == MessageDADSU_Cahier.CaissesCongesIntemperiesBTP)
            {
                if (debut)
                    return "<DADSU_BTP>";
                else
                    return "</DADSU_BTP>";
            }
            else if (SxxBase.MessageStringToEnum(message) == MessageDADSU_Cahier.MSA)
            {
                if (debut)
                    return "<DADSU_MSA>";
                else
                    return "</DADSU_MSA>";
            }
            else
                return "";
        }
        public static string Eclater(StreamReader stream)
        {
            DADSUTxtManager dadsu = new DADSUTxtManager();
            dadsu.Charger(stream);
            StringBuilder messagesEclates = new StringBuilder();
            Hashtable messages = dadsu.Eclater();
            // Hashtable enumeration order is not defined, so the blocks are not guaranteed to
            // appear in declaration order. Keys and values are cast to string, so the split must
            // contain only strings.
            foreach (string message in messages.Keys)
            {
                messagesEclates.AppendLine(_addTag(message, true));
                messagesEclates.AppendLine((string)messages[message]);
                messagesEclates.AppendLine(_addTag(message, false));
            }
            return messagesEclates.ToString();
        }
    }
}
