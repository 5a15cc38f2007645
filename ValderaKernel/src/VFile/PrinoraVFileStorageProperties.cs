/*
 * Holds string settings for a storage, with a semicolon-separated key=value text form that Build
 * parses and Format writes back. Keys are compared ignoring case under the invariant culture, so
 * rootpath and RootPath address one entry. Clone copies the entries into a new, separate
 * dictionary.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Valdera.Kernel.VFile
{
    public class PrinoraVFileStorageProperties
    {
        private Dictionary<string, string> _innerDico = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Reading an absent key returns null instead of throwing; setting adds or replaces the
        /// entry.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string value = null;
                this._innerDico.TryGetValue(name, out value);
                return value;
            }
            set
            {
                this._innerDico[name] = value;
            }
        }

        public string RootPath
        {
            get
            {
                return this["RootPath"];
            }
            set
            {
                this["RootPath"] = value;
            }
        }

        public int Count
        {
            get { return _innerDico.Count; }
        }
        public IEnumerable<string> Keys
        {
            get { return this._innerDico.Keys; }
        }

        public PrinoraVFileStorageProperties Clone()
        {
            PrinoraVFileStorageProperties newProps = new PrinoraVFileStorageProperties();
            foreach (KeyValuePair<string, string> kVal in _innerDico)
            {
                newProps._innerDico.Add(kVal.Key, kVal.Value);
            }

            return newProps;
        }
        public bool Remove(string name)
        {
            return this._innerDico.Remove(name);
        }
        public bool ContainsKey(string name)
        {
            return this._innerDico.ContainsKey(name);
        }
        /// <summary>
        /// Example: " RootPath = C:\data ; Mode=ro" yields RootPath = C:\data and Mode = ro, with
        /// keys and values trimmed. A repeated key keeps its last value, and null or empty input
        /// gives an empty set.
        /// </summary>
        public static PrinoraVFileStorageProperties Build(string str)
        {
            PrinoraVFileStorageProperties properties = new PrinoraVFileStorageProperties();

            if (!string.IsNullOrEmpty(str))
            {
                string[] sProps = str.Split(';');
                foreach (string sProp in sProps)
                {
                    string[] sVals = sProp.Split('=');

                    properties[sVals[0].Trim()] = sVals[1].Trim();
                }
            }
            return properties;
        }
        /// <summary>
        /// Writes entries in dictionary enumeration order with no spaces, e.g.
        /// RootPath=C:\data;Mode=ro; an empty set gives an empty string.
        /// </summary>
        public string Format()
        {
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, string> kVal in this._innerDico)
            {
                if (sb.Length > 0)
                    sb.Append(";");

                sb.Append(kVal.Key);
                sb.Append("=");
                sb.Append(kVal.Value);
            }

            return sb.ToString();
        }
    }
}
