/*
 * Keeps the table of ISO countries, each with a 2-letter, 3-letter and numeric code and labels in
 * a few languages, in static lists and lookup tables built once when the type is first used.
 * _fillTables loads the table from an XML file under the common application folder. If that file
 * is missing, it is first written from an embedded resource. If the file is older than the
 * configured number of days, it is rebuilt from a downloaded semicolon-separated file. Whatever
 * happens, the XML file is then read back, and the three code tables and the euro list are rebuilt
 * from it. The static services then answer lookups, sorted lists and numeric-to-alpha conversions
 * from those tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Http;
using Valdera.Kernel.IO;

namespace Valdera.Kernel.Globalization
{
	using DateTime = System.DateTime;
	/// <summary><c>VallaraIsoCountry</c> defines an iso3 Country. The country list is kept in a local xml file, seeded from an embedded resource.
	/// <para>Note: use only iso3 letter identifier. Converter are provided</para>
	/// </summary>
	[Serializable]
	public sealed class VallaraIsoCountry : VallaraValue, IComparable
	{
		#region instance memebers
		private string _iso2Letter;
		private string _iso3Letter;
		/// <summary>
		/// -1 stands for "no numeric code" and keeps the country out of _hashByNumeric; both the
		/// constructor and _fillTables test for it.
		/// </summary>
		private int _isoNumeric;
		/// <summary>
		/// Labels keyed by a lowercase code ("uk", "fr", "es", "it" when built from the download);
		/// null when a country has no labels, in which case Label falls back to the resource
		/// strings.
		/// </summary>
		private Dictionary<string, string> _labelByCountry;
        #endregion

        #region static members
        /// <summary>
        /// The lookup tables are case-sensitive on the code, and a later country with the same code
        /// replaces an earlier one. They are cleared and refilled only by _fillTables.
        /// </summary>
        private static readonly Dictionary<string, VallaraIsoCountry> _hashBy2Letter = new Dictionary<string, VallaraIsoCountry>();
		private static readonly Dictionary<string, VallaraIsoCountry> _hashBy3Letter = new Dictionary<string, VallaraIsoCountry>();
		private static readonly Dictionary<int, VallaraIsoCountry> _hashByNumeric = new Dictionary<int, VallaraIsoCountry>();

		/// <summary>
		/// Replaced wholesale by the deserialized list in _fillTables, so the objects created
		/// during a download are not the ones finally kept here.
		/// </summary>
		private static List<VallaraIsoCountry> _countryList = new List<VallaraIsoCountry>();
		private static VallaraIsoCountry[] _countryArray = null;

		private static List<VallaraIsoCountry> _euroCountryList = new List<VallaraIsoCountry>();
		/// <summary>
		/// Membership is tested with String.Contains on this whole text, so a code matches when it
		/// appears anywhere in it, e.g. "FRA" is found.
		/// </summary>
		public static readonly string EuroCountries = "AUT, BEL, BGR, CYP, CZE, DEU, DNK, EST, ESP, FIN, FRA, GBR, GRC, HUN, ITA,  IRL, LTU, LVA, LUX, MLT, NLD, POL, PRT, ROU, SVK, SVN, SWE";

		/// <summary>
		/// Runs once, on first use of the type, so the file work in _fillTables happens at that
		/// moment; any exception escaping it surfaces as a TypeInitializationException.
		/// </summary>
		static VallaraIsoCountry()
		{
			Reset();
		}

        /// <summary>
        /// Rebuilds every static table in place from the local file, refreshing that file first
        /// when it is stale.
        /// </summary>
        internal static void Reset()
        {
            _fillTables();
        }

		/// <summary>
		/// Order matters: clear every table, make sure the file exists, refresh it if it is old,
		/// then always load from it. Each later step reads the file that the earlier steps leave
		/// behind.
		/// </summary>
		private static void _fillTables()
		{
            // vider tables
            _hashBy2Letter.Clear();
            _hashBy3Letter.Clear();
            _hashByNumeric.Clear();
            _countryList.Clear();
            _countryArray = null;
            _euroCountryList.Clear();

            // lire dans dérives :
            string sXmlFile = VallaraApplicationData.CommonFolder + "\\Iso\\countrylist.xml";
            // The folder must exist before either the seed text or a refreshed list is written
            // into it.
            DirectoryInfo dInfo = new FileInfo(sXmlFile).Directory;
            if (!dInfo.Exists) dInfo.Create();

			// seed with resources
			if(!File.Exists(sXmlFile))
			{
				// embedded country list fallback
				Stream stm =System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream("Valdera.Kernel.Globalization.countrylist.xml");
				// The embedded list is written unchanged, so a first run works without any
				// download.
				StreamReader sr = new StreamReader(stm);
				string text = sr.ReadToEnd();
				VallaraFile.SaveText(sXmlFile, text);
			}

            // Days truncates, so with MaxDays 30 a file written 30.9 days ago gives 30, which is
            // not more than 30, and no refresh happens; at 31.2 days it gives 31 and the refresh
            // runs.
            DateTime lastUpdate = File.GetLastWriteTimeUtc(sXmlFile);
            if ((DateTime.UtcNow - lastUpdate).Days > PrinoraDiagnosticsConfigContainer.MaxDays)
            {
                // Only VallaraException is caught, which is what _fillFromInternet turns every
                // failure into. Because the FileStream with FileMode.Create opens only after the
                // download returns, a failed download leaves the old file intact.
                try
                {
                    _fillFromInternet();
                    // _countryList was cleared above and each constructor call appends itself, so
                    // at this point the list holds exactly the countries built from the download.
                    XmlSerializer ser = new XmlSerializer(_countryList.GetType());
                    using (FileStream fs = new FileStream(sXmlFile, FileMode.Create, FileAccess.Write))
                    {
                        ser.Serialize(fs, _countryList);
                    }
                }
                catch (VallaraException e0)
                {
                    VallaraLog.Exception(new VallaraException(e0, "error during update of VallaraIsoCountry from Internet"));
                }
            }

            // obtenir la liste à jour quoiqu'il arrive :
            XmlSerializer serializer = new XmlSerializer(_countryList.GetType());
            // The table is always read back from the file, whether it was just seeded, just
            // refreshed or left as it was.
            using (FileStream fs = new FileStream(sXmlFile, FileMode.Open, FileAccess.Read))
            {
                // Deserialized objects are filled through the property setters, not through the
                // three-argument constructor, so the loop below is what registers them in the
                // tables.
                _countryList = (List<VallaraIsoCountry>)serializer.Deserialize(fs);
            }

            foreach (VallaraIsoCountry country in _countryList)
            {
                // One entry without a 3-letter code stops the whole load with an exception,
                // leaving the tables partly filled.
                if (String.IsNullOrEmpty(country.Iso3Letter)) throw new VallaraException("invalid call to VallaraIsoCountry constructor : iso3Letter cannot be null");
                if (EuroCountries.Contains(country.Iso3Letter)) _euroCountryList.Add(country);
                _hashBy3Letter[country.Iso3Letter] = country;
                if (!String.IsNullOrEmpty(country.Iso2Letter)) _hashBy2Letter[country.Iso2Letter] = country;
                if (country.IsoNumeric != -1) _hashByNumeric[country.IsoNumeric] = country;
            }

            // Snapshot of the final list, taken after the tables are complete.
            _countryArray = _countryList.ToArray();
        }

        /// <summary>
        /// Downloads the country file into a temporary CSV beside the XML file and builds one
        /// country per data line. Each construction registers the country in the static tables and
        /// list as a side effect.
        /// </summary>
        private static void _fillFromInternet()
        {
            try
            {
                string sCsvTmp = VallaraApplicationData.CommonFolder + "\\Iso\\countrylist.csv";
                // The download overwrites a temporary file, and any failure here becomes one
                // VallaraException.
                VallaraHttpUtils.DownloadFile("http://opengeocode.org/download/countrynames.txt", sCsvTmp);
                // parcourir:
                using(StreamReader istr1 = new StreamReader(sCsvTmp))
                {
                    string sLine;
                    while ((sLine = istr1.ReadLine()) != null)
                    {
                        if (sLine.StartsWith("#")) continue; // ligne de commentaire
                        // A line such as "FR;FRA;250;..." gives iso2 "FR", iso3 "FRA" and numeric
                        // 250; field 0 is used as is, while field 1 is trimmed.
                        string[] tokens = sLine.Split(';');

                        // en fait il nous faut:
                        string sIsoAlpha2 = tokens[0];  // cle principale dans ce fichier
                        string sIsoAlpha3 = tokens[1].Trim();
                        string sIsoNumeric = tokens[2];
                        // Stays -1 when the numeric field is empty. When the field is present but
                        // not a number, TryParse sets it to 0, not -1.
                        int iIsoNumeric = -1;
                        if (!String.IsNullOrEmpty(sIsoNumeric))
                        {
                            if (!Int32.TryParse(sIsoNumeric, out iIsoNumeric))
                            {
                            }
                        }

                        // ajout nouveau pays à la liste
                        VallaraIsoCountry newCountry = new VallaraIsoCountry(sIsoAlpha2, sIsoAlpha3, iIsoNumeric);

                        // noms du pays, dans les langues dispo
                        newCountry._labelByCountry = new Dictionary<string, string>();
                        // The constructor has already registered the country, so only the labels
                        // are added here, from columns 4, 8, 12 and 18. A line with fewer than 19
                        // fields throws, and the catch below turns that into a VallaraException
                        // that ends the whole parse.
                        newCountry._labelByCountry["uk"] = tokens[4].Trim();
                        newCountry._labelByCountry["fr"] = tokens[8].Trim();
                        newCountry._labelByCountry["es"] = tokens[12].Trim();
                        newCountry._labelByCountry["it"] = tokens[18].Trim();
                    }
                }
            }
            catch (Exception e0)
            {
                // Every failure, whether network, file or parsing, is wrapped in a
                // VallaraException, the one type _fillTables catches.
                throw new VallaraException(e0, "Impossible de contruire VallaraIsoContry: problème dans le telechargement du fichier");
            }
        }

		#endregion // static members

		#region constructeurs

		/// <summary>
		/// Registers nothing in the static tables, unlike the three-argument constructor.
		/// </summary>
		private VallaraIsoCountry()
		{
		}

		/// <summary>
		/// Fields are set before the 3-letter check, then the object adds itself to every table and
		/// list. A duplicate 3-letter code replaces the hash entry but leaves both objects in
		/// _countryList.
		/// </summary>
		private VallaraIsoCountry(string iso2Letter, string iso3Letter, int isoNumeric)
		{
			_iso2Letter = iso2Letter;
			_iso3Letter = iso3Letter;
			_isoNumeric = isoNumeric;
			if (String.IsNullOrEmpty(iso3Letter)) throw new VallaraException("invalid call to VallaraIsoCountry constructor : iso3Letter cannot be null");
			_hashBy3Letter[iso3Letter] = this;
			_countryList.Add(this);
			if (EuroCountries.Contains(Iso3Letter)) _euroCountryList.Add(this);
			if (!String.IsNullOrEmpty(iso2Letter)) _hashBy2Letter[iso2Letter] = this;
			if (isoNumeric != -1) _hashByNumeric[isoNumeric] = this;
		}

		#endregion // constructeurs

		/// <summary>
		/// Identity is the 3-letter code alone, compared case-sensitively; GetHashCode uses the
		/// same field, so the two stay consistent.
		/// </summary>
		public override bool Equals(object obj)
		{
			VallaraIsoCountry another = obj as VallaraIsoCountry;
			if(another == null) return false;
			return another._iso3Letter.Equals(this._iso3Letter);
		}

		public override int GetHashCode()
		{
			return _iso3Letter.GetHashCode();
		}

		public int NumericIsoCode
		{
			get { return _isoNumeric; }
		}

		/// <summary>id compatible avec System.Globalization.RegionInfo</summary>
		public string IsoCode
		{
			get { return _iso3Letter; }
		}

		/// <summary>
		/// These setters are what XmlSerializer uses when loading; changing a code afterwards does
		/// not move the object in the static lookup tables.
		/// </summary>
		[XmlAttribute]
		public string Iso3Letter
		{
			get
            {
                return _iso3Letter;
            }
            set 
            { 
                _iso3Letter = value;
            }
		}

		[XmlAttribute]
		public int IsoNumeric
		{
			get
            {
                return _isoNumeric;
            }
            set 
            { 
                _isoNumeric = value; 
            }
		}

		[XmlAttribute]
        public string Iso2Letter
		{
			get
            {
                return _iso2Letter;
            }
            set
            {
                _iso2Letter = value; 
            }
		}

        /// <summary>
        /// Uses the current thread's locale country in lower case as the key. A locale with country
        /// "FR" gives "fr" and returns the French label. With no matching key, or no labels at all,
        /// the name comes from VallaraGlobalizationStrings by the 2-letter code.
        /// </summary>
        public string Label
        {
            get
            {
                if (_labelByCountry != null && _labelByCountry.ContainsKey(VallaraCurrentThread.Locale.Country.ToLower())) return _labelByCountry[VallaraCurrentThread.Locale.Country.ToLower()];
                return VallaraGlobalizationStrings.CountryName(_iso2Letter);
            }
        }

        /// <summary>
        /// Exposes the label dictionary as an array of pairs for XML. The getter returns null when
        /// there are no labels, and the setter replaces the whole dictionary.
        /// </summary>
        [XmlArray, XmlArrayItem("Label")]
        public XmlKeyValuePair[] Labels
        {
            get
            {
                if (_labelByCountry == null) return null;
                List<XmlKeyValuePair> cl = new List<XmlKeyValuePair>();
                foreach (KeyValuePair<string, string> labelByCountry in _labelByCountry)
                {
                    cl.Add(new XmlKeyValuePair(labelByCountry.Key, labelByCountry.Value));
                }
                return cl.ToArray();
            }

            set
            {
                _labelByCountry = new Dictionary<string,string>();
                foreach(XmlKeyValuePair label in value)
                {
                    _labelByCountry[label.Key] = label.Value;
                }
            }
        }

        /// <summary>
        /// Dictionary types cannot be handled by XmlSerializer, so labels are carried as these
        /// attribute pairs.
        /// </summary>
        [Serializable]
        public class XmlKeyValuePair
        {
            private string _key;
            private string _value;

            [XmlAttribute]
            public string Key
            {
                get
                {
                    return _key;
                }
                set
                {
                    _key = value;
                }
            }

            [XmlAttribute]
            public string Value
            {
                get
                {
                    return _value;
                }
                set { _value = value; }
            }

            public XmlKeyValuePair()
            {
            }

            public XmlKeyValuePair(string key, string value)
            {
                _key = key;
                _value = value;
            }

        }

		#region IComparable Membres

		/// <summary>Comparaison alphabetique</summary>
		public int CompareTo(object obj)
		{
			// Orders by Label, so the order depends on the current thread's locale. Anything that
			// is not a country compares as smaller, giving 1.
			VallaraIsoCountry another = obj as VallaraIsoCountry;
			if(another == null) return 1;
			return Label.CompareTo(another.Label);
		}

		#endregion

		#region services statiques

		/// <summary>
		/// The 3-letter table is tried first, then the 2-letter one; an unknown code gives null.
		/// </summary>
		public static VallaraIsoCountry GetCountry(string iso)
		{
			if(_hashBy3Letter.ContainsKey(iso)) return _hashBy3Letter[iso];
            if(_hashBy2Letter.ContainsKey(iso)) return _hashBy2Letter[iso];
            return null;
		}

		/// <summary>
		/// Copies the euro list in its load order. When includeEuro is false, the first entry of
		/// that unsorted copy is removed before sorting.
		/// </summary>
		public static VallaraArrayList GetEuroCountries(bool includeEuro)
		{
			VallaraIsoCountry[] countries = _euroCountryList.ToArray();
			VallaraArrayList list = new VallaraArrayList(countries, countries.Length);
			if(!includeEuro) list.RemoveAt(0);
			list.Sort();
			return list;
		}

        /// <summary>
        /// Builds a new list on each call, so callers may change it without touching the shared
        /// table.
        /// </summary>
        public static VallaraArrayList GetAllCountries()
        {
            VallaraIsoCountry[] countries = _countryList.ToArray();
            VallaraArrayList list = new VallaraArrayList(countries, countries.Length);
            list.Sort();
            return list;
        }

        /// <summary>
        /// A fresh copy on each read; changing the array does not alter the table.
        /// </summary>
        public static VallaraIsoCountry[] AllCountries
        {
            get { return _countryList.ToArray(); }
        }

		/// <summary>
		/// Returns the 3-letter code for a numeric code, or null when no country has that number.
		/// </summary>
		public static string NumericToAlphaCode(int isoNumeric)
		{
			if(!_hashByNumeric.ContainsKey(isoNumeric)) return null;
			return _hashByNumeric[isoNumeric]._iso3Letter;
		}

		#endregion

	}
}
