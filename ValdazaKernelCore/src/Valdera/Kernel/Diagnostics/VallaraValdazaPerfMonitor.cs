/*
 * Static facade over one shared VallaraBasePerfMonitor that registers the engine's performance
 * counters and updates them by name. Initialize builds the monitor once, and only when
 * ValdazaEnvironment.MonitorPerformance is set. If that flag is off, Initialize was never called,
 * or registration failed, _perfMonitor stays null and every public method returns without doing
 * anything. Most increment methods update two counters with the same instance name: a cumulative
 * count and its per-second twin. The resource-lock and file-system counters take a null instance,
 * and the site and session counts act as gauges that can be set, reset or decremented.
 */
using System;
using Valdera.Kernel.Core;
using Sage.Common.Tools.Configuration;
using Valdaza.Kernel.Tools.Config;

namespace Valdera.Kernel.Diagnostics
{
    [PrinoraPerfMonitorAttribute]
    public sealed class VallaraValdazaPerfMonitor
    {
        /// <summary>
        /// The only shared state. Null means monitoring is disabled. It is assigned only in
        /// _registerCounters and set back to null there when registration fails.
        /// </summary>
        private static VallaraBasePerfMonitor          _perfMonitor = null;
        /// <summary>
        /// This is read once, when the type is initialized, so later configuration changes are not
        /// seen by this process. The value is forwarded unparsed to the monitor constructor.
        /// </summary>
        private static readonly string             CountersDomain = SctConfiguration.GetStringValue("Valdaza.Counters.Domains", "-VALDAZA.Compiler.Exp;VALDAZA");
        /// <summary>
        /// The category name and help text are passed to the monitor constructor together with the
        /// domain list.
        /// </summary>
        private const string                       _performanceCounterCategoryName = "Sage VALDAZA";
        private const string                       _performanceCounterCategoryHelp = "Performance counter to get information about VALDAZA";

        // Site memory management
        internal const string NumberOfSiteInMemory = "VALDAZA.NumberOfSiteInMemory";
        /// <summary>
        /// Registration and every update use these same constants. Any new name needs a matching
        /// Add call in _registerCounters.
        /// </summary>
        internal const string NumberOfSessionInMemory = "VALDAZA.NumberOfValdazaSession";

        // Counter management
        internal const string CompileExpCacheHit = "VALDAZA.Compiler.Exp.CompileExpCacheHit";
        /// <summary>
        /// The cumulative counters below each have a per-second twin further down, and both are
        /// bumped by the same Increment method.
        /// </summary>
        internal const string CompileExpCacheMiss = "VALDAZA.Compiler.Exp.CompileExpCacheMiss";
        internal const string CompileResource = "VALDAZA.Compiler.Resource.CompileResource";
        internal const string CompileElement = "VALDAZA.Compiler.Resource.CompileElement";
        internal const string CheckDynimage = "VALDAZA.Dynimage.CheckDynimage";
        internal const string CreateDynimage = "VALDAZA.Dynimage.CreateDynimage";

        /// <summary>
        /// These resource counters are updated with a null instance name and have no per-second
        /// twin.
        /// </summary>
        internal const string ResLockQueue = "VALDAZA.Resource.ResLockQueue";
        internal const string ResLockTotalCount = "VALDAZA.Resource.ResLockTotalCount";
        internal const string OnFileSystemChange = "VALDAZA.Resource.OnFileSystemChange";
        internal const string CheckState = "VALDAZA.Resource.CheckState";
        internal const string CheckStateChangeDetect = "VALDAZA.Resource.CheckStateChangeDetect";
        internal const string LoadXmlFile = "VALDAZA.FileSystem.LoadXmlFile";
        internal const string LoadTextFile = "VALDAZA.FileSystem.LoadTextFile";

