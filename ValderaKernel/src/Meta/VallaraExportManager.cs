using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;
using Sage.Shared.MetaModel;

namespace Valdera.Kernel.Meta {
	// ################################################################################
	/// <summary>
	/// Valdera.Kernel.Meta.VallaraExportManager
	/// </summary>
	[Serializable]
	sealed public class VallaraExportManagerObject : VallaraManagerObject, IVallaraExportManager
		// --------------------------------------------------------------------------------
		{
		// ================================================================================
		/// <summary>
		/// Valdera.Kernel.Meta.VallaraExportManagerFactory
		/// </summary>
		[Serializable]
		public class Factory : VallaraManagerObject.Factory
			// --------------------------------------------------------------------------------
			{
			internal readonly VallaraExportConfigurationObject.Factory ExportConfigurationFactory;
			internal readonly VallaraExportDictionaryEntryObject.Factory ExportDictionaryEntryFactory;
			public readonly VallaraProperty ColExportsProperty;
			public readonly VallaraProperty DictionaryEntriesProperty;

			// --------------------------------------------------------------------------------
			public Factory(VallaraBaseWorld world) : base(world, typeof(VallaraExportManagerObject), "ExportManager") {
				ExportConfigurationFactory = new VallaraExportConfigurationObject.Factory(this);
				ExportDictionaryEntryFactory = new VallaraExportDictionaryEntryObject.Factory(this);

				ColExportsProperty = new VallaraProperty(this, "Exports",
					VallaraCollection.DefaultDomain,
					"VallaraExportConfiguration.IdxPrimaryKey(*)");

				DictionaryEntriesProperty = new VallaraProperty(this, "DictionaryEntries",
					VallaraCollection.DefaultDomain,
					"VallaraExportDictionaryEntry.IdxPrimaryKey(*,*,*)");
			}

			// --------------------------------------------------------------------------------
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) {
				return new VallaraExportManagerObject(this, mainMng);
			}

		} // class Factory


		// ================================================================================
		private enum ImportEditingMode {
			None,
			Create,
			Update,
		} // EIportEditingMode

	
		// --------------------------------------------------------------------------------
		private VallaraExportManagerObject(Factory factory, VallaraMainManager mainMng)
			: base(factory, mainMng)
		{}

		#region IVallaraExportManager implementation
		// ================================================================================
		public VallaraList<IVallaraExportDictionaryEntry> DictionaryEntries {
			get { return (VallaraList<IVallaraExportDictionaryEntry>)base.CollectionPropertyValue(_getFactory().DictionaryEntriesProperty); }
		} // DictionaryEntries

		// --------------------------------------------------------------------------------
		public IVallaraExportDictionaryEntry GetDictionaryEntryByType(string factoryName, string propertyName, string typeName) {
			return (IVallaraExportDictionaryEntry)base.GetValue("VallaraExportDictionaryEntry.IdxPrimaryKey("
				+ VallaraString.QuoteTrim(factoryName)
				+ "," + VallaraString.QuoteTrim(propertyName)
				+ "," + VallaraString.QuoteTrim(typeName)
				+ ")");
		} // GetDictionaryEntryByType

		// --------------------------------------------------------------------------------
		public IVallaraExportDictionaryEntry GetDictionaryEntryByAlias(string factoryName, string alias) {
			return (IVallaraExportDictionaryEntry)base.GetValue("VallaraExportDictionaryEntry.ByAlias("
				+ VallaraString.QuoteTrim(factoryName)
				+ "," + VallaraString.QuoteTrim(alias)
				+ ")");
		} // GetDictionaryEntryByAlias

		// --------------------------------------------------------------------------------
		public VallaraList<IVallaraExportConfiguration> GetAllExportConfigurations() {
			return (VallaraList<IVallaraExportConfiguration>)base.CollectionPropertyValue(_getFactory().ColExportsProperty);
		} // GetAllExportConfigurations

		// --------------------------------------------------------------------------------
		public IVallaraExportConfiguration GetExportConfiguration(int exportId) {
			return (IVallaraExportConfiguration)base.GetValue("VallaraExportConfiguration.IdxPrimaryKey(" + exportId + ")");
		} // GetExportConfiguration

