/*
 * Models a view over a metadata interface as a named list of nodes, each of which may hold a
 * nested configuration of its own, so the whole forms a tree. FromInterface builds the starting
 * list from an interface's properties and, for abstract interfaces, its subclasses. FindNode and
 * FindSubClass look nodes up by name, and RemoveDisabledNodes prunes the tree down to enabled
 * nodes. Lookups and pruning lock the node list's SyncRoot while iterating.
 */
using System;
using System.Collections;
using Valdera.Kernel.Core;
namespace Valdera.Kernel.Meta {
	[System.Serializable()]
	public class VallaraViewConfiguration {

		/// <summary>
		/// Name and expression given to the identity node that NodeList.FromInterface puts first in
		/// every list it builds.
		/// </summary>
		public static readonly string IdentityPropertyName = "IdentityValue";

		private string _name;
		private string _displayName;
		private NodeList _nodes;

		public VallaraViewConfiguration() {
		}

		public static VallaraViewConfiguration FromInterface(string interfaceName, VallaraInterface interf) {

			// The configuration name comes from the caller, while the display name is copied from
			// the interface.
			return new VallaraViewConfiguration(interfaceName, NodeList.FromInterface(interf)) { DisplayName = interf.DisplayName };
		}


		public VallaraViewConfiguration(string name, NodeList nodes) {

			this._name = name;
			this._nodes = nodes;
		}

		public string Name {
			get {
				return this._name;
			}
			set {
				this._name = value;
			}
		}

		public string DisplayName {
			get {
				// Null means no display name was set, so Name is shown instead; an empty string is
				// returned as is.
				if (this._displayName == null) {
					return this._name;
				} else {
					return this._displayName;
				}
			}
			set {
				this._displayName = value;
			}
		}

		public NodeList Nodes {
			get {
				return this._nodes;
			}
		}

		/// <summary>
		/// Matches by case-sensitive ordinal comparison and throws VallaraException rather than
		/// returning null when nothing matches.
		/// </summary>
		public Node FindNode(string name) {

			lock (this._nodes.SyncRoot) {
				// Scans in list order and returns the first match, so with duplicate names a later
				// node is never returned.
				foreach (Node node in this._nodes) {
					if (node.Name.Equals(name))
						return node;
				}
				throw new VallaraException("config node not found: " + name);
			}
		}

		public Node FindSubClass(string interfaceName) {

			lock (this._nodes.SyncRoot) {
				foreach (Node node in this._nodes) {
					// Only nodes flagged IsSubclass are considered, and FromInterface sets that
					// flag on the nodes it makes for subclasses; property nodes with the same
					// child interface name are skipped.
					if (node.IsSubclass && node.ChildInterfaceName.Equals(interfaceName))
						return node;
				}
				throw new VallaraException("config node not found: " + interfaceName);
			}
		}

		public override string ToString() {
			return this.DisplayName;
		}

		public void RemoveDisabledNodes() {

			lock (this._nodes.SyncRoot) {
				// Builds a fresh list and swaps it in at the end rather than removing items from
				// the list being enumerated, which would make the ArrayList enumerator throw.
				NodeList list = new NodeList();
				foreach (Node node in this._nodes) {
					// Enabled defaults to false and FromInterface never sets it, so a list built
					// by FromInterface ends up empty unless its nodes are enabled first.
					if (node.Enabled) {
						// Recursion prunes only the nested configurations of nodes that stay; a
						// disabled node is dropped together with its whole subtree.
						if (node.ChildConfiguration != null)
							node.ChildConfiguration.RemoveDisabledNodes();
						list.Add(node);
					}
				}
				this._nodes = list;
			}
		}

		[Serializable()]
		public class Node {

			private string _name;
			private string _displayName;
			private bool _isCollection;
			private bool _isSubclass;
			private string _childInterfaceName;
			private bool _enabled;
			/// <summary>
			/// Nested configuration under this node; it is what makes the configuration a tree that
			/// RemoveDisabledNodes walks.
			/// </summary>
			private VallaraViewConfiguration _childConfiguration;
			private string _expression;

			public Node() {
			}

			public Node(string name) {
				this._name = name;
			}

			public Node(string name, bool isCollection, string childInterfaceName) {
				this._name = name;
				this._isCollection = isCollection;
				this._childInterfaceName = childInterfaceName;
			}

