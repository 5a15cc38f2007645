/*
 * Defines a fixed set of named boolean switches for the framework, each built with its own field
 * name, a default value and a French description text. The static constructor hands every switch
 * to PrinoraFlagsHelper.AddFlags, so registration happens once per process, the first time the
 * class is touched. Field initializers run before the static constructor body, so each AddFlags
 * call receives an already constructed object rather than null. Callers can trigger this
 * registration early by calling the empty Init method.
 */
using Sage.Shared.Core;


namespace Valdera.Kernel.Core
{
   	/// <summary>
   	/// Being static, the class holds no instance state; the switches are reachable from outside
   	/// only through whatever PrinoraFlagsHelper exposes after registration.
   	/// </summary>
   	public static class PrinoraFrameworkFlags
    {
        /// <summary>
        /// The first argument comes from nameof, so renaming a field also changes the name the
        /// switch is registered under; the second argument is the default value; the third is the
        /// description text.
        /// </summary>
        static readonly PrinoraFlags NO_OPTIM_SORT = new PrinoraFlags(nameof(NO_OPTIM_SORT), false, "Optimisation des tris activé");                    

        static readonly PrinoraFlags BUGGY_SCHEMA = new PrinoraFlags(nameof(BUGGY_SCHEMA), false, "Préfixage correcte des tables pendant la lecture du schémas : actif");
        static readonly PrinoraFlags BULK_DELETE = new PrinoraFlags(nameof(BULK_DELETE), false, "Support des ordres SQL Delete en lots : inactif");
        static readonly PrinoraFlags CACHESESSION = new PrinoraFlags(nameof(CACHESESSION), false, "CACHESESSION : inactif");
        static readonly PrinoraFlags CLIENT_SINK = new PrinoraFlags(nameof(CLIENT_SINK), false, "Trace des appels proxys (CLIENT_SINK) : inactif");
        static readonly PrinoraFlags DEADLOCK = new PrinoraFlags(nameof(DEADLOCK), false, "Détection des deadlock : inactif");
        static readonly PrinoraFlags EXTRACHECKS = new PrinoraFlags(nameof(EXTRACHECKS), false, "Vérification étendue des colsRefs dans les indexMaps : Inactif");
        /// <summary>
        /// This is one of only two switches declared with a true default; every other field here
        /// passes false.
        /// </summary>
        static readonly PrinoraFlags DESIGNER = new PrinoraFlags(nameof(DESIGNER), true, "Mode Fabrikam Studio : Actif");
        static readonly PrinoraFlags FULL_LOGS = new PrinoraFlags(nameof(FULL_LOGS), false, "Log des changements de ClassTicks : inactifs");
        static readonly PrinoraFlags NOPATCH = new PrinoraFlags(nameof(NOPATCH), false, "Optimisation du patch du scope courant : inactif");
        static readonly PrinoraFlags NO_APPFABRIC = new PrinoraFlags(nameof(NO_APPFABRIC), false, "Code AppFabric : actif");
        static readonly PrinoraFlags NO_BATCHSQL = new PrinoraFlags(nameof(NO_BATCHSQL), false, "Commit SQL en lots : actif");
        static readonly PrinoraFlags NO_MARKERSQL = new PrinoraFlags(nameof(NO_MARKERSQL), false, "Marqueur en mode requête SQL : actif");
        static readonly PrinoraFlags NO_NEWDELETEQUERY_SUPPORT = new PrinoraFlags(nameof(NO_NEWDELETEQUERY_SUPPORT), false, "Support des supressions sur le queryContext : actif");
        static readonly PrinoraFlags NO_PAGINGWEBTOP = new PrinoraFlags(nameof(NO_PAGINGWEBTOP), false, "Optimisation des marqueurs pour la couche WebTop : actif");
        static readonly PrinoraFlags NO_QUARTZ = new PrinoraFlags(nameof(NO_QUARTZ), false, "Functionnalité quartz : actif");
        static readonly PrinoraFlags NO_REFACTORING_QUERYCACHE = new PrinoraFlags(nameof(NO_REFACTORING_QUERYCACHE), false, "Refactoring du QueryCache : actif");
        static readonly PrinoraFlags NO_SBFCONTEXT_REORG = new PrinoraFlags(nameof(NO_SBFCONTEXT_REORG), false, "?? : actif");
        static readonly PrinoraFlags OLDREMOTEKEY = new PrinoraFlags(nameof(OLDREMOTEKEY), false, "Anciennes clés de remoting proxy : inactif");
        static readonly PrinoraFlags OLD_COMPARE = new PrinoraFlags(nameof(OLD_COMPARE), false, "Anciens systèmes de comparaisons sur les VallaraCollections : inactifs");
        static readonly PrinoraFlags OLD_LOCKS = new PrinoraFlags(nameof(OLD_LOCKS), false, "Ancien système de lock : actifs");
        static readonly PrinoraFlags OLD_PARSER = new PrinoraFlags(nameof(OLD_PARSER), false, "Anciens système d'identification des navigateurs : inactif");
        static readonly PrinoraFlags OLD_PROXIES = new PrinoraFlags(nameof(OLD_PROXIES), false, "Compatibilité QueryContext & Proxy : actif");
        static readonly PrinoraFlags POSTSHARPKERNEL = new PrinoraFlags(nameof(POSTSHARPKERNEL), false, "Functionnalité Postsharp: Inactif");
        static readonly PrinoraFlags WithoutKernel = new PrinoraFlags(nameof(WithoutKernel), false, "WithoutKernel : Inactif");
       /// <summary>
       /// The second switch with a true default; DOTNET_35 and DOTNET_45 below default to false.
       /// </summary>
       static readonly PrinoraFlags DOTNET_20 = new PrinoraFlags(nameof(DOTNET_20), true, "Dotnet 2.0 : Actif");
        static readonly PrinoraFlags DOTNET_35 = new PrinoraFlags(nameof(DOTNET_35), false, "Dotnet 3.5 : Inactif");
        static readonly PrinoraFlags DOTNET_45 = new PrinoraFlags(nameof(DOTNET_45), false, "Dotnet 4.5 : Inactif");
        