        /// <summary>
        /// Each per-second counter is incremented immediately after its cumulative counterpart and
        /// receives the same instanceName.
        /// </summary>
        internal const string CompileExpCacheHitPerSecond = "VALDAZA.Compiler.Exp.CompileExpCacheHitPerSecond";
        internal const string CompileExpCacheMissPerSecond = "VALDAZA.Compiler.Exp.CompileExpCacheMissPerSecond";
        internal const string CompileResourcePerSecond = "VALDAZA.Compiler.Resource.CompileResourcePerSecond";
        internal const string CompileElementPerSecond = "VALDAZA.Compiler.Resource.CompileElementPerSecond";
        internal const string CheckDynimagePerSecond = "VALDAZA.Dynimage.CheckDynimagePerSecond";
        internal const string CreateDynimagePerSecond = "VALDAZA.Dynimage.CreateDynimagePerSecond";
        internal const string LoadXmlFilePerSecond = "VALDAZA.FileSystem.LoadXmlFilePerSecond";
        internal const string LoadTextFilePerSecond = "VALDAZA.FileSystem.LoadTextFilePerSecond";

        /// <summary>
        /// Holds the identifiers of process-timing counters. RenderProcess is the only one
        /// registered, and it is meant to be passed as counterName to EnterProcess and
        /// LeaveProcess.
        /// </summary>
        public sealed class ProcessId
        {
            public static readonly string RenderProcess = "VALDAZA.RenderProcess";            
        }
        
        /// <summary>
        /// Init du moniteur
        /// </summary>
        public static void Initialize()
        {
            #region Perf Optimization
        
            // When monitoring is off, no monitor is built, so all other methods stay no-ops for
            // the life of the process.
            if(!ValdazaEnvironment.MonitorPerformance) return;

            // Calling this again after success does nothing. After a failed registration
            // _perfMonitor is null again, so a later call retries the whole registration.
            if(_perfMonitor!=null) 
                return;
        
            #endregion Perf Optimization

            _registerCounters();
        }

        /// <summary>
        /// Initialise les compteurs
        /// </summary>
        private static void _registerCounters()
        {
            // Construction and every registration share one try block. An exception at any step
            // discards the whole monitor rather than only the failing counter.
            try
            {
                // The domain list comes from configuration, defaulting to "-VALDAZA.Compiler.Exp;VALDAZA";
                // it is handed to the monitor as given.
                _perfMonitor = new VallaraBasePerfMonitor(_performanceCounterCategoryName, _performanceCounterCategoryHelp, CountersDomain);
                
                // -- Site memory management
                _perfMonitor.AddCountPerformanceCounter(NumberOfSiteInMemory);
                // The site and session gauges are also the only counters reset at startup, further
                // down.
                _perfMonitor.AddCountPerformanceCounter(NumberOfSessionInMemory);

                // compteurs en int
                _perfMonitor.AddCountPerformanceCounter(CompileExpCacheHit);
                _perfMonitor.AddCountPerformanceCounter(CompileExpCacheMiss);
                _perfMonitor.AddCountPerformanceCounter(CompileResource);
                _perfMonitor.AddCountPerformanceCounter(CompileElement);
                _perfMonitor.AddCountPerformanceCounter(CheckDynimage);
                _perfMonitor.AddCountPerformanceCounter(CreateDynimage);
                _perfMonitor.AddCountPerformanceCounter(LoadXmlFile);
                _perfMonitor.AddCountPerformanceCounter(LoadTextFile);

                _perfMonitor.AddCountPerformanceCounter(ResLockQueue);
                _perfMonitor.AddCountPerformanceCounter(ResLockTotalCount);
                _perfMonitor.AddCountPerformanceCounter(OnFileSystemChange);
                _perfMonitor.AddCountPerformanceCounter(CheckState);
                _perfMonitor.AddCountPerformanceCounter(CheckStateChangeDetect);

                // compteur en par seconde
                // on declare a part en 2 instance pour des raison de optimisation de recherche counter par nom
                _perfMonitor.AddCountPerSecondPerformanceCounter(CompileExpCacheHitPerSecond);
                _perfMonitor.AddCountPerSecondPerformanceCounter(CompileExpCacheMissPerSecond);
                _perfMonitor.AddCountPerSecondPerformanceCounter(CompileResourcePerSecond);
                _perfMonitor.AddCountPerSecondPerformanceCounter(CompileElementPerSecond);
                _perfMonitor.AddCountPerSecondPerformanceCounter(CheckDynimagePerSecond);
                _perfMonitor.AddCountPerSecondPerformanceCounter(CreateDynimagePerSecond);
                _perfMonitor.AddCountPerSecondPerformanceCounter(LoadXmlFilePerSecond);
                _perfMonitor.AddCountPerSecondPerformanceCounter(LoadTextFilePerSecond);

                //temps de process
                _perfMonitor.AddProcessPerformanceCounter(VallaraValdazaPerfMonitor.ProcessId.RenderProcess);

                // All Add calls sit before this call and the resets after it. New counters belong
                // with the other Add calls above it.
                _perfMonitor.EndCounterDefinition();
                                        
                // These use the Reset overload without an instance name, so the gauges start from
                // a known value when the process registers its counters.
                _perfMonitor.Reset(NumberOfSiteInMemory);
                _perfMonitor.Reset(NumberOfSessionInMemory);
            }
            catch (Exception ex)
            {
                // The error is wrapped with a message and logged, not rethrown. A registration
                // failure therefore leaves monitoring off instead of failing the caller of
                // Initialize.
                VallaraLog.Exception(new VallaraException(ex, "can't initialize performance counter"));
                _perfMonitor = null;
            }
        }