			public string Name {
				get {
					return this._name;
				}
				set {
					this._name = value;
				}
			}

			public string DisplayName {
				get {
					if (this._displayName == null) {
						return this._name;
					} else {
						return this._displayName;
					}
				}
				set {
					this._displayName = value;
				}
			}

			public bool IsCollection {
				get {
					return this._isCollection;
				}
				set {
					this._isCollection = value;
				}
			}

			public bool IsSubclass {
				get {
					return this._isSubclass;
				}
				set {
					this._isSubclass = value;
				}
			}

			/// <summary>
			/// Interface name of the property as specified in meta data.
			/// </summary>
			public string ChildInterfaceName {
				get {
					return this._childInterfaceName;
				}
				set {
					this._childInterfaceName = value;
				}
			}

			public bool Enabled {
				get {
					return this._enabled;
				}
				set {
					this._enabled = value;
				}
			}

			public VallaraViewConfiguration ChildConfiguration {
				get {
					return this._childConfiguration;
				}
				set {
					this._childConfiguration = value;
				}
			}

			public string Expression {
				get {
					return this._expression;
				}
				set {
					this._expression = value;
				}
			}

			public override string ToString() {
				return this.DisplayName;
			}
		}

		[Serializable()]
		public class NodeList : ArrayList {

			public NodeList() {
			}

			/// <summary>
			/// Hides the ArrayList indexer with a typed, read-only one that casts each element to
			/// Node.
			/// </summary>
			public new Node this[int i] {
				get {
					return (Node)base[i];
				}
			}

			public static NodeList FromInterface(VallaraInterface interf) {

				NodeList list = new NodeList();

				Node n = new Node(VallaraViewConfiguration.IdentityPropertyName, false, null);
				n.DisplayName = VallaraMetaStringsBase.IdentityViewConfigurationNodeDisplayName;
				n.Expression = VallaraViewConfiguration.IdentityPropertyName;
				list.Add(n);

				VallaraProperty[] properties = interf.Properties;
				for (int i = 0; i < properties.Length; i++) {
					VallaraProperty prop = properties[i];
					string childInterfaceName = _getInterfaceName(prop.Domain);
					// IsCollection is true only when the property's own domain is a collection
					// domain, while the child interface name may come from several nested
					// collection levels.
					Node node = new Node(prop.Name, prop.Domain is Collections.VallaraCollection.Domain, childInterfaceName);
					// A property whose domain resolves to no interface keeps just its display
					// name; otherwise the domain's display name is appended, e.g. "Orders" with
					// domain "Order List" becomes "Orders - Order List".
					if (childInterfaceName == null)
						node.DisplayName = prop.DisplayName;
					else
						node.DisplayName = prop.DisplayName + " - " + prop.Domain.DisplayName;
					list.Add(node);
				}

				if (interf.IsAbstract) {
					VallaraClass[] subclasses = interf.Subclasses;
					for (int i = 0; i < subclasses.Length; i++) {
						// Assumes every subclass is a VallaraInterface; any other VallaraClass throws
						// InvalidCastException here.
						VallaraInterface subclass = (VallaraInterface)subclasses[i];
						// Name and child interface name are both set to the subclass name, and
						// FindSubClass matches on the latter.
						Node node = new Node(subclass.Name, false, subclass.Name);
						node.DisplayName = subclass.DisplayName;
						node.IsSubclass = true;
						list.Add(node);
					}
				}

				return list;
			}

			private static string _getInterfaceName(VallaraDomain domain) {
				// Unwraps collection domains recursively until an interface is reached, so a
				// collection of collections of interface X yields X's name; any other domain
				// yields null.
				VallaraInterface interf = domain as VallaraInterface;
				if (interf != null) return interf.Name;
				Collections.VallaraCollection.Domain coll = domain as Collections.VallaraCollection.Domain;
				if (coll != null) return _getInterfaceName(coll.ElementDomain);
				return null;
			}
		}

		[Serializable()]
		public sealed class ValidationResult {

			private string _error;
			private bool _isCollection;
			private string _interfaceName;

			public string Error {
				get {
					return this._error;
				}
				set {
					this._error = value;
				}
			}

			public bool IsCollection {
				get {
					return this._isCollection;
				}
				set {
					this._isCollection = value;
				}
			}

			public string InterfaceName {
				get {
					return this._interfaceName;
				}
				set {
					this._interfaceName = value;
				}
			}
		}
	}
}
