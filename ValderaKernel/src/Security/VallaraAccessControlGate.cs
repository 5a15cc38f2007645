/*
 * Lets only the first gate created on a thread perform access checks. The first constructed gate
 * becomes that thread's active gate, and any gate created while it is active stays inactive.
 * Demand forwards to VallaraAccessControl.Demand only when given the active gate, and disposing
 * the active gate frees the slot. GetAccessControlGate returns a new gate only when security is
 * needed, and null otherwise.
 */
namespace Valdera.Kernel.Security
{
	using System;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;

	public class VallaraAccessControlGate : IDisposable
	{
		/// <summary>
		/// Each thread has its own slot, so gates on different threads never suppress each other.
		/// </summary>
		[ThreadStatic]
		private static VallaraAccessControlGate _activeGate = null;

		public VallaraAccessControlGate()
		{
			if (_activeGate == null) _activeGate = this;
		}

		public static void Demand(VallaraAccessControlGate gate, VallaraPermission permission, object instance)
		{
			// Passing an inactive or null gate while another is active skips the check entirely.
			if (_activeGate == gate) VallaraAccessControl.Demand(permission, instance);
		}

		void IDisposable.Dispose()
		{
			if (_activeGate == this) _activeGate = null;
		}

		public static VallaraAccessControlGate GetAccessControlGate(VallaraBaseObject.Factory factory)
		{
			if (factory == null) return null;

			if (factory.NeedSecurity)
				return new VallaraAccessControlGate();
			else
				return null;
		}

		public static VallaraAccessControlGate GetAccessControlGate(VallaraProperty prop)
		{
			if (prop == null) return null;
			if (prop.NeedSecurity)
				return new VallaraAccessControlGate();
			else
			{
				// A property that does not itself need security is still gated if its domain is an
				// object factory that does.
				if (prop.RawDomain is VallaraBaseObject.Factory)
					return GetAccessControlGate((VallaraBaseObject.Factory) prop.RawDomain);
				else
					return null;
			}
		}
	}
}