		// --------------------------------------------------------------------------------
		public IVallaraExportConfiguration CreateExportConfiguration(string name, string configuration) {
			IVallaraExportConfiguration export = (IVallaraExportConfiguration)base.CreateInstance(_getFactory().ExportConfigurationFactory);
			export.Name = name;
			export.Configuration = configuration;
			return export;
		} // CreateExportConfiguration

		// --------------------------------------------------------------------------------
		public bool Delete(IVallaraExportConfiguration bizlogInstance, VallaraErrorContainer errorContainer) {
			return base.Delete((VallaraBaseObject)bizlogInstance, errorContainer);
		} // Delete

		// --------------------------------------------------------------------------------
		public XmlDocument ExportToXmlDocument(IVallaraExportConfiguration exportConfiguration, VallaraErrorContainer errors) {
			AssertBizlogLayer();

			if (exportConfiguration == null) {
				errors.AddError(World.ErrorMessageProvider.ExportManagerConfigurationIsNotSet);
				return null;
			}

			using(PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator()) {
				MetaViewConfiguration topLevelViewConfig = exportConfiguration.ViewConfiguration;

				XmlDocument doc = new XmlDocument();
				XmlElement rootNode = doc.CreateElement("Export");
				doc.AppendChild(rootNode);

				// Parse all the nodes that are on the root
				VallaraCache cache = BizlogContext.Cache;
				foreach (MetaViewConfiguration.Node node in (ArrayList)topLevelViewConfig.Nodes) {
					if (!node.Enabled) continue;

					VallaraBaseObject.Factory factory = cache.World.FindFactoryByExternalName(node.Name);
					// Every instance of the factory is queried; _exportCollection then narrows
					// them by the node filter.
					VallaraCollection unfilteredInstances = cache.QueryInstances(factory);
					_exportCollection(context, this, rootNode, unfilteredInstances, cache, node.ChildConfiguration, errors);
				}

				return doc;
			}
		} // ExportToXmlDocument

		// --------------------------------------------------------------------------------
		public XmlDocument ExportToXmlDocument(
			IVallaraExportConfiguration exportConfiguration,
			IEnumerable bizlogInstances,
			VallaraErrorContainer errors
		) {
			if(exportConfiguration == null) {
				errors.AddError(World.ErrorMessageProvider.ExportManagerConfigurationIsNotSet);
				return null;
			}

			MetaViewConfiguration topLevelViewConfig = exportConfiguration.ViewConfiguration;

			Dictionary<VallaraBaseObject.Factory, VallaraCollection> nodeCollections = new Dictionary<VallaraBaseObject.Factory, VallaraCollection>();
			List<MetaViewConfiguration.Node> nodes = new List<MetaViewConfiguration.Node>();

			// Parse all the nodes that are on the root
			foreach(MetaViewConfiguration.Node node in (ArrayList)topLevelViewConfig.Nodes) {
				if(!node.Enabled) continue;

				nodes.Add(node);
				VallaraBaseObject.Factory bizlogFactory = World.FindFactoryByExternalName(node.Name);
				// One collection per root factory. Two root nodes on the same factory share one
				// entry, so both export the same instances.
				nodeCollections[bizlogFactory] = bizlogFactory.NewCollection();
			}

			// Assign the instances to the right FactorySet
			foreach(VallaraBaseObject instance in bizlogInstances) {
				VallaraCollection nodeCollection;
				if(!nodeCollections.TryGetValue(instance.GetFactory(), out nodeCollection)) {
					continue;
				}
				nodeCollection.Add(instance);
			}

			XmlDocument doc = new XmlDocument();
			XmlElement rootNode = doc.CreateElement("Export");
			doc.AppendChild(rootNode);


			using(PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator()) {
				VallaraCache cache = BizlogContext.Cache;
				foreach(MetaViewConfiguration.Node node in nodes) {
					MetaViewConfiguration.Node propelement = node;

					VallaraBaseObject.Factory factory = World.FindFactoryByExternalName(propelement.Name);
					VallaraCollection nodeCollection = nodeCollections[factory];
					_exportCollection(context, this, rootNode, nodeCollection, cache, propelement.ChildConfiguration, errors);
				}
			}
			return doc;
		} // ExportToXmlDocument

