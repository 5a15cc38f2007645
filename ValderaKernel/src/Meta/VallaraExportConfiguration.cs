/*
 * Stores a named export configuration as a persisted object with an integer Id, a Name and a memo
 * Configuration string, and exposes that string as a MetaViewConfiguration through XML
 * serialization. The nested Factory declares the three properties, a primary key on Id backed by a
 * sequence, and creates instances and typed lists. The instance accessors read and write values
 * through the factory's shared property descriptors. When a schema is upgraded from a framework
 * meta-model version below 1, the factory queues UPDATE statements that give each existing row a
 * newly allocated Id. The ViewConfiguration getter deserializes the Configuration text, and its
 * setter serializes a value back into it.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta.Information;
using System.IO;
using Sage.Shared.MetaModel;

namespace Valdera.Kernel.Meta {
	// ################################################################################
	/// <summary>
	/// Valdera.Kernel.Meta.VallaraExportConfiguration
	/// </summary>
	[Serializable]
	sealed public class VallaraExportConfigurationObject : VallaraBaseObject, IVallaraExportConfiguration
		// --------------------------------------------------------------------------------
		{
		// ================================================================================
		/// <summary>
		/// Valdera.Kernel.Meta.VallaraExportConfigurationFactory
		/// </summary>
		[Serializable]
		public sealed class Factory : VallaraBaseObject.Factory, IPrinoraSystemFactory {
			/// <summary>
			/// These descriptors are created once in the constructor and read by every instance
			/// accessor through _getFactory, so all instances share them.
			/// </summary>
			internal readonly VallaraProperty IdProperty;
			internal readonly VallaraProperty NameProperty;
			internal readonly VallaraProperty ConfigurationProperty;

			// --------------------------------------------------------------------------------
			internal Factory(VallaraExportManagerObject.Factory managerFactory)
				: base(managerFactory.WorldObject, typeof(VallaraExportConfigurationObject), "VallaraExportConfiguration")
				{
				// Id and Name carry the Mandatory flag, while Configuration below is declared
				// without any flags.
				IdProperty = new VallaraProperty(this, "Id",
					VallaraInteger.Int32Domain,
					VallaraProperty.Flags.Mandatory);

				NameProperty = new VallaraProperty(this, "Name",
					VallaraString.Domain.Make(128, true),
					VallaraProperty.Flags.Mandatory);

				ConfigurationProperty = new VallaraProperty(this, "Configuration", VallaraMemo.DefaultDomain);

				// primary key
				MakePrimaryKey("IdxPrimaryKey", new VallaraProperty[] { IdProperty });
				// The sequence is keyed by the factory's Name, the same key the schema patch
				// passes to AllocateCommonCounter.
				AddSequence(this.Name, IdProperty);
				SetAllowsDirectUpdate();
				}

			// --------------------------------------------------------------------------------
			protected internal override bool DefinesUserDefinedSchemaPatch(IVallaraInformation fromInfo) {
				// With no previous schema information there is nothing to upgrade, so no patch is
				// declared.
				if (fromInfo == null) return false;
				
				// Only schemas below meta-model version 1 need the Id backfill; for example,
				// version 0 returns true and version 1 returns false.
				return fromInfo.FrameworkMetaModelVersion < 1;
			}
			
			// --------------------------------------------------------------------------------
			protected internal override void UserDefinedSchemaPatch(IVallaraInformation fromInfo, VallaraSqlConnection cnx, VallaraCache cache, string tableName, System.Collections.Generic.IList<string> sqlCommands) {
				// Repeats the checks of DefinesUserDefinedSchemaPatch; statements are only
				// appended to sqlCommands here, not executed.
				if (fromInfo == null) return;
				
				if (fromInfo.FrameworkMetaModelVersion < 1) {
					// Column 0 is Name and column 1 is Id, the order the GetString, IsNull and
					// GetInt calls below rely on.
					using (VallaraSqlResultSet rs = cnx.ExecuteQuery("SELECT Name, Id FROM " + tableName)) {
						while (rs.MoveNext()) {
							// One counter value is drawn per existing row, and each row is matched
							// by its Name and its old Id (NULL when the upgrade has just added the
							// column), so rows that share a Name but not an Id each get their own Id.
							object newCommonCounterValue = cache.AllocateCommonCounter(Name);
							// Each value is formatted by its property's domain for the
							// connection's SQL dialect before being concatenated into the
							// statement.
							sqlCommands.Add("UPDATE " + tableName + " SET Id = " + IdProperty.RawDomain.FormatSqlValue(cnx.Dialect, newCommonCounterValue) +
								" WHERE Name = " + NameProperty.RawDomain.FormatSqlValue(cnx.Dialect, rs.GetString(0)) +
								" AND Id" + (rs.IsNull(1) ? " IS NULL" : " = " + IdProperty.RawDomain.FormatSqlValue(cnx.Dialect, rs.GetInt(1)))
							);
						}
					}										
				}
			}

			// --------------------------------------------------------------------------------
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) {
				// The object constructor is private, so this factory is the only way to create
				// instances.
				return new VallaraExportConfigurationObject(this, mainMng);
			} // NewInstance

			// --------------------------------------------------------------------------------
			public new VallaraList<IVallaraExportConfiguration> NewCollection() {
				return (VallaraList<IVallaraExportConfiguration>)base.NewCollection();
			} // NewCollection

			// --------------------------------------------------------------------------------
			public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly) {
				// Every collection this factory builds is a typed list, which is what the cast in
				// the parameterless NewCollection expects.
				return new VallaraList<IVallaraExportConfiguration>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
			} // NewCollection
		} // class Factory 

		// --------------------------------------------------------------------------------
		private VallaraExportConfigurationObject(Factory factory, VallaraMainManager mainMng)
			: base(factory, mainMng)
			{}

		#region IVallaraExportConfiguration implementation
		// ================================================================================
		public int Id {
			// Values are kept under the factory's property descriptors rather than in fields of
			// this class.
			get { return base.IntPropertyValue(_getFactory().IdProperty); }
			set { base.SetIntPropertyValue(_getFactory().IdProperty, value); }
		} // Id

		// --------------------------------------------------------------------------------
		public string Name {
			get { return base.StringPropertyValue(_getFactory().NameProperty); }
			set { base.SetStringPropertyValue(_getFactory().NameProperty, value); }
		} // Name

		// --------------------------------------------------------------------------------
		public string Configuration {
			get { return base.StringPropertyValue(_getFactory().ConfigurationProperty); }
			set { base.SetStringPropertyValue(_getFactory().ConfigurationProperty, value); }
		} // Configuration

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Gets/sets a Meta.UI.MetaViewConfiguration instance from/to the current
		/// VallaraExportConfiguration's serialized representation. Handles deserialization
		/// and serialization of objects to/from their string (xml) representations.
		/// If 'Configuration' is null or empty/whitespace, null will be returned.
		/// </summary>
		public MetaViewConfiguration ViewConfiguration {
			get {
				string configuration = Configuration;
				// Null, empty or whitespace-only text yields null instead of reaching the
				// serializer.
				if (string.IsNullOrWhiteSpace(configuration))
					return null;

				MetaViewConfiguration config;
				// A new serializer is built on each read, so nothing is cached between calls.
				XmlSerializer serializer = new XmlSerializer(typeof(MetaViewConfiguration));
				XmlReaderSettings readerSettings = new XmlReaderSettings();
				// DTDs are refused and no resolver is set, so the reader never loads external
				// entities or documents referenced by the stored text.
				readerSettings.DtdProcessing = DtdProcessing.Prohibit;
				readerSettings.XmlResolver = null;
				using (StringReader stringReader = new StringReader(configuration))
				using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings)) {
					// Text that is not well-formed or does not match MetaViewConfiguration makes
					// Deserialize throw, and nothing here catches it.
					config = (MetaViewConfiguration)serializer.Deserialize(xmlReader);
				}

				return config;
			}
			
			set {
				XmlSerializer serializer = new XmlSerializer(typeof(MetaViewConfiguration));
				using (StringWriter writer = new StringWriter()) {
					// Each set replaces the whole Configuration text, so a later get returns a
					// fresh deserialized object, not the one that was assigned.
					serializer.Serialize(writer, value);
					Configuration = writer.ToString();
				}
			}
		} // ViewConfiguration

		// --------------------------------------------------------------------------------
		private Factory _getFactory() { return (Factory)base.GetFactory(); }
		#endregion
	} // class VallaraExportConfiguration
}
