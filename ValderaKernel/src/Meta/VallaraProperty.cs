/*
 * Describes one property of a metamodel class: its name, optional column name, domain, flags and
 * optional expression string, along with events and permissions. The property resolves reflection
 * getters and setters on the declaring type only when it first needs them, guarded by a lock. It
 * routes reads and writes either through those handles or through the mapper, the accessors or the
 * object itself, depending on the object's layer. It builds SQL fragments for table creation,
 * column lists, literal values, assignments and prepared parameters, and multicolumn properties
 * recurse into the subproperties of their object-factory domain. It also reads and writes XML,
 * runs validation and exposes a component-model descriptor. Every constructor registers the
 * property with its declaring class, and Verify resolves the domain thunk and records which
 * properties reference this one.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Reflection;
using System.Xml;
using System.Resources;
using System.Threading;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Reflection.Emit;

using Valdera.Kernel.Security;
using Valdera.Kernel.Core;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Meta
{
    #region VallaraProperty class

    /// <summary>
    /// The debugger shows the property as "Class.Name", which is the same text FullName builds.
    /// Implementing IDataSourceFieldSchema lets designers read DataType, Length, Nullable,
    /// Precision and Scale straight from the domain.
    /// </summary>
    [DebuggerDisplay("{_debuggerLabel}")]
    public class VallaraProperty : VallaraMetaObject, IDataSourceFieldSchema
    {
        /// <summary>
        /// A shared zero-length array that callers can return instead of allocating a new empty
        /// array.
        /// </summary>
        public static readonly VallaraProperty[] EmptyArray = new VallaraProperty[0];

        #region events

        /// <summary>
        /// Validation handler: it receives the instance under validation and the container it
        /// should add errors to.
        /// </summary>
        public delegate void OnValidateHandler(VallaraBaseObject bizlogInstanceToValidate, VallaraErrorContainer errors);
        public delegate void OnBeforeGetHandler(VallaraTransactable instance);
        public delegate void OnBeforeSetHandler(VallaraTransactable instance, object newValue);
        public delegate void OnAfterSetHandler(VallaraTransactable instance);

        /// <summary>
        /// Raised at the end of ValidateRules, after the domain rules, and also for result
        /// properties whose domain rules are skipped.
        /// </summary>
        public event OnValidateHandler OnValidate;
        /// <summary>
        /// The three access events are raised only through the RaiseOn* methods near the end of the
        /// class, which check for a null handler first.
        /// </summary>
        public event OnBeforeGetHandler OnBeforeGet;
        public event OnBeforeSetHandler OnBeforeSet;
        public event OnAfterSetHandler OnAfterSet;

        #endregion

        #region various members

        /// <summary>
        /// The property name never changes after construction. It is the key for reflection lookup
        /// (once capitalized), the fallback XML tag, the resource key and the SimpleIndex name.
        /// </summary>
        private readonly string _name;
        /// <summary>
        /// Starts as the column name when one is given, otherwise as the name. SetOriginalName can
        /// overwrite it later.
        /// </summary>
        private string _originalName;
        /// <summary>
        /// True only for properties built without an expression string. Expression-backed
        /// properties start disabled.
        /// </summary>
        private bool _isEnabled;
        private bool _isResult;
        private VallaraDomain _domain;
        private int _originalJoinIndex;
        /// <summary>
        /// The raw expression text. When it is non-null, the Domain setter refuses to run and XML
        /// writing skips the property.
        /// </summary>
        private string _expressionStr;
        /// <summary>
        /// Built lazily by _initExpression and never null once that has run, because properties
        /// without an expression get a wrapper with a null sub-expression.
        /// </summary>
        private VallaraPropertyExpression _expression;
        private string _domainParameterName;
        /// <summary>
        /// Set through SetValueOffset. It is the low 16 bits of InternalId and the key the dialect
        /// uses to name SQL parameters for this property.
        /// </summary>
        private int _valueOffset;
        /// <summary>
        /// Set only by SetBelongsToIndex and never cleared. It makes the property non-nullable,
        /// unique (when there is no index expression) and excluded from MatchesError argument
        /// matches.
        /// </summary>
        private bool _belongsToPrimaryKey;
        private bool _belongsToIndex;
        /// <summary>
        /// Becomes true when an index registers the property or when another property's index
        /// expression uses it as an argument.
        /// </summary>
        private bool _usedByRelation;
        /// <summary>
        /// Created on the first read of SimpleIndex and reused after that.
        /// </summary>
        private VallaraIndex _simpleIndex;
        private bool _isReplicationExtra;
        private VallaraClass _declaringClass;
        private string _className;
        private string _debuggerLabel
        {
            get
            {
                return _declaringClass.Name + "." + _name;
            }
        }

        /// <summary>
        /// Reflection handles filled by InitMethods. The getter method wins over the getter field,
        /// and IsAlreadyInit treats either one as proof that initialization has run.
        /// </summary>
        private MethodInfo _objectGetMethod;
        private FieldInfo _objectGetField;
        private MethodInfo _objectSetMethod;
        private FieldInfo _objectSetField;
        /// <summary>
        /// The builder handles are copied from the object setter handles when those are looked up.
        /// SetBuilderValue uses only these two handles.
        /// </summary>
        private MethodInfo _builderSetMethod;
        private FieldInfo _builderSetField;
        /// <summary>
        /// Null means the column is named after the property. ColumnName applies that fallback, but
        /// CreateSqlParameter and the XML code read this field directly.
        /// </summary>
        private string _columnName = null;
        /// <summary>
        /// Created lazily by whichever of Descriptor or GetDescriptor runs first, and the other one
        /// then returns that same instance.
        /// </summary>
        protected internal DescriptorClass _descriptor;
        /// <summary>
        /// Unresolved references. ResolveReferences turns them into properties by reading each
        /// thunk's Property.
        /// </summary>
        private VallaraPropertyThunk[] _propertyReferences = new VallaraPropertyThunk[0];
        private bool _skipCheckCollisions = false;
        /// <summary>
        /// The properties whose index expressions use this property as an argument. The array is
        /// grown one entry at a time by _addReferencingProperty during Verify.
        /// </summary>
        private VallaraProperty[] _referencingProperties = new VallaraProperty[0];
        // indexes owning this property

        private List<VallaraIndex> _indexes = new List<VallaraIndex>();
        /// <summary>
        /// Indexes that registered this property through RegisterIndex. IsIndexPart is true as soon
        /// as one exists.
        /// </summary>
        internal IEnumerable<VallaraIndex> Indexes { get { return _indexes; } }

        /// <summary>
        /// Appends without checking for duplicates, so an index registered twice appears twice.
        /// </summary>
        internal void RegisterIndex(VallaraIndex idx)
        {
            _indexes.Add(idx);
        }

        internal bool IsIndexPart
        {
            get
            {
                return _indexes.Count > 0;
            }
        }

        #endregion


        #region constructors

        /// <summary>
        /// When set, the mapper takes priority over the accessors on both read and write for bizlog
        /// objects, and its SqlDomain replaces the domain for all SQL work (see RawDomain).
        /// </summary>
        private VallaraPropertyMapper _mapper;
        /// <summary>
        /// Used for bizlog reads and writes only when no mapper is set.
        /// </summary>
        private VallaraPropertyAccessors _accessors;
        private int _columnIndex;
        /// <summary>
        /// A non-null default makes SqlColumnIsNullable false, so the created column gets NOT NULL.
        /// </summary>
        private object _defaultValue;
        private VallaraCacheParameter _cacheParameter;
        private Flags _flags;
        /// <summary>
        /// Assigned only through HistorizedObjectFactory, whose setter also registers this property
        /// with the factory.
        /// </summary>
        private VallaraHistorizedObject.Factory _historizedObjectFactory;
        /// <summary>
        /// All public constructors end up here. AddProperty runs last in this body, so the class
        /// already holds the property before the chaining constructors assign _mapper or
        /// _accessors. For example, new VallaraProperty(c, "Code", dom, mapper) goes through (c,
        /// name, domain) and then (c, name, null, domain) to reach here, and only afterwards sets
        /// _mapper.
        /// </summary>
        private VallaraProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, Flags flags, string expressionStr)
        {
            _declaringClass = clas;
            _className = clas.Name;
            _columnName = columnName;
            _name = name;
            // _fixFlags returns the flags unchanged, so the stored flags are exactly the ones
            // passed in.
            _flags = _fixFlags(flags, domain);
            _isEnabled = expressionStr == null;
            _domain = domain;
            // With columnName "CODE_CLI" and name "Code", the original name becomes "CODE_CLI".
            // With a null column name it becomes "Code".
            _originalName = columnName == null ? name : columnName;
            _expressionStr = expressionStr;
            clas.AddProperty(this);
        }

        public VallaraProperty(VallaraClass clas, string name, VallaraDomain domain, Flags flags)
            : this(clas, name, null, domain, flags, null)
        {
        }

        public VallaraProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, Flags flags)
            : this(clas, name, columnName, domain, flags, null)
        {
        }

        /// <summary>
        /// The expression constructors leave the column name null. The domain may be null here, in
        /// which case _initExpression later takes it from the parsed expression.
        /// </summary>
        public VallaraProperty(VallaraClass clas, string name, VallaraDomain domain, string expression)
            : this(clas, name, null, domain, Flags.None, expression)
        {
        }

        public VallaraProperty(VallaraClass clas, string name, VallaraDomain domain, string expression, Flags flags)
            : this(clas, name, null, domain, flags, expression)
        {
        }

        public VallaraProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain)
            : this(clas, name, columnName, domain, Flags.None, null)
        {
        }

        public VallaraProperty(VallaraClass clas, string name, VallaraDomain domain)
            : this(clas, name, null, domain)
        {
        }
        /// <summary>
        /// The mapper constructors chain to the plain constructors and then store the mapper.
        /// Mapper and accessors are exclusive across these overloads, but both could still end up
        /// set through other means.
        /// </summary>
        public VallaraProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, VallaraPropertyMapper mapper)
            : this(clas, name, columnName, domain)
        {
            _mapper = mapper;
        }
        public VallaraProperty(VallaraClass clas, string name, VallaraDomain domain, VallaraPropertyMapper mapper)
            : this(clas, name, domain)
        {
            _mapper = mapper;
        }
        public VallaraProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, VallaraPropertyMapper mapper, Flags flags)
            : this(clas, name, columnName, domain, flags, null)
        {
            _mapper = mapper;
        }
        public VallaraProperty(VallaraClass clas, string name, VallaraDomain domain, VallaraPropertyMapper mapper, Flags flags)
            : this(clas, name, domain, flags)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Same pattern as the mapper overloads, but storing accessors, which bizlog reads and
        /// writes consult only when there is no mapper.
        /// </summary>
        public VallaraProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, VallaraPropertyAccessors accessors)
            : this(clas, name, columnName, domain)
        {
            _accessors = accessors;
        }

        public VallaraProperty(VallaraClass clas, string name, VallaraDomain domain, VallaraPropertyAccessors accessors)
            : this(clas, name, domain)
        {
            _accessors = accessors;
        }

        public VallaraProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, VallaraPropertyAccessors accessors, Flags flags)
            : this(clas, name, columnName, domain, flags, null)
        {
            _accessors = accessors;
        }

        public VallaraProperty(VallaraClass clas, string name, VallaraDomain domain, VallaraPropertyAccessors accessors, Flags flags)
            : this(clas, name, domain, flags)
        {
            _accessors = accessors;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Goes through Domain, so reading the type of an expression property parses its expression
        /// first.
        /// </summary>
        public System.Type DataType
        {
            get
            {
                return Domain.Type;
            }
        }

        /// <summary>
        /// Returns false for every property.
        /// </summary>
        public bool Identity
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A property with an index expression reports the uniqueness of the index that expression
        /// targets. Any other property is unique only when it belongs to the primary key.
        /// </summary>
        public bool IsUnique
        {
            get
            {
                // we use index expression for relation definition ... so this information is useless 
                if (IndexExpression != null)
                    return IndexExpression.Index.IsUnique;
                else
                    return _belongsToPrimaryKey;
            }
        }

        /// <summary>
        /// Reads the edit max length from the raw _domain field, so it does not trigger expression
        /// parsing.
        /// </summary>
        public int Length
        {
            get
            {
                return EditMaxLength;
            }
        }

        /// <summary>
        /// Primary-key members are never nullable, whatever their domain allows.
        /// </summary>
        public bool Nullable
        {
            get 
            {
                return Domain.IsNullable && !_belongsToPrimaryKey; 
            }
        }

        /// <summary>
        /// Decides whether a null may reach the database. It is false for primary-key members, and
        /// false for index members when the world object forbids nulls in indexes. In every other
        /// case, including when there is no world object, it is true. When it is false, the SQL
        /// read and write paths swap nulls for the domain's index null value and back.
        /// </summary>
        private bool _potentiallyNullable
        {
            get
            {
                if (_belongsToPrimaryKey)
                    return false;

                if (_belongsToIndex)
                {
                    if (_declaringClass.WorldObject != null && !_declaringClass.WorldObject.AllowsNullInIndexes)
                        return false;
                }

                return true;
            }

        }

        /// <summary>
        /// Non-decimal domains report 0 for both precision and scale.
        /// </summary>
        public int Precision
        {
            get 
            {
                if (!(_domain is VallaraDecimal.Domain))
                    return 0;

                return (_domain as VallaraDecimal.Domain).Precision; 
            }

        }

        public bool PrimaryKey
        {
            get
            {
                return _belongsToPrimaryKey;
            }
        }

        public int Scale
        {
            get 
            {
                if (!(_domain is VallaraDecimal.Domain))
                    return 0;

                return (_domain as VallaraDecimal.Domain).Scale; 
            }

        }

        public VallaraPropertyThunk[] PropertyReferences
        {
            get
            {
                return _propertyReferences;
            }
            set
            {
                _propertyReferences = value;
            }
        }

        /// <summary>
        /// Filled by Verify on the referenced properties, so this stays empty until the properties
        /// that point here have been verified.
        /// </summary>
        public VallaraProperty[] ReferencingProperties
        {
            get
            {
                return _referencingProperties;
            }
        }

        /// <summary>
        /// Walks from the declaring class up through ParentClass and returns the first non-null
        /// resource string for this name, falling back to Name. For example, if Invoice has no
        /// resource manager but its parent Document has one holding the key, Document's string is
        /// returned.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string result = null;
                for (VallaraClass t = _declaringClass; t != null; t = t.ParentClass)
                {
                    ResourceManager mgr = t.GetResourceManager();
                    if (mgr != null)
                        result = mgr.GetString(t.GetResourceName(Name));
                    if (result != null)
                        return result;
                }
                return Name;
            }
        }

        public bool SkipCheckCollisions
        {
            get
            {
                return _skipCheckCollisions;
            }
            set
            {
                _skipCheckCollisions = value;
            }
        }
        
        #endregion

        #region basic read-only public properties

        public VallaraClass DeclaringClass
        {
            get
            {
                return _declaringClass;
            }
        }

        public string ClassName
        {
            get
            {
                return _className;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Setting null restores the fallback to the property name.
        /// </summary>
        public string ColumnName
        {
            get
            {
                return _columnName == null ? _name : _columnName;
            }
            set
            {
                _columnName = value;
            }
        }

        /// <summary>
        /// The setter replaces the whole flag set. It does not re-run _fixFlags or Verify.
        /// </summary>
        public Flags PropertyFlags
        {
            get
            {
                return _flags;
            }
            set
            {
                _flags = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
        }

        public bool IsResult
        {
            get
            {
                return _isResult;
            }
        }

        /// <summary>
        /// Each of the Is* flag properties below tests a single bit of _flags. Note that IsCounter
        /// tests Sequence and IsVitalRelationship tests Vital.
        /// </summary>
        public bool IsVolatile
        {
            get
            {
                return _flags.HasFlag(Flags.Volatile);
            }
        }

        public bool IsCounter
        {
            get
            {
                return _flags.HasFlag(Flags.Sequence);
            }
        }

        public bool IsFlatIndex
        {
            get
            {
                return _flags.HasFlag(Flags.FlatIndex);
            }
        }

        public bool IsCustomData
        {
            get
            {
                return _flags.HasFlag(Flags.CustomData);
            }
        }

        public bool IsVitalRelationship
        {
            get
            {
                return _flags.HasFlag(Flags.Vital);
            }
        }

        public bool IsMulticolumn
        {
            get
            {
                return _flags.HasFlag(Flags.Multicolumn);
            }
        }

        public bool IsMandatory
        {
            get
            {
                return _flags.HasFlag(Flags.Mandatory);
            }
        }

        public bool IsEditMandatory
        {
            get
            {
                return _flags.HasFlag(Flags.EditMandatory);
            }
        }

        public bool IsXmlElement
        {
            get
            {
                return _flags.HasFlag(Flags.XmlElement);
            }
        }

        internal bool CollectionCannotBeNull
        {
            get
            {
                return _flags.HasFlag(Flags.CollectionCannotBeNull);
            }
        }

        public bool IsSystem
        {
            get
            {
                return _flags.HasFlag(Flags.System);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return _flags.HasFlag(Flags.ReadOnly);
            }
        }

        /// <summary>
        /// Set by SetBelongsToIndex or by another property's index expression naming this one as an
        /// argument.
        /// </summary>
        public bool UsedByRelation
        {
            get
            {
                return _usedByRelation;
            }
        }

        // may be called by class extensions to change domain ...

        public VallaraDomain Domain
        {
            // Parses the expression on first access, because an expression property created with a
            // null domain gets its domain from the parsed expression.
            get
            {
                _initExpression();
                return _domain;
            }
            // Allowed only for properties without an expression string. It drops the cached
            // expression and the get handles so they are rebuilt for the new domain, then
            // re-verifies, which resolves the domain thunk again.
            internal set
            {
                VallaraCore.Assert(string.IsNullOrEmpty(_expressionStr));
                _expression = null;
                _objectGetField = null;
                _objectGetMethod = null;
                _domain = value;
                Verify();
            }
        }

        /// <summary>
        /// Builds the descriptor without a base descriptor if none exists yet.
        /// </summary>
        public DescriptorClass Descriptor
        {
            get
            {
                if (_descriptor == null)
                    _descriptor = new DescriptorClass(this);
                return _descriptor;
            }
        }

        internal string OriginalName
        {
            get
            {
                return _originalName;
            }
        }

        public void SetOriginalName(string val)
        {
            _originalName = val;
        }

        public string ExpressionStr
        {
            get
            {
                return _expressionStr;
            }
        }

        public int OriginalJoinIndex
        {
            get
            {
                return _originalJoinIndex;
            }
            set
            {
                _originalJoinIndex = value;
            }
        }

        /// <summary>
        /// True only when the property is neither a replication extra nor a result property.
        /// </summary>
        public bool IsThirdPartyColumn
        {
            get
            {
                return !_isReplicationExtra && !_isResult;
            }
        }

        public bool IsReplicationExtra
        {
            get
            {
                return _isReplicationExtra;
            }
        }

        /// <summary>
        /// These setters only ever set their flags to true; nothing in the class clears them.
        /// </summary>
        public void SetReplicationExtra()
        {
            _isReplicationExtra = true;
        }

        public void SetIsResult()
        {
            _isResult = true;
        }

        /// <summary>
        /// Uses DeclaringClass.Name, not the _className captured at construction.
        /// </summary>
        public string FullName
        {
            get
            {
                return DeclaringClass.Name + "." + _name;
            }
        }
        public object DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                _defaultValue = value;
            }
        }
        public bool BelongsToIndex
        {
            get
            {
                return _belongsToIndex;
            }
        }

        /// <summary>
        /// Goes through Domain, so it also parses any expression first.
        /// </summary>
        public bool ShouldBeLoadedOnDemand
        {
            get
            {
                return Domain.ShouldBeLoadedOnDemand;
            }
        }

        public bool BelongsToPrimaryKey
        {
            get
            {
                return _belongsToPrimaryKey;
            }
        }

        #endregion

        #region index methods
        /// <summary>
        /// A direct cast, so it throws InvalidCastException when the declaring class is not an
        /// object factory, for example an interface.
        /// </summary>
        private VallaraBaseObject.Factory _getBaseObjectFactory()
        {
            return (VallaraBaseObject.Factory)_declaringClass;
        }

        /// <summary>
        /// The index holds only this property and is named from the property name. A property named
        /// "Code" gets "CodeSimpleIndex".
        /// </summary>
        public VallaraIndex SimpleIndex
        {
            get
            {
                if (_simpleIndex == null)
                {
                    _simpleIndex = new VallaraIndex(_getBaseObjectFactory(), _name + "SimpleIndex", new VallaraProperty[] { this }, false);
                }
                return _simpleIndex;
            }
        }
        #endregion

        #region class index methods

        public int ValueOffset
        {
            get
            {
                return _valueOffset;
            }
        }

        /// <summary>
        /// Packs the class id into the upper bits and the offset into the low 16 bits. Class id 3
        /// with offset 5 gives 3 * 65536 + 5 = 196613. Ids stay distinct only while offsets stay
        /// below 65536.
        /// </summary>
        public int InternalId
        {
            get
            {
                return (_declaringClass.InternalId << 16) + _valueOffset;
            }
        }

        /// <summary>
        /// The getter returns the index set through the internal setter.
        /// </summary>
        public int ColumnIndex
        {
            get
            {
                var tmp = _getBaseObjectFactory().TableColumns;

                return _columnIndex;
            }
            internal set
            {
                _columnIndex = value;
            }

        }

        /// <summary>
        /// Only the get handles are checked. A property for which InitMethods decided no getter was
        /// needed stays uninitialized, so the need checks run again on every call.
        /// </summary>
        public virtual bool IsAlreadyInit()
        {
            return _objectGetField != null || _objectGetMethod != null;
        }

        /// <summary>
        /// Decides which handles are needed. Serializable factories and interface members need a
        /// getter and a setter, volatile properties need a getter, and an instance in the Memory
        /// layer needs getter, setter and builder setter. When no getter is needed it returns
        /// without resolving anything, and reads then fall back to the layer dispatch in
        /// GetInstanceValue. Verify calls it with a null instance, which skips the Memory-layer
        /// case.
        /// </summary>
        protected internal virtual void InitMethods(VallaraClassInstance classIntance)
        {
            lock (this)
            {
                if (IsAlreadyInit())
                    return;

                System.Type type = _declaringClass.Type;
                System.Type objectType = null;
                bool needGet = false;
                bool needSet = false;
                bool needBuilderSet = false;
                if (_declaringClass is VallaraSerializableObject.Factory)
                {
                    needGet = true;
                    needSet = true;
                }
                if (_belongsToInterface())
                {
                    needGet = true;
                    needSet = true;
                }
                if (IsVolatile)
                    needGet = true;
                if (classIntance is VallaraBaseObject && ((VallaraBaseObject)classIntance).Layer == VallaraBaseObject.LayerEnum.Memory)
                {
                    needGet = true;
                    needSet = true;
                    objectType = type;
                    needBuilderSet = true;
                }
                if (!needGet)
                    return;
                // For name "amount" the lookups are get_Amount, then IsAmount, then getAmount,
                // which logs a warning when found. The third lookup is skipped when the
                // capitalized name is "Type".
                string pname = VallaraString.Capitalize(_name);
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
                _objectGetMethod = VallaraReflect.LookupMethod(type, "get_" + pname, VallaraReflect.EmptyTypeArray, flags);
                if (_objectGetMethod == null)
                    _objectGetMethod = VallaraReflect.LookupMethod(type, "Is" + pname, VallaraReflect.EmptyTypeArray, flags);
                if (_objectGetMethod == null && !pname.Equals("Type"))
                {
                    _objectGetMethod = VallaraReflect.LookupMethod(type, "get" + pname, VallaraReflect.EmptyTypeArray, flags);
                    if (_objectGetMethod != null)
                    {
                        VallaraLog.Warning("bad get Access", "bad get access for property:" + pname + " on class " + type.FullName);
                    }
                }
                // The setter lookup below uses this type as its parameter type, so a setter whose
                // parameter type differs from the getter's return type is not found.
                System.Type propertyType;
                if (_objectGetMethod != null)
                    propertyType = _objectGetMethod.ReturnType;
                else
                {
                    _objectGetField = VallaraReflect.LookupField(type, pname);
                    if (_objectGetField != null)
                    {
                        propertyType = _objectGetField.FieldType;
                    }
                    else
                    {
                        // Neither a getter method nor a field exists, so the property cannot be
                        // read by reflection and initialization fails.
                        throw new VallaraException("no 'get' method for " + FullName);
                    }
                }
                // Collection domains skip setter lookup unless the Memory layer needs builder
                // access, because collections are filled in place.
                if (needSet && (!(_domain is VallaraCollection.Domain) || needBuilderSet))
                {
                    _objectSetMethod = VallaraReflect.LookupMethod(type, "set_" + pname, new System.Type[] { propertyType }, flags);
                    _builderSetMethod = _objectSetMethod;
                    // Read-only properties do not fall back to a field. For other properties with
                    // no setter, a missing field is tolerated only for interface members.
                    if (!IsReadOnly)
                    {
                        if (_objectSetMethod == null)
                        {
                            _objectSetField = VallaraReflect.LookupField(type, pname);
                            _builderSetField = _objectSetField;
                            if (_objectSetField == null)
                            {
                                if (!_belongsToInterface())
                                    throw new VallaraException("no 'set' method for " + FullName);
                            }
                        }
                    }
                }
                // For interface members that are not collections, the ReadOnly flag is checked
                // against the setter found: flagged but settable, or unflagged but not settable,
                // each log a warning.
                if (_belongsToInterface() && !(_domain is VallaraCollection.Domain))
                {
                    bool readOnly = _flags.HasFlag(Flags.ReadOnly);
                    var flag = _objectSetField == null && _objectSetMethod == null;
                    if (readOnly && !flag)
                        VallaraLog.Warning("property error", "property " + FullName + " should not be marked readonly");
                    else
                        if (!readOnly && flag)
                        VallaraLog.Warning("property error", "property " + FullName + " should be marked readonly");
                }
            }
        }
        #endregion

        #region other stuff ...

        /// <summary>
        /// Parses the expression with the declaring class's compiler. For an index expression, it
        /// marks every property argument as used by a relation. When the declared domain is an
        /// object factory but the expression yields a collection, it asks the index expression to
        /// return only the first element. The domain is filled from the expression only if it was
        /// null.
        /// </summary>
        private void _initExpression()
        {
            if (_expression == null)
            {
                if (_expressionStr != null)
                {
                    VallaraExpression frame = DeclaringClass.ExpressionCompiler.ParseTerm(null, _expressionStr);
                    VallaraIndexExpression ie = frame as VallaraIndexExpression;
                    if (ie != null)
                    {
                        var args = ie.Args;
                        for (int i = 0; i < args.Length; i++)
                        {
                            if (args[i] is VallaraPropertyExpression)
                            {
                                VallaraProperty p = ((VallaraPropertyExpression)args[i]).Property;
                                p._usedByRelation = true;
                            }
                        }
                        if (_domain != null)
                        {
                            if (_domain is VallaraBaseObject.Factory && frame.Domain is VallaraCollection.Domain)
                                ie.ExtractFirstElementFromCollection = true;
                        }
                    }
                    _expression = new VallaraPropertyExpression(this, frame);
                    if (_domain == null)
                        _domain = frame.Domain;
                }
                else
                {
                    _expression = new VallaraPropertyExpression(this, null);
                }
            }
        }

        public VallaraPropertyExpression Expression
        {
            get
            {
                _initExpression();
                return _expression;
            }
        }

        /// <summary>
        /// Creates a context from the lazy scope evaluator, evaluates inside it and disposes it
        /// when done. Callers that already have a context should use the internal overload.
        /// </summary>
        public object EvaluateExpression(VallaraTransactable obj)
        {
            using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
                return EvaluateExpression(context, obj);
        }

        internal object EvaluateExpression(PrinoraContext context, VallaraTransactable obj)
        {
            return Expression.GetValue(context, obj);
        }

        /// <summary>
        /// Returns the name with an underscore prefix, so "amount" becomes "_amount". JavaPrefixed
        /// uses a caller-supplied prefix instead.
        /// </summary>
        public string JavaFieldName()
        {
            return "_" + _name;
        }

        public string JavaPrefixed(string prefix)
        {
            return prefix + _name;
        }

        /// <summary>
        /// Reads the raw _domain field, so for an expression property whose domain comes only from
        /// its expression this can be null until the expression is parsed.
        /// </summary>
        public string JavaShortTypeName()
        {
            return _domain.ShortTypeName;
        }

        /// <summary>
        /// Keeps the input order, so result[i] names props[i].
        /// </summary>
        internal static string[] GetNames(VallaraProperty[] props)
        {
            string[] result = new string[props.Length];
            for (int i = 0; i < props.Length; i++)
                result[i] = props[i]._name;
            return result;
        }
        #endregion

        #region sql

        public int EditMaxLength
        {
            get
            {
                return _domain.EditMaxLength;
            }
        }

        /// <summary>
        /// Every SQL formatting, type and parameter path goes through this, so a mapper's SqlDomain
        /// replaces the property's own domain for storage.
        /// </summary>
        public VallaraDomain RawDomain
        {
            get
            {
                return (_mapper == null)? Domain : _mapper.SqlDomain;
            }
        }

        public VallaraPropertyMapper Mapper
        {
            get
            {
                return _mapper;
            }
        }

        /// <summary>
        /// Multicolumn properties emit one definition per subproperty, with this property's SQL
        /// name as the prefix, separated by commas. An Address property with subproperties Street
        /// and City yields "Address_Street &lt;type&gt;, Address_City &lt;type&gt;" before dialect
        /// renaming and bracketing. Other properties emit "name type" and add NOT NULL when
        /// SqlColumnIsNullable is false.
        /// </summary>
        private void _appendSqlCreateString(PrinoraSqlDialect dialect, VallaraCache cache, StringBuilder sbuf, string prefix)
        {
            string sqlName = _getSqlName(dialect, null, prefix);
            if (IsMulticolumn)
            {
                var factory = (VallaraBaseObject.Factory)_domain;
                VallaraProperty[] props = factory.Properties;
                for (int i = 0; i < props.Length; i++)
                {
                    if (i > 0)
                        sbuf.Append(", ");
                    props[i]._appendSqlCreateString(dialect, cache, sbuf, sqlName);
                }
            }
            else
            {
                sbuf.Append(dialect.BracketName(sqlName));
                sbuf.Append(" ");
                sbuf.Append(GetSqlTypeString(dialect));
                if (!SqlColumnIsNullable)
                    sbuf.Append(" " + PrinoraSqlDialect.SqlNotNull);
            }

        }
        internal void AppendSqlCreateString(PrinoraSqlDialect dialect, VallaraCache cache, StringBuilder sbuf)
        {
            _appendSqlCreateString(dialect, cache, sbuf, null);
        }
        /// <summary>
        /// The table prefix is applied only at the top level but passes down inside the prefix.
        /// With table prefix "t", Address becomes "t.Address" and its Street child becomes
        /// "t.Address_Street".
        /// </summary>
        private void _appendSqlColumnName(PrinoraSqlDialect dialect, string tablePrefix, string prefix, bool forOrderBy, StringBuilder sbuf)
        {
            string sqlName = _getSqlName(dialect, tablePrefix, prefix);
            if (IsMulticolumn)
            {
                var factory = (VallaraBaseObject.Factory)_domain;
                VallaraProperty[] props = factory.Properties;
                for (int i = 0; i < props.Length; i++)
                {
                    if (i > 0)
                        sbuf.Append(", ");
                    props[i]._appendSqlColumnName(dialect, null, sqlName, forOrderBy, sbuf);
                }
            }
            else
            {
                sbuf.Append(dialect.BracketName(sqlName));
            }
        }
        internal void AppendSqlColumnName(PrinoraSqlDialect dialect, string tablePrefix, bool forOrderBy, StringBuilder sbuf)
        {
            _appendSqlColumnName(dialect, tablePrefix, null, forOrderBy, sbuf);
        }
        /// <summary>
        /// A null object produces parameter placeholders (Set usage) keyed by each property's value
        /// offset. Otherwise the value is read through GetPropertyValue for bizlog objects and
        /// through GetInstanceValue for everything else. Counter columns emit a literal 0 when the
        /// dialect has no extra columns. For multicolumn properties, a null sub-object makes every
        /// child emit a placeholder.
        /// </summary>
        internal void AppendSqlColumnValue(PrinoraContext context, PrinoraSqlDialect dialect, VallaraClassInstance obj, StringBuilder sbuf)
        {
            if (IsMulticolumn)
            {
                var factory = (VallaraBaseObject.Factory)_domain;
                VallaraBaseObject sub = (VallaraBaseObject)GetInstanceValue(obj);
                VallaraProperty[] props = factory.Properties;
                for (int i = 0; i < props.Length; i++)
                {
                    if (i > 0)
                        sbuf.Append(", ");
                    props[i].AppendSqlColumnValue(context, dialect, sub, sbuf);
                }
            }
            else
            {
                if (obj == null)
                {
                    sbuf.Append(_getSqlParameterString(dialect, VallaraSqlConnection.ParameterUsageEnum.Set));

                }
                else
                {
                    object val;
                    VallaraBaseObject baseObj = obj as VallaraBaseObject;
                    if (baseObj != null && baseObj.Layer == VallaraBaseObject.LayerEnum.Bizlog)
                        val = baseObj.GetPropertyValue(this);
                    else
                        val = GetInstanceValue(obj);

                    string valStr = (IsCounter && !dialect.HasExtraColumns()) ? "0" : FormatSqlValue(dialect, val);
                    sbuf.Append(valStr);
                }
            }
        }
        /// <summary>
        /// Follows the first subproperty down through nested multicolumn properties and returns its
        /// prefixed name without brackets.
        /// </summary>
        private string _getFirstSqlColumnName(PrinoraSqlDialect dialect, string prefix)
        {
            string sqlName = _getSqlName(dialect, null, prefix);
            if (IsMulticolumn)
            {
                var factory = (VallaraBaseObject.Factory)_domain;
                VallaraProperty[] props = factory.Properties;
                return props[0]._getFirstSqlColumnName(dialect, sqlName);
            }
            else
            {
                return sqlName;
            }
        }
        internal string GetFirstSqlColumnName(PrinoraSqlDialect dialect)
        {
            return _getFirstSqlColumnName(dialect, null);
        }
        /// <summary>
        /// Emits "name = value" pairs joined by sep, recursing into subproperties. With no
        /// instance, the value is a parameter placeholder, using Compare usage when forTest is set
        /// and Set usage otherwise. With an instance, which must be in the bizlog layer, the value
        /// is formatted as a literal.
        /// </summary>
        private void _appendSqlColumnAssignment(PrinoraQueryContext queryContext, PrinoraSqlDialect dialect, VallaraBaseObject bizlogInstance, string sep, StringBuilder sbuf, string prefix, bool forTest)
        {
            if (bizlogInstance != null)
                bizlogInstance.AssertBizlogLayer();
            string sqlName = _getSqlName(dialect, null, prefix);
            if (IsMulticolumn)
            {
                var factory = (VallaraBaseObject.Factory)_domain;
                VallaraProperty[] props = factory.Properties;
                for (int i = 0; i < props.Length; i++)
                {
                    if (i > 0)
                        sbuf.Append(sep);
                    props[i]._appendSqlColumnAssignment(queryContext, dialect, bizlogInstance, sep, sbuf, sqlName, forTest);
                }
            }
            else
            {
                sbuf.Append(dialect.BracketName(sqlName));
                sbuf.Append(" = ");
                if (bizlogInstance == null)
                    sbuf.Append(_getSqlParameterString(dialect, forTest ? VallaraSqlConnection.ParameterUsageEnum.Compare : VallaraSqlConnection.ParameterUsageEnum.Set));
                else
                    sbuf.Append(FormatSqlValue(dialect, bizlogInstance.GetPropertyValue(queryContext.Context, this)));
            }
        }
        internal void AppendSqlColumnAssignment(PrinoraQueryContext queryContext, PrinoraSqlDialect dialect, VallaraBaseObject bizlogInstance, string sep, StringBuilder sbuf, bool forTest)
        {
            _appendSqlColumnAssignment(queryContext, dialect, bizlogInstance, sep, sbuf, null, forTest);
        }

        /// <summary>
        /// Checked in order: a default value, primary-key membership or the Mandatory flag each
        /// force NOT NULL. Otherwise the raw domain decides. This can differ from Nullable, which
        /// looks only at the domain and the primary key.
        /// </summary>
        internal bool SqlColumnIsNullable
        {
            get
            {
                if (_defaultValue != null)
                    return false;
                if (BelongsToPrimaryKey)
                    return false;
                if (IsMandatory)
                    return false;
                return RawDomain.IsNullable;
            }
        }
        /// <summary>
        /// Counts the real columns a property occupies. Volatile properties count 0, plain ones 1,
        /// and multicolumn ones the sum over their subproperties. Address with non-volatile Street
        /// and City counts 2. The SQL read and write loops use this count to advance the column
        /// index.
        /// </summary>
        internal int SqlColumnCount
        {
            get
            {
                if (IsMulticolumn)
                {
                    var factory = (VallaraBaseObject.Factory)_domain;
                    VallaraProperty[] props = factory.Properties;
                    int n = 0;
                    for (int i = 0; i < props.Length; i++)
                    {
                        n += props[i].SqlColumnCount;
                    }
                    return n;
                }
                else
                {
                    if (IsVolatile)
                        return 0;
                    return 1;
                }
            }
        }

        /// <summary>
        /// When the dialect considers the value null and the column cannot hold a null, the
        /// domain's index null value is formatted in its place.
        /// </summary>
        public string FormatSqlValue(PrinoraSqlDialect dialect, object val)
        {
            VallaraDomain dom = RawDomain;
            if (dialect.IsNullValue(val) && !_potentiallyNullable)
                val = dom.GetIndexNullValue(dialect);
            return dom.FormatSqlValue(dialect, val);
        }
        /// <summary>
        /// For a multicolumn property, each subproperty writes its own value and the column index
        /// advances by that subproperty's column count: starting at 4 with a one-column Street,
        /// City lands at 5. A single column first substitutes the index null value for null, then
        /// converts enums to their SQL value. An enum domain's default is used only when the value
        /// is still null after that substitution. Any failure is rethrown with the value and the
        /// property name.
        /// </summary>
        public void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbCommand preparedCommand, int colIndex)
        {
            try
            {
                if (IsMulticolumn)
                {
                    var factory = (VallaraBaseObject.Factory)_domain;
                    VallaraProperty[] props = factory.Properties;
                    int m = colIndex;
                    for (int i = 0; i < props.Length; i++)
                    {
                        VallaraProperty prop = props[i];
                        object val2 = prop.GetInstanceValue((VallaraClassInstance)val);
                        prop.PutSqlValue(dialect, val2, preparedCommand, m);
                        m += prop.SqlColumnCount;
                    }
                }
                else
                {
                    if (val == null && !_potentiallyNullable)
                        val = RawDomain.GetIndexNullValue(dialect);
                    IDbDataParameter p = (IDbDataParameter)preparedCommand.Parameters[colIndex];
                    if (val != null && val.GetType().IsEnum)
                        val = VallaraCSharpEnum.Domain.GetSqlValue((Enum)val);

                    if (val == null && _domain is VallaraCSharpEnum.Domain && _domain.DefaultValue != null)
                        val = VallaraCSharpEnum.Domain.GetSqlValue((Enum)_domain.DefaultValue);
                    RawDomain.PutSqlValue(dialect, val, p);
                }
            }
            catch (Exception e)
            {
                throw new VallaraException(e, "Cannot put " + val + " into SQL column " + FullName);
            }
        }
        public string GetSqlTypeString(PrinoraSqlDialect dialect)
        {
            return RawDomain.GetSqlTypeString(dialect);
        }

        /// <summary>
        /// A multicolumn property builds a fresh object from the domain factory and fills each
        /// subproperty through SetBuilderValue, advancing by column count. This mirrors
        /// PutSqlValue. A single column that cannot be null maps the index null value back to null,
        /// except for string domains, which keep the value as read.
        /// </summary>
        internal object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
        {
            try
            {
                if (IsMulticolumn)
                {
                    var factory = (VallaraBaseObject.Factory)_domain;
                    VallaraProperty[] props = factory.Properties;
                    VallaraBaseObject result = (VallaraBaseObject)factory.NewInstance();
                    int m = colIndex;

                    for (int i = 0; i < props.Length; i++)
                    {
                        VallaraProperty prop = props[i];
                        object val2 = prop.GetSqlValue(cache, dialect, rs, m);
                        m += prop.SqlColumnCount;
                        prop.SetBuilderValue(result, val2);
                    }
                    return result;
                }
                VallaraDomain dom = RawDomain;
                object val = dom.GetSqlValue(cache, dialect, rs, colIndex);
                if (!_potentiallyNullable)
                {
                    object cur = dom.GetIndexNullValue(dialect);
                    if (cur != null && cur.Equals(val) && !(dom is VallaraString.Domain))
                        return null;
                }
                return val;
            }
            catch (Exception e)
            {
                throw new VallaraException(e, "Cannot read SQL column: " + FullName);
            }
        }
        /// <summary>
        /// Placeholder names come from the value offset, so each property's parameter is distinct
        /// within one class.
        /// </summary>
        private string _getSqlParameterString(PrinoraSqlDialect dialect, VallaraSqlConnection.ParameterUsageEnum usage)
        {
            return dialect.GetParameterString(_valueOffset, RawDomain.SqlDomain, usage);
        }
        /// <summary>
        /// SourceColumn takes the raw _columnName, so it is null for properties without an explicit
        /// column name.
        /// </summary>
        public void CreateSqlParameter(PrinoraSqlDialect dialect, IDbCommand command)
        {
            IDbDataParameter p = command.CreateParameter();
            p.ParameterName = _getSqlParameterString(dialect, VallaraSqlConnection.ParameterUsageEnum.Define);
            p.SourceColumn = _columnName;
            RawDomain.FillDbParameter(dialect, p);
            command.Parameters.Add(p);
        }
        #endregion

        #region validate
        internal delegate object ValueGetterDelegate();
        /// <summary>
        /// The value getter is deferred, so the value is read only if the domain rules call it.
        /// Result properties skip the domain rules, but the OnValidate handlers still run for them.
        /// </summary>
        public void ValidateRules(PrinoraContext context, VallaraBaseObject instance, VallaraErrorContainer errors)
        {
            ValueGetterDelegate valueGetter = delegate
            {
                return instance.BizlogContext.GetPropertyValue(context, this);
            };
            if (IsResult)
            {
                // skip validation of computed columns for the moment
            }
            else
            {
                Domain.ValidateRules(instance, Name, valueGetter, errors);
            }

            if (OnValidate != null)
                OnValidate(instance, errors);
        }
        #endregion

        #region misc

        /// <summary>
        /// Returns null when there is no expression string. It throws when the expression is
        /// present but its sub-expression is not an index expression.
        /// </summary>
        internal VallaraIndexExpression IndexExpression
        {
            get
            {
                if (_expressionStr == null)
                    return null;
                VallaraPropertyExpression ex = Expression;
                if (ex == null)
                    throw new VallaraException("bad expression type: " + Expression.GetType().FullName);
                var ie = ex.SubExpression as VallaraIndexExpression;
                if (ie == null)
                    throw new VallaraException("bad subexpression type: " + Expression.GetType().FullName);
                return ie;
            }
        }
        /// <summary>
        /// Matches the property's own name, or the name of any non-key property used as an argument
        /// of its index expression. A relation whose expression takes CustomerCode therefore
        /// matches the error name "CustomerCode". Because it calls IndexExpression, it throws for
        /// expression properties that are not index expressions.
        /// </summary>
        public bool MatchesError(string name)
        {
            if (_name.Equals(name))
                return true;
            VallaraIndexExpression ie = IndexExpression;
            if (ie != null)
            {
                var args = ie.Args;
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] is VallaraPropertyExpression)
                    {
                        VallaraProperty p = ((VallaraPropertyExpression)args[i]).Property;
                        if (!p._belongsToPrimaryKey && p._name.Equals(name))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Pairs argument i with index property i. With parentVar "p", childVar "c", argument Code
        /// and index property Id, this yields "p.Code = c.Id", and further pairs are joined with "
        /// AND ". Arguments that are not properties are skipped but still use up their index
        /// position. Null variables default to the table names, and the result is null when there
        /// is no index expression.
        /// </summary>
        public string GetJoinCondition(VallaraBaseObject.Factory parentFactory, string parentVar, VallaraBaseObject.Factory childFactory, string childVar)
        {
            VallaraIndexExpression ie = IndexExpression;
            if (ie == null)
                return null;
            if (parentVar == null)
                parentVar = parentFactory.TableName;
            if (childVar == null)
                childVar = childFactory.TableName;
            string result = null;
            VallaraProperty[] pidx = ie.Index.Properties;
            var args = ie.Args;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is VallaraPropertyExpression)
                {
                    VallaraProperty p = ((VallaraPropertyExpression)args[i]).Property;
                    VallaraProperty c = pidx[i];
                    string cur = parentVar + "." + p.ColumnName + " = " + childVar + "." + c.ColumnName;
                    result = result == null ? cur : (result + " AND " + cur);
                }
            }
            return result;
        }
        #endregion

        #region instance values

        /// <summary>
        /// Public entry point that creates and disposes its own lazy-scope context.
        /// </summary>
        public virtual object GetInstanceValue(VallaraClassInstance instance)
        {
            using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
                return GetInstanceValue(context, instance);
        }

        /// <summary>
        /// Tries the reflection getter first, then the field. Failing those, a base object is
        /// dispatched by layer: bizlog objects go to the mapper, then the accessors, then the
        /// object itself, while the other recognized layers ask the object directly. Interface
        /// members without a getter throw, and anything else is an internal error.
        /// </summary>
        internal object GetInstanceValue(PrinoraContext context, VallaraClassInstance instance)
        {
            InitMethods(instance);
            if (_objectGetMethod != null)
                return VallaraReflect.EvalMethod(instance, _objectGetMethod, VallaraArray.Empty);
            else if (_objectGetField != null)
                return VallaraReflect.EvalField(instance, _objectGetField);
            else
            {
                VallaraBaseObject baseObj = instance as VallaraBaseObject;
                if (baseObj != null)
                {
                    if (_belongsToInterface())
                        throw new VallaraException("cannot use interface property index to assign value: property=" + FullName);
                    if (baseObj.Layer == VallaraBaseObject.LayerEnum.Bizlog)
                    {
                        if (_mapper != null)
                            return _mapper.GetPropertyValue(baseObj, this);
                        if (_accessors != null)
                            return _accessors.GetPropertyValue(baseObj, this);
                        return baseObj.GetPropertyValue(context, this);
                    }
                    else if (baseObj.Layer == VallaraBaseObject.LayerEnum.Azure)
                    {
                        return baseObj.GetPropertyValue(context, this);
                    }
                    else if (baseObj.Layer == VallaraBaseObject.LayerEnum.Proxy)
                        return baseObj.GetPropertyValue(context, this);
                }
                throw VallaraCore.InternalError("cannot get instance value: " + FullName);
            }
        }
        /// <summary>
        /// Uses only the builder handles resolved by InitMethods, so it fails whenever
        /// initialization did not look up a setter for this instance's case.
        /// </summary>
        protected internal void SetBuilderValue(VallaraBaseObject baseObj, object val)
        {
            InitMethods(baseObj);

            if (_builderSetMethod != null)
                VallaraReflect.EvalMethod(baseObj, _builderSetMethod, new object[] { val });
            else if (_builderSetField != null)
                VallaraReflect.AssignField(baseObj, _builderSetField, val);
            else
                throw VallaraCore.InternalError("cannot init instance value: " + FullName);
        }
        /// <summary>
        /// The reflection setter receives the value converted to the domain's native type, but the
        /// field path assigns the value unconverted. Without either handle, base objects are
        /// dispatched by layer as on read.
        /// </summary>
        public virtual void SetInstanceValue(VallaraClassInstance instance, object val)
        {
            InitMethods(instance);
            if (_objectSetMethod != null)
            {
                VallaraReflect.EvalMethod(instance, _objectSetMethod, new object[] { Domain.ConvertToNativeType(val) });
            }

            else if (_objectSetField != null)
                VallaraReflect.AssignField(instance, _objectSetField, val);
            else
            {
                VallaraBaseObject baseObj = instance as VallaraBaseObject;
                if (baseObj != null)
                {
                    if (_belongsToInterface())
                        throw new VallaraException("cannot use interface property index to assign value: property=" + FullName);
                    else if (baseObj.Layer == VallaraBaseObject.LayerEnum.Bizlog)
                    {
                        // The mapper wins over the accessors, as on read. Without either, the
                        // object's own setter is called.
                        if (_mapper != null)
                            _mapper.SetPropertyValue(baseObj, this, val);
                        else if (_accessors != null)
                            _accessors.SetPropertyValue(baseObj, this, val);
                        else
                            baseObj.SetPropertyValue(this, val);
                        return;
                    }
                    else if (baseObj.Layer == VallaraBaseObject.LayerEnum.Proxy)
                    {
                        baseObj.SetPropertyValue(this, val);
                        return;
                    }
                }
                // For collection domains with no setter the call does nothing, because the
                // collection's children are set individually.
                if (Domain is VallaraCollection.Domain)
                {
                    // must be handled by children
                }
                else
                    throw VallaraCore.InternalError("cannot set instance value: " + FullName);
            }
        }
        #endregion

        #region xml

        /// <summary>
        /// Skips expression properties and null values. The tag is the column name when set,
        /// otherwise the name. An abstract-domain value gets its own child element, and the
        /// concrete factory of the object writes into it under the factory's name. Empty
        /// collections are skipped when CollectionCannotBeNull is set. Any failure is rethrown with
        /// the property's full name.
        /// </summary>
        public void WriteElementValue(XmlElement elt, VallaraClassInstance instance)
        {
            try
            {
                if (_expressionStr != null)
                    return;
                object obj = GetInstanceValue(instance);
                if (obj == null)
                    return;
                string tag = _name;
                if (_columnName != null)
                    tag = _columnName;
                if (_domain.IsAbstract && obj != null)
                {
                    XmlElement child = elt.OwnerDocument.CreateElement(tag);
                    elt.AppendChild(child);
                    VallaraDomain domain;

                    VallaraBaseObject baseObj = obj as VallaraBaseObject;
                    if (baseObj != null)
                        domain = baseObj.GetFactory();
                    else
                    {
                        VallaraSerializableObject so = obj as VallaraSerializableObject;
                        if (so != null)
                            domain = so.GetFactory();
                        else
                            throw new VallaraException("bad abstract domain for: " + obj.GetType().FullName);
                    }

                    domain.WriteXmlValue(child, domain.Name, obj, IsXmlElement);
                    return;
                }
                if (_domain is VallaraCollection.Domain && CollectionCannotBeNull)
                {
                    // check if we have empty collection, in that case skip serialization of this property !!!
                    VallaraCollection col = obj as VallaraCollection;
                    if (col != null)
                    {
                        if (col.Count == 0)
                            return;
                    }
                }
                _domain.WriteXmlValue(elt, tag, obj, IsXmlElement);
            }
            catch (Exception e)
            {
                throw new VallaraException(e, "Error while writing property " + this.FullName);
            }
        }

        /// <summary>
        /// Always reads by _name, never by column name, and passes no instance to the domain. A
        /// null is dropped only when the domain ignores XML nulls; otherwise it is written through
        /// the builder.
        /// </summary>
        public void SetXmlBuilderValue(VallaraBaseWorld world, XmlElement elt, VallaraBaseObject baseObj)
        {
            object val = _domain.ReadXmlValue(world, null, elt, _name, IsXmlElement);
            if (val == null && _domain.IgnoreXmlNull())
                return;
            SetBuilderValue(baseObj, val);
        }

        public void SetXmlValue(VallaraBaseWorld world, XmlElement elt, VallaraSerializableObject obj)
        {
            SetXmlValue(world, elt, obj, false);
        }

        /// <summary>
        /// A collection is found as a child element (column name first, otherwise name) and filled
        /// in place into the collection the instance already holds. If there is no such child, the
        /// collection is left untouched. A scalar is read and then set unless it is null. The
        /// null-ignore check runs before the Mandatory check, so with ignoreNullValue set a missing
        /// mandatory value passes silently.
        /// </summary>
        public void SetXmlValue(VallaraBaseWorld world, XmlElement elt, VallaraSerializableObject obj, bool ignoreNullValue)
        {
            try
            {
                if (_domain is VallaraCollection.Domain)
                {
                    XmlElement child;
                    if (!string.IsNullOrEmpty(_columnName))
                        child = VallaraXml.SelectChildElement(elt, _columnName);
                    else
                        child = VallaraXml.SelectChildElement(elt, _name);
                    if (child != null)
                    {
                        VallaraCollection coll = (VallaraCollection)GetInstanceValue(obj);
                        ((VallaraCollection.Domain)_domain).FillBuilder(world, obj, child, coll);
                    }
                }
                else
                {
                    object val = null;
                    if (_columnName != null)
                        val = _domain.ReadXmlValue(world, obj, elt, _columnName, IsXmlElement);
                    else
                        val = _domain.ReadXmlValue(world, obj, elt, _name, IsXmlElement);
                    if (val == null && (_domain.IgnoreXmlNull() || ignoreNullValue))
                        return;
                    if (val == null && (_flags & Flags.Mandatory) != 0)
                    {
                        throw new VallaraException("Property " + ColumnName + " is mandatory.");
                    }
                    SetInstanceValue(obj, val);
                }
            }
            catch (Exception e)
            {
                throw new VallaraException(e, "Error while reading property " + this.FullName);
            }
        }

        #endregion

        #region historization

        public bool IsHistorized
        {
            get
            {
                // True once a historized factory has been assigned.
                return HistorizedObjectFactory != null;
            }
        }

        public VallaraHistorizedObject.Factory HistorizedObjectFactory
        {
            get
            {
                return _historizedObjectFactory;
            }
            // The setter calls into the new factory straight away, so it must not be given null.
            set
            {
                _historizedObjectFactory = value;
                _historizedObjectFactory.RegisterHistorizedProperty(this);
            }
        }

        #endregion

        public string DomainParameterName
        {
            get
            {
                return _domainParameterName;
            }
            set
            {
                _domainParameterName = value;
            }
        }

        /// <summary>
        /// The raise helpers do nothing when no handler is attached.
        /// </summary>
        internal void RaiseOnBeforeGetEvent(VallaraTransactable instance)
        {
            if (OnBeforeGet != null)
                OnBeforeGet(instance);
        }

        internal void RaiseOnBeforeSetEvent(VallaraTransactable instance, object newValue)
        {
            if (OnBeforeSet != null)
                OnBeforeSet(instance, newValue);
        }

        internal void RaiseOnAfterSetEvent(VallaraTransactable instance)
        {
            if (OnAfterSet != null)
                OnAfterSet(instance);
        }

        /// <summary>
        /// An object factory never counts as an interface, even when it also derives from
        /// VallaraInterface.
        /// </summary>
        private bool _belongsToInterface()
        {
            if (_declaringClass is VallaraBaseObject.Factory)
            {
                return false;
            }
            else
                return _declaringClass is VallaraInterface;
        }

        /// <summary>
        /// Returns the flags as given; the domain argument is not consulted.
        /// </summary>
        private static Flags _fixFlags(Flags flags, VallaraDomain domain)
        {
            return flags;
        }

        #region others

        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// Preserves order and reads each thunk's Property at the time of the call.
        /// </summary>
        private static VallaraProperty[] _resolvePropertyThunks(VallaraPropertyThunk[] propertyThunks)
        {
            VallaraProperty[] result = new VallaraProperty[propertyThunks.Length];
            for (int i = 0; i < propertyThunks.Length; i++)
                result[i] = propertyThunks[i].Property;
            return result;
        }

        public VallaraProperty[] ResolveReferences()
        {
            return _resolvePropertyThunks(_propertyReferences);
        }

        /// <summary>
        /// If a descriptor already exists, it is returned and baseDescriptor is ignored.
        /// </summary>
        public DescriptorClass GetDescriptor(PropertyDescriptor baseDescriptor)
        {
            if (_descriptor == null)
                _descriptor = new DescriptorClass(baseDescriptor, this);
            return _descriptor;
        }

        /// <summary>
        /// Only ever sets flags, so a property that once belonged to a primary key stays a key
        /// member.
        /// </summary>
        internal void SetBelongsToIndex(bool isPrimary)
        {
            _belongsToIndex = true;
            if (isPrimary)
                _belongsToPrimaryKey = true;
            _usedByRelation = true;
        }
        /// <summary>
        /// Dialects with extra columns use ColumnName, while others use the name the factory maps
        /// for this property. The result then goes through the dialect's renaming, then gets the
        /// prefix with an underscore and the table prefix with a dot. With prefix "Address", name
        /// City and table prefix "t", the result is "t.Address_City".
        /// </summary>
        private string _getSqlName(PrinoraSqlDialect dialect, string tablePrefix, string prefix)
        {
            string sqlName;
            if (dialect.HasExtraColumns())
                sqlName = ColumnName;
            else
                sqlName = _getBaseObjectFactory().MapOriginalPropertyName(this);
            sqlName = dialect.GetSqlName(sqlName);
            if (prefix != null)
                sqlName = prefix + "_" + sqlName;
            if (!string.IsNullOrEmpty(tablePrefix))
                sqlName = tablePrefix + "." + sqlName;
            return sqlName;
        }

        internal void SetValueOffset(int val)
        {
            _valueOffset = val;
        }

        public VallaraCacheParameter CacheParameter
        {
            get
            {
                return _cacheParameter;
            }
            set
            {
                _cacheParameter = value;
            }
        }

        /// <summary>
        /// Copies the array into one that is one slot larger and stores the property last. Existing
        /// entries are not checked.
        /// </summary>
        private void _addReferencingProperty(VallaraProperty property)
        {
            int i = _referencingProperties.Length;
            VallaraProperty[] newArr = new VallaraProperty[i + 1];
            Array.Copy(_referencingProperties, newArr, i);
            _referencingProperties = newArr;
            _referencingProperties[i] = property;
        }

        /// <summary>
        /// Resolves the domain thunk first, so later checks see the concrete domain. For
        /// object-factory classes it parses the expression and registers this property as a
        /// referencing property on each property argument of its index expression. With full world
        /// verification enabled, it also resolves the reflection handles with no instance. Any
        /// failure is rethrown with the property's full name.
        /// </summary>
        internal void Verify()
        {
            //strongly type test on known loading expression
            try
            {
                bool testedPropertyExpression = false;
                if (_domain != null)
                    _domain = _domain.ResolveThunk();
                if (DeclaringClass is VallaraBaseObject.Factory)
                {
                    _initExpression();
                    testedPropertyExpression = true;
                    var ie = Expression.SubExpression as VallaraIndexExpression;
                    if (ie != null)
                    {
                        foreach (var arg in ie.Args)
                        {
                            var pe = arg as VallaraPropertyExpression;
                            if (pe != null)
                                pe.Property._addReferencingProperty(this);
                        }
                    }

                }
                // Multicolumn requires a domain that is an object factory, because every SQL
                // method casts the domain to VallaraBaseObject.Factory.
                if (IsMulticolumn)
                    if (!(_domain is VallaraBaseObject.Factory))
                        throw new VallaraException("MULTI_COLUMN flag may only be set if domain describes a kernel value");
                if (PrinoraCacheConfigContainer.FullWorldVerification)
                {
                    InitMethods(null);
                    if (!testedPropertyExpression)
                        _initExpression();
                }
            }
            catch (Exception e)
            {
                throw new VallaraException(e, "verification failed for property " + FullName);
            }
        }

        private VallaraPermission _readPermission;
        public VallaraPermission ReadPermission
        {
            get
            {
                return _readPermission;
            }
            set
            {
                _readPermission = value;
            }
        }

        private VallaraPermission _writePermission;
        public VallaraPermission WritePermission
        {
            get
            {
                return _writePermission;
            }
            set
            {
                _writePermission = value;
            }
        }

        /// <summary>
        /// True when either a read or a write permission is assigned.
        /// </summary>
        internal bool NeedSecurity
        {
            get 
            {
                return _readPermission != null || _writePermission != null;
            }
        }
        #endregion

        /// <summary>
        /// Flag values are single bits stored in a ulong and combined with bitwise OR. Tests use
        /// HasFlag or a mask, as in CanResetValue and SetXmlValue.
        /// </summary>
        [Serializable, Flags]
        public enum Flags : ulong
        {
            None = 0,

            /// <summary>
            /// colonne not null autorisée à null pour la création seulement a ete creee illegalement, on ne 
            /// peut pas distinguer les cas "null" et "chaine vide", et si la colonne a ete declaree avec
            /// mandatory on perd la possibilité de forcer une chaine vide.
            /// </summary>
            Mandatory = 1,

            /// <summary>
            /// la valeur de cette propriété peut changer  sans qu'un get a été fait (ex : openpath) 
            /// </summary>
            Volatile = 2,

            /// <summary>
            /// contexte de saisie dans un form, un record list, no initial... une suppression 
            /// avec un parent mandatoryRelation qui n'existe plus ne déclenche pas une erreur
            /// mais une menu contextuel qui permet une suppression en cascade 
            /// </summary>
            Vital = 4,

            /// <summary>
            /// cet attribut reflete la sematique externe de l'index, il ne permet pas a lui seul de juger
            /// des droits entre deux objets d'index.
            /// Une champs non pas FLAT_INDEX peut etre une copie du champs de reference et positionner
            /// le champs d'origine a FLAT_INDEX sans que ce soit incorrect. il y a un test a ce sujet
            /// dans le core de l'index de PRINORA. 
            /// </summary>
            FlatIndex = 8,

            /// <summary>
            /// seulement pour le champs this en primary
            /// creer une sequence et l'assosier à la propriéte this pour les children 
            /// classe pour allouer un id pour ce type de classe 
            ///	/!\ attention au rechargement d'un monde 
            /// </summary>
            Sequence = 16,

            /// <summary>
            /// si this est complex, tous les champs de de son type prenne le valeur de this 
            /// </summary>
            Multicolumn = 32,

            /// <summary>
            /// pour l'import/export XML, ajoute une balise au lieu d'un attribut.
            /// </summary>
            XmlElement = 64,

            /// <summary>
            /// une colonne mandatory par celluleur mais qui ne l'est pas dans en edit
            /// </summary>
            EditMandatory = 128,

            /// <summary>
            /// la propriété est en lecture seule (un property getter sans setter)
            /// </summary>
            ReadOnly = 256,

            /// <summary>
            /// la propriété ne peut pas être remise à zéro (utilisé uniquement
            /// par le meta GUI)
            /// </summary>
            NoReset = 512,

            /// <summary>
            /// La propriété ne doit pas être statistifiée en XDB (norme Sage)
            /// </summary>
            ParentObject = 1024,

            /// <summary>
            /// La propriété appartient a un champ système.
            /// </summary>
            System = 2048,

            /// <summary>
            /// Put this property in a seperate model in the object browser.
            /// For example, the Company property of AccountCategory belongs to the 
            /// SGA model that restricts the use of this control.
            /// </summary>
            RestrictedModel = 4096,

            /// <summary>
            /// Read through IsCustomData.
            /// </summary>
            CustomData = 8192,

            /// <summary>
            /// Makes WriteElementValue skip a collection property whose collection is empty.
            /// </summary>
            CollectionCannotBeNull = 16384,
        }

        /// <summary>
        /// An immutable record of one property change. Only code in this assembly can create it.
        /// </summary>
        public class Modification
        {
            private VallaraProperty _property;
            private object _oldValue;
            private object _currentValue;
            internal Modification(VallaraProperty property, object oldValue, object currentValue)
            {
                _property = property;
                _oldValue = oldValue;
                _currentValue = currentValue;
            }

            public VallaraProperty Property
            {
                get
                {
                    return _property;
                }
            }

            public object OldValue
            {
                get
                {
                    return _oldValue;
                }
            }

            public object CurrentValue
            {
                get
                {
                    return _currentValue;
                }
            }
        }


        #region descriptor class
        /// <summary>
        /// Adapts the property to the System.ComponentModel descriptor model. Values are read and
        /// written through the property's instance accessors, with the domain converting to and
        /// from the component-model type.
        /// </summary>
        public class DescriptorClass : VallaraPropertyDescriptor
        {
            protected internal DescriptorClass(VallaraProperty property) :
                base(property.DeclaringClass, property._name, EmptyAttributes, false)
            {
                _property = property;
            }

            protected internal DescriptorClass(PropertyDescriptor baseDescriptor, VallaraProperty property)
                : base(property.DeclaringClass, baseDescriptor, false)
            {
                _property = property;
            }

            public VallaraProperty Property
            {
                get
                {
                    return _property;
                }
            }

            public override Type ComponentType
            {
                get
                {
                    return _property.DeclaringClass.Type;
                }
            }

            /// <summary>
            /// Reports the domain's component-model type, which GetValue also converts to, rather
            /// than the native type.
            /// </summary>
            public override Type PropertyType
            {
                get
                {
                    return _property.Domain.ComponentModelType;
                }
            }

            /// <summary>
            /// Resetting is refused for read-only descriptors and for properties flagged NoReset.
            /// </summary>
            public override bool CanResetValue(object component)
            {
                if (IsReadOnly)
                    return false;
                return (_property.PropertyFlags & Flags.NoReset) == 0;
            }

            /// <summary>
            /// The component must be a VallaraClassInstance, otherwise the cast throws.
            /// </summary>
            public override object GetValue(object component)
            {
                VallaraClassInstance instance = (VallaraClassInstance)component;
                return _property.Domain.ConvertToComponentModelType(_property.GetInstanceValue(instance));
            }

            /// <summary>
            /// Looks for a parameterless method named Reset plus the property name as written, for
            /// example "ResetAmount". If it exists it is invoked; otherwise the domain default is
            /// assigned through SetInstanceValue.
            /// </summary>
            public override void ResetValue(object component)
            {
                VallaraClassInstance instance = (VallaraClassInstance)component;
                MethodInfo methodInfo = VallaraReflect.LookupMethod(instance.GetType(), "Reset" + _property.Name, new Type[] { }, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                System.Reflection.BindingFlags.NonPublic);
                if (methodInfo != null)
                    methodInfo.Invoke(instance, new object[] { });
                else
                    _property.SetInstanceValue(instance, _property.Domain.DefaultValue);
            }

            public override void SetValue(object component, object val)
            {
                VallaraClassInstance instance = (VallaraClassInstance)component;
                _property.SetInstanceValue(instance, val);
            }

            /// <summary>
            /// Returns true for every component, so every value is treated as worth serializing.
            /// </summary>
            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            private readonly VallaraProperty _property;
            /// <summary>
            /// The empty attribute list passed by the constructor that has no base descriptor.
            /// </summary>
            static readonly Attribute[] EmptyAttributes = new Attribute[0];
        }
        #endregion
    }
    #endregion
}
