using System;
using System.Text;
using System.ComponentModel;
using System.Resources;
using System.Reflection;
using System.Xml;
using System.Web.UI.Design;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Globalization;
using Valdera.Kernel.Reflection;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for VallaraClass.
	/// </summary>
	[Serializable()]
	public abstract class VallaraClass: VallaraDomain, IDataSourceViewSchema
	{
		#region Management
		/// <summary>
		/// An empty array for VallaraClass
		/// </summary>
		public static readonly VallaraClass[] EmptyArray = new VallaraClass[0];

		private string _name;
		private string _statisticsItemName;
		private int _internalId=-1;
		private VallaraHashtable _propertiesByName = new VallaraHashtable();
		private VallaraHashtable _propertiesByColumnName = new VallaraHashtable();
		private VallaraClass _parentClass;
		private bool _isAbstract;
		private bool _isEntity;
		private VallaraArrayList _parentObjectList;
		private bool _hasCreateService;
		private bool _hasUpdateService;
		private bool _hasDeleteService;
		VallaraProperty[] _cacheParameterProperties=VallaraProperty.EmptyArray;
		private ResourceManager[] _cacheRM;
		private bool _isManager;
		private VallaraHashtable _methodsByName = new VallaraHashtable();
		VallaraProperty[] _properties;
		VallaraProperty[] _vitalProperties;
		VallaraMethod[] _methods;
		VallaraClass[] _subclasses=EmptyArray;
		VallaraBaseWorld _world;

		VallaraProperty _historyMinVersionProperty;
		VallaraProperty _historyMaxVersionProperty;
		VallaraHistorizedObject.Factory _defaultHistorizedObjectFactory;
		VallaraHistorizedObject.Factory[] _historizedObjectFactories = new VallaraHistorizedObject.Factory[0];

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="world"></param>
		/// <param name="tp"></param>
		/// <param name="name"></param>
		protected internal VallaraClass(VallaraBaseWorld world, System.Type tp, string name)
			: base(VallaraTypeCode.Object, tp, null, true)
		{
			_world=world;
			_name=name;
			_statisticsItemName="VallaraClass("+_name+")";

			_properties=VallaraProperty.EmptyArray;
			_vitalProperties=VallaraProperty.EmptyArray;
			_methods=VallaraMethod.EmptyArray;

			if (_world!=null)
			{
				// The id is read before AddClass, so it equals the world's domain count at that
				// moment, for example 5 when five domains are already known.
				_internalId=_world.DomainCount;
				_world.AddClass(this);
			}

			if (tp != null)
			{
				lock(_hashByType.SyncRoot)
				{
					// The type registry is static and shared by all worlds; a later class built
					// for the same type replaces the earlier entry.
					_hashByType[tp]=this;
				}
			}

			// Set last, once the name and arrays are initialised.
			SetExpressionCompiler(
				new VallaraClassExpressionCompiler(this));
		}


		internal VallaraClass(string name, System.Type type)
			: base(VallaraTypeCode.Object, type, null, true)
		{
			_name=name;
			_statisticsItemName="VallaraClass("+_name+")";

			_properties=VallaraProperty.EmptyArray;
			_vitalProperties=VallaraProperty.EmptyArray;
			_methods=VallaraMethod.EmptyArray;


			if (type != null)
			{
				lock(_hashByType.SyncRoot)
				{
					// Same registry rule as the world-bound constructor: last registration for a
					// type wins.
					_hashByType[type]=this;
				}
			}

			SetExpressionCompiler(
				new VallaraClassExpressionCompiler(this));
		}



		/// <summary>
		/// Enable Historization
		/// </summary>
		/// <param name="factories"></param>
		/// <exception cref="VallaraException"/>
		protected internal void EnableHistorizationSupport(params VallaraHistorizedObject.Factory[] factories)
		{
			// An empty factory list is rejected before the early return, so even a repeated call
			// on an already historized class throws when given no factories.
			if (factories.Length==0) throw new VallaraException("At least one historyFactory must be provided");
			// Idempotent: once the history properties exist, later calls return here and keep the
			// factories from the first call.
			if (_historyMinVersionProperty!=null) return;
			_historyMinVersionProperty = new VallaraProperty(this, "HistoryMinTime", "HISTORY_MinTime", Valdera.Kernel.DateTime.VallaraTimestamp.DefaultDomain, VallaraProperty.Flags.Mandatory);
			_historyMaxVersionProperty = new VallaraProperty(this, "HistoryMaxTime", "HISTORY_MaxTime", Valdera.Kernel.DateTime.VallaraTimestamp.DefaultDomain, VallaraProperty.Flags.Mandatory);
			_historizedObjectFactories = factories;
		}

		/// <summary>
		/// True if at least one history factory is registered
		/// </summary>
		protected internal bool BizlogSupportsHistorization
		{
			// Historization counts as supported once at least one factory is registered; the
			// default factory is not considered.
			get{return _historizedObjectFactories!=null && _historizedObjectFactories.Length>0;}
		}

		/// <summary>
		/// array
		/// </summary>
		protected internal VallaraHistorizedObject.Factory[] HistorizedObjectFactories
		{
			get{return _historizedObjectFactories;}
		}

		/// <summary>
		/// The default history factory
		/// </summary>
		protected internal VallaraHistorizedObject.Factory DefaultHistorizedObjectFactory
		{
			get{return _defaultHistorizedObjectFactory;}
			set{_defaultHistorizedObjectFactory=value;}
		}

		/// <summary>
		/// The default registration key is a key used for lockup and registration. By default,
		/// this key is the full name of the type.
		/// </summary>
		/// <returns></returns>
		protected internal override string GetDefaultRegistrationKey()
		{
			// Classes register under the full type name, for example "Ns.Customer".
			return Type.FullName;
		}
		#endregion

		#region By type registry
		private static VallaraHashtable _hashByType = new VallaraHashtable();

		/// <summary>
		/// The java class associated to this VallaraClass
		/// </summary>
		[Obsolete("replace by LoookupByType")]
		static public VallaraClass LookupByJavaClass(System.Type type)
		{
			return LookupByType(type);
		}

		/// <summary>
		/// Returns the VallaraClass registered for the type; throws if none.
		/// </summary>
		[Obsolete("replace by FindByType")]
		static public VallaraClass FindByJavaClass(System.Type type)
		{
			return FindByType(type);
		}

		/// <summary>
		/// The java class associated to this VallaraClass
		/// </summary>
		static public VallaraClass LookupByType(System.Type type)
		{
			lock(_hashByType.SyncRoot)
			{
				return (VallaraClass) _hashByType[type];
			}
		}

		/// <summary>
		/// The java class associated to this VallaraClass
		/// </summary>
		static public VallaraClass FindByType(System.Type type)
		{
			VallaraClass res=LookupByType(type);
			// Unlike LookupByType, a missing registration is treated as an internal error.
			if (res==null) throw VallaraCore.InternalError("no class registered for type : "+type.FullName);
			return res;
		}

		/// <summary>
		/// <see cref="object.ToString"/>
		/// </summary>
		public override string ToString()
		{
			return _name;
		}
		#endregion
		#region IsManager

		/// <summary>
		/// Returns True if this class is used as a manager class. This occurs
		/// when saying "forManager" i the context senntence.
		/// </summary>
		/// 
		public bool IsManager
		{
			get
			{
				return _isManager;
			}
		}

		/// <summary>
		/// <see cref="Valdera.Kernel.Core.IPrinoraSystemFactory"/>
		/// </summary>
		public bool IsSystem
		{
			get
			{
				// Decided by the runtime type of this class, not by any stored flag.
				return this is Valdera.Kernel.Core.IPrinoraSystemFactory;
			}
		}

		/// <summary>
		/// Marks this class as a manager class.
		/// </summary>
		protected internal void SetIsManager()
		{
			_isManager=true;
		}
		#endregion

		#region Name-based accessors
		/// <summary>
		/// The defined name of the class
		/// </summary>
		public override string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// The statistics item name is used by the profiler to bench different karl operations
		/// </summary>
		public string StatisticsItemName
		{
			get
			{
				return _statisticsItemName;
			}
		}
		#endregion

		#region Getters
		/// <summary>
		/// The class index in its world
		/// </summary>
		public int InternalId
		{
			get
			{
				return _internalId;
			}
		}


		/// <summary>
		/// The array of VallaraProperties. Returned value must be considered as read-only
		/// </summary>
		public VallaraProperty[] Properties
		{
			get{return _properties;}
		}

		/// <summary>
		/// True whether it is worth looking for sub-objects
		/// </summary>
		internal bool VitalSubObjects
		{
			// True only when at least one vital relationship was added.
			get{return (_vitalProperties.Length!=0);}
		}

		/// <summary>
		/// Returns an array of all non-recursive relationships
		/// </summary>
		internal VallaraProperty[] VitalProperties
		{
			get{return _vitalProperties;}
		}

		/// <summary>
		/// The number of defined properties
		/// </summary>
		public int PropertyCount
		{
			get{return Properties.Length;}
		}

		/// <summary>
		/// WorlObject
		/// </summary>
		public VallaraBaseWorld WorldObject
		{
			get{return _world;}
		}

		/// <summary>
		/// True if the object has a database representation
		/// </summary>
		public bool IsEntity
		{
			get{return _isEntity;}
			set{_isEntity=value;}
		}

		/// <summary>
		/// An array of members belonging to primary key used as cache
		/// parameters. An empty array if there is no parameter cache.
		/// </summary>
		public VallaraProperty[] CacheParameterProperties
		{
			get{return _cacheParameterProperties;}
		}

		/// <summary>
		/// Returns True if this class is abstract
		/// </summary>
		override public bool IsAbstract
		{
			get
			{
				return _isAbstract;
			}
			set
			{
				_isAbstract=value;
			}
		}
		#endregion

		#region Service accessors

		/// <summary>
		/// HasCreateService
		/// </summary>
		public bool HasCreateService
		{
			get{return _hasCreateService;}
			set{_hasCreateService = value;}
		}

		/// <summary>
		/// HasUpdateService
		/// </summary>
		public bool HasUpdateService
		{
			get{return _hasUpdateService;}
			set{_hasUpdateService = value;}
		}

		/// <summary>
		/// HasDeleteService
		/// </summary>
		public bool HasDeleteService
		{
			get{return _hasDeleteService;}
			set{_hasDeleteService = value;}
		}
		#endregion

		#region Verification

		/// <summary>
		/// <see cref="VallaraDomain.Verify"/>
		/// </summary>
		public override void Verify()
		{
			VallaraProperty parentObjectProperty=null;

			VallaraProperty[] props=this.Properties;
			// Reset so that calling Verify again rebuilds the cache key list instead of appending
			// duplicates.
			_cacheParameterProperties=VallaraProperty.EmptyArray;
			for (int i=0;i<props.Length;i++)
			{
				props[i].Verify();

				if (0!=(props[i].PropertyFlags&VallaraProperty.Flags.ParentObject))
				{
					parentObjectProperty=props[i];
					if (_parentObjectList==null) _parentObjectList=new VallaraArrayList();
					_parentObjectList.Add(parentObjectProperty);
					if (!(parentObjectProperty.Domain is VallaraClass)) throw new VallaraException("invalid domain for parent object property: "+parentObjectProperty.FullName);
					VallaraClass cls=(VallaraClass) parentObjectProperty.Domain;
					if (!cls.IsEntity) throw new VallaraException("invalid domain for parent object property: "+parentObjectProperty.FullName+", "+this.Name+" must be an entity or a subobject");
				}

				if (props[i].CacheParameter!=null)
				{
					// Cache parameters must be primary key members; they are collected in property
					// order.
					if (!props[i].BelongsToPrimaryKey) throw new VallaraException("cache parameter property must belong to primary key: "+props[i].FullName);
					_cacheParameterProperties=(VallaraProperty[]) VallaraArrayReflect.Append(_cacheParameterProperties, props[i]);
				}
			}

			if (parentObjectProperty!=null && !this.IsEntity) throw new VallaraException("class "+this.Name+" has an unexpected parent object property: "+parentObjectProperty.Name);

			for (int j=0; j<_methods.Length; j++) _methods[j].Verify();

			// After verification the name and column lookup tables become read-only, so
			// AddProperty and AddMethod must run before Verify.
			Freeze();
		}

		/// <summary>
		/// Makes the lookup tables read-only
		/// </summary>
		public void Freeze()
		{
			_propertiesByName.SetReadOnly();
			_propertiesByColumnName.SetReadOnly();
			_methodsByName.SetReadOnly();
		}

		#endregion
		#region Parent/sub class stuff

		internal void SetParentClass(VallaraClass clas)
		{
			// Setting the same parent twice is a no-op, so the class is not appended twice to the
			// parent's subclass list.
			if (_parentClass==clas) return;
			// A class can have only one parent; reparenting to a different class trips this
			// assertion.
			VallaraCore.Assert(_parentClass==null);
			_parentClass=clas;
			// Keeps the reverse link so that Subclasses and GetAllSubclasses can walk down the
			// hierarchy.
			clas._subclasses=(VallaraClass[])VallaraArrayReflect.Append(clas._subclasses,this);
		}

		/// <summary>
		/// In an inheritance context, returns the direct super-class. Returns null
		/// otherwise.
		/// </summary>
		public VallaraClass ParentClass
		{
			get{return _parentClass;}
		}

		/// <summary>
		/// In an inheritance context, returns all the direct subclasses of this
		/// class. 
		/// </summary>
		public VallaraClass[] Subclasses
		{
			get{return _subclasses;}
		}


		/// <summary>
		/// Fills an VallaraArrayList with all takenover subclasses.(The returned list eventually contains sub-sub-subclasses if any).
		/// </summary>
		private void _fillAllSubclasses(VallaraClass[] classes, VallaraArrayList list)
		{
			// Depth-first, pre-order: each child comes before its own descendants, for example B,
			// B1, B2, C for children B and C where B has B1 and B2.
			for (int i=0; i<classes.Length; i++)
			{
				VallaraClass cls=classes[i];
				list.Add(cls);
				_fillAllSubclasses(cls._subclasses, list);
			}
		}


		/// <summary>
		/// Returns the list of all takenover subclasses. (The returned value
		/// eventually contains sub-sub-subclasses if any).
		/// </summary>
		public VallaraClass[] GetAllSubclasses()
		{
			VallaraArrayList list=new VallaraArrayList();
			_fillAllSubclasses(_subclasses, list);
			VallaraClass[] res=new VallaraClass[list.Count];
			list.CopyTo(res);
			return res;
		}

		/// <summary>
		/// True if the domain is this class or one of its ancestors
		/// </summary>
		public bool IsAssignableFrom(VallaraDomain domain)
		{
			// Walks up the parent chain from this class, so the result is true when domain is this
			// class or one of its ancestors.
			if (domain==this) return true;
			return (_parentClass!=null && _parentClass.IsAssignableFrom(domain));
		}
		#endregion


		#region Setters
		internal void AddProperty(VallaraProperty prop)
		{
			// Disabled properties are dropped unless they are calculated, because calculated ones
			// still need a slot.
			if (!prop.IsEnabled && prop.ExpressionStr==null) return;
			// The value offset is the index the property gets in _properties: the third property
			// added gets offset 2.
			prop.SetValueOffset(Properties.Length);
			_properties=(VallaraProperty[]) VallaraArrayReflect.Append(_properties,prop);
			// Vital relationships are tracked separately so that VitalSubObjects can answer
			// without scanning every property.
			if (prop.IsVitalRelationship) _vitalProperties=(VallaraProperty[]) VallaraArrayReflect.Append(_vitalProperties, prop);
			// Keys are upper-cased, which makes name and column lookups case-insensitive.
			_propertiesByName[prop.Name.ToUpper()]=prop;
			// Properties without a column name are reachable only by name.
			if (!String.IsNullOrEmpty(prop.ColumnName)) _propertiesByColumnName[prop.ColumnName.ToUpper()]=prop;
		}
		#endregion

		#region Getting properties or methods
		/// <summary>
		/// Returns a property find by its name. Null is returned if no property has
		/// the requested name.
		/// </summary>
		/// <returns>The requested property or Null if no property found</returns>
		public override VallaraProperty GetPropertyByName(string name)
		{
			VallaraProperty res=(VallaraProperty) _propertiesByName[name.ToUpper()];
			// Falls back to the column name, so a name that matches neither a property name nor a
			// column returns null.
			if (res==null) res=(VallaraProperty) _propertiesByColumnName[name.ToUpper()];
			return res;
		}

		/// <summary>
		/// Returns a property find by its name. Null is returned if no property has
		/// the requested name.
		/// </summary>
		/// <returns>The requested property or Null if no property found</returns>
		public VallaraProperty GetPropertyByColName(string name)
		{
			// Column names are stored upper-cased; the loop below compares the raw column names
			// with exact case.
			VallaraProperty prp=(VallaraProperty) _propertiesByColumnName[name.ToUpper()];
			if (prp!=null) return prp;

			VallaraProperty[] props=this.Properties;
			for (int i=0;i<props.Length;i++)
			{
				VallaraProperty p=props[i];
				if (name.Equals(p.ColumnName)) return p;
			}

			return null;
		}

		internal void AddMethod(VallaraMethod method)
		{
			_methods=(VallaraMethod[]) VallaraArrayReflect.Append(_methods, method);
			string name=method.Name;
			// Overloads form a chain with the most recently added method first; the new method
			// points to the previous head.
			method.SetNextOverload((VallaraMethod) _methodsByName[name]);
			_methodsByName[name]=method;
		}

		/// <summary>
		/// Returns the first method bound with this name. If the method
		/// is not found a null reference is returned.
		/// </summary>
		/// <exception cref="VallaraException"/>
		public VallaraMethod LookupFirstMethod(string name)
		{
			// Method names are stored as given, so unlike properties this lookup is
			// case-sensitive.
			return (VallaraMethod) _methodsByName[name];
		}

		/// <summary>
		/// Returns the first method bound with this name. If the method
		/// is not found an exception is thrown.
		/// </summary>
		/// <exception cref="VallaraException"/>
		/// <exception cref="VallaraNotFoundException"/>
		public VallaraMethod FindFirstMethod(string name)
		{
			VallaraMethod res=LookupFirstMethod(name);
			if (res==null) throw new VallaraException("method "+name+" not found in class "+_name);
			return res;
		}

		/// <summary>
		/// Returns A method which signature is as indicated
		/// </summary>
		/// <param name="signature">The signature of the method to lookup</param>
		/// <returns></returns>
		/// <exception cref="VallaraException"/>
		public VallaraMethod LookupMethodBySignature(string signature)
		{
			// The method name is everything before the first parenthesis: "Save(int)" is looked up
			// under "Save".
			int iparenthesis=signature.IndexOf('(');
			// A signature without a parenthesis is an error, not a miss, so callers get an
			// exception instead of null.
			if (iparenthesis==-1) throw new VallaraException("bad signature: "+signature);
			string name=signature.Substring(0, iparenthesis);

			for (VallaraMethod mths=LookupFirstMethod(name); mths!=null; mths=mths.NextOverload)
			{
				// Only an exact, case-sensitive match of the whole signature is accepted among the
				// overloads.
				if (mths.Signature.Equals(signature)) return mths;
			}

			return null;
		}

		/// <summary>
		/// Returns A method which signature is as indicated
		/// </summary>
		/// <exception cref="VallaraException"/>
		/// <exception cref="VallaraNotFoundException"/>
		public VallaraMethod FindMethodBySignature(string signature)
		{
			VallaraMethod res=LookupMethodBySignature(signature);
			if (res==null) throw new VallaraException("method signature "+signature+" not found in class "+_name);
			return res;
		}
		#endregion

		#region XML Support

		/// <summary>
		/// Writes the non-calculated properties of the instance into the element
		/// </summary>
		public void WriteXmlProperties(XmlElement elt, VallaraClassInstance instance)
		{
			VallaraProperty[] properties = this.Properties;
			for(int i = 0; i < properties.Length; i++)
			{
				VallaraProperty member = properties[i];
				// Calculated properties are skipped because their values are derived from the
				// others on load.
				if(member.ExpressionStr != null) continue; // we must not write calculated properties for saving
				member.WriteElementValue(elt, instance);
			}
		}


		/// <summary>
		/// Dumps instance as an XmlDocument
		/// </summary>
		/// <returns></returns>
		public XmlDocument ToXmlDocument(VallaraClassInstance instance)
		{
			XmlDocument res=new XmlDocument();
			XmlElement elt=ToXmlElement(instance, res);
			// The element becomes the document root.
			res.AppendChild(elt);
			return res;
		}


		/// <summary>
		/// Converts this vallaraObject to an XmlElement. No document is tied to the returned element.
		/// </summary>
		/// <returns></returns>
		public XmlElement ToXmlElement(VallaraClassInstance instance, XmlDocument doc)
		{
			// The element is named after the class; the caller decides where to attach it.
			XmlElement elt=doc.CreateElement(this._name);
			WriteXmlProperties(elt, instance);
			return elt;
		}


		/// <summary>
		/// Converts an xml document to a value
		/// </summary>
		public object CreateFromXmlDocument(XmlDocument doc)
		{
			return CreateFromXmlDocument(_world, doc);
		}


		/// <summary>
		/// Converts an xml element to an VallaraObject
		/// </summary>
		/// <exception cref="VallaraException"/>
		public object CreateFromXmlElement(XmlElement elt)
		{
			// Parses against this class's world, which is null for classes built without one.
			return base.CreateFromXmlElement(_world, null, elt);
		}
		#endregion

		#region ComponentModel.TypeDescriptor surrogate

		/// <summary>
		/// Returns the class name of the specified component using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public static string GetClassName(object component)
		{
			return System.ComponentModel.TypeDescriptor.GetClassName(component, true);
		}

		/// <summary>
		/// Returns a collection of custom attributes for the specified component using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public static AttributeCollection GetAttributes(object component)
		{
			return System.ComponentModel.TypeDescriptor.GetAttributes(component, true);
		}

		/// <summary>
		/// Returns the name of the specified component using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public static string GetComponentName(object component)
		{
			return System.ComponentModel.TypeDescriptor.GetComponentName(component, true);
		}

		/// <summary>
		/// Returns a converter for the specified component using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public static TypeConverter GetConverter(object component)
		{
			return System.ComponentModel.TypeDescriptor.GetConverter(component, true);
		}

		/// <summary>
		/// Returns the event that is the default for the specified component using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public static EventDescriptor GetDefaultEvent(object component)
		{
			return System.ComponentModel.TypeDescriptor.GetDefaultEvent(component, true);
		}

		/// <summary>
		/// Returns the property that is the default for the specified component using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public static PropertyDescriptor GetDefaultProperty(object component)
		{
			return System.ComponentModel.TypeDescriptor.GetDefaultProperty(component, true);
		}

		/// <summary>
		/// Returns an editor of the specified type for the specified component using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <param name="editorBaseType"></param>
		/// <returns></returns>
		public static object GetEditor(object component, System.Type editorBaseType)
		{
			return System.ComponentModel.TypeDescriptor.GetEditor(component, editorBaseType, true);
		}

		/// <summary>
		/// Returns the events for this instance of a component using the specified attribute array as a filter and using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <param name="attributes"></param>
		/// <returns></returns>
		public static EventDescriptorCollection GetEvents(object component, Attribute[] attributes)
		{
			return System.ComponentModel.TypeDescriptor.GetEvents(component, attributes, true);
		}

		/// <summary>
		/// Returns the events for this instance of a component using the default type descriptor.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public static EventDescriptorCollection GetEvents(object component)
		{
			return System.ComponentModel.TypeDescriptor.GetEvents(component, true);
		}



		protected virtual bool PropertyIsBrowsable(PropertyDescriptor propertyDescriptor, object propertyOwner)
		{
			// A dynamic attribute decides per owner instance; without it the static Browsable flag
			// applies.
			Sage.Shared.Core.DynamicBrowsableAttribute attr=(Sage.Shared.Core.DynamicBrowsableAttribute) propertyDescriptor.Attributes[typeof(Sage.Shared.Core.DynamicBrowsableAttribute)];
			if (attr!=null) return attr.IsBrowsable(propertyDescriptor.Name, propertyOwner);
			else return propertyDescriptor.IsBrowsable;
		}
		/// <summary>
		/// Returns the properties for this instance of a component using the attribute array as a filter.
		/// </summary>
		/// <param name="component"></param>
		/// <param name="attributes"></param>
		/// <returns></returns>
		public PropertyDescriptorCollection GetProperties(object component, Attribute[] attributes)
		{
			PropertyDescriptorCollection props=null;
			// The result starts empty and receives only browsable properties, in the order the
			// type descriptor yields them.
			PropertyDescriptorCollection result=new VallaraPropertyDescriptorCollection(null);

			if (attributes!=null)
				props=System.ComponentModel.TypeDescriptor.GetProperties(component, attributes, true);
			else
				props=System.ComponentModel.TypeDescriptor.GetProperties(component, true); 

			foreach (PropertyDescriptor pd in props)
			{
				// Hidden properties are left out entirely, not marked read-only.
				if (!this.PropertyIsBrowsable(pd, component)) continue;

				// looks if properties is defined by KARL
				string name=pd.Name;
				// The match is by upper-cased property name only; column names are not consulted
				// here.
				VallaraProperty pp=(VallaraProperty)_propertiesByName[name.ToUpper()];

				// no, probably an Index property
				if (pp==null)
				{
					// Properties unknown to the class still get a wrapper so that the read-only
					// rule applies to them too.
					VallaraPropertyDescriptor pdu=new VallaraPropertyDescriptor(this, pd, VallaraPropertyDescriptor.NeedToForceReadOnlyStatus(pd, component));
					result.Add(pdu);
				}
				else
				{
					// yes, return it
					VallaraPropertyDescriptor pdu=pp.GetDescriptor(pd);
					// The descriptor may come from a cache, so its base descriptor and read-only
					// flag are reset on every call.
					pdu.BaseDescriptor=pd; // be sure of that (maybe a cached descriptor with a new basedescriptor)
					pdu.ForceReadOnlyFlag(VallaraPropertyDescriptor.NeedToForceReadOnlyStatus(pd, component));
					result.Add(pdu);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the properties for this instance of a component.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public PropertyDescriptorCollection GetProperties(object component)
		{
			return GetProperties(component, null);
		}
		#endregion

		#region Localization support

		/// <summary>
		/// Last chance used to retrieve localized stuff
		/// </summary>
		public virtual string GetLocalizedString(string key)
		{
			// Resource managers are resolved once and cached for the lifetime of this class; later
			// changes to the attributes are not seen.
			if (_cacheRM==null)
			{
				// collects all resource managers
				System.Type tp=VallaraReflect.GetObjectType(this);

				// get localization tables
				Sage.Shared.Core.GlobalizedObjectAttribute[] localizations=(Sage.Shared.Core.GlobalizedObjectAttribute[])tp.GetCustomAttributes(typeof(Sage.Shared.Core.GlobalizedObjectAttribute), true);

				// collects matching resource managers
				_cacheRM=new System.Resources.ResourceManager[localizations.Length];
				for (int j=0;j<localizations.Length;j++)
				{
					string str=localizations[j].Table;
					// A null table leaves its slot null, which the search below skips.
					if (str==null) continue;
					System.Type resourceType=VallaraReflect.LookupType(str);
					if (resourceType==null)
					{
						// When the table name is not a loadable type, resources are looked up in
						// the assembly of the class type.
						resourceType=this.Type;
					}
					try
					{
						System.Reflection.Assembly asm=resourceType.Assembly;
						_cacheRM[j]=VallaraResourceManagerPool.Instance.GetResourceManager(str, asm);
					}
					catch (System.Exception err)
					{
						// Failing to locate a resource manager aborts the whole lookup, and the
						// cache stays partly filled.
						throw new VallaraException(err, "error locating resource manager for : "+str);
					}
				}
			}

			// search for a localized string
			for (int i=0;i<_cacheRM.Length;i++)
			{
				if (_cacheRM[i]!=null)
				{
					try
					{
						string str=_cacheRM[i].GetString(key);
						if (str!=null)
						{
							return str;
						}
					}
					catch (System.Exception err)
					{
						VallaraLog.Exception(err);
						// A failing manager ends the search with null instead of trying the
						// remaining ones.
						return null;
					}
				}
			}

			return null;
		}
		#endregion

		#region Constraints Handling
		/// <summary>
		/// <see cref="VallaraDomain.AddPropertyConstraints"/>
		/// </summary>
		public override void AddPropertyConstraints(VallaraEvaluationContext evalContext, object obj, Valdera.Kernel.Expressions.VallaraExpression expression, string bindingName, VallaraValidateConstraints constraints)
		{
			base.AddPropertyConstraints(evalContext, obj, expression, bindingName, constraints);
			VallaraProperty prop=GetPropertyByName(bindingName);
			// Bindings that are not properties of this class get only the base constraints.
			if (prop==null) return;

			// Primary key members are mandatory even when not flagged as edit-mandatory.
			if (prop.IsEditMandatory || prop.BelongsToPrimaryKey)
				constraints.AddMandatory(bindingName, (WorldObject==null)?
					VallaraMetaStrings.PropertyIsMandatory(prop):
					WorldObject.ErrorMessageProvider.MandatoryPropertyIsNotSet(null, prop).DetailedMessageIfSet
					);


		}
		#endregion

		#region IDataSourceViewSchema
		/// <summary>
		/// <see cref="IDataSourceViewSchema.GetChildren"/>
		/// </summary>
		/// <returns></returns>
		public IDataSourceViewSchema[] GetChildren()
		{
			// Classes expose no child views to data source designers.
			return null;
		}

		/// <summary>
		/// <see cref="IDataSourceViewSchema.GetFields"/>
		/// </summary>
		/// <returns></returns>
		public IDataSourceFieldSchema[] GetFields()
		{
			// Properties are returned directly as field schemas, so callers must not modify the
			// array.
			return Properties;
		}
		#endregion

		/// <summary>
		/// Not a flags enumeration, so values cannot be combined.
		/// </summary>
		[Serializable()]
		public enum FlatModeEnum
		{
			Middle=1,
			None=2,
			End=3,
		}

		/// <summary>
		/// Flags: Both is Export|Import (1|2=3), and BothExtra is Both|Extra (3|4=7).
		/// </summary>
		[Flags]
		[Serializable()]
		public enum TransferModeEnum
		{
			/// <summary>
			/// No Transfer
			/// </summary>			
			None=0,

			/// <summary>
			/// Export mode
			/// </summary>
			Export=1,

			/// <summary>
			/// Import mode
			/// </summary>
			Import=2,

			/// <summary>
			/// Both export and import 
			/// </summary>
			Both=3,

			/// <summary>
			/// Extra Info mode
			/// </summary>
			Extra=4,

			/// <summary>
			/// Both and Extra Info
			/// </summary>
			BothExtra=7
		}
	}
}
