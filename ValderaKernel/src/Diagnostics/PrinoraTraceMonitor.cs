using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;



using Valdera.Kernel.Core;

namespace Valdera.Kernel.Diagnostics
{
    /// <summary>
    /// based on a singe thread
    /// </summary>
    public class PrinoraTraceMonitor
    {               
        /// <summary>
        /// Default unique section for the monitor
        /// Rien à voir avec la gestion d'un thread; on peut avoir en même temps et en parallèle plusieurs PrinoraTraceMonitor
        /// pour gérer chaque un parallèlisme différent.
        /// </summary>
        public static readonly string DEFAULT_SECTION = "Default";

        /// <summary>
        /// Récupéré dynamiquement en fonction du ThreadId, de facture à avoir un monitor def différent en fonction du traite-
        ///     ment parallèle en cours (activité de référence).
        /// </summary>
        private static Dictionary<long, PrinoraTraceMonitor> _traceMonitor = new Dictionary<long, PrinoraTraceMonitor>();
        /// <summary>
        /// Shared by every thread's monitor; a non-empty value keeps only sections whose category
        /// is a substring of it, checked with IndexOf.
        /// </summary>
        private static string _filtre;  
        /// <summary>
        /// Static, so enabling or disabling applies to all threads at once, even though each thread
        /// owns its own call tree.
        /// </summary>
        private static bool _isEnable = false;      
        /// <summary>
        /// Le cas échéant, on consolide les monitorInfo (et donc nbrCall)
        ///     Au lieu de créer un noeud différent pour deux appels à la méthode appelant, on incrémente le compteur du 
        ///     noeud associé à la méthode.
        ///     Cela revient en quelque sorte à créer un graph d'appel opur évaluer en une fois les éventuels problème de perfo.
        ///         
        /// </summary>
        private bool _consolidate;

        /// <summary>
        /// Trace de niveau courant
        /// </summary>
        private int _currentLevel = 0;

        /// <summary>
        /// Trace de niveau max, permet de correctement verticaliser les logs
        /// </summary>
        private int _maxLevel = 0;

        /// <summary>
        /// La trace de sectionName du nodeLevel courant
        /// </summary>
        private PrinoraTraceMonitorInfo _traceCurrentNode = null;

        /// <summary>
        /// Les nodes root des sections, un par section de premier niveau.
        /// </summary>
        private List<PrinoraTraceMonitorInfo> _traceRootNodes = new List<PrinoraTraceMonitorInfo>();

        /// <summary>
        /// Noeuds courants des sections appelantes, restaurés à chaque sortie de section.
        /// </summary>
        private Stack<PrinoraTraceMonitorInfo> _callerStack = new Stack<PrinoraTraceMonitorInfo>();


        /// <summary>
        /// Output pour la trace. 
        /// </summary>
        private Dictionary<Type, PrinoraTraceOutput> _output = new Dictionary<Type, PrinoraTraceOutput>();

        /// <summary>
        /// Table des monitorInfo par sectionId
        /// </summary>
        private Dictionary<string, PrinoraTraceMonitorInfo> _traceMonitorInfo = new Dictionary<string, PrinoraTraceMonitorInfo>();

        /// <summary>
        /// Private so that instances are only created per thread through TraceMonitor.
        /// </summary>
        private PrinoraTraceMonitor()
        {
        }