		// --------------------------------------------------------------------------------
		public VallaraErrorContainer ImportXmlDocument(
			XmlDocument document,
			IVallaraExportConfiguration importConfiguration,
			bool allowCreations,
			bool useSecondaryKeys,
			bool acceptWarnings
		) {
			VallaraErrorContainer errorContainer = new VallaraErrorContainer();

			List<XmlNode> pendingNodes = new List<XmlNode>();
			XmlElement elementRoot = document.DocumentElement;

			using(VallaraTransactionScope txScope = new VallaraTransactionScope(MainManager)) {
				using(PrinoraContext context = PrinoraContext.FromScope(txScope)) {
					_importCollection(context, elementRoot,
					                  (importConfiguration == null) ? null : importConfiguration.ViewConfiguration,
					                  allowCreations, errorContainer, true, pendingNodes, useSecondaryKeys
					);
				}
				// The transaction commits only when the collected messages are acceptable;
				// otherwise disposing the scope drops every change.
				if(errorContainer.IsAccepted(acceptWarnings))
					txScope.Commit(errorContainer, acceptWarnings);
			}
			return errorContainer;
		} // ImportXmlDocument

		// --------------------------------------------------------------------------------
		private List<VallaraBaseObject> _importCollection(
			PrinoraContext context,
			XmlNode rootNode,
			MetaViewConfiguration rootViewConfig,
			bool allowCreations,
			VallaraErrorContainer errors,
			List<XmlNode> pendingNodes,
			bool useSecondaryKeys
		) {
			return _importCollection(context, rootNode, rootViewConfig, allowCreations, errors, false, pendingNodes, useSecondaryKeys);
		} // _importCollection

		// --------------------------------------------------------------------------------
		private List<VallaraBaseObject> _importCollection(
			PrinoraContext context,
			XmlNode rootNode,
			MetaViewConfiguration rootViewConfig,
			bool allowCreations,
			VallaraErrorContainer errors,
			bool lookForConfigNode,
			List<XmlNode> pendingNodes,
			bool useSecondaryKeys
		) {
			List<VallaraBaseObject> instances = new List<VallaraBaseObject>();

			foreach(XmlNode innerNode in rootNode.ChildNodes) {
				VallaraBaseObject instance = _importNode(context, innerNode, rootViewConfig,
					lookForConfigNode, allowCreations, errors, pendingNodes, useSecondaryKeys);
				if(instance != null) {
					instances.Add(instance);
				}
			}

			// Deferred nodes are imported after the loop above with a null pending list, so they
			// cannot be deferred again. The same list is shared down the recursion, so nested
			// deferrals surface here too: only the document root level, which looks for config
			// nodes, imports them.
			if(lookForConfigNode && pendingNodes != null) {
				foreach(XmlNode childNode in pendingNodes) {
					XmlNode innerNode = childNode;
					VallaraBaseObject instance = _importNode(context, innerNode, rootViewConfig,
						lookForConfigNode, allowCreations, errors, null, useSecondaryKeys);
					if(instance != null) {
						instances.Add(instance);
					}
				}
			}

			return instances;
		} // _importCollection

		// --------------------------------------------------------------------------------
		private VallaraBaseObject _importNode(
			PrinoraContext context,
			XmlNode node,
			MetaViewConfiguration rootViewConfig,
			bool lookForConfigNode,
			bool allowCreations,
			VallaraErrorContainer errors,
			List<XmlNode> pendingNodes,
			bool useSecondaryKeys
		) {
			MetaViewConfiguration viewConfig;
			if (rootViewConfig == null) {
				viewConfig = null;
			} else if(lookForConfigNode) {
				// At the document root each child element is matched to a root view node by name;
				// an element with no node or no child configuration is skipped.
				MetaViewConfiguration.Node viewConfigNode = rootViewConfig[node.Name];
				if(viewConfigNode == null || viewConfigNode.ChildConfiguration == null) {
					return null;
				}
				viewConfig = viewConfigNode.ChildConfiguration;
			} else {
				viewConfig = rootViewConfig;
			}

			// Lookup the corresponding business logic's instance
			return _importInstance(context, null, node, viewConfig, allowCreations, errors, false, pendingNodes, useSecondaryKeys);
		} // _importNode

