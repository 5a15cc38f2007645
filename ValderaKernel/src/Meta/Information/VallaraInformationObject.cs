/*
 * Defines the persisted information record: a row in the VallaraInformation table with two
 * mandatory integer version columns and a mandatory name column that serves as the primary key.
 * The nested factory declares those columns, builds the typed collection, and holds a schema
 * patch. The patch reads the framework meta version straight from the database; when it is below
 * 3, it queues an UPDATE that writes this factory's world name into the name column and
 * invalidates the cache. The instance properties read and write their values through the factory's
 * property objects.
 */
using System;
using System.Diagnostics;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta.Information
{
    [Serializable]
    [DebuggerDisplay("VallaraInformationObject {ToString()}")]
    public sealed class VallaraInformationObject : VallaraBaseObject, IVallaraInformation
    {
        [Serializable]
        public new sealed class Factory : VallaraBaseObject.Factory, IPrinoraSystemFactory
        {
            internal static string Tablename = "VallaraInformation";

            internal static string BizlogMetaModelVersionColumnName = "BizlogMetaModelVersion";
            internal readonly VallaraProperty BizlogMetaModelVersionProperty;

            internal static string BizlogMetaModelNameColumnName = "BizlogMetaModelName";
            internal readonly VallaraProperty BizlogMetaModelNameProperty;

            internal static string FrameworkMetaModelVersionColumnName = "FrameworkMetaModelVersion";
            internal readonly VallaraProperty FrameworkMetaModelVersionProperty;

            /// <summary>
            /// The record belongs to the same world as the information manager factory that builds
            /// it, and is registered under the name "IVallaraInformation".
            /// </summary>
            internal Factory(VallaraInformationManager.Factory informationManagerFactory)
                : base(informationManagerFactory.WorldObject, typeof(VallaraInformationObject), "IVallaraInformation")
            {
                BizlogMetaModelVersionProperty = new VallaraProperty(this, BizlogMetaModelVersionColumnName, VallaraInteger.Int32Domain, VallaraProperty.Flags.Mandatory);
                BizlogMetaModelNameProperty = new VallaraProperty(this, BizlogMetaModelNameColumnName, VallaraString.Domain.Make(50, VallaraString.Domain.CmpEnum.CmpUpper, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
                FrameworkMetaModelVersionProperty = new VallaraProperty(this, FrameworkMetaModelVersionColumnName, VallaraInteger.Int32Domain, VallaraProperty.Flags.Mandatory);

                // Because the key is the name column alone, each world name can have at most one
                // row.
                MakePrimaryKey("IdxPrimaryKey", BizlogMetaModelNameProperty);

                TableName = Tablename;

                SetAllowsDirectUpdate();
            }

            /// <summary>
            /// This checks the version stored in the database, not the one held by any loaded
            /// record, so it can answer before records are read.
            /// </summary>
            internal bool DefinesUserDefinedSchemaPatch(VallaraCache cache, VallaraSqlConnection connection)
            {
                // The table VallaraInformation existed in releases 5.0.0 to 5.0.421. 5.07 came with table definition changes, that is not supported bu upgrades.
                // Creared it up to version 5.0.414. For version 5.0.421 and updates we need to patch the schema.
                int realVersion = (connection).Dialect.ReadFrameworkMetaVersionFromDb(cache, connection);

                // A stored version of 2 or less returns true. For integers this is the same
                // condition as the "< 3" test in UserDefinedSchemaPatch, so the two methods agree.
                return realVersion <= 2;
            }

            protected internal override void UserDefinedSchemaPatch(IVallaraInformation fromInfo, VallaraSqlConnection cnx, VallaraCache cache, string tableName, System.Collections.Generic.IList<string> sqlCommands)
            {
                // The version is read again here rather than passed in from
                // DefinesUserDefinedSchemaPatch.
                int realVersion = (cnx).Dialect.ReadFrameworkMetaVersionFromDb(cache, cnx);
                if (realVersion < 3)
                {
                    // Example: with a stored version of 2, this queues an UPDATE that sets
                    // BizlogMetaModelName to the world's name, formatted by the dialect, on rows
                    // whose FrameworkMetaModelVersion is 2. The command is only appended to
                    // sqlCommands and is not executed here.
                    sqlCommands.Add("UPDATE " + tableName + " SET " + BizlogMetaModelNameColumnName + " = " + cnx.Dialect.FormatString(this.WorldObject.Name) + " WHERE " + FrameworkMetaModelVersionColumnName + " = " + realVersion);

                    // The cache is invalidated for this factory because the queued update changes
                    // rows behind any copies the cache holds.
                    cache.InvalidateCache(this);
                }
            }

            public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
            {
                return new VallaraInformationObject(this, mainMng);
            }

            /// <summary>
            /// A typed wrapper that returns the base collection, which the override below builds as
            /// VallaraList&lt;IVallaraInformation&gt;.
            /// </summary>
            public VallaraList<IVallaraInformation> NewCollection()
            {
                return (VallaraList<IVallaraInformation>)base.NewCollection();
            }

            public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
            {
                // Every argument is passed through unchanged. Only the element type is fixed,
                // which is what lets the typed NewCollection cast succeed.
                return new VallaraList<IVallaraInformation>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
            }
        }

        private VallaraInformationObject(Factory factory, VallaraMainManager mainMng)
            : base(factory, mainMng)
        {
        }

        public int BizlogMetaModelVersion
        {
            get { return IntPropertyValue(_getFactory().BizlogMetaModelVersionProperty); }
            set { SetIntPropertyValue(_getFactory().BizlogMetaModelVersionProperty, value); }
        }

        public String BizlogMetaModelName
        {
            get { return StringPropertyValue(_getFactory().BizlogMetaModelNameProperty); }
            // The setter is internal, so only code in this assembly can rename a record. Since the
            // name is the primary key, renaming one would change which world it matches.
            internal set { SetStringPropertyValue(_getFactory().BizlogMetaModelNameProperty, value); }
        }

        public int FrameworkMetaModelVersion
        {
            get { return IntPropertyValue(_getFactory().FrameworkMetaModelVersionProperty); }
            set { SetIntPropertyValue(_getFactory().FrameworkMetaModelVersionProperty, value); }
        }

        public override string ToString()
        {
            // Example output: "bizlog=5, world=MAIN,framework=7". There is no space before
            // "framework". The manager's log messages embed this text.
            return "bizlog=" + BizlogMetaModelVersion + ", world=" + BizlogMetaModelName + ",framework=" + FrameworkMetaModelVersion;
        }

        private Factory _getFactory()
        {
            return (Factory)GetFactory();
        }
    }
}
