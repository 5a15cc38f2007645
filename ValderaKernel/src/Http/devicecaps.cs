using System;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// <p>
    /// This class travels between layers
    /// </p>
    /// <p>
    /// This class is based on the Commons HTTP capabilities
    /// </p>
    /// <p>
    /// Extended to include .net and current browsers capablities
    /// </p>
    /// </summary>
    [Serializable]
    public class DeviceCaps
    {
        //engines
        public const string DEVICE_ALL = "all";
        /// <summary>
        /// Values held in _device. LoadCapabilities picks desktop, pdf, swf or excel from keywords
        /// in the agent, and html is the fallback for everything else. No parsing step produces
        /// pocketpc; only the Device setter can store it. DEVICE_ALL is never stored; IsDevice
        /// treats it as a wildcard.
        /// </summary>
        public const string DEVICE_DESKTOP = "desktop";
        public const string DEVICE_POCKETPC = "pocketpc";
        public const string DEVICE_HTML = "html";
        public const string DEVICE_PDF = "pdf";
        public const string DEVICE_EXCEL = "excel";
        public const string DEVICE_SWF = "swf";

        /// <summary>
        /// Categories returned by DeviceTypeKey. Desktop and pocketpc both collapse to form, and
        /// any device not listed here maps to html.
        /// </summary>
        public const string DEVICE_CAT_HTML = "html";
        public const string DEVICE_CAT_WML = "wml";
        public const string DEVICE_CAT_XHTML = "xhtml";
        public const string DEVICE_CAT_FORM = "form";
        public const string DEVICE_CAT_PDF = "pdf";
        public const string DEVICE_CAT_SWF = "swf";
        public const string DEVICE_CAT_EXCEL = "excel";

        /// <summary>
        /// Software names set by _detectIE. A major version of 6 or above gives ie6, 5.5 to 5.x
        /// gives ie55, and 5.0 to 5.4 gives ie5. Versions below 5 leave _software null.
        /// </summary>
        public const string SOFTWARE_IE5 = "ie5";
        public const string SOFTWARE_IE55 = "ie55";
        public const string SOFTWARE_IE6 = "ie6";

        /// <summary>
        /// Written by _detectMozillaOld for agents with a "Mozilla/" prefix that is not version 5.
        /// </summary>
        public const string SOFTWARE_NAVIGATOR = "navigator";
        public const string SOFTWARE_UP = "up";

        /// <summary>
        /// Set by _detectMozilla5 for every "Mozilla/5" agent, including those with a "Firefox/"
        /// token, so IsSoftware("mozilla") matches both.
        /// </summary>
        public const string SOFTWARE_MOZILLA = "mozilla";
        public const string SOFTWARE_UNKNOW = "unknow";

        /// <summary>
        /// Short software codes. The unknown code here is "UNKNOW" while the matching short engine
        /// code is "UK", so the two unknown markers are not equal strings.
        /// </summary>
        public const string SHORT_SOFTWARE_LYNX = "LYNX";
        public const string SHORT_SOFTWARE_LINKS = "LINKS";
        public const string SHORT_SOFTWARE_IE = "IE";
        public const string SHORT_SOFTWARE_NAVIGATOR = "NAV";
        public const string SHORT_SOFTWARE_MOZILLA = "MOZ";
        public const string SHORT_SOFTWARE_OPERA = "OP";
        public const string SHORT_SOFTWARE_UP = "UP";
        public const string SHORT_SOFTWARE_WAP = "WAP";
        public const string SHORT_SOFTWARE_UNKNOW = "UNKNOW";

        /// <summary>
        /// Long engine names stored in _engine. Links and Lynx detection sets only the short codes,
        /// so Engine stays null for those agents.
        /// </summary>
        public const string ENGINE_IE = "ie";
        public const string ENGINE_NAVIGATOR = "navigator";
        public const string ENGINE_OPERA = "opera";
        public const string ENGINE_UP = "up";

        public const string ENGINE_MOZILLA = "mozilla";
        public const string ENGINE_UNKNOW = "unknow";

        /// <summary>
        /// Short engine codes stored in _shortEngine. Spiders, download agents, virus checkers and
        /// the pdf/html/text fallbacks set none, which leaves ShortEngine null for them.
        /// </summary>
        public const string SHORT_ENGINE_IE = "IE";
        public const string SHORT_ENGINE_NAVIGATOR = "NAV";
        public const string SHORT_ENGINE_MOZILLA = "MOZ";
        public const string SHORT_ENGINE_UP = "UP";
        public const string SHORT_ENGINE_LINKS = "LINKS";
        public const string SHORT_ENGINE_LYNX = "LYNX";
        public const string SHORT_ENGINE_UNKNOW = "UK";

        /// <summary>
        /// The same character that DeviceSoftware puts between the device and the software name.
        /// </summary>
        public const string DEVICE_SEPARATOR = ";";

        //searchengine construct

        private int _majorEngineVersion;
        /// <summary>
        /// Engine version from the last parse. Spiders take it from the text after their name,
        /// while download agents, virus checkers and the pdf/html/text fallbacks reset it to 0.
        /// </summary>
        private int _minorEngineVersion;
        /// <summary>
        /// Starts true in _setDefaults and is cleared for IE below 5, for Mozilla/5 engines whose
        /// rv major is below 1, for every pre-5 "Mozilla/" agent, and for spam, download and
        /// unknown agents.
        /// </summary>
        private bool _isSupportEngine;

        /// <summary>
        /// Classification flags, each set by a single detector in _parseUserAgent; _isSpider is
        /// additionally set by _detectVirusChecker.
        /// </summary>
        private bool _isVirusOrSpam = false;
        private bool _isDownloadAgent = false;
        private bool _isVirusChecker = false;

        private string _engine;
        private string _shortEngine;

        /// <summary>
        /// The spider name cut out of the agent, for example "curl" from "curl/7.68.0"; null for
        /// any other match.
        /// </summary>
        private string _spiderEngine;

        /// <summary>
        /// Written twice per load: first by the detector that matched, then by the keyword check in
        /// LoadCapabilities, which replaces it only when one of its keywords is present.
        /// </summary>
        private string _device;
        private string _software;
        private string _shortSoftware;

        /// <summary>
        /// Navigator (software) version. It equals the engine version except for agents with a
        /// "Firefox/" token, where it is read from that token.
        /// </summary>
        private int _majorNavigatorVersion;
        private int _minorNavigatorVersion;
        /// <summary>
        /// Engine flags set by the matching detector; _updateState reads the navigator, Mozilla,
        /// Opera and IE flags to decide DHTML and CSS support.
        /// </summary>
        private bool _isIEEngine;
        private bool _isMozillaEngine;
        private bool _isNavigatorEngine;
        private bool _isOperaEngine;
        private bool _isUPEngine;
        private bool _isLynxEngine;
        private bool _isLinksEngine;
        /// <summary>
        /// These split Mozilla/5 agents: _isFirefoxNavigator when a "Firefox/" token exists,
        /// _isMozillaNavigator otherwise.
        /// </summary>
        private bool _isMozillaNavigator;
        private bool _isFirefoxNavigator;
        /// <summary>
        /// True for matches from both _detectSpider and _detectVirusChecker.
        /// </summary>
        private bool _isSpider;

        /// <summary>
        /// Feature flags. These initialisers are overwritten by _setDefaults in the constructor,
        /// which turns CSS, JavaScript, graphics, Unicode, PNG and client-side detection on.
        /// </summary>
        private bool _clientSideDetection = false;
        private bool _hasCssSupport = false;
        private bool _hasDHTMLSupport = false;
        private bool _hasJsSupport = false;
        private bool _hasGraphicSupport = false;
        private bool _hasUnicodeSupport = false;
        private bool _hasAjaxSupport = false;
        private bool _hasPngSupport = false;

        // Old version compatibility.
        private string _navigatorBrand;
        /// <summary>
        /// Descriptive strings filled by _loadCapabilitiesOldVersion, which leaves each non-blank
        /// and falls back to "Other" or "Unknown". They stay null for an empty agent because
        /// LoadCapabilities returns before calling it.
        /// </summary>
        private string _navigatorVersion;
        private string _osName;
        private string _userAgent;

        /// <summary>
        /// Starts from the _setDefaults values, so an instance that was never loaded reports device
        /// html with CSS, JavaScript, graphics, Unicode and PNG support and a supported engine.
        /// </summary>
        public DeviceCaps()
        {
            _setDefaults();
        }

        /// <summary>
        /// Load Device capabilities for thie given agent
        /// </summary>
        /// <param name="userAgent">Agent to use for rendering</param>
        public void LoadCapabilities(string userAgent)
        {

            //speed improvments according to old detection
            if (userAgent != null && _userAgent != null && userAgent.Equals(_userAgent))
            {
                // The agent is the same as on the last load and every field already describes it,
                // so the whole parse is skipped. A null agent never takes this shortcut.
                return;
            }

            //reset the construct
            _setDefaults();

            // Past this point a null or empty agent stops right after the device is set to html.
            // Its other fields keep their defaults (ClientSideDetection included, which stays
            // true) and the descriptive strings stay null. Any non-empty agent has
            // ClientSideDetection cleared, and no detector sets it back.
            try
            {
                //update user agent
                _userAgent = userAgent;

                //first, cannot see device from user agent
                _device = "html";

                //if agent is empty, then it will return false from every single agent
                if (userAgent == null || userAgent.Length == 0)
                    return;

                //set the class to safe mode - for user agent doesn't exists
                _clientSideDetection = false;

                //get the main engine (navigator,IE, Mozilla, Opera, UP, LYNX, LINKS)

                //get type of navigators
                try
                {
                    // The detectors set flags, versions and names directly on this object. An
                    // exception from one of them, such as a version text System.Version cannot
                    // parse, lands in the catch below. That catch overwrites the engine and
                    // software names with unknown codes but keeps any flags the detector had
                    // already set.
                    _parseUserAgent(userAgent);

                    // A lowercased copy, so "WinForm" or "PDF" match in any case. The first
                    // keyword found wins, in the order winform, pdf, swf, excel, text; if none is
                    // found, the device the detector chose is kept. Example: an agent containing
                    // both "Excel" and "text" becomes excel.
                    string navigatorType = userAgent.ToLower();

                    //try to get device type
                    if (navigatorType.IndexOf("winform") >= 0)
                    {
                        _device = DEVICE_DESKTOP;
                    }

                    else if (navigatorType.IndexOf("pdf") >= 0)
                    {
                        // A "pdf" keyword also overrides the device of a browser match: a
                        // Mozilla/5 agent that mentions pdf ends up with device pdf while keeping
                        // its Mozilla flags.
                        _device = DEVICE_PDF;
                    }
                    else if (navigatorType.IndexOf("swf") >= 0)
                    {
                        _device = DEVICE_SWF;
                    }
                    else if (navigatorType.IndexOf("excel") >= 0)
                    {
                        _device = DEVICE_EXCEL;
                    }
                    else if (navigatorType.IndexOf("text") >= 0)
                    {
                        _device = DEVICE_HTML;
                    }

                    //if we didn't find yet, set it to default html
                    if (_device == null)
                    {
                        _device = DEVICE_HTML;
                    }
                }
                catch (Exception)
                {

                    // This only logs and marks engine and software unknown. Versions, flags and
                    // device from the partial parse are left as they were, and processing
                    // continues with the legacy strings.
                    VallaraLog.Info("UNKNOWN_USER_AGENT", "Unknown user agent : " + _userAgent);
                    _shortEngine = DeviceCaps.SHORT_ENGINE_UNKNOW;
                    _engine = ENGINE_UNKNOW;
                    _shortSoftware = DeviceCaps.SHORT_SOFTWARE_UNKNOW;
                    _software = ENGINE_UNKNOW;
                }
                try
                {
                    // Fills NavigatorBrand, NavigatorVersion and OperatingSystemName from the same
                    // agent. Its early return on a non-null brand does not trigger here because
                    // _setDefaults cleared the brand at the start of this load.
                    _loadCapabilitiesOldVersion(userAgent);
                }
                catch (Exception)
                {
                    // A failure in the legacy parse replaces the engine and software names with
                    // unknown codes even when _parseUserAgent had identified them, and it can
                    // leave brand, version or OS null.
                    _shortEngine = DeviceCaps.SHORT_ENGINE_UNKNOW;
                    _engine = ENGINE_UNKNOW;
                    _shortSoftware = DeviceCaps.SHORT_SOFTWARE_UNKNOW;
                    _software = ENGINE_UNKNOW;
                    VallaraLog.Info("UNKNOWN_USER_AGENT", "Unknown user agent : " + _userAgent);
                }
                //update keys
                _updateState();

            }
            catch (Exception)
            {
                // Last-resort path. It fills the legacy strings with their placeholders, marks the
                // engine unsupported and skips _updateState. Because _userAgent becomes "<empty>",
                // the next call with the same agent does not take the early return and parses it
                // again.
                VallaraLog.Info("UNKNOWN_USER_AGENT", "Unknown user agent : " + _userAgent);
                _shortEngine = DeviceCaps.SHORT_ENGINE_UNKNOW;
                _engine = ENGINE_UNKNOW;
                _shortSoftware = DeviceCaps.SHORT_SOFTWARE_UNKNOW;
                _software = ENGINE_UNKNOW;
                _userAgent = "<empty>";
                _navigatorBrand = "Other";
                _navigatorVersion = "Unknown";
                _osName = "Other";
                _isSupportEngine = false;
            }
        }

        /// <summary>
        /// Runs the detectors in a fixed order and stops at the first that returns true, so the
        /// order settles overlaps. Bots and tools come before browsers, so an agent naming both is
        /// classified as a bot. The "MSIE" check comes before the "Mozilla/" ones, so an agent
        /// holding both is IE. "Mozilla/5" is tried before the plain "Mozilla/" prefix, which also
        /// matches it. The pdf, html and text keywords act only as a fallback.
        /// </summary>
        private void _parseUserAgent(string userAgent)
        {
            bool isChecked = false;
            isChecked = _detectSpider(userAgent);
            if (isChecked) return;
            isChecked = _detectSpamAndVirus(userAgent);
            if (isChecked) return;
            isChecked = _detectDownloadAgent(userAgent);
            if (isChecked) return;
            // IE
            isChecked = _detectIE(userAgent);
            // _detectIE returns false when it finds the marker but cannot parse the version, so
            // such an agent falls through to the Mozilla detectors instead of being reported as
            // IE.
            if (isChecked)
                return;
            //Navigator
            isChecked = _detectMozilla5(userAgent);
            if (isChecked)
                return;
            // Reached only when "Mozilla/5" is absent, so this catches every other "Mozilla/"
            // version, for example "Mozilla/4.7".
            isChecked = _detectMozillaOld(userAgent);
            if (isChecked)
                return;
            //Text browsers
            isChecked = _detectLinks(userAgent);
            // Links and Lynx both match case-insensitively anywhere in the agent. Because matches
            // are substrings, "findlinks" has already been caught by the spider list. Links
            // returns false when its version cannot be parsed; Lynx never does.
            if (isChecked)
                return;

            isChecked = _detectLynx(userAgent);
            if (isChecked)
                return;

            // Virus checkers are tested after the browsers, so an agent holding both a checker
            // name and a browser marker is reported as the browser.
            isChecked = _detectVirusChecker(userAgent);
            if (isChecked) return;

            // layout
            isChecked = _detectPdf(userAgent);
            // Layout fallbacks: pdf, then html, then text, each a bare case-insensitive substring
            // test.
            if (isChecked)
                return;
            isChecked = _detectHtml(userAgent);
            if (isChecked)
                return;
            isChecked = _detectText(userAgent);
            if (isChecked)
                return;
            // No detector matched. The agent is logged and reported with unknown codes and an
            // unsupported engine, while the device and feature flags keep the values they had on
            // entry.
            VallaraLog.Info("UNKNOWN_USER_AGENT", "Unknown user agent : " + _userAgent);
            _shortEngine = DeviceCaps.SHORT_ENGINE_UNKNOW;
            _engine = ENGINE_UNKNOW;
            _shortSoftware = DeviceCaps.SHORT_SOFTWARE_UNKNOW;
            _software = ENGINE_UNKNOW;
            _isSupportEngine = false;

        }

        /// <summary>
        /// Reset the capabilities to default for PC
        /// </summary>
        private void _setDefaults()
        {
            //engines  	
            _majorEngineVersion = 0;
            // Clears every field that a detector or the legacy parser may write, so no value from
            // the previous agent survives into the next load. _userAgent is left alone here;
            // LoadCapabilities assigns it right after this call.
            _minorEngineVersion = 0;
            _isIEEngine = false;
            _isUPEngine = false;
            _isOperaEngine = false;
            _isNavigatorEngine = false;
            _isMozillaEngine = false;
            _isFirefoxNavigator = false;
            _isMozillaNavigator = false;
            _isSpider = false;
            _isLynxEngine = false;
            _isLinksEngine = false;
            _spiderEngine = null;
            _engine = null;
            _shortEngine = null;
            _software = null;
            _shortSoftware = null;
            _navigatorBrand = null;
            _navigatorVersion = null;
            _osName = null;
            //navigators
            _minorNavigatorVersion = 0;
            _majorNavigatorVersion = 0;
            _hasDHTMLSupport = false;
            // Client-side detection and the broad feature flags start out on. The text-browser,
            // spider and layout detectors switch them off, and LoadCapabilities clears client-side
            // detection for any non-empty agent.
            _clientSideDetection = true;
            _hasCssSupport = true;
            _hasJsSupport = true;
            _hasAjaxSupport = false;
            _hasGraphicSupport = true;
            _hasUnicodeSupport = true;
            _device = DEVICE_HTML;
            // Starts true and is only ever cleared by the parse, never raised again.
            _isSupportEngine = true;
            _isVirusOrSpam = false;
            _isDownloadAgent = false;
            _isVirusChecker = false;
            _hasPngSupport = true;
        }

        /// <summary>
        /// Recomputes DHTML and CSS support from the engine flags alone, discarding what a detector
        /// or the SupportsDHTML/SupportsCSS setters wrote. The first true flag decides, in the
        /// order navigator, Mozilla, Opera, IE. Navigator, Mozilla and Opera always get both; IE
        /// gets both only from major version 4. Example: IE 3.02 ends with both false and IE 6.0
        /// with both true, while Lynx, spiders and unknown agents end with both false.
        /// </summary>
        private void _updateState()
        {
            _hasDHTMLSupport = false;
            _hasCssSupport = false;
            //if we have _something
            if (_isNavigatorEngine)
            {
                _hasDHTMLSupport = true;
                _hasCssSupport = true;
            }
            else
            {
                if (_isMozillaEngine)
                {
                    _hasDHTMLSupport = true;
                    _hasCssSupport = true;
                }
                else
                {
                    if (_isOperaEngine)
                    {
                        _hasDHTMLSupport = true;
                        _hasCssSupport = true;
                    }
                    else
                    {
                        if (_isIEEngine)
                        {
                            if (_majorEngineVersion >= 4)
                            {
                                _hasDHTMLSupport = true;
                                _hasCssSupport = true;
                            }
                        }
                    }
                }
            }
        }

        private bool _detectIE(string userAgent)
        {
            // Looks for "MSIE" first and, failing that, "Internet Explorer"; the two forms use
            // different version offsets.
            int i = userAgent.IndexOf("MSIE");
            bool is_msie = true;
            if (i < 0)
            {
                i = userAgent.IndexOf("Internet Explorer");
                is_msie = false;
            }
            if (i >= 0)
            {
                Version version = null;
                try
                {
                    if (is_msie)
                    {
                        //find version // ; or -
                        int pos = userAgent.IndexOf(";", i + 5);
                        // The version runs from just after "MSIE " (i + 5) to the next ';', or to
                        // the next '-' when no ';' follows. Example: in "(compatible; MSIE 6.0;
                        // Windows NT 5.1)" the text is "6.0", giving major 6 and minor 0.
                        if (pos < 0) pos = userAgent.IndexOf("-", i + 5);
                        version = new Version(VallaraString.SubString(userAgent, i + 5, pos));
                    }
                    else
                    {
                        // For the long form, the version starts one character past the
                        // 17-character marker (i + 18) and runs to the end of the agent. A version
                        // System.Version cannot parse makes the method return false.
                        version = new Version(VallaraString.SubString(userAgent, i + 18, userAgent.Length));
                    }
                }
                catch (Exception)
                {
                    // Returns before any field is touched, so a failed IE match leaves nothing
                    // behind for the later detectors.
                    return false;
                }
                _device = DEVICE_HTML;
                _isIEEngine = true;
                _majorEngineVersion = version.Major;
                _minorEngineVersion = version.Minor;
                //now software
                if (_majorEngineVersion >= 6)
                {
                    // Only IE 6 and above is flagged for AJAX. 5.5 explicitly gets false, and the
                    // other branches leave the default false.
                    _software = DeviceCaps.SOFTWARE_IE6;
                    _shortSoftware = DeviceCaps.SHORT_SOFTWARE_IE;
                    _hasAjaxSupport = true;
                }
                else
                {
                    // Example: "5.5" gives ie55, while "5.01" has minor 1 and gives ie5; a major
                    // below 5 sets no software name at all.
                    if (_majorEngineVersion >= 5)
                    {
                        if (_minorEngineVersion >= 5)
                        {
                            _hasAjaxSupport = false;
                            _software = DeviceCaps.SOFTWARE_IE55;
                            _shortSoftware = DeviceCaps.SHORT_SOFTWARE_IE;
                        }
                        else
                        {
                            _software = DeviceCaps.SOFTWARE_IE5;
                            _shortSoftware = DeviceCaps.SHORT_SOFTWARE_IE;
                        }
                    }
                }
                // IE reports the same number as both engine and software version.
                _majorNavigatorVersion = _majorEngineVersion;
                _minorNavigatorVersion = _minorEngineVersion;
                _engine = DeviceCaps.ENGINE_IE;
                _shortEngine = DeviceCaps.SHORT_ENGINE_IE;

                // Versions below 5 are still identified as IE but marked unsupported.
                if (_majorEngineVersion < 5)
                {
                    _isSupportEngine = false;
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Handles agents containing "Mozilla/5". The engine version comes from "rv:" up to the
        /// next ')' when present, otherwise from the number right after "Mozilla/". An unparsable
        /// version is not caught here; the exception reaches LoadCapabilities after
        /// _isMozillaEngine and the device are already set.
        /// </summary>
        private bool _detectMozilla5(string userAgent)
        {
            int i = userAgent.IndexOf("Mozilla/5");
            if (i >= 0)
            {
                _device = DEVICE_HTML;
                _isMozillaEngine = true;
                // Example: "Mozilla/5.0 (X11; rv:109.0) Firefox/115.0" yields engine 109.0 from
                // "rv:" and navigator 115.0 from the "Firefox/" token.
                int n = userAgent.IndexOf("rv:");
                Version version = null;
                if (n >= 0)
                {
                    version = new Version(
                        VallaraString.SubString(userAgent, n + 3, userAgent.IndexOf(")", n + 3)));
                }
                else
                {
                    // Without "rv:", the version starts at i + 8, right after the eight characters
                    // of "Mozilla/", and ends at the next space or at the end of the agent;
                    // "Mozilla/5.0 (X11)" gives "5.0".
                    int pos = userAgent.IndexOf(" ", (i + 8));
                    if (pos < 0) pos = userAgent.Length;
                    version = new Version(VallaraString.SubString(userAgent, i + 8, pos));
                }
                _majorEngineVersion = version.Major;
                _minorEngineVersion = version.Minor;
                // The navigator version is read from after the eight characters of "Firefox/" up
                // to the next space, '-', ')' or ';' found by _searchNextDelim.
                int pos2 = userAgent.IndexOf("Firefox/");
                if (pos2 >= 0)
                {
                    _isFirefoxNavigator = true;
                    int pos3 = _searchNextDelim(userAgent, pos2 + 8);
                    string str = VallaraString.SubString(userAgent, pos2 + 8, pos3);
                    version = new Version(str);
                    _majorNavigatorVersion = version.Major;
                    _minorNavigatorVersion = version.Minor;
                    _hasAjaxSupport = true;
                }
                else
                {
                    // Without that token the navigator is taken to be Mozilla itself and shares
                    // the engine version; AJAX is on in both branches.
                    _isMozillaNavigator = true;
                    _majorNavigatorVersion = _majorEngineVersion;
                    _minorNavigatorVersion = _minorEngineVersion;
                    _hasAjaxSupport = true;
                }
                _software = DeviceCaps.SOFTWARE_MOZILLA;
                _shortSoftware = DeviceCaps.SHORT_SOFTWARE_MOZILLA;
                _engine = DeviceCaps.ENGINE_MOZILLA;
                _shortEngine = DeviceCaps.SHORT_ENGINE_MOZILLA;

                // An rv major of 0, for example "rv:0.9", marks the engine unsupported; the flags
                // and names above are still set.
                if (_majorEngineVersion < 1)
                {
                    _isSupportEngine = false;
                }

                return true;
            }
            else return false;
        }
        /// <summary>
        /// Returns the index of the first space, '-', ')' or ';' at or after position, or the agent
        /// length when none follows, so callers can always cut up to the result. Example: in
        /// "Firefox/115.0 (x)" from position 8 it returns 13.
        /// </summary>
        private static int _searchNextDelim(string userAgent, int position)
        {
            int pos = -1;
            int max = userAgent.Length;
            pos = userAgent.IndexOfAny(new char[] { ' ', '-', ')', ';' }, position);
            if (pos > -1 && pos < max) max = pos;
            return max;
        }
        private bool _detectMozillaOld(string userAgent)
        {
            // Catches any remaining "Mozilla/" agent. The version is read from after "Mozilla/" up
            // to the next space, so "Mozilla/4.7 [en] (X11; I; Linux)" gives engine and navigator
            // 4.7. These agents are always marked unsupported, and as in _detectMozilla5 an
            // unparsable version throws to LoadCapabilities.
            int i = userAgent.IndexOf("Mozilla/");
            if (i >= 0)
            {
                _device = DEVICE_HTML;
                _isNavigatorEngine = true;
                int pos = userAgent.IndexOf(" ", i + 8);
                if (pos < 0) pos = userAgent.Length;
                Version version = new Version(VallaraString.SubString(userAgent, i + 8, pos));
                _majorEngineVersion = version.Major;
                _minorEngineVersion = version.Minor;
                _software = DeviceCaps.SOFTWARE_NAVIGATOR;
                _shortSoftware = DeviceCaps.SHORT_SOFTWARE_NAVIGATOR;
                _majorNavigatorVersion = _majorEngineVersion;
                _minorNavigatorVersion = _minorEngineVersion;
                _engine = DeviceCaps.ENGINE_NAVIGATOR;
                _shortEngine = DeviceCaps.SHORT_ENGINE_NAVIGATOR;

                _isSupportEngine = false;
                return true;
            }
            else return false;
        }
        private bool _detectLinks(string userAgent)
        {
            // Matches "links" anywhere, case-insensitively. The version parse from i + 7 to the
            // next space serves only as a gate: if it throws, the method returns false and Lynx
            // and the later detectors are tried. The parsed value is not kept, so the engine
            // versions stay 0.
            int i = userAgent.IndexOf("links", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                try
                {
                    Version version = new Version(VallaraString.SubString(userAgent, i + 7, userAgent.IndexOf(" ", i + 7)));
                }
                catch (Exception)
                {
                    return false;
                }
                // A Links match turns off JavaScript, CSS, DHTML, graphics and Unicode, and it
                // sets only the short codes, leaving Engine and Software null.
                _device = DEVICE_HTML;
                _isLinksEngine = true;
                _shortEngine = DeviceCaps.SHORT_ENGINE_LINKS;
                _shortSoftware = DeviceCaps.SHORT_SOFTWARE_LINKS;
                _hasDHTMLSupport = false;
                _clientSideDetection = false;
                _hasCssSupport = false;
                _hasJsSupport = false;
                _hasGraphicSupport = false;
                _hasUnicodeSupport = false;
                return true;
            }
            else return false;
        }

        private bool _detectLynx(string userAgent)
        {
            // Matches "lynx" anywhere, case-insensitively, and always returns true because
            // version-parse errors are swallowed. As with Links, the versions stay 0, only the
            // short codes are set and the same capabilities are switched off.
            int i = userAgent.IndexOf("lynx", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                _device = DEVICE_HTML;
                _isLynxEngine = true;
                try
                {
                    Version version = new Version(VallaraString.SubString(userAgent, i + 5, userAgent.IndexOf(" ", i + 5)));
                }
                catch (Exception)
                {
                }
                _shortEngine = DeviceCaps.SHORT_ENGINE_LYNX;
                _shortSoftware = DeviceCaps.SHORT_SOFTWARE_LYNX;
                _hasDHTMLSupport = false;
                _clientSideDetection = false;
                _hasCssSupport = false;
                _hasJsSupport = false;
                _hasGraphicSupport = false;
                _hasUnicodeSupport = false;
                return true;
            }
            else return false;
        }

        private bool _detectSpider(string userAgent)
        {
            // Searches a list of bot and tool names case-insensitively; the first name in list
            // order that occurs fixes the position i. Matching is by substring, so a short name
            // matches inside any longer word that contains it.
            int i = -1;
            if (i < 0) i = userAgent.IndexOf("googlebot-mobile", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("googlebot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("google-sitemaps", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("nagios-plugin", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("check_http", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("msnbot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("bingbot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("microsoft url control", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("acoonbot/", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("addthis.com", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("albertbot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("altavista", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("baiduspider", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("cazoodlebot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("cks", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("converacrawler", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("curl", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("digitalpersona", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("exabot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("ezooms", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("fast-webcrawler", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("fast enterprise crawler", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("findlinks", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("forex trading network organization", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("htdig", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("ia_archive", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("infoseek sidewinder", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("inktomi search", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("ingrid", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("ilsebot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("jyxobot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("linkwalker", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("lsearch", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("lycos_spider", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("mediapartners", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("mj12bot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("outfoxbot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("scooter", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("slurp", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("shopwiki", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("sogou spider", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("sogou web spider", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("sosospider", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("stackrambler", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("voyager", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("woozweb", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("wordpress", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("yandexbot", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("webcrawler", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("ahrefsbot", StringComparison.InvariantCultureIgnoreCase);

            if (i >= 0)
            {
                _device = DEVICE_HTML;

                try
                {
                    // Everything before the matched name is dropped, so the name and version are
                    // read from the bot's own token rather than from any browser text before it.
                    userAgent = userAgent.Substring(i);
                    //Remote computer information exists in parentheses 
                    string str = null;
                    // Any text from '(' on is cut from the name part. If no '/', space or '-'
                    // follows in the name, the version candidate is that bracketed remainder.
                    int n = userAgent.IndexOf('(');
                    if (n >= 0)
                    {
                        str = userAgent.Substring(n + 1);
                        userAgent = userAgent.Substring(0, n);
                    }
                    n = userAgent.IndexOf("/");
                    if (n >= 0)
                    {
                        str = userAgent.Substring(n + 1);
                        userAgent = userAgent.Substring(0, n);
                    }
                    // A space, and after it a '-', are tried only when no '/' was found, in that
                    // order. Example: "curl/7.68.0" splits at '/' into name "curl" and version
                    // "7.68.0", giving major 7 and minor 68.
                    if (n < 0)
                    {
                        n = userAgent.IndexOf(" ");
                        if (n >= 0)
                        {
                            str = userAgent.Substring(n + 1);
                            userAgent = userAgent.Substring(0, n);
                        }
                        if (n < 0)
                        {
                            n = userAgent.IndexOf("-");
                            if (n >= 0)
                            {
                                str = userAgent.Substring(n + 1);
                                userAgent = userAgent.Substring(0, n);
                            }
                        }
                    }
                    // When no delimiter was found at all, str is still null and this call throws.
                    // The catch then sets both versions to 0, and the agent is still reported as a
                    // spider.
                    n = str.IndexOf(";");
                    if (n >= 0)
                    {
                        str = str.Substring(0, n);
                    }
                    if (str != null)
                    {
                        // A version System.Version cannot parse also lands in the catch below.
                        Version version = new Version(str);
                        _majorEngineVersion = version.Major;
                        _minorEngineVersion = version.Minor;
                    }
                }
                catch (Exception)
                {
                    _majorEngineVersion = 0;
                    _minorEngineVersion = 0;
                }
                // Spiders get every client feature and client-side detection switched off. The
                // engine stays supported because _isSupportEngine is not touched here.
                _hasDHTMLSupport = false;
                _clientSideDetection = false;
                _hasCssSupport = false;
                _hasJsSupport = false;
                _hasGraphicSupport = false;
                _hasUnicodeSupport = false;
                // Receives only the name part, for example "curl".
                _spiderEngine = userAgent;
                _isSpider = true;
                return true;
            }
            else return false;
        }

        private bool _detectSpamAndVirus(string userAgent)
        {
            // Flags the agent as spam when it contains the single name below. A match zeroes the
            // versions and marks the engine unsupported, while the feature flags keep their
            // defaults.
            int i = userAgent.IndexOf("microsoft url control", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                _device = DEVICE_HTML;
                _majorEngineVersion = 0;
                _minorEngineVersion = 0;
                _isSupportEngine = false;
                _isVirusOrSpam = true;
                return true;
            }
            else return false;
        }
        private bool _detectDownloadAgent(string userAgent)
        {
            // Recognises three download-tool names case-insensitively. A match zeroes the versions
            // and marks the engine unsupported without changing the feature flags.
            int i = userAgent.IndexOf("download ninja", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("webcopier", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("wget", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                _device = DEVICE_HTML;
                _majorEngineVersion = 0;
                _minorEngineVersion = 0;
                _isSupportEngine = false;
                _isDownloadAgent = true;
                return true;
            }
            else return false;
        }
        private bool _detectVirusChecker(string userAgent)
        {
            // Recognises checker and script-library names. A match also sets _isSpider, but unlike
            // _detectSpider it leaves _spiderEngine null and does not change the feature flags or
            // _isSupportEngine.
            int i = userAgent.IndexOf("squidclamav_redirector", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("python-urllib", StringComparison.InvariantCultureIgnoreCase);
            if (i < 0) i = userAgent.IndexOf("pycurl", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                _device = DEVICE_HTML;
                _majorEngineVersion = 0;
                _minorEngineVersion = 0;
                _isVirusChecker = true;
                _isSpider = true;
                return true;
            }
            else return false;
        }


        /// <summary>
        /// Client can see Pdf documents
        /// </summary>
        /// <param name="userAgent"></param>
        /// <returns></returns>
        private bool _detectPdf(string userAgent)
        {
            // Any "pdf" substring makes the device pdf. JavaScript, graphics and Unicode stay on,
            // while DHTML, CSS and client-side detection are off.
            int i = userAgent.IndexOf("pdf", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                _device = DEVICE_PDF;
                _majorEngineVersion = 0;
                _minorEngineVersion = 0;
                _hasDHTMLSupport = false;
                _clientSideDetection = false;
                _hasCssSupport = false;
                _hasJsSupport = true;
                _hasGraphicSupport = true;
                _hasUnicodeSupport = true;
                return true;
            }
            else return false;
        }
        private bool _detectHtml(string userAgent)
        {
            // The same profile as the pdf fallback, but with device html.
            int i = userAgent.IndexOf("html", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                _device = DEVICE_HTML;
                _majorEngineVersion = 0;
                _minorEngineVersion = 0;
                _hasDHTMLSupport = false;
                _clientSideDetection = false;
                _hasCssSupport = false;
                _hasJsSupport = true;
                _hasGraphicSupport = true;
                _hasUnicodeSupport = true;
                return true;
            }
            else return false;
        }
        private bool _detectText(string userAgent)
        {
            // Plain-text profile: only Unicode stays on, and JavaScript and graphics are turned
            // off as well.
            int i = userAgent.IndexOf("text", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                _device = DEVICE_HTML;
                _majorEngineVersion = 0;
                _minorEngineVersion = 0;
                _hasDHTMLSupport = false;
                _clientSideDetection = false;
                _hasCssSupport = false;
                _hasJsSupport = false;
                _hasGraphicSupport = false;
                _hasUnicodeSupport = true;
                return true;
            }
            else return false;
        }

        #region Properties

        public string DeviceTypeKey
        {
            get
            {
                // Maps the stored device to a rendering category using CompareTo equality, so
                // Device must be non-null. Example: "desktop" and "pocketpc" give "form", while
                // "html" or any unlisted value gives "html".
                if (_device.CompareTo(DEVICE_DESKTOP) == 0)
                {
                    //IE for desktop App
                    return (DEVICE_CAT_FORM);
                }
                else if (_device.CompareTo(DEVICE_POCKETPC) == 0)
                {
                    //pocket pc for mobile devices
                    return (DEVICE_CAT_FORM);
                }
                else if (_device.CompareTo(DEVICE_PDF) == 0)
                {
                    return DeviceCaps.DEVICE_CAT_PDF;
                }
                else if (_device.CompareTo(DEVICE_SWF) == 0)
                {
                    return DeviceCaps.DEVICE_CAT_SWF;
                }
                else if (_device.CompareTo(DEVICE_EXCEL) == 0)
                {
                    return DeviceCaps.DEVICE_CAT_EXCEL;
                }
                else
                {
                    //other device, support only html
                    return DeviceCaps.DEVICE_CAT_HTML;
                }
            }
        }

        //setter for IE
        public bool IE
        {
            set
            {
                // Write-only. Changing the IE flag recomputes DHTML and CSS, which become true
                // from engine major 4 unless a navigator, Mozilla or Opera flag already decides
                // them.
                _isIEEngine = value;
                _updateState();
            }
        }

        /// <summary>
        /// Checks if client is an PC browser.
        /// </summary>
        /// <returns>true, if the current device is a PC browser</returns>
        public bool IsDesktop
        {
            get
            {
                // True only after an agent containing "winform" in any case, or after Device was
                // set to "desktop".
                return _device.CompareTo(DEVICE_DESKTOP) == 0;
            }
        }

        /// <summary>
        /// Checks if client is an pocket PC browser.
        /// </summary>
        /// <returns>true, if the  current device is a Pocket PC</returns>
        public bool IsPocketPC
        {
            get
            {
                // No parsing step produces pocketpc, so only the Device setter can make this true.
                return _device.CompareTo(DEVICE_POCKETPC) == 0;
            }
        }

        public bool HasJsSupport
        {
            get
            {
                // Defaults to true and is cleared by Links, Lynx, spider and text matches.
                return _hasJsSupport;
            }
        }

        /// <summary>
        /// Checks if client can use Unicode. If not (such as WML), 
        /// filters the output to only ASCII.
        /// </summary>
        /// <returns>true, if Unicode is supported</returns>
        public bool HasUnicodeSupport
        {
            get
            {
                return _hasUnicodeSupport;
            }
        }

        /// <summary>
        /// Checks if client can display pictures/graphics as with (X)HTML img tag.
        /// </summary>
        /// <returns>true, if graphics are supported</returns>
        public bool HasGraphicSupport
        {
            get
            {
                return _hasGraphicSupport;
            }
        }

        /// <summary>
        /// Checks if that navigator has enough functionalities
        /// </summary>
        /// <returns>true, if the current engine is robust</returns>
        public bool IsSupportEngine()
        {
            // A method rather than a property; it returns true unless the last parse cleared the
            // flag for one of the agent kinds listed at the field.
            return _isSupportEngine;
        }

        /// <summary>
        /// Checks if the given navigator is an UP
        /// </summary>
        /// <value></value>
        public bool IsUPEngine
        {
            get
            {
                return _isUPEngine;
            }
            set
            {
                // UP is not among the flags _updateState reads, so the recompute only restores the
                // DHTML and CSS values implied by the other engine flags.
                _isUPEngine = value;
                _updateState();
            }
        }
        /// <summary>
        /// Checks if the given navigator is an Lynx
        /// </summary>
        /// <value></value>
        public bool IsLynxEngine
        {
            get
            {
                return _isLynxEngine;
            }
        }
        /// <summary>
        /// Checks if the given navigator is an Links
        /// </summary>
        /// <value></value>
        public bool IsLinksEngine
        {
            get
            {
                return _isLinksEngine;
            }
        }

        /// <summary>
        /// Checks if the given navigator is an Standard Navigator
        /// </summary>
        /// <value></value>
        public bool IsNavigatorEngine
        {
            get
            {
                return _isNavigatorEngine;
            }
            set
            {
                // Setting true always turns DHTML and CSS on, since the navigator flag is the
                // first one _updateState checks.
                _isNavigatorEngine = value;
                _updateState();
            }
        }

        /// <summary>
        /// Checks if the given navigator uses the Mozilla engine
        /// </summary>
        /// <value></value>
        public bool IsMozillaEngine
        {
            get
            {
                return _isMozillaEngine;
            }
            set
            {
                // Setting true turns DHTML and CSS on; setting false leaves them to the remaining
                // engine flags.
                _isMozillaEngine = value;
                _updateState();
            }
        }
        /// <summary>
        /// Checks if the given navigator is an IE
        /// </summary>
        /// <value></value>
        public bool IsIEEngine
        {
            get
            {
                return _isIEEngine;
            }
        }
        /// <summary>
        /// Checks if the given navigator is an Mozilla
        /// </summary>
        /// <value></value>
        public bool IsMozillaNavigator
        {
            get
            {
                // True for Mozilla/5 agents without a "Firefox/" token.
                return _isMozillaNavigator;
            }
        }

        /// <summary>
        /// Checks if the given navigator is an Firefox
        /// </summary>
        /// <value></value>
        public bool IsFirefoxNavigator
        {
            get
            {
                return _isFirefoxNavigator;
            }
        }

        ///<summary>
        /// Checks if client supports the DHTML layout.
        ///</summary>
        ///<returns>true, if DHTML supported</returns>
        public bool SupportsDHTML
        {
            get
            {
                return _hasDHTMLSupport;
            }
            set
            {
                // Unlike the engine setters, this does not call _updateState, and the next call to
                // it (from a load or any engine or version setter) overwrites the value.
                _hasDHTMLSupport = value;
            }
        }
        /// <summary>
        /// Checks if client supports CSS.
        /// </summary>
        /// <returns>true, if CSS supported</returns>
        public bool SupportsCSS
        {
            get
            {
                return _hasCssSupport;
            }
            set
            {
                // The same field as ClientsSupportsCSS, and like SupportsDHTML it is overwritten
                // by the next _updateState.
                _hasCssSupport = value;
            }
        }

        /// <summary>
        /// Can we trust what was read for thi client
        /// If false, then user agent cannot be sued to detect capabilities
        /// </summary>
        public bool ClientSideDetection
        {
            get
            {
                return _clientSideDetection;
            }
            set
            {
                // After LoadCapabilities with a non-empty agent this is false until it is set
                // here.
                _clientSideDetection = value;
            }
        }

        /// <summary>
        /// Checks if client supports CSS.
        /// </summary>
        /// <returns>true, if CSS supported</returns>
        public bool ClientsSupportsCSS
        {
            get
            {
                return _hasCssSupport;
            }
            set
            {
                // An alias of SupportsCSS that reads and writes the same field.
                _hasCssSupport = value;
            }
        }

        /// <summary>
        /// Returns the device string from the device agent string.
        /// </summary>
        /// <returns>Device</returns>
        public string Device
        {
            get
            {
                return _device;
            }
            set
            {
                // Setting the device does not re-run any detection; DeviceTypeKey, IsDesktop,
                // IsPocketPC and IsDevice simply read the new value and require it to be non-null.
                _device = value;
            }
        }

        /// <summary>
        /// Checks if the device is the requested device.
        ///
        /// This just does a simple string equals() for two devices. If the
        /// device parameter is DeviceCaps.DEVICE_ALL, returns true.
        /// </summary>
        /// <param name="device">Device to check</param>
        /// <returns>true, if device</returns>
        public bool IsDevice(string device)
        {
            // DEVICE_ALL matches any device; otherwise the stored device must equal the argument.
            // Example: with device "pdf", IsDevice("all") and IsDevice("pdf") are true and
            // IsDevice("html") is false.
            return ((device.CompareTo(DEVICE_ALL) == 0) || (_device.CompareTo(device) == 0));
        }

        public string SpiderEngine
        {
            get
            {
                // Null unless the last agent matched _detectSpider.
                return _spiderEngine;
            }
        }

        public string ShortEngine
        {
            get
            {
                // "UK" after a failed parse; null for bots, tools and the layout fallbacks.
                return _shortEngine;
            }
        }

        public string Engine
        {
            get
            {
                // Null for Links, Lynx, bots, tools and the layout fallbacks, since their
                // detectors set no long engine name.
                return _engine;
            }
        }

        public string ShortSoftware {
            get
            {
                return _shortSoftware;
            }
        }
        ///<summary>
        /// Returns the software string from the software agent string.
        ///</summary>
        ///<returns>software</returns>
        public string Software
        {
            get
            {
                // Null for IE below 5, for Links and Lynx, and for every non-browser match.
                return _software;
            }
            set
            {
                // Setting it affects only IsSoftware and DeviceSoftware; no flags are recomputed.
                _software = value;
            }
        }
        /// <summary>
        /// Gets device software
        /// </summary>
        public string DeviceSoftware
        {
            get
            {
                // Joins device and software with ';', for example "html;ie6". When the software is
                // null the result ends with the separator, as in "html;".
                return _device + ";" + _software;
            }
        }

        ///<summary>
        /// Checks if the software is the requested software.
        ///
        /// This just does a partial Startwith() for two softwares. 
        /// (for example : it will be true for firefox with mozilla as software)
        ///</summary>
        ///<param name="software">Software to check</param>
        ///<returns>true, if software</returns>
        public bool IsSoftware(string software)
        {
            // Prefix match on the stored software name: IsSoftware("ie") is true for ie5, ie55 and
            // ie6, and IsSoftware("ie5") is true for both ie5 and ie55. A null stored name gives
            // false.
            return (this._software != null && this._software.StartsWith(software));
        }

        /// <summary>
        /// Gets major version of the navigator engine
        /// </summary>
        public int MajorEngineVersion
        {
            get
            {
                return _majorEngineVersion;
            }
            set
            {
                // Changing the engine version recomputes DHTML and CSS; for an agent whose only
                // engine flag is IE, setting 3 turns both off and setting 4 or more turns them on.
                _majorEngineVersion = value;
                _updateState();
            }
        }

        /// <summary>
        /// Gets minor version of the navigator engine
        /// </summary>
        public int MinorEngineVersion
        {
            get
            {
                return _minorEngineVersion;
            }
            set
            {
                _minorEngineVersion = value;
                _updateState();
            }
        }
        /// <summary>
        /// Gets major version of the navigator software
        /// </summary>
        public int MajorSoftwareVersion
        {
            get
            {
                return _majorNavigatorVersion;
            }
            set
            {
                // Recomputes DHTML and CSS even though _updateState does not read navigator
                // versions, so only values set by hand through the DHTML and CSS setters are
                // affected.
                _majorNavigatorVersion = value;
                _updateState();
            }
        }

        /// <summary>
        /// Gets minor version of the navigator software
        /// </summary>
        public int MinorSoftwareVersion
        {
            get
            {
                return _minorNavigatorVersion;
            }
            set
            {
                _minorNavigatorVersion = value;
                _updateState();
            }
        }

        /// <summary>
        /// Checks if the navigator is a spider
        /// </summary>
        /// <value></value>
        public bool IsSpider
        {
            get
            {
                // True for both spiders and virus checkers; IsVirusChecker tells them apart.
                return _isSpider;
            }
        }
        /// <summary>
        /// Checks if the navigator is a virus or spam
        /// </summary>
        /// <value></value>
        public bool IsVirusOrSpam
        {
            get
            {
                return _isVirusOrSpam;
            }
        }
        /// <summary>
        /// Checks if the navigator is a download agent
        /// </summary>
        /// <value></value>
        public bool IsDownloadAgent
        {
            get
            {
                return _isDownloadAgent;
            }
        }
        /// <summary>
        /// Checks if the navigator is a virus checker
        /// </summary>
        /// <value></value>
        public bool IsVirusChecker
        {
            get
            {
                return _isVirusChecker;
            }
        }
        /// <summary>
        /// PNG support
        /// </summary>
        public bool HasPngSupport
        {
            get
            {
                // Never changed after _setDefaults, so it is always true.
                return _hasPngSupport;
            }
        }
        /// <summary>
        /// Ajax support
        /// </summary>
        public bool HasAjaxSupport
        {
            get
            {
                // True only for IE 6 or above and for every Mozilla/5 agent.
                return _hasAjaxSupport;
            }
        }
        /// <summary>
        /// Navigator brand (IE, Mozilla, Opera...)
        /// </summary>
        public string NavigatorBrand
        {
            get
            {
                // Null for a null or empty agent; otherwise it is filled by
                // _loadCapabilitiesOldVersion, with "Other" when no brand could be read.
                return _navigatorBrand;
            }
        }
        /// <summary>
        /// User Agent
        /// </summary>
        public string UserAgent
        {
            get
            {
                // The raw agent of the last load, or "<empty>" after a failure caught at the outer
                // level of LoadCapabilities.
                return _userAgent;
            }
        }
        /// <summary>
        /// Navigator version
        /// </summary>
        public string NavigatorVersion
        {
            get
            {
                return _navigatorVersion;
            }
        }
        /// <summary>
        /// OS
        /// </summary>
        public string OperatingSystemName
        {
            get
            {
                // A normalised OS name such as "Windows 98", "Linux" or "Android", or "Other" when
                // it is not recognised.
                return _osName;
            }
        }
        #endregion

        /// <summary>
        /// ToString override - returns a textual representation of this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Returns an empty string when no device is set; otherwise it builds a multi-line dump
            // of the parse result, which also evaluates DeviceTypeKey.
            if (_device == null)
                return sb.ToString();
            sb.Append("load Device Capabilities:\n");
            sb.Append("=========================\n");
            sb.Append("\n");
            sb.Append("user agent string is: >" + _userAgent + "<\n");
            sb.Append("\n");
            sb.Append("\n");
            sb.Append(_device.ToString() + "\n");
            sb.Append("result is:\n");
            sb.Append("Rendering Engine:\n");
            sb.Append("   OS             : " + _osName + "\n");
            sb.Append("   IsSupport      : " + _isSupportEngine + "\n");
            sb.Append("   IsVirusOrSpam  : " + _isVirusOrSpam + "\n");
            sb.Append("   IsSpider       : " + _isSpider + "\n");
            sb.Append("   IsDownloadAgent: " + _isDownloadAgent + "\n");
            sb.Append("   IsVirusCheck   : " + _isVirusChecker + "\n");
            sb.Append("   Opera          : " + _isOperaEngine + "\n");
            sb.Append("   IE             : " + _isIEEngine + "\n");
            sb.Append("   NS4            : " + _isNavigatorEngine + "\n");
            sb.Append("   MOZILLA        : " + _isMozillaEngine + "\n");
            sb.Append("   UP             : " + _isUPEngine + "\n");
            sb.Append("   major          : " + _majorEngineVersion + "\n");
            sb.Append("   minor          : " + _minorEngineVersion + "\n");
            sb.Append("\n");
            sb.Append("Navigator Brend:\n");
            sb.Append("   FireFox        : " + _isFirefoxNavigator + "\n");
            sb.Append("   Mozilla        : " + _isMozillaNavigator + "\n");
            sb.Append("   major          : " + _majorNavigatorVersion + "\n");
            sb.Append("   minor          : " + _minorNavigatorVersion + "\n");
            sb.Append("   software       : " + _software + "\n");
            sb.Append("\n");
            sb.Append("Navigator Type:\n");
            sb.Append("   deviceTypeKey  : " + DeviceTypeKey + "\n");
            sb.Append("\tdevice        : " + _device + "\n");
            sb.Append("\n");
            sb.Append("\n");
            sb.Append("\tDHTML         : " + _hasDHTMLSupport + "\n");
            sb.Append("\tclientSide    : " + _clientSideDetection + "\n");
            sb.Append("\tCSS           : " + _hasCssSupport + "\n");
            sb.Append("\n");
            return sb.ToString();
        }

        // Zone for Old Device implementation

        private void _loadCapabilitiesOldVersion(string userAgent)
        {
            // Builds the descriptive brand, version and OS strings from _userAgent; the parameter
            // itself is not read. A brand already set means this load was handled, so the method
            // returns at once.
            if (_navigatorBrand != null)
                return;

            if (_userAgent == null || _userAgent.Length == 0)
            {
                _userAgent = "<empty>";
                _navigatorBrand = "Other";
                _navigatorVersion = "Unknown";
                _osName = "Other";
                return;
            }

            // Only the text between the first '(' and the last ')' is split on ';' into tokens;
            // without such a pair the token source is empty. Example: "Mozilla/4.0 (compatible;
            // MSIE 6.0; Windows NT 5.1)" yields the parts compatible, MSIE 6.0 and Windows NT 5.1,
            // which are trimmed where they are read.
            int indexOfParenthesis = _userAgent.IndexOf("(");
            int lastIndexOfParenthesis = _userAgent.LastIndexOf(")");
            string innerParenthesis = (indexOfParenthesis >= 0 && lastIndexOfParenthesis > indexOfParenthesis)
                    ? _userAgent.Substring(indexOfParenthesis + 1, lastIndexOfParenthesis - indexOfParenthesis - 1) : "";
            VallaraTokenizer tokens = new VallaraTokenizer(innerParenthesis, ";");

            if (_userAgent.StartsWith("Mozilla/"))
            {
                int index;
                int firstSpaceIndex;
                // The Netscape marker counts only when it sits after the last ')'. Its version is
                // the text after the next '/' up to the following space, or to the end of the
                // agent.
                if ((index = _userAgent.IndexOf("Netscape")) > lastIndexOfParenthesis)
                {
                    _navigatorBrand = "Netscape Navigator";
                    if ((firstSpaceIndex = _userAgent.IndexOf('/', index + 8)) > 0)
                    {
                        int secondSpaceIndex = _userAgent.IndexOf(' ', firstSpaceIndex);
                        _navigatorVersion = (secondSpaceIndex > 0)
                            ? _userAgent.Substring(firstSpaceIndex + 1, secondSpaceIndex - firstSpaceIndex - 1)
                            : _userAgent.Substring(firstSpaceIndex + 1);
                    }
                    _osName = _dectectOS(tokens);
                }
                else
                {
                    string s;
                    // Only the first token decides the brand, and a leading "compatible" token is
                    // skipped in favour of the next one. Each recognised prefix cuts the version
                    // to at most three characters, so "MSIE 10.0" gives "10.".
                    if (tokens.MoveNext())
                    {
                        s = tokens.CurrentToken.Trim();
                        if (s.Equals("compatible"))
                            if (tokens.MoveNext())
                                s = tokens.CurrentToken.Trim();

                        if (s.StartsWith("MSIE "))
                        {
                            _navigatorBrand = "Microsoft Internet Explorer";

                            _navigatorVersion = s.Substring(5);
                            if (_navigatorVersion.Length > 3)
                                _navigatorVersion = _navigatorVersion.Substring(0, 3);

                            // _dectectOS continues from the brand token through the remaining
                            // tokens, so with the example above the OS becomes "Windows NT 5.1".
                            _osName = _dectectOS(tokens);
                        }
                        else if (s.StartsWith("Konqueror/"))
                        {
                            _navigatorBrand = "Konqueror";

                            _navigatorVersion = s.Substring(10);
                            if (_navigatorVersion.Length > 3)
                                _navigatorVersion = _navigatorVersion.Substring(0, 3);

                            _osName = _dectectOS(tokens);
                        }
                        else if (s.StartsWith("Lotus-Notes/"))
                        {
                            _navigatorBrand = "Konqueror";

                            _navigatorVersion = s.Substring(12);
                            if (_navigatorVersion.Length > 3)
                                _navigatorVersion = _navigatorVersion.Substring(0, 3);

                            _osName = _dectectOS(tokens);
                        }
                        else if (s.StartsWith("HotJava "))
                        {
                            _navigatorBrand = "HotJava";

                            _navigatorVersion = s.Substring(8);
                            if (_navigatorVersion.Length > 3)
                                _navigatorVersion = _navigatorVersion.Substring(0, 3);

                            _osName = _dectectOS(tokens);
                        }
                        //Safari is webkit based.
                        //we need webkit version, not that accessed from UA(i.e. 60)
                        else if (s.StartsWith("AppleWebKit/60")) //<6.0 is opensource based
                        {
                            // A first token starting with "AppleWebKit/60" gets a fixed brand,
                            // version and OS without the other tokens being read.
                            _navigatorBrand = "Safari";
                            _navigatorVersion = "60";
                            _osName = "Macintosh PowerPC";
                        }
                        else
                        {
                            _navigatorBrand = "Mozilla";

                            // Generic Mozilla branch: the version starts after "rv:" and ends at
                            // the nearest space, ')' or ';' after it. Example: "rv:109.0)
                            // Firefox/115.0" gives "109.0".
                            index = _userAgent.IndexOf("rv:");
                            if (index >= 0)
                            {
                                int max = Int32.MaxValue;
                                int position = -1;
                                //search next delim
                                position = _userAgent.IndexOf(' ', index + 1);
                                if (position >= 0 && position < max)
                                    max = position;
                                position = _userAgent.IndexOf(')', index + 1);
                                if (position >= 0 && position < max)
                                    max = position;
                                position = _userAgent.IndexOf(';', index + 1);
                                if (position >= 0 && position < max)
                                    max = position;
                                if (max >= 0)
                                {
                                    _navigatorVersion = _userAgent.Substring(index + 3, max - index - 3);
                                }
                            }
                            //old code
                            else
                            {
                                // Without "rv:", the version is first cut from position 8 to the
                                // first space and then replaced by the text after the first '/',
                                // both limited to three characters; for "Mozilla/4.7 [en] (X11; I;
                                // Linux)" both steps give "4.7".
                                firstSpaceIndex = _userAgent.IndexOf(' ');
                                if (firstSpaceIndex > 0)
                                {
                                    _navigatorVersion = _userAgent.Substring(8, firstSpaceIndex - 8);
                                    if (_navigatorVersion.Length > 3)
                                        _navigatorVersion = _navigatorVersion.Substring(0, 3);
                                }
                                firstSpaceIndex = _userAgent.IndexOf('/');
                                if (firstSpaceIndex > 0)
                                {
                                    _navigatorVersion = _userAgent.Substring(firstSpaceIndex + 1);
                                    if (_navigatorVersion.Length > 3)
                                        _navigatorVersion = _navigatorVersion.Substring(0, 3);
                                }
                            }
                            _osName = _dectectOS(tokens);
                        }
                    }
                    else
                    {
                        // An agent starting with "Mozilla/" that has no tokens still gets the
                        // brand, while version and OS are left to the placeholders below.
                        _navigatorBrand = "Mozilla";
                    }
                }
            }
            else if (_userAgent.StartsWith("Opera/"))
            {
                // The version is the text between the six-character "Opera/" prefix and the first
                // space, and the OS is the first token, taken as is and normalised below. Example:
                // "Opera/9.80 (Windows NT 6.1; U)" gives version "9.80" and OS "Windows NT 6.1".
                _navigatorBrand = "Opera";

                int firstSpaceIndex = _userAgent.IndexOf(' ');
                if (firstSpaceIndex > 0)
                    _navigatorVersion = _userAgent.Substring(6, firstSpaceIndex - 6);

                if (tokens.MoveNext())
                    _osName = tokens.CurrentToken;
            }

            // A missing brand or version records the agent once in the shared table, and the lock
            // keeps loads on different instances from writing the table at the same time. Agents
            // starting with neither "Mozilla/" nor "Opera/" always land here.
            if (_navigatorBrand == null || _navigatorVersion == null)
            {
                lock (_badUserAgents.SyncRoot)
                {
                    if (_badUserAgents[_userAgent] == null)
                    {
                        _badUserAgents[_userAgent] = _userAgent;
                    }
                }
            }

            // Blank values become placeholders, so all three strings are non-null from here on,
            // which the Trim below depends on.
            if (VallaraString.IsBlankOrEmpty(_navigatorBrand))
                _navigatorBrand = "Other";
            if (VallaraString.IsBlankOrEmpty(_navigatorVersion))
                _navigatorVersion = "Unknown";
            if (VallaraString.IsBlankOrEmpty(_osName))
                _osName = "Other";

            // OS names are normalised by prefix. A few short Windows forms are expanded, other
            // Windows names are kept as they are, and the listed families collapse to one name.
            // Example: "Linux i686" becomes "Linux", "Win98" becomes "Windows 98", and "Windows NT
            // 6.1" stays unchanged.
            _osName = _osName.Trim();
            if (_osName.StartsWith("Win"))
            {
                if (_osName.Equals("Win95"))
                    _osName = "Windows 95";
                else if (_osName.Equals("Win98"))
                    _osName = "Windows 98";
                else if (_osName.Equals("WinNT"))
                    _osName = "Windows NT";
                else if (_osName.Equals("WinNT4.0"))
                    _osName = "Windows NT 4.0";
                else if (_osName.Equals("Win 9x 4.90"))
                    _osName = "Windows 98";
                else if (_osName.Equals("Windows 2000"))
                    _osName = "Windows NT 5.0";
            }
            else if (_osName.StartsWith("Mac"))
                _osName = "Macintosh";
            else if (_osName.StartsWith("PPC"))
                _osName = "Macintosh PowerPC";
            else if (_osName.StartsWith("Linux"))
                _osName = "Linux";
            else if (_osName.StartsWith("AIX"))
                _osName = "AIX";
            else if (_osName.StartsWith("SunOS"))
                _osName = "SunOS";
            else if (_osName.StartsWith("FreeBSD"))
                _osName = "FreeBSD";
            else if (_osName.StartsWith("HP-UX"))
                _osName = "HP-UX";
            else if (_osName.StartsWith("BlackBerry"))
                _osName = "BlackBerry";
            else if (_osName.StartsWith("Android"))
                _osName = "Android";
            else if (_osName.StartsWith("Intel Mac OS X"))
                _osName = "Intel Mac OS X";
            else if (_osName.StartsWith("PLAYSTATION 3"))
                _osName = "PLAYSTATION 3";
            else if (_osName.StartsWith("iPad"))
                _osName = "iPad";
            else if (_osName.StartsWith("iPhone"))
                _osName = "iPhone";
            else if (!_osName.Equals("Other"))
            {
                // Any other OS name is replaced by "Other". It is logged only when the agent is
                // not yet in the table, so an agent already recorded above for a missing brand or
                // version is not logged again.
                lock (_badUserAgents.SyncRoot)
                {
                    if (_badUserAgents[_userAgent] == null)
                    {
                        _badUserAgents[_userAgent] = _userAgent;
                        VallaraLog.Info("UNKNOWN_OS", _userAgent);
                    }
                }
                _osName = "Other";
            }

        }
        private string _dectectOS(VallaraTokenizer tokens)
        {
            // Walks from the tokenizer's current token to the last one, skipping tokens that
            // _skipOSName rejects. The first accepted token becomes the OS if _osName is still
            // null. Later tokens replace it only to refine a Linux name with one containing
            // "Android", or a Macintosh name with one containing "Intel Mac OS X". Example: tokens
            // "Linux" and "Android 10" give "Android 10", which the caller normalises to
            // "Android".
            bool goAhead = false;
            while (!goAhead)
            {
                string currentToken = tokens.CurrentToken;
                // A null current token is passed over rather than trimmed, and the loop still
                // moves on.
                if (currentToken != null)
                {
                    currentToken = currentToken.Trim();
                    if (!this._skipOSName(currentToken))
                    {
                        if (_osName == null)
                            _osName = currentToken;
                        if ((_osName.StartsWith("Linux", StringComparison.InvariantCultureIgnoreCase)) &&
                            (currentToken.IndexOf("Android", StringComparison.InvariantCultureIgnoreCase) >= 0))
                            _osName = currentToken;
                        if ((_osName.StartsWith("Macintosh", StringComparison.InvariantCultureIgnoreCase)) &&
                            (currentToken.IndexOf("Intel Mac OS X", StringComparison.InvariantCultureIgnoreCase) >= 0))
                            _osName = currentToken;
                    }
                }
                // The loop ends only when the tokenizer has no further token, so every remaining
                // token is examined.
                if (!tokens.MoveNext())
                    goAhead = true;
            }
            return _osName;
        }

        private bool _skipOSName(string osName)
        {
            // Rejects tokens that cannot be an OS name, comparing by case-insensitive prefix: the
            // "compatible" marker, two MSIE versions, "rv:" versions, "x11", text beginning with
            // "http" or "+http", a list of bot names and a few other fixed prefixes. Example: for
            // "(X11; Linux x86_64; rv:109.0)" only "Linux x86_64" is accepted, which becomes
            // "Linux".
            osName = osName.Trim();
            if (osName.StartsWith("msn", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("aol", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("targetaol", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("compatible", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("msie 5.5", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("msie 6.0", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("infobot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("rv:", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("admin catalog", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("x11", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("+http", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                return true;
            //BOT
            else if (osName.StartsWith("acoonbot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("ahrefsbot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("baiduspider", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("blekkobot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("exabot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("ezooms", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("googlebot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("mj12bot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("openindexdeepspider", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("yandexbot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("bingbot", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (osName.StartsWith("scoutjet", StringComparison.InvariantCultureIgnoreCase))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Shared by every instance and locked through its SyncRoot. It holds each agent whose
        /// brand, version or OS could not be read, using the agent string as both key and value, so
        /// each agent is recorded only once.
        /// </summary>
        private static VallaraHashtable _badUserAgents = new VallaraHashtable();
    }
}
