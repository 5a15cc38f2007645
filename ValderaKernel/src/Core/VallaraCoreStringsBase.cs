/*
 * Gives lazy, thread-safe access to one ResourceManager over the embedded resources named
 * Valdera.Kernel.Core.VallaraCoreStringsBase. It also exposes one static property per resource
 * key, and each property looks the string up on every read. The manager is created on first use,
 * under a lock taken on a sync object that is itself created lazily. Every lookup passes the
 * shared resourceCulture, which stays null until Culture is set. VallaraCoreStrings derives from
 * this class and formats several of these patterns with arguments.
 */
using System;
using System.Globalization;
using System.Resources;

namespace Valdera.Kernel.Core {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class VallaraCoreStringsBase {
        
        /// <summary>
        /// Null until the first read of ResourceManager. Once assigned it is never replaced, so
        /// every later lookup shares one manager and the resource sets it caches.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Shared by every thread that races to build resourceMan. It must be a single object for
        /// all of them, otherwise the lock in ResourceManager would exclude nothing.
        /// </summary>
        private static object internalSyncObject;
        
        /// <summary>
        /// Null by default. ResourceManager.GetString treats a null culture as the current thread's
        /// CurrentUICulture, so lookups follow each thread's UI culture until Culture is set.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal VallaraCoreStringsBase() {
        }
        
        /// <summary>An object that is used for syncronizations statements.</summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal static object InternalSyncObject {
            get {
                // We're using an Interlocked instead of a normal ReferenceEquals for thread safety.
                // Otherwise, theoretically, another thread could detect the same instance, as an instance is only written on first attempt to read and not at loading time.
                if (object.ReferenceEquals(VallaraCoreStringsBase.internalSyncObject, null)) {
                    object o = new System.Object();
                    // CompareExchange stores o only if the field is still null. When two threads
                    // get here together, one object wins and the other thread's o is dropped; both
                    // threads then return the winner on the next line.
                    System.Threading.Interlocked.CompareExchange(ref VallaraCoreStringsBase.internalSyncObject, o, null);
                } 
                return internalSyncObject;
            }
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                #pragma warning disable 0420
                // The unlocked check keeps the common path, after the first call, free of locking.
                // The second check inside the lock stops a thread that was waiting on the lock
                // from building a second manager.
                if (object.ReferenceEquals(VallaraCoreStringsBase.resourceMan, null)) {
                    System.Threading.Monitor.Enter(InternalSyncObject);
                    try {
                        if (object.ReferenceEquals(VallaraCoreStringsBase.resourceMan, null)) {
                            // The base name must match the name of the embedded resource in this
                            // assembly. A mismatch does not fail here; it surfaces at lookup time
                            // as MissingManifestResourceException from GetString.
                            System.Threading.Interlocked.Exchange(ref VallaraCoreStringsBase.resourceMan, new global::System.Resources.ResourceManager("Valdera.Kernel.Core.VallaraCoreStringsBase", typeof(VallaraCoreStringsBase).Assembly));
                        }
                    } finally {
                        // Exit sits in finally so the lock is released even if the ResourceManager
                        // constructor throws. In that case resourceMan stays null and the next
                        // read tries again.
                        System.Threading.Monitor.Exit(InternalSyncObject);
                    }
                }
                return resourceMan;
                #pragma warning restore 0420
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // The field is static, so setting it changes the language of every later lookup on
                // all threads, including the patterns VallaraCoreStrings formats. Setting it back
                // to null returns to each thread's CurrentUICulture.
                resourceCulture = value;
            }
        }
        
        internal static string DecimalSeparator {
            get {
                // Like every property below, this one reads the resource again on each access
                // instead of caching the string, so a change to Culture takes effect on the next
                // read. A key missing from the resource set returns null.
                return ResourceManager.GetString("DecimalSeparator", resourceCulture);
            }
        }
        
        internal static string FalseValue {
            get {
                return ResourceManager.GetString("FalseValue", resourceCulture);
            }
        }
        
        internal static string InvalidCase {
            get {
                return ResourceManager.GetString("InvalidCase", resourceCulture);
            }
        }
        
        internal static string InvalidLength {
            get {
                return ResourceManager.GetString("InvalidLength", resourceCulture);
            }
        }
        
        internal static string InvalidNumberFormat {
            get {
                return ResourceManager.GetString("InvalidNumberFormat", resourceCulture);
            }
        }
        
        internal static string InvalidPrecision {
            get {
                return ResourceManager.GetString("InvalidPrecision", resourceCulture);
            }
        }
        
        internal static string NoValue {
            get {
                return ResourceManager.GetString("NoValue", resourceCulture);
            }
        }
        
        internal static string NumberMustBeGreaterThanOrEqual {
            get {
                return ResourceManager.GetString("NumberMustBeGreaterThanOrEqual", resourceCulture);
            }
        }
        
        internal static string NumberMustBeLowerThanOrEqual {
            get {
                return ResourceManager.GetString("NumberMustBeLowerThanOrEqual", resourceCulture);
            }
        }
        
        internal static string SeverityEnumError {
            get {
                return ResourceManager.GetString("SeverityEnumError", resourceCulture);
            }
        }
        
        internal static string SeverityEnumInformation {
            get {
                return ResourceManager.GetString("SeverityEnumInformation", resourceCulture);
            }
        }
        
        internal static string SeverityEnumNone {
            get {
                return ResourceManager.GetString("SeverityEnumNone", resourceCulture);
            }
        }
        
        internal static string SeverityEnumWarning {
            get {
                return ResourceManager.GetString("SeverityEnumWarning", resourceCulture);
            }
        }
        
        internal static string StringIsNotClosed {
            get {
                return ResourceManager.GetString("StringIsNotClosed", resourceCulture);
            }
        }
        
        internal static string StringParsingError {
            get {
                return ResourceManager.GetString("StringParsingError", resourceCulture);
            }
        }
        
        internal static string ThousandsSeparator {
            get {
                return ResourceManager.GetString("ThousandsSeparator", resourceCulture);
            }
        }
        
        internal static string TrueValue {
            get {
                return ResourceManager.GetString("TrueValue", resourceCulture);
            }
        }
        
        internal static string VallaraExceptionClientSideMessage {
            get {
                return ResourceManager.GetString("VallaraExceptionClientSideMessage", resourceCulture);
            }
        }
        
        internal static string Unit {
            get {
                return ResourceManager.GetString("Unit", resourceCulture);
            }
        }
        
        internal static string VariantsDomainIsNotNullable {
            get {
                return ResourceManager.GetString("VariantsDomainIsNotNullable", resourceCulture);
            }
        }
        
        internal static string VariantsDomainTypeMismatch {
            get {
                return ResourceManager.GetString("VariantsDomainTypeMismatch", resourceCulture);
            }
        }
        
        internal static string VariantsUseNullableProperty {
            get {
                return ResourceManager.GetString("VariantsUseNullableProperty", resourceCulture);
            }
        }
        
        internal static string YesValue {
            get {
                return ResourceManager.GetString("YesValue", resourceCulture);
            }
        }
    }
}