        /// <summary>
        /// Réinitialise compteurs
        /// </summary>
        public static void ResetCounters(string instanceName)
        {
            // This delegates to ResetAllCounters for the given instance name only, and does
            // nothing when monitoring is disabled.
            if(_perfMonitor != null)
            {
                _perfMonitor.ResetAllCounters(instanceName);        
            }
        }

        /// <summary>
        /// Updates the cumulative hit count and its per-second rate for the same instance, so both
        /// series always move together.
        /// </summary>
        public static void IncrementCompileExpCacheHit(string instanceName)
        {
            if(_perfMonitor == null) return;

            _perfMonitor.IncrementCount(CompileExpCacheHit, instanceName);
            _perfMonitor.IncrementCount(CompileExpCacheHitPerSecond, instanceName);
        }

        /// <summary>
        /// Same two-counter pattern for cache misses.
        /// </summary>
        public static void IncrementCompileExpCacheMiss(string instanceName)
        {
            if(_perfMonitor == null) return;

            _perfMonitor.IncrementCount(CompileExpCacheMiss, instanceName);
            _perfMonitor.IncrementCount(CompileExpCacheMissPerSecond, instanceName);
        }

        public static void IncrementCompileElement(string instanceName)
        {
            if(_perfMonitor == null) return;

            _perfMonitor.IncrementCount(CompileElement, instanceName);
            _perfMonitor.IncrementCount(CompileElementPerSecond, instanceName);
        }

        /// <summary>
        /// Same two-counter pattern for compiled resources.
        /// </summary>
        public static void IncrementCompileResource(string instanceName)
        {
            if(_perfMonitor == null) return;

            _perfMonitor.IncrementCount(CompileResource, instanceName);
            _perfMonitor.IncrementCount(CompileResourcePerSecond, instanceName);
        }

        /// <summary>
        /// Same two-counter pattern for XML file loads.
        /// </summary>
        public static void IncrementLoadXmlFile(string instanceName)
        {
            if(_perfMonitor == null) return;

            _perfMonitor.IncrementCount(LoadXmlFile, instanceName);
            _perfMonitor.IncrementCount(LoadXmlFilePerSecond, instanceName);
        }

        public static void IncrementLoadTextFile(string instanceName)
        {
            if (_perfMonitor == null) return;

            _perfMonitor.IncrementCount(LoadTextFile, instanceName);
            _perfMonitor.IncrementCount(LoadTextFilePerSecond, instanceName);
        }

        public static void IncrementCheckDynimage(string instanceName)
        {
            if (_perfMonitor == null) return;

            _perfMonitor.IncrementCount(CheckDynimage, instanceName);
            _perfMonitor.IncrementCount(CheckDynimagePerSecond, instanceName);
        }

        /// <summary>
        /// Uses a null instance name. Every increment needs a matching DecrementResLockQueue call,
        /// or the value keeps rising.
        /// </summary>
        public static void IncrementResLockQueue()
        {
            if (_perfMonitor == null) return;
            _perfMonitor.IncrementCount(ResLockQueue, null);
        }

        public static void DecrementResLockQueue()
        {
            if (_perfMonitor == null) return;
            _perfMonitor.DecrementCount(ResLockQueue, null);
        }

