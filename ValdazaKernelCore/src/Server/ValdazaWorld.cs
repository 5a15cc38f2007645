/*
 * Application-wide registry of resource factories, keyed by resource name. Init must be called
 * before GetResourceFactory, ResourceFactories or FillRootElm, because the map is only built there
 * and is null until then. _initFactories registers thirteen factories into a builder and publishes
 * the builder's snapshot as the map. GetResourceFactory turns a resource name into its factory.
 * FillRootElm writes a document root's identifying attributes plus one namespace declaration for
 * each registered factory prefix.
 */
using System;
using System.Xml;
using System.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// The world of the application: holds the registered resource factories.
    /// </summary>
    public sealed class ValdazaWorld : VallaraBaseWorld
    {
        /// <summary>
        /// Null until Init runs; after that it is replaced as a whole by a snapshot, never edited
        /// in place.
        /// </summary>
        private VallaraOrderedMap _resourceFactories;

        public ValdazaWorld()
            : base(typeof(ValdazaWorld))
        {
        }

        public void Init()
        {
            _initFactories();
        }

        public VallaraOrderedMap ResourceFactories
        {
            get { return _resourceFactories; }
        }

        // returns a resource factory from its resource name
        public ValdazaResourceFactory GetResourceFactory(String name)
        {
            // "render" is accepted as another name for the page resource type. A null name throws
            // from Equals before any lookup.
            if (name.Equals("render"))
                name = ValdazaResourceStrings.PAGE_RESOURCE;

            // get a factory for the resource type
            ValdazaResourceFactory f = (ValdazaResourceFactory)_resourceFactories.Lookup(name);
            // An unregistered name raises a localized error instead of returning null.
            if (f == null)
                throw ErrorHelper.GetValdazaError(null, VallaraString.Format(ResourceLocalizedStringsBase.ERR_FAILED_ALLOC_RES, name));
            return f;
        }

        private void _initFactories()
        {
            // Factories are collected in a builder; none becomes visible until the snapshot is
            // assigned at the end.
            VallaraOrderedMap.Builder factories = new VallaraOrderedMap.Builder(VallaraMap.MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.PAGE_RESOURCE,
                ValdazaResourceStrings.PAGE_RESOURCE_PREFIX, ValdazaResourceStrings.PAGE_PACKAGE, ValdazaResourceStrings.PAGE_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.PROG_RESOURCE,
                ValdazaResourceStrings.PROG_RESOURCE_PREFIX, ValdazaResourceStrings.PROG_PACKAGE, ValdazaResourceStrings.PROG_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.LIST_RESOURCE,
                ValdazaResourceStrings.LIST_RESOURCE_PREFIX, ValdazaResourceStrings.LIST_PACKAGE, ValdazaResourceStrings.LIST_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.STYLE_RESOURCE,
                ValdazaResourceStrings.STYLE_RESOURCE_PREFIX, ValdazaResourceStrings.STYLE_PACKAGE, ValdazaResourceStrings.STYLE_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.LAYOUT_RESOURCE,
                ValdazaResourceStrings.LAYOUT_RESOURCE_PREFIX, ValdazaResourceStrings.LAYOUT_PACKAGE, ValdazaResourceStrings.LAYOUT_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.MENU_RESOURCE,
                ValdazaResourceStrings.MENU_RESOURCE_PREFIX, ValdazaResourceStrings.MENU_PACKAGE, ValdazaResourceStrings.MENU_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.SCRIPT_RESOURCE,
                ValdazaResourceStrings.SCRIPT_RESOURCE_PREFIX, ValdazaResourceStrings.SCRIPT_PACKAGE, ValdazaResourceStrings.SCRIPT_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.PUBLICATIONS_RESOURCE,
                ValdazaResourceStrings.PUBLICATIONS_RESOURCE_PREFIX, ValdazaResourceStrings.PUBLICATIONS_PACKAGE, ValdazaResourceStrings.PUBLICATIONS_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.DATASOURCE_RESOURCE,
                ValdazaResourceStrings.DATASOURCE_RESOURCE_PREFIX, ValdazaResourceStrings.DATASOURCE_PACKAGE, ValdazaResourceStrings.DATASOURCE_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE,
                ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE_PREFIX, ValdazaResourceStrings.DATASOURCE_EXT_PACKAGE, ValdazaResourceStrings.DATASOURCE_EXT_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.DICTIONARY_RESOURCE,
                ValdazaResourceStrings.DICTIONARY_RESOURCE_PREFIX, ValdazaResourceStrings.DICTIONARY_PACKAGE, ValdazaResourceStrings.DICTIONARY_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.CACHE_RESOURCE,
                ValdazaResourceStrings.CACHE_RESOURCE_PREFIX, ValdazaResourceStrings.CACHE_PACKAGE, ValdazaResourceStrings.CACHE_CLASS_PREFIX));
            _registerFactory(factories, new ValdazaResourceFactory(ValdazaResourceStrings.TAB_RESOURCE,
                ValdazaResourceStrings.TAB_RESOURCE_PREFIX, ValdazaResourceStrings.TAB_PACKAGE, ValdazaResourceStrings.TAB_CLASS_PREFIX));
            // The snapshot is cast to the ordered map type that the rest of the class reads.
            _resourceFactories = (VallaraOrderedMap)factories.Snapshot;
        }

        private static void _registerFactory(VallaraOrderedMap.Builder factories, ValdazaResourceFactory factory)
        {
            // Each factory is keyed by its own ResourceName, which is the name GetResourceFactory
            // later looks up.
            factories.Add(factory.ResourceName, factory);
        }

        /// <summary>
        /// Returns an empty document with the short resource prefix and an XML 1.0 header; no root
        /// element is added.
        /// </summary>
        internal static XmlDocument InitValdazaDocument()
        {
            String prefix = ValdazaResourceStrings.RESOURCE_PREFIX_SHORT;
            XmlDocument doc = new XmlDocument();
            doc.Prefix = prefix;
            VallaraXml.SetHeader(doc, "1.0", null);
            return doc;
        }

        public void FillRootElm(XmlDocument doc, XmlElement rootElm, String name, String description, String version)
        {
            // Each of name, description and version is written only when it is non-null.
            if (name != null)
            {
                rootElm.SetAttribute("name", name);
            }
            if (description != null)
            {
                rootElm.SetAttribute("description", description);
            }
            if (version != null)
            {
                rootElm.SetAttribute("version", version);
            }

            // The xsi attribute is created through the document and appended, rather than set with
            // SetAttribute.
            XmlAttribute attr = doc.CreateAttribute("xmlns:xsi");
            attr.Value = "http://www.w3.org/2001/XMLSchema-instance";
            rootElm.Attributes.Append(attr);

            rootElm.SetAttribute("xmlns:valdaza-resource", "valdaza-resource");

            // Enumerating the map yields the factories themselves. Each factory adds a declaration
            // whose value equals its prefix, so a prefix "p" gives xmlns:p="p".
            IEnumerator it = _resourceFactories.GetEnumerator();
            while (it.MoveNext())
            {
                ValdazaResourceFactory f = (ValdazaResourceFactory)it.Current;
                rootElm.SetAttribute("xmlns:" + f.ResourcePrefix, f.ResourcePrefix);
            }
        }
    }
}
