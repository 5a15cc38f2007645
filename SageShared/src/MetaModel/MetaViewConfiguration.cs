using System;
using System.Xml.Serialization;
using System.Collections;

namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// Describes which properties, relationships and subclasses of an entity appear in a view.
    /// </summary>
    [Serializable]
    public class MetaViewConfiguration
    {
        #region Types

        /// <summary>
        /// Represents a single property, relationship, or subclass and its display name.
        /// </summary>
        [Serializable]
        public class Node
        {
            #region Constructor

            /// <summary>
            /// The parameterless constructor is needed for XML serialization.
            /// </summary>
            public Node()
            {

            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="name">The logical name of the node.</param>
            public Node(string name)
            {
                _name = name;
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="name">The logical name of the node.</param>
            /// <param name="displayName">The localized display name of the node.</param>
            /// <param name="enabled">Whether or not the property is enabled in the view configuration.</param>
            public Node(string name, string displayName, bool enabled)
            {
                _name = name;
                _displayName = displayName;
                _enabled = enabled;
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="name">Logical name of the node.</param>
            /// <param name="isCollection">Whether the node represents a collection.</param>
            /// <param name="childInterfaceName">The name of the entity type of the node.</param>
            public Node(string name, bool isCollection, string childInterfaceName)
                : this(name, isCollection, childInterfaceName, false)
            {
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            public Node(string name, bool isCollection, string childInterfaceName, bool enabled)
            {
                // The caller chooses enabled here; the three-argument overload passes false, so
                // nodes built by FromInterface start disabled.
                this._name = name;
                this._isCollection = isCollection;
                this._childInterfaceName = childInterfaceName;
                this._enabled = enabled;
            }

            #endregion Constructor

            #region Public Properties

            /// <summary>
            /// Name.
            /// </summary>
            [XmlAttributeAttribute]
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            /// <summary>
            /// DisplayName.
            /// </summary>
            [XmlAttributeAttribute]
            public string DisplayName
            {
                // Falls back to Name while no display name is set, so an XML round trip writes the
                // name as DisplayName.
                get { if ( _displayName == null ) { return _name; } else { return _displayName; } }
                set { _displayName = value; }
            }

            /// <summary>
            /// IsCollection.
            /// </summary>
            [XmlAttributeAttribute]
            public bool IsCollection
            {
                get { return _isCollection; }
                set { _isCollection = value; }
            }

            /// <summary>
            /// LinkInterfaceName.
            /// </summary>
            [XmlAttributeAttribute]
            public string LinkInterfaceName
            {
                get { return _linkInterfaceName; }
                set { _linkInterfaceName = value; }
            }

            /// <summary>
            /// IsSubclass.
            /// </summary>
            [XmlAttributeAttribute]
            public bool IsSubclass
            {
                get { return _isSubclass; }
                set { _isSubclass = value; }
            }

            /// <summary>
            /// IsCompositionLink.
            /// </summary>
            [XmlAttributeAttribute]
            public bool IsCompositionLink
            {
                get { return _isCompositionLink; }
                set { _isCompositionLink = value; }
            }

            /// <summary>
            /// ChildInterfaceName.
            /// </summary>
            [XmlAttributeAttribute]
            public string ChildInterfaceName
            {
                get { return _childInterfaceName; }
                set { _childInterfaceName = value; }
            }

            /// <summary>
            /// Enabled.
            /// </summary>
            [XmlAttributeAttribute]
            public bool Enabled
            {
                get { return _enabled; }
                set { _enabled = value; }
            }

            /// <summary>
            /// ChildConfiguration.
            /// </summary>
            public MetaViewConfiguration ChildConfiguration
            {
                // Not marked as an XML attribute, so it serializes as a nested element;
                // RemoveDisabledNodes recurses into it.
                get { return _childConfiguration; }
                set { _childConfiguration = value; }
            }

            /// <summary>
            /// Expression.
            /// </summary>
            [XmlAttributeAttribute]
            public string Expression
            {
                get { return _expression; }
                set { _expression = value; }
            }

            #endregion

            /// <summary>
            /// May return null when both Name and DisplayName are null.
            /// </summary>
            public override string ToString()
            {
                return DisplayName;
            }

            #region Member Variables

            private string _name;
            private string _displayName;
            private bool _isCollection;
            private string _linkInterfaceName;
            private bool _isSubclass;
            private bool _isCompositionLink;
            private string _childInterfaceName;
            private bool _enabled;
            private MetaViewConfiguration _childConfiguration;

            /// <summary>
            /// Holds the view expression text that
            /// IMetaViewConfigurationProvider.ValidateExpression checks.
            /// </summary>
            private string _expression;

            #endregion

        }
        /// <summary>
        /// A list of view configuration nodes.
        /// </summary>
        [Serializable]
        public class NodeList : ArrayList
        {
            public NodeList()
            {
                
            }
            /// <summary>
            /// Gets or sets the node at the specified index.
            /// </summary>
            public new Node this[int i]
            {
                // Throws InvalidCastException for any element that is not a Node.
                get { return (Node)base[i]; }
                set { base[i] = value; }
            }
            /// <summary>
            /// Builds a node for each property and, for an abstract entity, each derived entity.
            /// </summary>
            public static NodeList FromInterface(IMetaEntityDomain interf)
            {
                NodeList nodes = new NodeList();

                foreach ( IMetaProperty prop in interf.Properties )
                {
                    // Null for scalar properties; for an entity or a collection of entities it is
                    // the entity domain name.
                    string interfaceName = _getInterfaceName(prop.Domain);
                    // Every generated node is disabled because this constructor passes enabled as
                    // false.
                    Node node = new Node(prop.Name, prop.Domain is IMetaCollectionDomain, interfaceName);

                    if ( interfaceName == null )
                    {
                        node.DisplayName = prop.DisplayName;
                    }
                    else
                    {
                        // Link properties show the target domain, for example "Orders - Sales
                        // Order".
                        node.DisplayName = prop.DisplayName + " - " + prop.Domain.DisplayName;
                    }
                    node.IsCompositionLink = prop.IsCompositionLink;

                    nodes.Add(node);
                }

                // Subclass nodes are added only for abstract entities, after all property nodes.
                if ( interf.IsAbstract )
                {
                    foreach ( IMetaEntityDomain derivedDomain in interf.DerivedEntityDomains)
                    {
                        // The subclass name fills both Name and ChildInterfaceName, and
                        // FindSubClass matches on ChildInterfaceName.
                        Node node = new Node(derivedDomain.Name, false, derivedDomain.Name);
                        node.DisplayName = derivedDomain.DisplayName;
                        node.IsSubclass = true;
                        nodes.Add(node);
                    }
                }

                return nodes;
            }

            private static string _getInterfaceName(IMetaDomain domain)
            {
                {
                    // An entity domain returns its own name, which stops the recursion.
                    IMetaEntityDomain entityDomain = domain as IMetaEntityDomain;
                    if ( entityDomain != null )
                    {
                        return entityDomain.Name;
                    }
                }
                {
                    IMetaCollectionDomain collectionDomain = domain as IMetaCollectionDomain;
                    if ( collectionDomain != null )
                    {
                        // Unwraps nested collections until an entity domain or another kind of
                        // domain is reached.
                        return _getInterfaceName(collectionDomain.ElementDomain);
                    }
                }
                // Any other domain, and a null domain, has no interface name.
                return null;
            }

        }
        /// <summary>
        /// The result of validating a view expression.
        /// </summary>
        [Serializable]
        public sealed class ValidationResult
        {
            public string Error
            {
                get { return _error; }
                set { _error = value; }
            }
            public bool IsCollection
            {
                get { return _isCollection; }
                set { _isCollection = value; }
            }
            public string InterfaceName
            {
                get { return _interfaceName; }
                set { _interfaceName = value; }
            }

            private string _error;
            private bool _isCollection;
            private string _interfaceName;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The parameterless constructor for serialization leaves Nodes null until they are first
        /// read.
        /// </summary>
        public MetaViewConfiguration()
        {

        }

        public static MetaViewConfiguration FromInterface(string interfaceName, IMetaEntityDomain interf)
        {
            // Name comes from the interfaceName argument, not from interf.Name, so both can
            // differ.
            MetaViewConfiguration configuration = new MetaViewConfiguration(interfaceName, NodeList.FromInterface(interf));
            configuration.DisplayName = interf.DisplayName;
            return configuration;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">The name of the configuration.</param>
        /// <param name="nodes">The nodes of the configuration.</param>
        public MetaViewConfiguration(string name, NodeList nodes)
        {
            _name = name;
            _nodes = nodes;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Name.
        /// </summary>
        [XmlAttributeAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Filter.
        /// </summary>
        [XmlAttributeAttribute]
        public string Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        /// <summary>
        /// ViewType.
        /// </summary>
        [XmlIgnore]
        public Type ViewType
        {
            get { return _viewType; }
            set { _viewType = value; }
        }

        /// <summary>
        /// DisplayName.
        /// </summary>
        [XmlAttributeAttribute]
        public string DisplayName
        {
            get { if ( _displayName == null ) { return _name; } else { return _displayName; } }
            set { _displayName = value; }
        }

        /// <summary>
        /// Nodes.
        /// </summary>
        public NodeList Nodes
        {
            get
            {
                if ( _nodes == null )
                {
                    // Created lazily, so the Nodes getter never returns null.
                    _nodes = new NodeList();
                }
                return _nodes;
            }
            set { _nodes = value; }
        }

        /// <summary>
        /// Gets the node with the specified name, or null if there is none.
        /// </summary>
        /// <param name="name">The node name.</param>
        /// <returns>The node, or null.</returns>
        public Node this[string name]
        {
            get
            {
                // Reading Nodes first ensures _nodes is non-null, so the loop below uses the same
                // list.
                lock ( Nodes.SyncRoot )
                {
                    foreach ( Node node in _nodes )
                    {
                        // Matching is ordinal and case-sensitive; a node with a null Name throws
                        // NullReferenceException here.
                        if ( node.Name.Equals(name) )
                        {
                            // With duplicate names, the first node wins.
                            return node;
                        }
                    }
                }

                return null;
            }
        }

        #endregion

        public Node FindNode(string name)
        {
            Node node = this[name];
            if ( node == null )
            {
                // Unlike the indexer, which returns null, this throws when no node matches.
                throw new ApplicationException("config node not found: " + name);
            }

            return node;
        }

        public Node FindSubClass(string interfaceName)
        {
            lock ( Nodes.SyncRoot )
            {
                foreach ( Node node in _nodes )
                {
                    // Only subclass nodes are checked, so a property node with the same child
                    // interface name never matches.
                    if ( node.IsSubclass && node.ChildInterfaceName == interfaceName )
                    {
                        return node;
                    }
                }

                // Throws inside the lock; lock releases it as the exception leaves.
                throw new ApplicationException("config node not found: " + interfaceName);
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        #region Public Methods and Operators

        /// <summary>
        /// Removes the disabled nodes from this configuration.
        /// Note that it is safe to enumerate this object while another thread is removing the nodes if this method locks the root.
        /// Anything else should use the root to properly synchronize.
        /// Note: modifies this object.
        /// </summary>
        public void RemoveDisabledNodes()
        {
            // The lock is taken on the old list's SyncRoot, and that list is then replaced by a
            // new one with a different SyncRoot, so later lockers do not share this lock.
            lock ( this.Nodes.SyncRoot )
            {
                NodeList list = new NodeList();

                foreach ( Node node in _nodes )
                {
                    if ( node.Enabled )
                    {
                        if ( node.ChildConfiguration != null )
                        {
                            // Child configurations are pruned only under enabled nodes; disabled
                            // nodes are dropped along with their children.
                            node.ChildConfiguration.RemoveDisabledNodes();
                        }

                        list.Add(node);
                    }
                }

                // The list is replaced rather than edited, so enumerators already running over the
                // old list are not invalidated.
                _nodes = list;
            }
        }

        #endregion

        #region Member Variables

        private string _name;
        private string _displayName;
        private NodeList _nodes;

        /// <summary>
        /// Type is not serializable, so ViewType is lost on binary serialization and has XmlIgnore
        /// for XML.
        /// </summary>
        [NonSerialized]
        private Type _viewType;
        private string _filter;

        #endregion

    }
}
