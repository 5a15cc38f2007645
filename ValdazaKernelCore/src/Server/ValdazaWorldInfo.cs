/*
 * Value holder for a world's name, version and master key, with an optional link to the world that
 * replaces it. A world counts as active only while it has no replacement. ReplaceBy has no setter,
 * so that status is fixed at construction.
 */
using System;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// Describes a world: its name, version, master key and the world replacing it.
    /// </summary>
    public class ValdazaWorldInfo
    {
        private String _worldName;
        private String _worldVersion;
        private String _masterKey;
        private ValdazaWorldInfo _replaceBy = null;

        /// <summary>
        /// Passes null as the replacement, so worlds built this way are active.
        /// </summary>
        public ValdazaWorldInfo(String worldName, String worldVersion, String masterKey)
            : this(worldName, worldVersion, masterKey, null)
        {
        }

        public ValdazaWorldInfo(String worldName, String worldVersion, String masterKey,
            ValdazaWorldInfo replaceBy)
        {
            _worldName = worldName;
            _worldVersion = worldVersion;
            _masterKey = masterKey;
            _replaceBy = replaceBy;
        }

        public String WorldName
        {
            get { return _worldName; }
            set { _worldName = value; }
        }

        public String WorldVersion
        {
            get { return _worldVersion; }
            set { _worldVersion = value; }
        }

        public String MasterKey
        {
            get { return _masterKey; }
            set { _masterKey = value; }
        }

        public bool IsActive
        {
            get { return _replaceBy == null; }
        }

        public ValdazaWorldInfo ReplaceBy
        {
            get { return _replaceBy; }
        }
    }
}