        /// <summary>
        /// This counter also has a decrement method, so it behaves as an up/down value rather than
        /// a running total.
        /// </summary>
        public static void IncrementResLockTotalCount()
        {
            if (_perfMonitor == null) return;
            _perfMonitor.IncrementCount(ResLockTotalCount, null);
        }

        public static void DecrementResLockTotalCount()
        {
            if (_perfMonitor == null) return;
            _perfMonitor.DecrementCount(ResLockTotalCount, null);
        }

        /// <summary>
        /// This and the two CheckState methods only ever increment, with a null instance, and have
        /// no decrement or per-second twin.
        /// </summary>
        public static void IncrementOnFileSystemChange()
        {
            if (_perfMonitor == null) return;
            _perfMonitor.IncrementCount(OnFileSystemChange, null);
        }

        public static void IncrementCheckState()
        {
            if (_perfMonitor == null) return;
            _perfMonitor.IncrementCount(CheckState, null);
        }

        public static void IncrementCheckStateChangeDetect()
        {
            if (_perfMonitor == null) return;
            _perfMonitor.IncrementCount(CheckStateChangeDetect, null);
        }

        /// <summary>
        /// Same two-counter pattern for created dynimages.
        /// </summary>
        public static void IncrementCreateDynimage(string instanceName)
        {
            if (_perfMonitor == null) return;
            
            _perfMonitor.IncrementCount(CreateDynimage, instanceName);
            _perfMonitor.IncrementCount(CreateDynimagePerSecond, instanceName);
        }


        /// <summary>
        /// Initialize le compteur lié au nombre de site en mémoire
        /// le compteur est plus fiable que par incrémentation
        /// dans le cas ou les instances des condidiguration change.
        /// Si l'instance est supprimé.. les site associé restent en mémoire.
        /// </summary>
        /// <param name="count"></param>
        public static void SetSiteInMemoryCount(int count)
        {
            if (_perfMonitor == null) return;
            // This overwrites the current value instead of adjusting it. Later Increment and
            // Decrement calls then move from that value.
            _perfMonitor.SetRawValue(NumberOfSiteInMemory, count);
        }

        public static void IncrementSiteInMemoryCount()
        {
            if (_perfMonitor == null) return;
            // The site counter is updated through the overloads without an instance name, unlike
            // the session counter, whose increments and decrements pass one.
            _perfMonitor.IncrementCount(NumberOfSiteInMemory);
        }

        public static void ResetSessionInMemoryCount()
        {
            if (_perfMonitor == null) return;
            // This uses the overload without an instance name, the same one _registerCounters
            // uses, whereas this counter's increments and decrements pass an instance name.
            _perfMonitor.Reset(NumberOfSessionInMemory);
        }

        public static void IncrementSessionInMemoryCount(string instanceName)
        {
            if (_perfMonitor == null) return;
            _perfMonitor.IncrementCount(NumberOfSessionInMemory, instanceName);
        }

        public static void DecrementSiteInMemoryCount()
        {
            if(_perfMonitor == null) return;
            _perfMonitor.DecrementCount(NumberOfSiteInMemory);
        }

        public static void DecrementSessionInMemoryCount(string instanceName)
        {
            if (_perfMonitor == null) return;
            _perfMonitor.DecrementCount(NumberOfSessionInMemory, instanceName);
        }

        public static void EnterProcess( string counterName, string instanceName)
        {
            //La version de l'impersonation peut occasionner des problèmes de droits d'accès sur le compteur de var.
            //Ceci étant dit ce n'est pas une raison pour surestimer la fiabilité de ce compteur.
            //quoi que si le service win32 est impersoné avec le service VALDAZA
            if (_perfMonitor == null) return;
            // counterName is passed through without checking. ProcessId.RenderProcess is the only
            // process counter registered in _registerCounters.
            _perfMonitor.EnterProcess(counterName, instanceName);
        }

        public static void LeaveProcess( string counterName, string instanceName)
        {
            if (_perfMonitor == null) return;
            // Takes the same two arguments as EnterProcess, and the two calls are paired by
            // counterName and instanceName.
            _perfMonitor.LeaveProcess(counterName, instanceName);
        }
    }
}