		// --------------------------------------------------------------------------------
		private VallaraBaseObject _importInstance(
			PrinoraContext context, VallaraBaseObject instanceToEdit,
			XmlNode instanceNode, MetaViewConfiguration viewConfig,
			bool allowCreations, VallaraErrorContainer errors, bool addVitalInstancesToPendingNodes,
			List<XmlNode> pendingNodes, bool useSecondaryKeys) {
			// Lookup the corresponding business logic's class based on the node's name
			string factoryName = null;
			if(instanceNode.ParentNode != null) {
				// The parent element name and this element name are looked up as an alias first;
				// without a match the view name, or else the element name, picks the factory.
				IVallaraExportDictionaryEntry dictionaryEntry = GetDictionaryEntryByAlias(instanceNode.ParentNode.Name, instanceNode.Name);
				if(dictionaryEntry != null)
					factoryName = dictionaryEntry.AliasTypeName;
			}

			if(string.IsNullOrEmpty(factoryName)) {
				if(viewConfig == null)
					factoryName = instanceNode.Name;
				else
					factoryName = viewConfig.Name;
			}

			VallaraBaseObject.Factory factory = World.LookupFactoryByExternalName(factoryName);
			if(factory == null) {
				errors.AddError(instanceToEdit, "", World.ErrorMessageProvider.ExportManagerInvalidFactoryName(factoryName));
				return null;
			}

			// A child reached through a property with no existing instance is deferred: its node
			// is queued and imported after all top-level siblings, so records it may refer to
			// already exist. Returning null here means the parent property is not set from this
			// node.
			if(instanceToEdit == null && addVitalInstancesToPendingNodes == true && pendingNodes != null) {
				pendingNodes.Add(instanceNode);
				return null;
			}

			// Find the corresponding properties and domains
			Dictionary<VallaraProperty, object> parsedProps = new Dictionary<VallaraProperty, object>();
			Dictionary<VallaraProperty, MetaViewConfiguration.Node> parsedNodes
				= (viewConfig == null) ? null : new Dictionary<VallaraProperty, MetaViewConfiguration.Node>();

			// First pass, find the relevant information provided in the xml document
			VallaraCache cache = BizlogContext.Cache;
			foreach(XmlNode propNode in instanceNode.ChildNodes) {
				XmlElement element = propNode as XmlElement;
				if(element == null) {
					continue;
				}

				// Find the corresponding property
				VallaraProperty propertyWanted = factory.GetPropertyByName(element.Name);

				// Try looking the dictionary
				if(propertyWanted == null) {
					IVallaraExportDictionaryEntry dictionaryEntry = GetDictionaryEntryByAlias(factoryName, element.Name);
					if(dictionaryEntry != null)
						propertyWanted = factory.GetPropertyByName(dictionaryEntry.PropertyName);
				}

				// WARN the user and ignore the property for the current instance if it's invalid
				if(propertyWanted == null) {
					errors.AddWarning(instanceToEdit, element.Name,
					                  VallaraMetaStrings.ExportManagerInvalidProperty(factoryName, element.Name));
					continue;
				}

				// If the property is read-only, don't bother with the current instance
				if(string.IsNullOrEmpty(propertyWanted.ExpressionStr)) {
					// A read-only property outside the key is dropped silently. Key parts are kept
					// because they are needed to find the instance.
					if(propertyWanted.IsReadOnly && !propertyWanted.BelongsToPrimaryKey) {
						// We still don't want to warn the user if the
						// property that IS read-only is a part of the primary key.
						// The example would be ClosedPays.BookPeriod.Year,
						// where ClosedPayManager is read-only. We don't want to
						// clutter the post-import messages with hundreds of warning anyway.
						continue;
					}
				}

				// If there's an associated view config, then associate the
				// concrete configuration with the current property we are about to set.
				if(viewConfig != null) {
					MetaViewConfiguration.Node configNode = viewConfig[propertyWanted.Name];
					// A property the view does not enable is not imported, even when it appears in
					// the document.
					if(configNode == null || !configNode.Enabled) {
						// although it's a bit unlikely, it's possible that we did not
						// specify the view config for all of the columns
						// HOWEVER, we might want to warn the user. The export manager
						// does not support multiple child configurations for
						// the different roots, in case the user tries to import
						// more than one primary factory, which is possible since
						// we allow the Export & Import tree to contain more than
						// one root.
						continue;
					}

					parsedNodes[propertyWanted] = configNode;
				}

				if(!string.IsNullOrEmpty(propertyWanted.ExpressionStr)) {
					// For an expression property the raw element is stored; the apply loop below
					// tells it apart from plain values by testing for XmlElement.
					parsedProps[propertyWanted] = element;
				}
				else {
					XmlText textNode = null;
					foreach(XmlNode e in propNode.ChildNodes) {
						XmlText t = e as XmlText;
						if(t != null) {
							textNode = t;
							break;
						}
					}

					object val;
					// An element with no text child takes the domain default, so an empty element
					// clears the value rather than being ignored.
					if(textNode == null) val = propertyWanted.Domain.DefaultValue;
					else val = propertyWanted.Domain.ParseValue(textNode.Value);
					parsedProps[propertyWanted] = val;
				}
			}

			// Second, find the editing mode and assign the other primary keys
			ImportEditingMode editingMode;
			bool skipReadOnlyPrimaryKeys = false;

			if (instanceToEdit != null) {
				editingMode = ImportEditingMode.Update;
			} else {
				editingMode = ImportEditingMode.None;
				VallaraIndex primaryKey;
				// With secondary keys requested, a factory that has none falls back to its primary
				// key.
				if(useSecondaryKeys) {
					primaryKey = factory.SecondaryKey;
					if(primaryKey == null)
						primaryKey = factory.PrimaryKey;
				} else {
					primaryKey = factory.PrimaryKey;
				}
				
				// see if we can find out if we are updateing, or creating the object here
				object[] pkValues = new object[primaryKey.Properties.Length];
				bool gotAllPKProperties = true;
				for(int i = 0; i < primaryKey.Properties.Length; ++i) {
					object pkValue;
					if(!parsedProps.TryGetValue(primaryKey.Properties[i], out pkValue)) {
						gotAllPKProperties = false;
						break;
					}

					pkValues[i] = pkValue;
				}

				// if have all primary key prop information, see if we can edit the instance
				if(gotAllPKProperties) {
					editingMode = ImportEditingMode.Update;
					// Only an instance with every key value present is looked up. The first match
					// wins; if none exists, the instance is created below when creations are
					// allowed.
					instanceToEdit = primaryKey.QueryCollection(context.QueryContext.SetMainManager(MainManager).SetMainFactory(factory).SetIndexToQuery(primaryKey).SetValuesForIndex(pkValues).Context, true, false ).FirstElement as VallaraBaseObject;
				}

				if(instanceToEdit == null) {
					if(!allowCreations) {
						// there's no instance to edit, and we don't want to create one
						// SKIP/NEXT instance
						errors.AddInformation(null, string.Empty,
						                      VallaraMetaStrings.ExportManagerCreationsAreDisabled(factoryName, null));
						return null;
					}

					// For a GUID-keyed factory, an imported key value is kept as the identity of
					// the new instance, and key properties are then not written again.
					if(factory.UseGuidAsPK) {
						VallaraProperty firstPK = factory.PrimaryKey.Properties[0];
						VallaraCore.Assert(firstPK != null);
						if(parsedProps.ContainsKey(firstPK)) {
							// This assumes the parsed value of the first key property is a Guid;
							// another domain type would throw here.
							Guid guid = (Guid)parsedProps[firstPK];
							instanceToEdit = factory.NewInstance(this.VallaraMainManager);
							instanceToEdit.Init(cache, guid);
							skipReadOnlyPrimaryKeys = true;
						}
					}

					if(instanceToEdit == null) {
						instanceToEdit = factory.NewInstance(this.VallaraMainManager);
						instanceToEdit.Init(cache, null);
					}
					editingMode = ImportEditingMode.Create;
				}
				else {
					// since the primary keys should re-assigned, they shouldn't count
					skipReadOnlyPrimaryKeys = true;
				}
			}

			// Now actually set the properties for the instance that we want to edit
			foreach(KeyValuePair<VallaraProperty, object> pair in parsedProps) {
				VallaraProperty prop = pair.Key;

				if(skipReadOnlyPrimaryKeys && prop.BelongsToPrimaryKey)
					continue;

				object val = pair.Value;
				XmlElement valNode = val as XmlElement;
				if(valNode != null) {
					// This lookup cannot miss, because a property with a stored element always got
					// a config node when a view exists.
					MetaViewConfiguration subViewConfig = (parsedNodes == null) ? null : parsedNodes[prop].ChildConfiguration;
					if(prop.Domain is VallaraCollection.Domain) {
						VallaraCollection propNodeCollection = (VallaraCollection)prop.GetInstanceValue(instanceToEdit);
						if(propNodeCollection.IsReadOnly) {
							errors.AddWarning(instanceToEdit, prop, VallaraMetaStringsBase.ExportManagerCollectionIsReadOnly);
							continue; // SKIP/NEXT Configuration Node
						}

						// A collection is essentially just a list of children
						List<VallaraBaseObject> childCollection = _importCollection(context, valNode, subViewConfig, allowCreations, errors, pendingNodes, useSecondaryKeys);
						foreach(VallaraBaseObject collectionInstance in childCollection) {
							VallaraBaseObject childInstance = collectionInstance;
							propNodeCollection.Add(childInstance);
						}
						continue; // SKIP/NEXT Configuration Node
					}

					// For the complex properties, since they might end up having multiple children,
					// we have to recursively improt their values and hope that something else
					// will set the relationship...
					VallaraBaseObject child = (VallaraBaseObject)prop.GetInstanceValue(instanceToEdit);
					val = _importInstance(context, child, valNode, subViewConfig, allowCreations, errors, true, pendingNodes, useSecondaryKeys);
					// The child is still imported, but a vital parent link is not assigned from
					// here.
					if(prop.IsVitalRelationship) {
						// Skipping the setting of relationships for "parent->child" relationships
						// since this will cause import errors. The parents will be set by the child
						// during the child's construction.
						continue;
					}
				}
				else {
					// but don't allow read-only properties to be set UNLESS they
					// belong to the primary key
					if(prop.IsReadOnly) {
						errors.AddWarning(instanceToEdit, prop, VallaraMetaStringsBase.ExportManagerPropertyIsReadOnly);
						continue;
					}
				}

				prop.SetInstanceValue(instanceToEdit, val);
			}

			// add warnings to the list
			if(editingMode == ImportEditingMode.Update) {
				errors.AddInformation(instanceToEdit, string.Empty, VallaraMetaStringsBase.ExportManagerInstanceUpdated);
			}
			else if(editingMode == ImportEditingMode.Create) {
				errors.AddInformation(instanceToEdit, string.Empty, VallaraMetaStringsBase.ExportManagerInstanceCreated);
			}

			return instanceToEdit;
		} // _importInstance 

