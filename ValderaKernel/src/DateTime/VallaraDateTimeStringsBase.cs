namespace Valdera.Kernel.DateTime {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class VallaraDateTimeStringsBase {
        
        /// <summary>
        /// Lazily created resource manager for the date and time strings, shared by the class.
        /// </summary>
        private static global::System.Resources.ResourceManager _resourceManager;

        private static object _internalSyncObject;

        private static global::System.Globalization.CultureInfo _resourceCulture;
        
        internal VallaraDateTimeStringsBase() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Double-checked locking: the second check stops two threads that both saw null
                // from each creating a manager.
                if (object.ReferenceEquals(_resourceManager, null)) {
                    global::System.Threading.Monitor.Enter(InternalSyncObject);
                    try {
                        if (object.ReferenceEquals(_resourceManager, null)) {
                            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdera.Kernel.DateTime.VallaraDateTimeStringsBase", typeof(VallaraDateTimeStringsBase).Assembly);
                            global::System.Threading.Interlocked.Exchange(ref _resourceManager, temp);
                        }
                    }
                    finally {
                        global::System.Threading.Monitor.Exit(InternalSyncObject);
                    }
                }
                return _resourceManager;
            }
        }
        
        public static object InternalSyncObject {
            get {
                // CompareExchange keeps the first object published, so every thread locks on the
                // same one.
                if (object.ReferenceEquals(_internalSyncObject, null)) {
                    object o = new global::System.Object();
                    global::System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, o, null);
                }
                return _internalSyncObject;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                // Null means lookups follow the current thread's UI culture.
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to M/d/yyyy.
        /// </summary>
        internal static string DateEditFormat {
            get {
                return ResourceManager.GetString("DateEditFormat", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to D.
        /// </summary>
        public static string DateFormat {
            get {
                return ResourceManager.GetString("DateFormat", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M/d/yy.
        /// </summary>
        internal static string DateShortEditFormat {
            get {
                return ResourceManager.GetString("DateShortEditFormat", _resourceCulture);
            }
        }

        
        /// <summary>
        ///   Looks up a localized string similar to day.
        /// </summary>
        internal static string Day {
            get {
                return ResourceManager.GetString("Day", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to days.
        /// </summary>
        internal static string Days {
            get {
                return ResourceManager.GetString("Days", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid date format.
        /// </summary>
        internal static string InvalidDateFormat {
            get {
                return ResourceManager.GetString("InvalidDateFormat", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid date time format.
        /// </summary>
        internal static string InvalidDateTimeFormat {
            get {
                return ResourceManager.GetString("InvalidDateTimeFormat", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to month.
        /// </summary>
        internal static string Month {
            get {
                return ResourceManager.GetString("Month", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to months.
        /// </summary>
        internal static string Months {
            get {
                return ResourceManager.GetString("Months", _resourceCulture);
            }
        }

        
        /// <summary>
        ///   Looks up a localized string similar to D \à T\ (T)\.
        /// </summary>
        internal static string TimestampDayAtTime {
            get {
                return ResourceManager.GetString("TimestampDayAtTime", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to D \à T.
        /// </summary>
        internal static string TimestampDayAtTimeWithoutGmt {
            get {
                return ResourceManager.GetString("TimestampDayAtTimeWithoutGmt", _resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to M/d/yy h:mm.
        /// </summary>
        internal static string TimestampEditFormat {
            get {
                return ResourceManager.GetString("TimestampEditFormat", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to D \à T\ (T)\.
        /// </summary>
        internal static string TimestampFormat {
            get {
                return ResourceManager.GetString("TimestampFormat", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to D T.
        /// </summary>
        internal static string TimestampShortEditFormat {
            get {
                return ResourceManager.GetString("TimestampShortEditFormat", _resourceCulture);
            }
        }

        
        /// <summary>
        ///   Looks up a localized string similar to H.
        /// </summary>
        internal static string UnitHour {
            get {
                return ResourceManager.GetString("UnitHour", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to L.
        /// </summary>
        internal static string UnitMillisecond {
            get {
                return ResourceManager.GetString("UnitMillisecond", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M.
        /// </summary>
        internal static string UnitMinute {
            get {
                return ResourceManager.GetString("UnitMinute", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to S.
        /// </summary>
        internal static string UnitSecond {
            get {
                return ResourceManager.GetString("UnitSecond", _resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to week.
        /// </summary>
        internal static string Week {
            get {
                return ResourceManager.GetString("Week", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to weeks.
        /// </summary>
        internal static string Weeks {
            get {
                return ResourceManager.GetString("Weeks", _resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to y.
        /// </summary>
        internal static string Year {
            get {
                return ResourceManager.GetString("Year", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to years.
        /// </summary>
        internal static string Years {
            get {
                return ResourceManager.GetString("Years", _resourceCulture);
            }
        }
    }
}
