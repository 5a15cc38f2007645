using System;
using System.Collections.Generic;
using System.Xml;

using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Xml;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// An object kept in memory and saved as XML, never as a table row. Its factory describes the
	/// properties written to and read from XML; the values live in the .NET members of the same
	/// names (see VallaraProperty.InitMethods).
	/// </summary>
	[Serializable]
	public class VallaraSerializableObject : VallaraClassInstance
	{
		readonly Factory _factory;
		readonly object _parent;
		[NonSerialized]
		readonly VallaraMainManager _mainManager;

		protected VallaraSerializableObject(Factory factory, object parent)
			: this(factory, parent, null)
		{
		}

		protected VallaraSerializableObject(Factory factory, object parent, VallaraMainManager mainManager)
		{
			_factory = factory;
			_parent = parent;
			_mainManager = mainManager;
		}

		public Factory GetFactory()
		{
			return _factory;
		}

		VallaraClass VallaraClassInstance.GetFactory()
		{
			return _factory;
		}

		/// <summary>
		/// The object that holds this one (null at the root).
		/// </summary>
		public object Parent
		{
			get { return _parent; }
		}

		public VallaraMainManager MainManager
		{
			get { return _mainManager; }
		}

		public XmlDocument ToXmlDocument()
		{
			return _factory.ToXmlDocument(this);
		}

		public string ToXmlString()
		{
			return ToXmlDocument().OuterXml;
		}

		// Factories by lower-case name, for XML elements read without a world.
		static readonly Dictionary<string, Factory> _factories = new Dictionary<string, Factory>();

		static void _register(Factory factory)
		{
			lock (_factories)
			{
				_factories[factory.Name.ToLower()] = factory;
			}
		}

		/// <summary>
		/// The factory registered under that name (case ignored), or null.
		/// </summary>
		public static Factory FindFactory(string name)
		{
			Factory factory;
			lock (_factories)
			{
				_factories.TryGetValue(name.ToLower(), out factory);
			}
			return factory;
		}

		#region Factory
		[Serializable]
		public abstract class Factory : VallaraClass
		{
			protected Factory(string name, Type type)
				: base(name, type)
			{
				_register(this);
			}

			protected Factory(VallaraBaseWorld world, string name, Type type)
				: base(world, type, name)
			{
				_register(this);
			}

			public abstract VallaraSerializableObject CreateObject(object parent);

			#region XML
			public override object CreateFromXmlElement(VallaraBaseWorld world, object parent, XmlElement elt)
			{
				if (elt == null)
					return null;
				VallaraSerializableObject obj = CreateObject(parent);
				if (obj == null)
					throw VallaraCore.InternalError("unable to create an instance of " + Name);
				ReadFromXmlElement(world, parent, obj, elt, false);
				return obj;
			}

			/// <summary>
			/// Reads the saved properties of obj from the element.
			/// </summary>
			public virtual void ReadFromXmlElement(VallaraBaseWorld world, object parent, VallaraSerializableObject obj, XmlElement elt, bool ignoreNullValue)
			{
				foreach (VallaraProperty prop in Properties)
				{
					// Calculated properties are not saved (see WriteXmlProperties).
					if (prop.ExpressionStr != null) continue;
					prop.SetXmlValue(world, elt, obj, ignoreNullValue);
				}
			}

			public override void WriteXmlValue(XmlElement elt, string name, object val, bool forceXmlElement)
			{
				if (val == null)
					return;
				XmlElement child = elt.OwnerDocument.CreateElement(name);
				elt.AppendChild(child);
				WriteXmlProperties(child, (VallaraClassInstance)val);
			}

			public override object ReadXmlValue(VallaraBaseWorld world, object parent, XmlElement elt, string name, bool forceXmlElement)
			{
				XmlElement child = VallaraXml.SelectChildElement(elt, name);
				if (child == null)
					return null;
				// An abstract domain's element wraps the value, named after its concrete factory.
				if (IsAbstract)
				{
					child = child.FirstChild as XmlElement;
					if (child == null)
						return null;
					VallaraDomain domain = world == null ? FindFactory(child.Name) : world.FindDomain(child.Name);
					return domain.CreateFromXmlElement(world, parent, child);
				}
				return CreateFromXmlElement(world, parent, child);
			}
			#endregion

			#region Values
			public override string FormatValue(object val)
			{
				if (val == null)
					return null;
				return ToXmlDocument((VallaraClassInstance)val).OuterXml;
			}

			public override object ParseValue(string s)
			{
				if (string.IsNullOrEmpty(s) || s.Equals("NULL"))
					return null;
				return CreateFromXmlDocument(VallaraXml.ParseXml(s));
			}

			public override object ConvertValue(object val)
			{
				if (val == null || val is VallaraSerializableObject)
					return val;
				string s = val as string;
				if (s != null)
					return ParseValue(s);
				throw VallaraCore.InternalError("Cannot convert : " + val);
			}

			/// <summary>
			/// Same reference or null first; otherwise the XML texts are compared.
			/// </summary>
			public override int CompareValues(object val1, object val2)
			{
				if (val1 == val2) return 0;
				if (val1 == null) return -1;
				if (val2 == null) return 1;
				return string.CompareOrdinal(FormatValue(val1), FormatValue(val2));
			}

			public override string GetSqlTypeString(PrinoraSqlDialect dialect)
			{
				throw VallaraCore.InternalError("Unsupported SQL object type");
			}

			public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
			{
				throw VallaraCore.InternalError("Unsupported SQL object type");
			}
			#endregion
		}
		#endregion
	}
}
