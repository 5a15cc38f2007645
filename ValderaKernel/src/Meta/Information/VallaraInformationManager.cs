/*
 * Keeps one information record per world, keyed by the world's name, holding that world's bizlog
 * and framework meta-model versions. Initialize creates a record for any world that has none,
 * stamped with the world's current versions. FixInformations overwrites the stored versions of
 * existing records with the versions the worlds now report. Both run inside a transaction, commit
 * into a VallaraErrorContainer, and throw if the container does not accept the result. Both also
 * require the bizlog layer first.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta.Information
{
    [Serializable]
    public sealed class VallaraInformationManager : VallaraManagerObject, IVallaraInformationManager
    {
        [Serializable]
        public new class Factory : VallaraManagerObject.Factory
        {
            /// <summary>
            /// The factory that builds the record objects this manager looks up and creates.
            /// </summary>
            internal readonly VallaraInformationObject.Factory InformationFactory;
            internal readonly VallaraProperty ColInformationsProperty;

            public Factory(VallaraBaseWorld world)
                : base(world, typeof(VallaraInformationManager), "InformationManager")
            {
                InformationFactory = new VallaraInformationObject.Factory(this);
                // The index path names IdxPrimaryKey, the key that
                // VallaraInformationObject.Factory builds on the world-name column. This
                // collection therefore lists every record by that key and feeds
                // _getAllInformations.
                ColInformationsProperty = new VallaraProperty(this, "Informations", VallaraCollection.DefaultDomain, "IVallaraInformation.IdxPrimaryKey(*)");
            }

            public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
            {
                return new VallaraInformationManager(this, mainMng);
            }
        }

        private VallaraInformationManager(Factory factory, VallaraMainManager mainMng)
            : base(factory, mainMng)
        {
        }

        private Factory _getFactory()
        {
            return (Factory)GetFactory();
        }

        public IVallaraInformation GetInformation(VallaraBaseWorld world)
        {
            // The lookup value is world.Name, because the record's primary key is its
            // BizlogMetaModelName column. A world with no record yields the null that Initialize
            // tests for.
            return (IVallaraInformation)GetInstanceFromPK(_getFactory().InformationFactory, world.Name);
        }
        
        internal void Initialize()
        {
            AssertBizlogLayer();

            VallaraErrorContainer ec = new VallaraErrorContainer();
            // This scope uses Context.DefaultMainManager, while FixInformations opens its scope on
            // this object's MainManager.
            using (VallaraTransactionScope txn = new VallaraTransactionScope(Context.DefaultMainManager))
            {
                foreach (VallaraBaseWorld world in World.GetAllWorlds())
                {
                    VallaraInformationObject info = (VallaraInformationObject)GetInformation(world);
                    // Only worlds with no record get one. An existing record keeps whatever
                    // versions it holds here, even if they are out of date; FixInformations is
                    // what rewrites them.
                    if (info == null)
                    {
                        // The new record comes from the visited world's own information factory,
                        // not from this manager's factory. Its name is set to world.Name so that
                        // GetInformation finds it next time.
                        info = (VallaraInformationObject)world.InformationManagerFactory.InformationFactory.NewInstance(MainManager);
                        info.Init(BizlogContext.Cache, null);
                        info.BizlogMetaModelVersion = world.BizlogMetaModelVersion;
                        info.BizlogMetaModelName = world.Name;
                        info.FrameworkMetaModelVersion = world.FrameworkMetaModelVersion;

                        VallaraLog.Info("SYSTEM_INFORMATION", "System information (" + info + ") was created");
                    }
                }
                // Creations are only committed here. If IsAccepted(true) fails, ToException turns
                // the collected errors into the thrown exception.
                txn.Commit(ec);
                if (!ec.IsAccepted(true))
                    throw ec.ToException();
            }

            // This runs after the scope is disposed, so the logged record is the committed one for
            // this manager's own World.
            VallaraLog.Info("SYSTEM_INFORMATION", "Startup version = (" + GetInformation(World) + ")");
        }

        private VallaraList<IVallaraInformation> _getAllInformations()
        {
            return (VallaraList<IVallaraInformation>)GetAllInstances(_getFactory().ColInformationsProperty);
        }

        internal void FixInformations()
        {
            AssertBizlogLayer();

            using (VallaraTransactionScope txn = new VallaraTransactionScope(MainManager))
            {
                // Make a local map for faster access.
                Dictionary<String, VallaraBaseWorld> map = new Dictionary<String, VallaraBaseWorld>();
                // Uses indexer assignment, so if two worlds share a name the later one silently
                // replaces the earlier in the map.
                foreach (VallaraBaseWorld worldEl in World.GetAllWorlds())
                {
                    VallaraBaseWorld world = worldEl;
                    map[world.Name] = world;
                }

                foreach (IVallaraInformation infoEl in _getAllInformations())
                {
                    IVallaraInformation info = infoEl;
                    VallaraBaseWorld world;
                    // The lookup uses the dictionary's default case-sensitive string comparison
                    // against each stored record's name.
                    if (!map.TryGetValue(info.BizlogMetaModelName, out world))
                    {
                        // It's ok, some world objects were removed from the last check in.
                        VallaraLog.Info("SYSTEM_INFORMATION", "Could not resolve world '" + info.BizlogMetaModelName + "'");
                        // A record whose world no longer exists is logged and left as it is, not
                        // deleted.
                        continue;
                    }

                    // Version change announcements.
                    if (info.BizlogMetaModelVersion != world.BizlogMetaModelVersion)
                    {
                        VallaraLog.Info("SYSTEM_INFORMATION", "Bizlog version updated from " + info.BizlogMetaModelVersion +
                                                          " to " + world.BizlogMetaModelVersion + " (" + info + ")");
                        // Example: a stored bizlog version of 4 against a world reporting 5 logs
                        // "updated from 4 to 5" and writes 5. Equal versions produce no log line
                        // and no write.
                        info.BizlogMetaModelVersion = world.BizlogMetaModelVersion;
                    }
                    if (info.FrameworkMetaModelVersion != world.FrameworkMetaModelVersion)
                    {
                        VallaraLog.Info("SYSTEM_INFORMATION", "Framework version updated from " + info.FrameworkMetaModelVersion +
                                                          " to " + world.FrameworkMetaModelVersion + " (" + info + ")");
                        info.FrameworkMetaModelVersion = world.FrameworkMetaModelVersion;
                    }
                }

                // All version writes from the loop are committed together. One failure raises an
                // exception for the whole batch.
                var ec = new VallaraErrorContainer();
                txn.Commit(ec);
                if (!ec.IsAccepted(true))
                    throw ec.ToException();
            }
        }
    }
}