		// --------------------------------------------------------------------------------
		static private void _exportInstanceToXml(PrinoraContext context, IVallaraExportManager exportManager, XmlElement element, MetaViewConfiguration config, VallaraBaseObject bizlogInstance, VallaraErrorContainer errors) {
			string bizlogInstanceFactoryName = config.Name;
			VallaraCache cache = bizlogInstance.BizlogContext.Cache;

			foreach(MetaViewConfiguration.Node node in (ArrayList)config.Nodes) {
				if(!node.Enabled) continue;
				// Nodes carrying an expression are not exported.
				if(!string.IsNullOrEmpty(node.Expression)) continue;

				List<XmlNode> propvalueNodes = new List<XmlNode>();

				// Export the properties of a certain instance
				XmlElement nodeElement = element.OwnerDocument.CreateElement(node.Name);
				bool appendAtTheEndOfLoop = true;

				if(node.ChildConfiguration != null) {
					// Although less likely, it's possible for the node not to have any
					// child configuration since I allowed empty configurations to be
					// registered when I changed the right-click IExportView on the MetaTree
					VallaraProperty property = bizlogInstance.GetFactory().GetPropertyByName(node.Name);
					if(property == null) {
						// invalid property name => warn the user and go the next one
						errors.AddWarning(bizlogInstance, node.Name, VallaraMetaStrings.ExportManagerInvalidProperty(bizlogInstance.GetFactory().Name, node.Name));
						continue;
					}

					VallaraExpression expression = bizlogInstance.GetFactory().ParseExpression(property.ExpressionStr);
					object value = expression.GetValue(context, bizlogInstance);
					if(value == null)
						continue;

					// If the property is actually a collection (i.e. One to Many relationship),
					// we expect all the children to have the same factories. Otherwise, it
					// would defeat the purpose of having a one to many relationship
					VallaraCollection collectionValue = value as VallaraCollection;
					if(collectionValue != null) {
						_exportCollection(context, exportManager, nodeElement, collectionValue, cache, node.ChildConfiguration, errors);
						element.AppendChild(nodeElement);
						appendAtTheEndOfLoop = false;
					}
					else {
						// otherwise, we know that we have a 1-n or a 1-1 relationship
						// in that case we're going to wrap this single value as a "collection"
						// Since the value is not a collection, we can slap on it the
						// formatting information
						VallaraBaseObject instanceValue = (VallaraBaseObject)value;
						string factoryName = instanceValue.GetFactory().ExternalName;
						string aliasTypeName = null;

						IVallaraExportDictionaryEntry dictionaryEntry = exportManager.GetDictionaryEntryByType(bizlogInstanceFactoryName, node.Name, factoryName);
						string alias;
						if(dictionaryEntry != null) {
							alias = dictionaryEntry.Alias;
						}
						else {
							alias = node.Name;

							// The export manager never creates the dictionary entries when the exporter is executing
							if(instanceValue.GetFactory().Name != property.Domain.Name) {
								errors.AddWarning(bizlogInstance, property.Name,
								                  VallaraMetaStrings.ExportManagerMissingAlias(bizlogInstance.GetFactory().Name, property.Name, instanceValue.GetFactory().Name));
								aliasTypeName = factoryName;
							}
						}

						XmlElement singleNodeElement = element.OwnerDocument.CreateElement(alias);
						if(!string.IsNullOrEmpty(aliasTypeName))
							singleNodeElement.SetAttribute("xsi:type", aliasTypeName);

						_exportInstanceToXml(context, exportManager, singleNodeElement, node.ChildConfiguration, instanceValue, errors);
						element.AppendChild(singleNodeElement);
					}
				}
				else {
					VallaraProperty property = bizlogInstance.GetFactory().GetPropertyByName(node.Name);
					if(property == null) {
						// invalid property name => warn the user and go the next one
						errors.AddWarning(bizlogInstance, node.Name, VallaraMetaStrings.ExportManagerInvalidProperty(bizlogInstance.GetFactory().Name, node.Name));
						continue;
					}

					XmlText propNode = element.OwnerDocument.CreateTextNode(property.Domain.FormatValue(property.GetInstanceValue(bizlogInstance)));
					propvalueNodes.Add(propNode);
				}

				// A plain property always yields one text node, so this skips only the branches
				// that appended their own element already.
				if(appendAtTheEndOfLoop == false || propvalueNodes.Count == 0) {
					// we appended the element in the child if/else branch
					// or we have nothing to put in this element
					continue;
				}

				// last assert: we should have the node element that we want to append
				// hold all the property value nodes.
				foreach(XmlNode propvalueNode in propvalueNodes) {
					nodeElement.AppendChild(propvalueNode);
				}
				// the node element has all the appropriate values to be appended to
				// the XmlElement
				element.AppendChild(nodeElement);
			}
		} // _exportInstanceToXml

