/*
 * Host control that holds child host controls keyed by their Id. It also records its parent
 * container, a version number starting at -1, and a grow flag. Setting HostControlAcc also sets
 * HostParentControlAcc to the same object, which can afterwards be set separately.
 */
using System;
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.Render
{
	public class HostContainer : HostControl
	{
		public HostContainer(HostContainer parentHostContainer, 
							 String id) : base(id)
		{
			_parentHostContainer = parentHostContainer;
		}

		public Object HostParentControlAcc
		{
			set
			{
				_parentControl = value;
			}
			get
			{
				return _parentControl;
			}
		}

		public override Object HostControlAcc
		{
			get
			{
				return base.HostControlAcc;
			}

			set
			{
				base.HostControlAcc = value;
				_parentControl = value;
			}
		}

		/// <summary>
		/// Creates the child table on first use. The key is the child's Id at the time it is added,
		/// so changing the Id later does not re-key the child.
		/// </summary>
		public void AddChilds(HostControl hostControl)
		{
			if (_childsControls == null)
			{
				_childsControls = new VallaraHashtable();
			}

			_childsControls.Add(hostControl.Id, hostControl);
		}

		public HostControl GetChild(String id)
		{
			// Returns null when no child has ever been added.
			if (_childsControls == null)
			{
				return null;
			}

			return (HostControl) _childsControls[id];
		}

		public void RemoveChild(String id)
		{
			if (_childsControls == null)
			{
				return;
			}

			_childsControls.Remove(id);
		}

		public void ClearAllChilds()
		{
			if (_childsControls == null)
			{
				return;
			}

			_childsControls.Clear();
		}

		public int Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}

		public Boolean ShouldGrow
		{
			get
			{
				return _shouldGrow;
			}
			set
			{
				_shouldGrow = value;
			}
		}

		public HostContainer Parent
		{
			get
			{
				return _parentHostContainer;
			}
		}

#region Private Members
		private VallaraHashtable _childsControls;
		private Boolean _shouldGrow;
		private Object _parentControl;
		private HostContainer _parentHostContainer;
		private int _version = -1;
#endregion
	}
}
