/*
 * Extends the standard tree view with helpers for asking about and moving the selected node, for
 * moving a dragged node into or beside a container node, and for selecting a node by its text path
 * or by its tag. When dynamic loading is switched on, each expand first calls the overridable
 * LoadChildren so subclasses can fill a node's children on demand. The static helper class works
 * on any TreeView. It maps a mouse point to a node and scrolls its neighbour into view, sorts node
 * collections, and checks whether a node still has collapsed levels left.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
	
namespace Valdera.Desktop.Forms
{
	public class VallaraTreeView : TreeView 
	{
		/// <summary>
		/// Set only through DynamicLoad. While true, OnBeforeExpand calls LoadChildren before each
		/// expand.
		/// </summary>
		bool _hasDynamicLoad;

		public VallaraTreeView() : base() {
		}
		
		/// <summary>
		/// Write-only and hidden from the designer's property grid, so it can only be switched from
		/// code.
		/// </summary>
		[Browsable(false)]
		public virtual bool DynamicLoad {
			set {
				_hasDynamicLoad = value;
			}
		}

		public bool SelectedNodeHasChildren() {
			TreeNode node = SelectedNode;
			if(node == null)
				return false;
			return !(node.Nodes.Count == 0);
		}

		/// <summary>
		/// Negates CanExpandNode, so it is also true when nothing is selected or the selected node
		/// has no children. For a selection it is true only when the node and each of its direct
		/// children that has children are all expanded.
		/// </summary>
		public bool SelectedNodeIsExpanded() {
			return ! VallaraTreeViewHelper.CanExpandNode(SelectedNode);
		}

		public bool SelectedNodeHasPrevNode() {
			if(SelectedNode == null)
				return false;
			return !(SelectedNode.PrevNode == null);
		}

		public bool SelectedNodeHasNextNode() {
			if(SelectedNode == null)
				return false;
			return !(SelectedNode.NextNode == null);
		}

		/// <summary>
		/// Works on the root collection for a top-level node. A node already at index 0 stays put.
		/// Removing first and then inserting at the old index minus one moves the node up one
		/// place: a node at index 2 is removed and inserted at 1.
		/// </summary>
		public void MoveUpTreeViewItem() {
			TreeNode thisNode = SelectedNode;
			if(thisNode == null)
				return;
			
			TreeNode parent = thisNode.Parent;
			TreeNodeCollection siblings = parent == null ? Nodes : parent.Nodes;
			
			int newIndex = thisNode.Index - 1;
			if(newIndex < 0)
				return;
			
			siblings.Remove(thisNode);
			siblings.Insert(newIndex, thisNode);
			
			// Reassigned after the remove and insert so the moved node ends up selected again.
			SelectedNode = thisNode;
		}

		/// <summary>
		/// Works through the node's Parent. For a middle node at index 1 of 3, newIndex is 2, and
		/// after removal the collection holds 2 nodes, so the insert at 2 appends it last.
		/// </summary>
		public void MoveDownTreeViewItem() {
			TreeNode thisNode = SelectedNode;
			if(thisNode == null)
				return;
			TreeNode parent = thisNode.Parent;
			
			int newIndex = thisNode.Index + 1;
			if(newIndex > parent.Nodes.Count)
				return;
			
			parent.Nodes.Remove(thisNode);
			parent.Nodes.Insert(newIndex, thisNode);
			
			SelectedNode = thisNode;
		}

		/// <summary>
		/// Used for drag and drop. If the target's tag is a container that accepts the source's
		/// tag, the source becomes its child: first with useShift, otherwise last. If not, the
		/// target's parent container is asked, and if it accepts, the source is placed just before
		/// the target (useShift) or just after it. If no container accepts, nothing changes.
		/// </summary>
		public void CommonContainerMoveNode(bool useShift, TreeNode sourceNode, TreeNode targetNode) {
			IVallaraObjectContainer targetContainer = targetNode.Tag as IVallaraObjectContainer;
			if(targetContainer != null) {
				if(targetContainer.AcceptsChildObject(sourceNode.Tag)) {
					sourceNode.Parent.Nodes.Remove(sourceNode);
					if(useShift)
						targetNode.Nodes.Insert(0, sourceNode);
					else
						targetNode.Nodes.Add(sourceNode);
					return;
				}
				int index1 = targetNode.Index;
				targetNode = targetNode.Parent;
				targetContainer = targetNode.Tag as IVallaraObjectContainer;
				if(targetContainer != null && targetContainer.AcceptsChildObject(sourceNode.Tag)) {
					// When source and target share the parent and the source comes first, removing
					// the source moves the target left by one. Example: source at 1, target at 3;
					// index1 becomes 2, which is where the target sits after the removal.
					if(sourceNode.Parent == targetNode && sourceNode.Index < index1)
						index1--;
					sourceNode.Parent.Nodes.Remove(sourceNode);
					if(useShift)
						targetNode.Nodes.Insert(index1, sourceNode);
					else
						targetNode.Nodes.Insert(index1 + 1, sourceNode);
					return;
				}
			}
			else {
				// Same placement as the fallback above, used when the target itself is not a
				// container.
				int index2 = targetNode.Index;
				targetNode = targetNode.Parent;
				IVallaraObjectContainer targetContainer2 = targetNode.Tag as IVallaraObjectContainer;
				if(targetContainer2 != null && targetContainer2.AcceptsChildObject(sourceNode.Tag)) {
					if(sourceNode.Parent == targetNode && sourceNode.Index < index2)
						index2--;
					sourceNode.Parent.Nodes.Remove(sourceNode);
					if(useShift)
						targetNode.Nodes.Insert(index2, sourceNode);
					else
						targetNode.Nodes.Insert(index2 + 1, sourceNode);
					return;
				}
			}
			return;
		}

		/// <summary>
		/// Inserts a clone of the source into the destination's parent and then removes the
		/// original, so the returned node is the clone, not the source. With source at 1 and
		/// destination at 3, the clone is inserted at 4, and after the source is removed it sits at
		/// 3, just after the destination. With source at 3 and destination at 1, the clone lands
		/// just before the destination.
		/// </summary>
		public TreeNode MoveNode(TreeNode source, TreeNode destination) {
			if(destination == null)
				return null;
			
			int indexModifier = 0;
			if(source.Index < destination.Index)
				indexModifier = 1;
			
			TreeNode sourceclone = (TreeNode)source.Clone();
			
			destination.Parent.Nodes.Insert(destination.Index + indexModifier, sourceclone);
			// Restores the source's expanded state on the clone.
			if(source.IsExpanded) 
				sourceclone.Expand();
			
			source.Remove();    
			
			return sourceclone;
		}
		
		[Browsable(false)]
		[DefaultValue(null)]
		public string SelectedPath {
			get {
				TreeNode selectedNode = SelectedNode;
				if(selectedNode == null)
					return null;
				return selectedNode.FullPath;
			}
			// Splits on the first character of PathSeparator. Because lookup returns the deepest
			// matching node, a partly matching path selects that node and expands it. Example: for
			// "A\B\X" where only A\B exists, B is selected and expanded.
			set {
				if(value == null)
					return;
				TreeNode selectedNode;
				selectedNode = _getNodeFromPath(value.Split(PathSeparator[0]), Nodes);
				if(selectedNode != null) {
					SelectedNode = selectedNode;
					if(!selectedNode.FullPath.Equals(value))
						selectedNode.Expand();
				}
			}
		}
		
		[Browsable(false)]
		[DefaultValue(null)]
		public object SelectedTag {
			get {
				TreeNode selectedNode = SelectedNode;
				if(selectedNode == null)
					return null;
				return selectedNode.Tag;
			}
			// Finds the node by reference equality on the tag. Null is ignored, and an unmatched
			// tag leaves the selection unchanged.
			set {
				if(value == null)
					return;
				
				TreeNode selectedNode;
				selectedNode = _getNodeFromTag(value, Nodes);
				
				if(selectedNode != null)
					SelectedNode = selectedNode;
			}
		}

		/// <summary>
		/// Matches each path segment by exact Text. At each level only the first node with matching
		/// text is followed. If a deeper segment finds nothing, the node matched so far is
		/// returned. Null means even the first segment matched nothing.
		/// </summary>
		TreeNode _getNodeFromPath(string[] path, TreeNodeCollection nodes) {
			if(path.Length == 0)
				return null;
			
			if(nodes.Count == 0)
				return null;
			
			TreeNode node;
			string currentName = path[0];
			
			foreach(TreeNode n in nodes) {
				if(!n.Text.Equals(currentName))
					continue;
				if(path.Length == 1)
					return n;
				string[] nextLevel = new string[path.Length - 1];
				Array.Copy(path, 1, nextLevel, 0, nextLevel.Length);
				node = _getNodeFromPath(nextLevel, n.Nodes);
				if(node == null)
					return n;
				return node;
			}
			
			return null;
		}
		
		/// <summary>
		/// Searches depth first, checking each node before its children, and compares tags with ==
		/// on object, i.e. by reference. The first match found wins.
		/// </summary>
		TreeNode _getNodeFromTag(object tag, TreeNodeCollection nodes) {
			if(nodes.Count == 0)
				return null;
			
			foreach(TreeNode n in nodes) {
				if(n.Tag == tag) {
					return n;
				}
				else if(n.Nodes.Count > 0) {
					TreeNode tempNode = _getNodeFromTag(tag, n.Nodes);
					if(tempNode != null)
						return tempNode;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Always adds at the top level, with the value stored as the node's tag.
		/// </summary>
		public virtual void AddNode(object value, string text) {
			TreeNode node = new TreeNode(text);
			node.Tag = value;
			Nodes.Add(node);
		}
		
		/// <summary>
		/// Expects screen coordinates, as drag events supply, and converts them to client
		/// coordinates. Returns null while the control is not on a form.
		/// </summary>
		public virtual TreeNode FindNodeDragDrop(int mouseX, int mouseY) {
			return _findNode(mouseX, mouseY);
		}
		
		/// <summary>
		/// Expects coordinates already relative to the control.
		/// </summary>
		public virtual TreeNode FindNodeMouseUp(int mouseX, int mouseY) {
			Point clientPoint = new Point(mouseX, mouseY);
			return GetNodeAt(clientPoint.X, clientPoint.Y);
		}
		
		TreeNode _findNode(int mouseX, int mouseY) {
			Form form = this.FindForm();
			if(form != null) {
				Point clientPoint = this.PointToClient(new Point(mouseX, mouseY));
				return GetNodeAt(clientPoint.X, clientPoint.Y);
			}
			return null;
		}
		
		/// <summary>
		/// Empty hook that subclasses override to fill a node's children when DynamicLoad is on.
		/// </summary>
		public virtual void LoadChildren(TreeNode node) {
		}
		
		/// <summary>
		/// Children are loaded before base.OnBeforeExpand raises the BeforeExpand event, so
		/// handlers already see them. BeginUpdate and EndUpdate keep the tree from redrawing while
		/// it fills.
		/// </summary>
		protected override void OnBeforeExpand(TreeViewCancelEventArgs e) {
			if(_hasDynamicLoad) {
				this.Cursor = Cursors.WaitCursor;
				TreeNode node = e.Node;
				BeginUpdate();
				LoadChildren(node);
				EndUpdate();
				this.Cursor = Cursors.Default;
			}
			base.OnBeforeExpand(e);
		}
	}
	
	public static class VallaraTreeViewHelper {
		
		/// <summary>
		/// Orders nodes by their text, as the TreeView's own sort does: the nodes themselves are
		/// not comparable.
		/// </summary>
		class TextComparer : IComparer {
			public int Compare(object x, object y) {
				return string.Compare(((TreeNode)x).Text, ((TreeNode)y).Text);
			}
		}

		public static TreeNode SelectedNodeFromPoint(object sender, Point pt) {
			return _selectedNodeFromPoint(sender, pt, false);
		}

		public static TreeNode SelectedNodeFromClientPoint(object sender, Point pt) {
			return _selectedNodeFromPoint(sender, pt, true);
		}

		/// <summary>
		/// Measures the point from the bottom edge of the control. With Height 200, Y 150 gives 50,
		/// the lower half, so the next visible node is scrolled into view. Y 20 gives 180, the
		/// upper half, so the previous node is scrolled into view. A point exactly at mid-height or
		/// on an edge selects nothing and returns null.
		/// </summary>
		static TreeNode _selectedNodeFromPoint(object sender, Point pt, bool toClient) {
			TreeView treeView = sender as TreeView;
			if(toClient)
				pt = treeView.PointToClient(pt);
			int verticalMouseRelativePosition = treeView.Height - pt.Y; 
			TreeNode result = null;

			if ((verticalMouseRelativePosition<treeView.Height/2)&&(verticalMouseRelativePosition>0)) {
				TreeNode moveToNode = treeView.GetNodeAt(pt.X,pt.Y);
				if (moveToNode != null) {
					if (moveToNode.NextVisibleNode != null)
						moveToNode.NextVisibleNode.EnsureVisible();
					result = moveToNode;
				}
			}

			if ((verticalMouseRelativePosition>treeView.Height/2)&&(verticalMouseRelativePosition<treeView.Height)) {
				TreeNode moveToNode = treeView.GetNodeAt(pt.X,pt.Y);
				if (moveToNode != null) {
					if (moveToNode.PrevVisibleNode != null)
						moveToNode.PrevVisibleNode.EnsureVisible();
					result = moveToNode;
				}
			}

			if(result != null)
				treeView.SelectedNode = result;
			
			return result;
		}
		
		/// <summary>
		/// Copies the nodes out, sorts the copy, clears the collection and re-adds the nodes in
		/// order. A null comparer falls back to ordering by text. With recurse, each node's
		/// children are sorted after the node is added back.
		/// </summary>
		public static void SortTreeNodeCollection(TreeNodeCollection nodes, IComparer comparer, bool recurse) {
			if(nodes.Count == 0)
				return;
			
			VallaraArrayList tempNodes = new VallaraArrayList();
			foreach(TreeNode node in nodes)
				tempNodes.Add(node);
			
			if(comparer == null)
				tempNodes.Sort(new TextComparer());
			else
				tempNodes.Sort(comparer);
			
			nodes.Clear();
			
			foreach(TreeNode node in tempNodes) {
				nodes.Add(node);
				if(recurse)
					SortTreeNodeCollection(node.Nodes, comparer, true);
			}
		}
		
		public static void SortTreeNodeCollection(TreeNodeCollection nodes, bool recurse) {
			SortTreeNodeCollection(nodes, null, recurse);
		}
		
		/// <summary>
		/// True when the node has children and is collapsed, or when any direct child that has
		/// children is collapsed. Deeper levels are not checked.
		/// </summary>
		public static bool CanExpandNode(TreeNode node) {
			if(node == null)
				return false;
			if(node.Nodes.Count == 0)
				return false;
			if(!node.IsExpanded)
				return true;
			foreach(TreeNode n in node.Nodes) {
				if(n.Nodes.Count > 0 && !n.IsExpanded)
					return true;
			}
			return false;
		}
	}
}
