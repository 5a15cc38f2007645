/*
 * Stores one export-dictionary entry that links a class name and a property name to an alias and
 * an alias type name. Its factory declares the four values as mandatory strings of up to 128
 * characters and keys entries on class, property and alias type. It also adds a ByAlias index over
 * class name and alias. Properties are read and written through those factory property objects,
 * and collections of entries come back as typed VallaraList instances.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Sage.Shared.Core;

namespace Valdera.Kernel.Meta
{
	#region class VallaraExportDictionaryEntryObject
	[Serializable]
	public sealed class VallaraExportDictionaryEntryObject : VallaraBaseObject, IVallaraExportDictionaryEntry
	{
		#region inner classes
		#region class Factory
		[Serializable]
		public sealed class Factory : VallaraBaseObject.Factory, IPrinoraSystemFactory
		{
			internal readonly VallaraProperty ClassNameProperty;
			internal readonly VallaraProperty PropertyNameProperty;
			internal readonly VallaraProperty AliasProperty;
			internal readonly VallaraProperty AliasTypeNameProperty;

			internal Factory(VallaraExportManagerObject.Factory managerFactory)
				: base(managerFactory.WorldObject, typeof(VallaraExportDictionaryEntryObject), "VallaraExportDictionaryEntry")
			{
				ClassNameProperty = new VallaraProperty(this, "ClassName", VallaraString.Domain.Make(128, true), VallaraProperty.Flags.Mandatory);
				PropertyNameProperty = new VallaraProperty(this, "PropertyName", VallaraString.Domain.Make(128, true), VallaraProperty.Flags.Mandatory);
				AliasProperty = new VallaraProperty(this, "Alias", VallaraString.Domain.Make(128, true), VallaraProperty.Flags.Mandatory);
				AliasTypeNameProperty = new VallaraProperty(this, "AliasTypeName", VallaraString.Domain.Make(128, true), VallaraProperty.Flags.Mandatory);

				// This key lets one class property carry several aliases, provided each has a
				// different AliasTypeName.
				MakePrimaryKey("IdxPrimaryKey", ClassNameProperty, PropertyNameProperty, AliasTypeNameProperty);
				new VallaraIndex(this, "ByAlias", new VallaraProperty[] { ClassNameProperty, AliasProperty }, true, true, "");

				SetAllowsDirectUpdate();
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraExportDictionaryEntryObject(this, mainMng);
			}

			public VallaraList<IVallaraExportDictionaryEntry> NewCollection()
			{
				// The cast relies on the override below creating a
				// VallaraList<IVallaraExportDictionaryEntry>.
				return (VallaraList<IVallaraExportDictionaryEntry>)base.NewCollection();
			}

			/// <summary>
			/// Passes every argument straight to VallaraList and fixes the element type to
			/// IVallaraExportDictionaryEntry.
			/// </summary>
			public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
			{
				return new VallaraList<IVallaraExportDictionaryEntry>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
			}
		}
		#endregion
		#endregion

		#region constructors
		/// <summary>
		/// Private, so instances come from Factory.NewInstance.
		/// </summary>
		private VallaraExportDictionaryEntryObject(Factory factory, VallaraMainManager mainMng)
			: base(factory, mainMng)
		{
		}
		#endregion

		/// <summary>
		/// Casts the base factory back to this type; valid because the only constructor takes a
		/// Factory.
		/// </summary>
		private Factory _getFactory()
		{
			return (Factory)GetFactory();
		}

		#region properties
		/// <summary>
		/// Each property keeps its value in the base object under the matching factory property,
		/// not in a field of this class.
		/// </summary>
		public String ClassName
		{
			get { return StringPropertyValue(_getFactory().ClassNameProperty); }
			set { SetStringPropertyValue(_getFactory().ClassNameProperty, value); }
		}

		public String PropertyName
		{
			get { return StringPropertyValue(_getFactory().PropertyNameProperty); }
			set { SetStringPropertyValue(_getFactory().PropertyNameProperty, value); }
		}

		public String Alias
		{
			get { return StringPropertyValue(_getFactory().AliasProperty); }
			set { SetStringPropertyValue(_getFactory().AliasProperty, value); }
		}

		public String AliasTypeName
		{
			get { return StringPropertyValue(_getFactory().AliasTypeNameProperty); }
			set { SetStringPropertyValue(_getFactory().AliasTypeNameProperty, value); }
		}
		#endregion
	}
	#endregion
}
