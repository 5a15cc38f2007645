/*
 * Wraps an arbitrary control object under a string Id, together with an IgnoreAddChild flag.
 */
using System;
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.Render
{
	public class HostControl
	{
		public HostControl(String id)
		{
			_id = id;
		}

		/// <summary>
		/// Virtual so that HostContainer can copy the assigned object into its parent-control slot.
		/// </summary>
		public virtual Object HostControlAcc
		{
			set
			{
				_control = value;
			}
			get
			{
				return _control;
			}
		}

		public String Id
		{
			get
			{
				return _id;
			}

			set
			{
				_id = value;
			}
		}

		public Boolean IgnoreAddChild
		{
			get
			{
				return _ignoreAddChild;
			}

			set
			{
				_ignoreAddChild = value;
			}
		}

#region Private Members
		private String _id;
		private Object _control;
		private Boolean _ignoreAddChild;
#endregion
	}
}
