/*
 * Keeps the registered file groups in an ordered list and resolves a group from a name and an
 * optional world name. Lookups match names ignoring case, prefer a group bound to the exact world
 * and otherwise fall back to a group with no world, which serves every world. A null name is
 * treated as the empty name that marks the default group, and an empty world name is treated as no
 * world. Add resolves the provider by name through the owning manager before building the group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.VFile
{
    #region GroupCollection
    public class PrinoraVFileGroupCollection : IEnumerable<PrinoraVFileGroup>
    {
        private PrinoraVFileManager _manager;
        private List<PrinoraVFileGroup> _fileGroups = new List<PrinoraVFileGroup>();

        internal PrinoraVFileGroupCollection(PrinoraVFileManager manager)
        {
            _manager = manager;
        }

        public PrinoraVFileGroup this[String name]
        {
            get
            {
                return this[name,null];
            }
        }

        public PrinoraVFileGroup this[String name, VallaraBaseWorld world]
        {
            get
            {
                // A null world searches only among groups registered with no world.
                int index = IndexOf(name, world == null ? null : world.Name);
                return index == -1 ? null : _fileGroups[index];
            }
        }

        public PrinoraVFileGroup this[int n]
        {
            get
            {
                return _fileGroups[n];
            }
        }

        public int Count
        {
            get { return _fileGroups.Count; }
        }

        public PrinoraVFileGroup GetDefault(VallaraBaseWorld world)
        {
            return this[null,world];
        }

        public PrinoraVFileGroup GetDefault()
        {
            return this[null,null];
        }

        public int IndexOf(String name)
        {
            return IndexOf(name, null);
        }

        public int IndexOf(String name, String worldName)
        {
            // Example: with groups (docs, no world) at 0 and (docs, W1) at 1, IndexOf("DOCS",
            // "W1") records 0 as the fallback and then returns 1 on the exact match;
            // IndexOf("docs", "W2") returns the fallback 0; an unknown name returns -1. When
            // several world-less groups share a name, the last one becomes the fallback.
            int i = -1;
            if (name == null) name = String.Empty;
            if (worldName == String.Empty) worldName = null; // world name with string.empty is not supported
            for (int j = 0; j < _fileGroups.Count; j++)
            {
                if (String.Equals(_fileGroups[j].Name, name, StringComparison.CurrentCultureIgnoreCase))
                {
                    // World names are compared case-sensitively here, while group names are not.
                    if (String.Equals(_fileGroups[j].WorldName, worldName)) return j; // perfect compare
                    if (_fileGroups[j].WorldName == null){ // group with no world specified (all world are included)
                        i = j;
                    }
                }
            }
        
            return i;
        }

        public PrinoraVFileGroup Add(string name, string providerName, string storageInfos, string worldName)
        {
            if (name == null) name = String.Empty;
            if (worldName == String.Empty) worldName = null;
            IPrinoraVFileProvider provider = _manager.GetProvider(providerName);
            // An unknown provider name aborts the add before the list changes.
            if (provider == null) throw new VallaraException("Error on config VFileManager : provider '" + providerName + "' not exist");
            PrinoraVFileGroup fg = new PrinoraVFileGroup(name, provider, storageInfos, worldName);
            int i = IndexOf(name, worldName);
            if (i != -1)
            {
                PrinoraVFileGroup initialFg = _fileGroups[i];
                // IndexOf may have returned a world-less fallback; that entry is replaced only if
                // the new group also has no world, otherwise the new group is appended beside it.
                if (String.Equals(initialFg.WorldName, fg.WorldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    _fileGroups[i] = fg;
                    return fg;
                }
            }
            _fileGroups.Add(fg);
            return fg;
        }

        public PrinoraVFileGroup Add(string name, string providerName, string storageInfos)
        {
            return Add(name, providerName, storageInfos, null);
        }

        public PrinoraVFileGroup AddDefault(string providerName, string storageInfos)
        {
            return Add(string.Empty, providerName, storageInfos, null);
        }

        public PrinoraVFileGroup AddDefault(string providerName, string storageInfos, string worldName)
        {
            return Add(string.Empty, providerName, storageInfos, worldName);
        }

        public void RemoveAt(int i)
        {
            _fileGroups.RemoveAt(i);
        }

        public bool Remove(PrinoraVFileGroup template)
        {
            return _fileGroups.Remove(template);
        }

        #region IEnumerable members

        public IEnumerator<PrinoraVFileGroup> GetEnumerator()
        {
            return _fileGroups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _fileGroups.GetEnumerator();
        }
        #endregion
    }
    #endregion
}
