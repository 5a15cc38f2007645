using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Security;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Meta {
	// ************************************************************************************
	/// <summary>
	/// An external interface definition, including attributes.
	/// </summary>
	[Serializable]
	public abstract class VallaraInterface : VallaraClass {

		/// <summary>
		/// Null until SetIdentityProperties runs; ParseIdentity and FormatIdentity read its Length,
		/// so they need it set first.
		/// </summary>
		private VallaraProperty[] _identityProperties;
		/// <summary>
		/// Built on first read of NonRestrictedProperties and never rebuilt, so properties added
		/// afterwards are not seen.
		/// </summary>
		private VallaraProperty[] _nonRestrictedProperties;
		private string		  _externalName;

		private VallaraPermission	_readPermission;
		private VallaraPermission	_writePermission;
		private VallaraPermission	_createPermission;
		private VallaraPermission	_deletePermission;
		private VallaraPermission	_executePermission;
		private Dictionary<string, VallaraPermission> _methodExecutePermission;
		/// <summary>
		/// Set only by _setAccessControl, and true whenever that method gets past its early
		/// returns, because it always makes all five entity permissions.
		/// </summary>
		private bool		    _needSecurity = false;

		// **********************************************************************************
		public VallaraInterface (VallaraBaseWorld world, Type type) : this (world, type, _getInterfaceName (type))
		{
		}

		// **********************************************************************************
		public VallaraInterface (VallaraBaseWorld world, Type type, string name) : base (world, type, name)
		{
			// This virtual call runs from the constructor, before a derived constructor body, so
			// an override sees its own fields still unset.
			InitGlobalVariable ();
		}

		// **********************************************************************************
		public string ExternalName {
			get {
				// A null or empty external name falls back to Name, so the getter never returns an
				// empty string unless Name is empty.
				if (string.IsNullOrEmpty (_externalName))
					return Name;

				return _externalName;
			}
			protected set { _externalName = value; }
		}

		// **********************************************************************************
		public override string GetResourceName (string resourceBaseName)
		{
			// A null or empty base name yields just ExternalName; otherwise the two are joined
			// with no separator, e.g. "Order" + "Labels" gives "OrderLabels".
			if (string.IsNullOrEmpty (resourceBaseName))
				return ExternalName;
			else
				return ExternalName + resourceBaseName;
		}

		// **********************************************************************************
		public VallaraProperty[] NonRestrictedProperties {
			get {
				// The filtered array is cached on first access, keeping the order of Properties.
				if (_nonRestrictedProperties == null) {
					VallaraArrayList properties = new VallaraArrayList();
					foreach (VallaraProperty property in Properties) {
						if ((property.PropertyFlags & VallaraProperty.Flags.RestrictedModel) == 0) {
							properties.Add (property);
						}
					}
					_nonRestrictedProperties = new VallaraProperty[properties.Count];
					for (int i = 0; i < properties.Count; i++) {
						_nonRestrictedProperties [i] = (VallaraProperty)properties [i];
					}
				}
				return _nonRestrictedProperties;
			}
		}

		// ********************************************************************************
		/// <summary>
		/// Return the name of the interface computed from the type.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private static string _getInterfaceName (Type type)
		{
			// For example, a type named Customer gives "CustomerInterface".
			return type.Name + "Interface";
		}

		// *************************************************************************************
		protected virtual void InitGlobalVariable ()
		{
		}

		// #####################################################################################
		#region "VallaraValueDomain interface implementation"

		// **********************************************************************************
		/// <summary>
		/// As default, values are compared by the factory of the first object.
		/// </summary>
		/// <param name="val1"></param>
		/// <param name="val2"></param>
		/// <returns></returns>
		public override int CompareValues (object val1, object val2)
		{
			// Equal references, including two nulls, compare as 0; a null sorts before any
			// non-null value.
			if (val1 == val2)
				return 0;
			if (val1 == null)
				return -1;
			if (val2 == null)
				return 1;

			// Throws InvalidCastException if val1 is not a VallaraBaseObject.
			VallaraBaseObject o = (VallaraBaseObject)val1;

			// The factory of val1 alone does the comparison, so swapping the arguments can use
			// another factory.
			return o.GetFactory ().CompareValues (val1, val2);
		}

		// **********************************************************************************
		/// <summary>
		/// By default we do not support SQL.
		/// </summary>
		/// <param name="dialect"></param>
		/// <returns></returns>
		public override string GetSqlTypeString (PrinoraSqlDialect dialect)
		{
			throw new VallaraException ("getSqlTypeString not supported");
		}

		// **********************************************************************************
		/// <summary>
		/// By default we do not support SQL.
		/// </summary>
		/// <param name="dialect"></param>
		/// <param name="rs"></param>
		/// <param name="colIndex"></param>
		/// <returns></returns>
		public override object GetSqlValue (VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
		{
			throw new VallaraException ("getSqlValue not supported");
		}

		// **********************************************************************************
		/// <summary>
		/// By default we do not support string parsing.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public override object ParseValue (string s)
		{
			throw new VallaraException ("parseValue not supported");
		}

		// **********************************************************************************
		/// <summary>
		/// No need to convert objects from one domain to another since all objects
		/// go back and forth all the time between internal and external.
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public override object ConvertValue (object val)
		{
			// Identity conversion: the same instance is returned.
			return val;
		}

		// ***********************************************************************************
		/// <summary>
		/// By default no builder is available; derived classes override this operation.
		/// </summary>
		/// <returns></returns>
		public virtual VallaraObjectBuilder CreateBuilder (VallaraMainManager mainManager, VallaraTransactable obj)
		{
			throw new VallaraException ("CreateBuilder not implemented");
		}

		#endregion
		// #####################################################################################

		// ***********************************************************************************
		/// <summary>
		/// Set the properties used for identifying the entity when serialized as a string.
		/// </summary>
		/// <param name="properties"></param>
		protected internal void SetIdentityProperties (VallaraProperty[] properties)
		{
			// The array is stored as given, not copied, and each entry is marked as belonging to
			// an index.
			_identityProperties = properties;
			for (int i = 0; i < _identityProperties.Length; i++)
				_identityProperties [i].SetBelongsToIndex (true);
		}

		// ***********************************************************************************
		/// <summary>
		/// Return the properties used for identifying the entity when serialized as a string.
		/// </summary>
		public VallaraProperty[] IdentityProperties {
			get { return _identityProperties; }
		}

		// ***********************************************************************************
		/// <summary>
		/// Parse an identity expression to obtain an array of objects representing
		/// the composed key.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public object[] ParseIdentity (string s)
		{
			return ParseIdentity (s, _identityProperties);
		}

		// ************************************************************************************
		internal static object[] ParseIdentity (string s, VallaraProperty[] properties)
		{
			object[] identity = new object[properties.Length];

			// A single-property key is parsed from the whole string with no separator handling, so
			// a ':' in it stays literal.
			if (properties.Length == 1) {
				identity [0] = _parsePropertyValue (properties [0], s);
			} else {
				VallaraParsePosition p = new VallaraParsePosition (0);

				for (int i = 0; i < properties.Length; i++) {
					// Each part is read up to the next ':' with '\\' as escape; the shared
					// position p moves on, so properties are consumed strictly in order.
					identity [i] = _parsePropertyValue (properties [i], VallaraString.ParseSeparator (s, ':', '\\', p));
				}
			}
			return identity;
		}

		internal static string JoinIndentityParts (string part1, string part2)
		{
			char colon = ':';

			// The result always ends with ':' and has exactly one ':' between the parts when
			// neither side supplies one; e.g. "a" and "b" give "a:b:", "a:" and "b:" give "a:b:".
			StringBuilder sb = new StringBuilder (part1);
			// Throws NullReferenceException if part1 or part2 is null.
			if (!part1.EndsWith (colon.ToString ()))
				if (!part2.StartsWith (colon.ToString ()))
					sb.Append (colon);
			sb.Append (part2);
			if (!part2.EndsWith (colon.ToString ()))
				sb.Append (colon);

			return sb.ToString ();
		}

		// ************************************************************************************
		/// <summary>
		/// Format an identity value for the representation of the identifier target.
		/// </summary>
		/// <returns></returns>
		internal static string FormatPropertyValues (object[] values, VallaraProperty[] properties)
		{
			// Must mirror ParseIdentity: one property is written raw, several are written
			// ':'-separated with '\\' escaping, so the output can be parsed back.
			if (properties.Length == 1) {
				return _formatPropertyValue (properties [0], values [0]);
			} else {
				StringBuilder sb = new StringBuilder ();

				for (int i = 0; i < properties.Length; i++) {
					VallaraString.FormatSeparator (
						_formatPropertyValue (properties [i], values [i]), ':', '\\', sb);
				}
				return sb.ToString ();
			}
		}
		// ************************************************************************************
		/// <summary>
		/// Format an identity value for the representation of the identifier target.
		/// </summary>
		/// <returns></returns>
		internal static string FormatPropertyValues (VallaraBaseObject obj, VallaraProperty[] properties)
		{
			// Same layout as the values overload, but each value is read from obj.
			if (properties.Length == 1) {
				return _formatPropertyValue (obj, properties [0]);
			} else {
				StringBuilder sb = new StringBuilder ();

				for (int i = 0; i < properties.Length; i++) {
					VallaraString.FormatSeparator (
						_formatPropertyValue (obj, properties [i]), ':', '\\', sb);
				}
				return sb.ToString ();
			}
		}

		// ************************************************************************************
		private static object _parsePropertyValue (VallaraProperty property, string str)
		{
			// We need the invariant one here
			if (property.Domain is VallaraCSharpEnum.Domain)
				return ((VallaraCSharpEnum.Domain)property.Domain).ParseValue (str);

			// Values are parsed through the SQL domain so the key text matches what
			// _formatPropertyValue writes through the same domain.
			object val = property.Domain.SqlDomain.ParseValue (str);
			// Maps the parsed SQL value back to its VallaraEnum instance.
			if (property.Domain is VallaraEnum.Domain)
				return ((VallaraEnum.Domain)property.Domain).LookupSqlValue (val);
			return val;
		}

		// ************************************************************************************
		private static string _formatPropertyValue (VallaraProperty property, object val)
		{
			// VallaraEnum values are written as their SqlValue and C# enums go through the domain
			// first, so both end up as the SQL form that _parsePropertyValue reads back.
			VallaraEnum enumValue = val as VallaraEnum;
			if (enumValue != null) val = enumValue.SqlValue;
			else if (val is System.Enum)
				val = property.Domain.ConvertValue (val);

			return property.Domain.SqlDomain.FormatValue (val);
		}

		// ************************************************************************************
		private static string _formatPropertyValue (VallaraBaseObject obj, VallaraProperty property)
		{
			object val = obj.GetPropertyValue (property);
			return _formatPropertyValue (property, val);
		}

		// ***********************************************************************************
		/// <summary>
		/// Format the given identity values as a string using the identity properties.
		/// </summary>
		/// <returns></returns>
		public string FormatIdentity (object[] values)
		{
			VallaraProperty[] properties = _identityProperties;
			// Same format as FormatPropertyValues; values must hold at least as many items as
			// there are identity properties.
			if (properties.Length == 1) {
				return _formatPropertyValue (properties [0], values [0]);
			} else {
				StringBuilder sb = new StringBuilder ();

				for (int i = 0; i < properties.Length; i++) {
					VallaraString.FormatSeparator (
						_formatPropertyValue (properties [i], values [i]), ':', '\\', sb);
				}
				return sb.ToString ();
			}
		}

		// **********************************************************************************
		/// <summary>
		/// Set the base -- derived relationship.
		/// </summary>
		/// <param name="interf"></param>
		protected internal void SetParentInterface (VallaraInterface interf)
		{
			SetParentClass (interf);
		}

		#region Security

		// **********************************************************************************
		/// <summary>
		/// Create the permissions for the class by name and verb.
		/// </summary>
		public override void Verify ()
		{
			base.Verify ();
			// The attribute is looked up first on this interface class and then on the described
			// Type; only the first match's IsActive counts.
			object[] customAttr = GetType ().GetCustomAttributes (typeof (VallaraAccessControlledAttribute), true);
			if (!(customAttr.Length > 0))
				customAttr = Type.GetCustomAttributes (typeof (VallaraAccessControlledAttribute), true);
			_setAccessControl (customAttr.Length > 0 && ((VallaraAccessControlledAttribute)customAttr [0]).IsActive);
		}

		public VallaraPermission ReadPermission {
			get { return _readPermission; }
		}

		public VallaraPermission WritePermission {
			get { return _writePermission; }
		}

		public VallaraPermission CreatePermission {
			get { return _createPermission; }
		}

		public VallaraPermission DeletePermission {
			get { return _deletePermission; }
		}

		public VallaraPermission ExecutePermission {
			get { return _executePermission; }
		}

		/// <summary>
		/// Keys have the form "Entity_&lt;Name&gt;_Method_&lt;method name&gt;"; null when no method
		/// is access-controlled or the key is unknown.
		/// </summary>
		public VallaraPermission GetExecutePermission (string key)
		{
			if (_methodExecutePermission == null)
				return null;
			VallaraPermission p;
			if (_methodExecutePermission.TryGetValue (key, out p))
				return p;
			return null;
		}

		internal bool NeedSecurity {
			get { return _needSecurity; }
		}

		// **********************************************************************************
		/// <summary>
		/// Create the permissions for the class by name and verb.
		/// </summary>
		private void _setAccessControl (bool isAccessControlled)
		{
			// The _readPermission check makes the method run once per interface, including when a
			// derived interface calls it on its parent.
			if (!isAccessControlled)
				return;

			if (_readPermission != null)
				return;

			_readPermission = VallaraPermission.Make ("Entity_" + this.Name + "_Global_Read", VallaraPermissionOperation.Read);
			_writePermission = VallaraPermission.Make ("Entity_" + this.Name + "_Global_Write", VallaraPermissionOperation.Write);
			_createPermission = VallaraPermission.Make ("Entity_" + this.Name + "_Global_Create", VallaraPermissionOperation.Create);
			_deletePermission = VallaraPermission.Make ("Entity_" + this.Name + "_Global_Delete", VallaraPermissionOperation.Delete);
			_executePermission = VallaraPermission.Make ("Entity_" + this.Name + "_Global_Execute", VallaraPermissionOperation.Execute);

			// We need to start building from the base properties because some can come from base class
			int propStart = 0;
			// The parent is set up first so its properties already have permissions before they
			// are copied here; this assumes the parent's properties come first, at the same
			// indexes.
			if (ParentClass != null) {
				((VallaraInterface)ParentClass)._setAccessControl (true);
				// We need to copy parent properties to locally defined properties
				for (; propStart < ParentClass.Properties.Length; propStart++) {
					Properties [propStart].ReadPermission = ParentClass.Properties [propStart].ReadPermission;
					Properties [propStart].WritePermission = ParentClass.Properties [propStart].WritePermission;
				}
			}

			List<VallaraProperty> aclProperties = new List<VallaraProperty>();
			for (int i = propStart; i < Properties.Length; i++) {
				// Throws NullReferenceException when this class has no field named after the
				// property plus "Property", since GetField then returns null.
				object[] customAttr = this.GetType().GetField(Properties[i].Name + "Property").GetCustomAttributes(typeof(VallaraAccessControlledAttribute), true);
				if (!(customAttr.Length > 0)) {
					// Falls back to the attribute on the property of the described Type.
					PropertyInfo propertyInfo = Type.GetProperty(Properties[i].Name);
					if (propertyInfo != null) {
						customAttr = propertyInfo.GetCustomAttributes(typeof(VallaraAccessControlledAttribute), true);
					}
				}
				if (customAttr.Length > 0 && ((VallaraAccessControlledAttribute)customAttr[0]).IsActive)
					aclProperties.Add(Properties[i]);
			}

			foreach (var prop in aclProperties) {
				VallaraProperty p = prop;
				p.ReadPermission = VallaraPermission.Make ("Entity_" + Name + "_Property_" + p.Name + "_Read", VallaraPermissionOperation.Read);
			}
			foreach (var prop in aclProperties) {
				VallaraProperty p = prop;
				p.WritePermission = VallaraPermission.Make ("Entity_" + Name + "_Property_" + p.Name + "_Write", VallaraPermissionOperation.Write);
			}

			Type baseType = _getBaseInterfaceType (Type);
			// Throws NullReferenceException if the type implements no interface assignable to
			// IVallaraInstanceIdHolder, because _getBaseInterfaceType then returns null.
			foreach (MethodInfo method in baseType.GetMethods ()) {
				object[] customAttr2 = method.GetCustomAttributes (typeof (VallaraAccessControlledAttribute), true);
				if (customAttr2.Length > 0 && ((VallaraAccessControlledAttribute)customAttr2 [0]).IsActive) {
					string permName = "Entity_" + Name + "_Method_" + method.Name;
					if (_methodExecutePermission == null)
						_methodExecutePermission = new Dictionary<string, VallaraPermission> ();
					// Dictionary.Add throws on a duplicate key, so overloaded methods with the
					// same name that are both access-controlled make this fail.
					_methodExecutePermission.Add (permName, VallaraPermission.Make (permName, VallaraPermissionOperation.Execute));
				}
			}

			_needSecurity = (_createPermission != null
				|| _executePermission != null
				|| _readPermission != null
				|| _writePermission != null
				|| _deletePermission != null);
		}

		// ************************************************************************************
		/// <summary>
		/// Find the base (non derived/generated) class to act as a security reference.
		/// </summary>
		/// <param name="tp"></param>
		/// <returns></returns>
		private Type _getBaseInterfaceType (Type tp)
		{
			Type[] inter = tp.GetInterfaces ();
			// Searches the interfaces from last to first and returns the first assignable to
			// IVallaraInstanceIdHolder, or null.
			for (int i = inter.Length - 1; i >= 0; i--) {
				if (typeof (IVallaraInstanceIdHolder).IsAssignableFrom (inter [i]))
					return inter [i];
			}
			return null;
		}


		#endregion
	}
}