        /// <summary>
        /// Runs once, before the first access to any static member such as Init. A field added
        /// above without a matching AddFlags call below is constructed but never registered.
        /// </summary>
        static PrinoraFrameworkFlags()
        {
            // The calls follow the alphabetical order of the names rather than declaration order;
            // for example, NO_OPTIM_SORT is declared first but registered between
            // NO_NEWDELETEQUERY_SUPPORT and NO_PAGINGWEBTOP.
            PrinoraFlagsHelper.AddFlags(BUGGY_SCHEMA);
            PrinoraFlagsHelper.AddFlags(BULK_DELETE);
            PrinoraFlagsHelper.AddFlags(CACHESESSION);
            PrinoraFlagsHelper.AddFlags(CLIENT_SINK);
            PrinoraFlagsHelper.AddFlags(DEADLOCK);
            PrinoraFlagsHelper.AddFlags(DESIGNER);           
            PrinoraFlagsHelper.AddFlags(DOTNET_20);
            PrinoraFlagsHelper.AddFlags(DOTNET_35);
            PrinoraFlagsHelper.AddFlags(DOTNET_45);
            PrinoraFlagsHelper.AddFlags(EXTRACHECKS);
            PrinoraFlagsHelper.AddFlags(FULL_LOGS);
            PrinoraFlagsHelper.AddFlags(NOPATCH);
            PrinoraFlagsHelper.AddFlags(NO_APPFABRIC);
            PrinoraFlagsHelper.AddFlags(NO_BATCHSQL);
            PrinoraFlagsHelper.AddFlags(NO_MARKERSQL);
            PrinoraFlagsHelper.AddFlags(NO_NEWDELETEQUERY_SUPPORT);
            PrinoraFlagsHelper.AddFlags(NO_OPTIM_SORT);           
            PrinoraFlagsHelper.AddFlags(NO_PAGINGWEBTOP);
            PrinoraFlagsHelper.AddFlags(NO_QUARTZ);
            PrinoraFlagsHelper.AddFlags(NO_REFACTORING_QUERYCACHE);
            PrinoraFlagsHelper.AddFlags(NO_SBFCONTEXT_REORG);
            PrinoraFlagsHelper.AddFlags(OLDREMOTEKEY);
            PrinoraFlagsHelper.AddFlags(OLD_COMPARE);
            PrinoraFlagsHelper.AddFlags(OLD_LOCKS);
            PrinoraFlagsHelper.AddFlags(OLD_PARSER);
            PrinoraFlagsHelper.AddFlags(OLD_PROXIES);
            PrinoraFlagsHelper.AddFlags(POSTSHARPKERNEL);
            // This is the last of 28 registration calls, matching the 28 fields declared above, so
            // each field is passed to AddFlags exactly once.
            PrinoraFlagsHelper.AddFlags(WithoutKernel);
        }
        
        // Ne rien faire, déclenche l'initialisation de la classe
        public static void Init() { }
    }
}