        /// <summary>
        /// Start new section for trace
        /// default ne pas calculer memoryComptor sauf demande contraire 
        /// </summary>
        public static void EnterSection(string sectionCategory, string sectionName, object[] sectionArgs)
        {
            EnterSection(sectionCategory, sectionName, sectionArgs, false);
        }
        /// <summary>
        /// Start new section for trace
        /// </summary>
        public static void EnterSection(string sectionCategory, string sectionName, object[] sectionArgs, bool useMemory)
        {
            // Checked before the filter and before fetching the monitor, so a disabled trace never
            // creates a per-thread monitor.
            if (!_isEnable) return;
            // LeaveSection applies the same test; a category kept on entry but dropped on leave
            // would leave the tree unbalanced.
            if (!string.IsNullOrEmpty(_filtre) && _filtre.IndexOf(sectionCategory) < 0) return;

            PrinoraTraceMonitor monitor = TraceMonitor;            
            // Category and name are joined with a dot, so "A.B"+"C" and "A"+"B.C" share one key
            // and can merge under consolidation.
            string sectionId = sectionCategory + "." + sectionName;
            monitor._currentLevel++;
            if (monitor._currentLevel > monitor._maxLevel)
                monitor._maxLevel = monitor._currentLevel;

            PrinoraTraceMonitorInfo node;
            // With consolidation off, a repeated sectionId overwrites the table entry, but the
            // earlier node stays reachable through its parent's children.
            if (monitor._traceMonitorInfo.ContainsKey(sectionId) && monitor._consolidate)
            {
                // A reused node keeps its first parent and level even if this call comes from
                // elsewhere; only its call count grows.
                node = monitor._traceMonitorInfo[sectionId];
            }
            else
            {
                node = new PrinoraTraceMonitorInfo(monitor._currentLevel, sectionCategory, sectionName, sectionArgs);
                monitor._traceMonitorInfo[sectionId] = node;

                node.ParentNode = monitor._traceCurrentNode ;

                // A section entered with no current node has no parent and is flushed as one of
                // the roots.
                if (node.ParentNode != null) node.ParentNode.AddChild(node);
            }

            node.IncrementCallCount();
            monitor._callerStack.Push(monitor._traceCurrentNode);
            monitor._traceCurrentNode = node;
            // Every top-level section becomes a root on its first call; Flush writes them in turn.
            if (node.ParentNode == null && node.NbCall == 1)
                monitor._traceRootNodes.Add(node);


            // Memory is only sampled on entry when asked, while LeaveSection always records end
            // memory.
            if (useMemory) node.RecordStartMemory();
            node.StartTimer();
        }

        /// <summary>
        /// Leave current trace section
        /// </summary>
        public static void LeaveSection(string sectionCategory, object sectionResult)
        {
            if (!_isEnable) return;
            if (!string.IsNullOrEmpty(_filtre) && _filtre.IndexOf(sectionCategory) < 0) return;

            PrinoraTraceMonitor monitor = TraceMonitor;
            // The level drops before the empty check, so an unmatched leave still decrements it
            // before throwing.
            monitor._currentLevel--;
            if (monitor._traceCurrentNode == null)
                throw new VallaraException("PrinoraTraceMonitorInfo stack is empty !!");

            PrinoraTraceMonitorInfo node = monitor._traceCurrentNode;

            // The node left is always the current one; sectionCategory is only used for filtering,
            // not to match the entered section.
            node.StopTimer();
            node.RecordEndMemory();
            monitor._traceCurrentNode = monitor._callerStack.Count > 0 ? monitor._callerStack.Pop() : node.ParentNode;

            // Under consolidation the last call's result overwrites earlier ones.
            node.SectionResult = sectionResult;
        }

        public static void Flush()
        {
            PrinoraTraceMonitor monitor = PrinoraTraceMonitor.TraceMonitor;
            // Writes before clearing so outputs still see the tree; outputs and the consolidation
            // flag survive a flush.
            monitor._flush();
            monitor._traceMonitorInfo.Clear();
            monitor._callerStack.Clear();
            monitor._traceCurrentNode = null;
            monitor._traceRootNodes.Clear();
            // The current level is not reset, so flushing inside an open section leaves it
            // nonzero.
            monitor._maxLevel = 0;
        }

        private void _flush()
        {
            // Each output gets a full pass over the same tree: header, depth-first nodes, then its
            // own Flush.
            foreach (PrinoraTraceOutput output in _output.Values)
            {             
                output.WriteHeader(_maxLevel);
                foreach (PrinoraTraceMonitorInfo root in _traceRootNodes)
                    _flush(root, _maxLevel, output);
                output.Flush();
            }                  
        }

        /// <summary>
        /// Depth-first walk: Push and Pop bracket each node's children so an output can track
        /// nesting depth.
        /// </summary>
        private static void _flush(PrinoraTraceMonitorInfo monitorInfo, int maxLevel, PrinoraTraceOutput output)
        {
            output.FlushData(maxLevel, monitorInfo);            
            output.Push();
            foreach (PrinoraTraceMonitorInfo child in monitorInfo)
            {
                _flush(child, maxLevel, output);
            }
            output.Pop();
        }