		// --------------------------------------------------------------------------------
		static private void _exportCollection(PrinoraContext context, IVallaraExportManager exportManager, XmlElement parentElement, VallaraCollection unfilteredInstances, VallaraCache cache, MetaViewConfiguration config, VallaraErrorContainer errors) {
			if (!string.IsNullOrEmpty(config.Filter))
				unfilteredInstances = unfilteredInstances.SuchThat(config.Filter);

			// An alias is the alternative name that will be put into the xml document
			// Since the children all have the same parent (i.e: Child Cur, Pay, Trn)
			// it it safe to assume that all the child instances have the same format
			// of representing themselves as an xml document.
			foreach(VallaraBaseObject instance in unfilteredInstances) {
				XmlElement instanceElement = parentElement.OwnerDocument.CreateElement(config.Name);

				// Parse Children instances...
				_exportInstanceToXml(context, exportManager, instanceElement, config, instance, errors);

				// An instance none of whose enabled nodes produced output is left out, so no empty
				// element is written.
				if(instanceElement.HasChildNodes)
					parentElement.AppendChild(instanceElement);
			}
		} // _exportCollection

		// --------------------------------------------------------------------------------
		private Factory _getFactory() { return (Factory)base.GetFactory(); }
		#endregion
	} // class VallaraExportManager
}
