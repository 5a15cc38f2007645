/*
 * Base class for the history records of a business object. Its nested Factory adds the
 * HistoryMinTime, HistoryMaxTime and HistoryIsAlive properties and keeps the factory of the
 * current business class. It builds history instances by copying property values, by name, from a
 * business-layer instance. A derived factory declares its own properties and then calls
 * EndOfHistoryFactoryDeclaration, which builds the primary key from the business key plus
 * HistoryMinTime. Each property accessor reads through the factory returned by GetFactory, which
 * must be of this Factory type.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Meta
{
    public abstract class VallaraHistorizedObject : VallaraBaseObject, IVallaraHistorizedObject
    {
        public const string ColumnNameMinTime = "HISTORY_MinTime";
        public const string ColumnNameMaxTime = "HISTORY_MaxTime";
        public const string PropertyNameMinTime = "HistoryMinTime";
        public const string PropertyNameMaxTime = "HistoryMaxTime";
        public const string PropertyNameIsAlive = "HistoryIsAlive";

        public VallaraHistorizedObject(
            Factory factory,
            VallaraMainManager mainMng)
            : base(factory, mainMng)
        {
        }

        /// <summary>
        /// The cast throws if GetFactory returns a factory of another type.
        /// </summary>
        private Factory _getFactory()
        {
            return (Factory) GetFactory();
        }

        public bool HistoryIsAlive
        {
            get { return BooleanPropertyValue(_getFactory().HistoryIsAliveProperty); }
            set { SetBooleanPropertyValue(_getFactory().HistoryIsAliveProperty, value); }
        }

        public override VallaraTimestamp HistoryMinTime
        {
            get { return TimestampPropertyValue(_getFactory().HistoryMinTimeProperty); }
            set { SetTimestampPropertyValue(_getFactory().HistoryMinTimeProperty, value); }
        }

        public override VallaraTimestamp HistoryMaxTime
        {
            get { return TimestampPropertyValue(_getFactory().HistoryMaxTimeProperty); }
            set { SetTimestampPropertyValue(_getFactory().HistoryMaxTimeProperty, value); }
        }


        public override string ToString()
        {
            return base.ToString();
        }

        [Serializable]
        public new abstract class Factory : VallaraBaseObject.Factory, IPrinoraSystemFactory
        {
            protected internal readonly VallaraProperty HistoryMinTimeProperty;
            protected internal readonly VallaraProperty HistoryMaxTimeProperty;
            protected internal readonly VallaraProperty HistoryIsAliveProperty;
            protected internal readonly VallaraBaseObject.Factory CurrentInstanceFactory; 
            protected internal VallaraIndex HistorizedFactoryPkIdx;

            private VallaraProperty[] _historizedProperties = VallaraProperty.EmptyArray;

            public Factory(VallaraBaseObject.Factory currentInstanceFactory, string name, Type type)
                : base(currentInstanceFactory.WorldObject, type, name)
            {
                // Both timestamps get explicit column names, while IsAlive is created without one.
                HistoryMinTimeProperty = new VallaraProperty(this, PropertyNameMinTime, ColumnNameMinTime, VallaraTimestamp.DefaultDomain);
                HistoryMaxTimeProperty = new VallaraProperty(this, PropertyNameMaxTime, ColumnNameMaxTime, VallaraTimestamp.DefaultDomain);
                HistoryIsAliveProperty = new VallaraProperty(this, PropertyNameIsAlive, VallaraBoolean.DefaultDomain);
                CurrentInstanceFactory = currentInstanceFactory;
            }

            #region Public methods

            /// <summary>
            /// Requires a business-layer instance. The new record shares that instance's cache and
            /// object builder. Every property of this factory except HistoryIsAlive is filled from
            /// the business property with the same name, which is looked up on the business
            /// object's factory.
            /// </summary>
            internal VallaraHistorizedObject CreateInstanceFromBizlogInstance(VallaraBaseObject bizlogInstance)
            {
                bizlogInstance.AssertBizlogLayer();
                VallaraBaseObject.BizlogContextClass bizlogContext = bizlogInstance.BizlogContext;
                VallaraHistorizedObject result = (VallaraHistorizedObject) NewInstance(bizlogInstance.MainManager);
                result.Init(bizlogContext.Cache, bizlogContext.ObjectBuilder);
                // This is set before the loop, and the loop skips HistoryIsAlive, so the new
                // record stays alive.
                result.HistoryIsAlive = true;
                VallaraBaseObject.Factory factory = bizlogInstance.GetFactory();
                foreach (VallaraProperty prop in Properties)
                {
                    if (prop != HistoryIsAliveProperty)
                        result.SetPropertyValue(prop, bizlogInstance.GetPropertyValue(factory.GetPropertyByName(prop.Name)));
                }
                return result;
            }



            new public VallaraProperty[] HistorizedProperties
            {
                get { return _historizedProperties; }
            }


            /// <summary>
            /// Appends by copying into an array one element longer and then swapping it in, so
            /// arrays already returned by HistorizedProperties keep their old contents. The stored
            /// entry is this factory's own property with the same name, not the property passed in.
            /// </summary>
            internal void RegisterHistorizedProperty(VallaraProperty property)
            {
                VallaraProperty[] newList = new VallaraProperty[_historizedProperties.Length + 1];
                Array.Copy(_historizedProperties, 0, newList, 0, _historizedProperties.Length);
                newList[_historizedProperties.Length] = GetPropertyByName(property.Name);
                _historizedProperties = newList;
            }


            /// <summary>
            /// Builds a record for a gap in the history. The properties of this factory's primary
            /// key are copied by name from the business instance, the time range comes from the
            /// arguments, and HistoryIsAlive is false.
            /// </summary>
            public VallaraHistorizedObject CreateInstanceForHole(
                VallaraBaseObject instance, 
                VallaraTimestamp minTime,
                VallaraTimestamp maxTime
                )
            {
                instance.AssertBizlogLayer();
                VallaraHistorizedObject histInstance = (VallaraHistorizedObject) NewInstance(instance.MainManager);
                histInstance.Init(instance.BizlogContext.Cache, instance.ObjectBuilder);
                VallaraBaseObject.Factory bizFactory = instance.GetFactory();
                foreach (VallaraProperty prop in PrimaryKey.Properties)
                    histInstance.SetPropertyValue(prop, instance.GetPropertyValue(bizFactory.GetPropertyByName(prop.Name)));
                // These are set after the key loop, so they replace anything the loop wrote to
                // HistoryMinTime, which is part of this factory's primary key once
                // EndOfHistoryFactoryDeclaration has run.
                histInstance.HistoryMinTime = minTime;
                histInstance.HistoryMaxTime = maxTime;
                histInstance.HistoryIsAlive = false;
                return histInstance;
            }

            #endregion Public methods

            /// <summary>
            /// Must run after this factory has declared a property with the name of each business
            /// key property, because they are found by name. For a business key (Id), the history
            /// primary key becomes (Id, HistoryMinTime) and IdxEntityPK indexes (Id) alone. Several
            /// records of one entity can therefore exist with different start times.
            /// </summary>
            protected void EndOfHistoryFactoryDeclaration()
            {
                VallaraIndex bizPrimaryKey = CurrentInstanceFactory.PrimaryKey;
                VallaraProperty[] histPkProperties = new VallaraProperty[bizPrimaryKey.Properties.Length + 1];
                VallaraProperty[] histProperties = new VallaraProperty[bizPrimaryKey.Properties.Length];
                for (int i = 0; i < bizPrimaryKey.Properties.Length; i++)
                {
                    histPkProperties[i] = GetPropertyByName(bizPrimaryKey.Properties[i].Name);
                    histProperties[i] = histPkProperties[i];
                }
                // The last slot, which the loop leaves empty, holds the start time.
                histPkProperties[histPkProperties.Length - 1] = HistoryMinTimeProperty;
                MakePrimaryKey("IdxPrimaryKey", histPkProperties, "");
                HistorizedFactoryPkIdx = new VallaraIndex(this, "IdxEntityPK", histProperties, false, true);
            }
        }
    }
}