        /// <summary>
        /// Return a monitor for the thread.
        /// If it doesn't currently exists for the threadId, so it's built.
        /// </summary>
        internal static PrinoraTraceMonitor TraceMonitor
        {
            get 
            {
                // le monitor est propre au thead courant, 
                PrinoraTraceMonitor monitor;

                // The lock guards only the shared thread table; the returned monitor itself is
                // used without locking.
                lock (_traceMonitor)
                {
                    monitor = null;

                    // retourne un monitor relatif à l'activité en cours.
                    // c'est important car on peut utiliser dans une même application
                    // des PrinoraTraceMonitor complétement différents.
                    // si pas d'activité synchrone traitement faonctionnel

                    if (_traceMonitor.ContainsKey(VallaraCurrentThread.ThreadId))
                    {
                        monitor = _traceMonitor[VallaraCurrentThread.ThreadId];
                    }
                    else
                    {
                        monitor = new PrinoraTraceMonitor();
                        _traceMonitor[VallaraCurrentThread.ThreadId] = monitor;
                    }

                    return monitor; 
                }
            }
        }


        /// <summary>
        /// Apporter uen valeur à cette propriété pour ne considérer que les traces
        /// de telle ou telle section.
        /// Mettre vide "" ou null si on ne veut aucun filtre.
        /// La formule appele la propriétqé seulement si besoin.
        /// </summary>
        public static string Filtre
        {
            set
            {
                _filtre = value;
            }
        }

        /// <summary>
        /// Activation ou désactivation du tracing.
        /// Attention il y a un contexte des threads; le cas échéant, il faut la 
        ///     propriété enable pour chaque thead lancé
        /// </summary>
        public static bool IsEnable
        {
            set 
            {
                PrinoraTraceMonitor._isEnable = value;
            }
        }


        /// <summary>
        /// Retourne l'instance de l'output monitor de type T
        /// il peut y avoir plusieurs PrinoraTraceOutput pour un monitor, 
        ///     par exemple trace localement dans un log et remonter les
        /// informations à une console de supervision;
        /// on crée une seule fois l'objet
        /// </summary>
        public static T GetOutputMonitor<T>() where T : PrinoraTraceOutput, new()
        {
            // Outputs are per thread, so enabling an output on one thread does not affect
            // another's flush.
            PrinoraTraceMonitor monitor = TraceMonitor;
            PrinoraTraceOutput tmp = null;
            if (monitor._output.ContainsKey(typeof(T)))
            {
                tmp = monitor._output[typeof(T)];
            }
            else
            {
                // Created once per type; later calls return the same instance until it is
                // disabled.
                tmp = new T();
                monitor._output[typeof(T)] = tmp;
            }
            return (T)tmp;
        }

        /// <summary>
        /// Enable l'output monitor de type T
        /// il peut y avoir plusieurs PrinoraTraceOutput pour un monitor, 
        ///     par exemple trace localement dans un log et remonter les
        /// informations à une console de supervision;
        /// </summary>
        public static void EnableOutputMonitor<T>() where T : PrinoraTraceOutput, new()
        {
            GetOutputMonitor<T>();
        }

        /// <summary>
        /// Disable l'output monitor de type T
        /// il peut y avoir plusieurs PrinoraTraceOutput pour un monitor, 
        ///     par exemple trace localement dans un log et remonter les
        /// informations à une console de supervision;
        /// </summary>
        public static void DisableOutputMonitor<T>() where T : PrinoraTraceOutput
        {
            PrinoraTraceMonitor monitor = TraceMonitor;
            if (monitor._output.ContainsKey(typeof(T)))
            {
                monitor._output.Remove(typeof(T));
            }
        }

        /// <summary>
        /// Active la consolidation des monitorInfo
        /// </summary>
        public static void EnableConsolidation()
        {
            // Per-thread setting, unlike IsEnable and Filtre which are global.
            PrinoraTraceMonitor.TraceMonitor._consolidate = true;
        }

        /// <summary>
        /// Désactive la consolidation des monitorInfo
        /// </summary>
        public static void DisableConsolidation()
        {
            PrinoraTraceMonitor.TraceMonitor._consolidate = false;
        }
    }
}
