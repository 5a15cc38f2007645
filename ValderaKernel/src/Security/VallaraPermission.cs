/*
 * Represents permissions as regions of 16-bit indices, so sets of permissions combine through
 * region arithmetic. Make gives each distinct operation/object pair one slot, numbered in creation
 * order and cached in shared static tables under a single lock. None and Unrestricted stand for
 * the empty and full regions, and the set operations test for them by reference. Demand and
 * IsAuthorized pass the check to VallaraAccessControl, and the optional Condition filters
 * instances.
 */
namespace Valdera.Kernel.Security
{
  using Valdera.Kernel.Collections;
  using Valdera.Kernel.Core;
	using Valdera.Kernel.Quantities;

	public sealed class VallaraPermission
	{
		// MEMBERS
		private static VallaraHashtable _byName = new VallaraHashtable();
		/// <summary>
		/// Shares the hashtable's SyncRoot, so one lock guards both tables; its Count supplies the
		/// next free index.
		/// </summary>
		private static VallaraArrayList _byIndex = new VallaraArrayList(_byName.SyncRoot);

		private readonly object _object;
		private readonly VallaraPermissionOperation _operation;
		private VallaraPermissionConditionDelegate _condition;
		/// <summary>
		/// For a permission from Make this is the one-slot region [index, index+1); set operations
		/// produce wider regions.
		/// </summary>
		private VallaraLineRegion<ushort> _bits;

		public static readonly VallaraPermission None = new VallaraPermission("None", VallaraLineRegion<ushort>.Empty);
		public static readonly VallaraPermission Unrestricted = new VallaraPermission("Unrestricted", VallaraLineRegion<ushort>.Full);

		// PRIVATE CONSTRUCTOR
		private VallaraPermission(object obj, VallaraPermissionOperation operation, int index)
		{
			_object = obj;
			_operation = operation;
			// Rejects indices outside the ushort range before the casts below.
			if (index < 0 || index > 65535) throw new VallaraException("permission index out of range");
			_bits = new VallaraLineRegion<ushort>((ushort) index, (ushort) (index + 1));
		}

		/// <summary>
		/// Results of set arithmetic have no object, so Name falls back to the region's text.
		/// </summary>
		private VallaraPermission(VallaraLineRegion<ushort> bits)
		{
			_operation = VallaraPermissionOperation.Unknown;
			_bits = bits;
		}

		private VallaraPermission(string name, VallaraLineRegion<ushort> bits)
		{
			_object = name;
			_operation = VallaraPermissionOperation.Unknown;
			_bits = bits;
		}

		// PUBLIC METHODS
		public string Name
		{
			get
			{
				if (_object != null)
					return (_operation == VallaraPermissionOperation.Unknown ? _object.ToString() : _operation + " " + _object);
				else
					return _bits.ToString();
			}
		}

		public VallaraPermissionConditionDelegate Condition
		{
			get
			{
				return _condition;
			}
			set
			{
				_condition = value;
			}
		}

		public void Demand(object instance)
		{
			VallaraAccessControl.Demand(this, instance);
		}

		public bool IsAuthorized(object instance)
		{
			return VallaraAccessControl.Authorizes(this, instance);
		}

		public bool AcceptsInstance(object instance)
		{
			// A permission with no condition accepts every instance.
			return _condition == null || _condition(instance);
		}

		public VallaraPermission Intersect(VallaraPermission permission)
		{
			// Empty results are mapped back to None, so these reference checks keep working.
			if (this == None || permission == None) return None;

			if (this == Unrestricted)
				return permission;
			else if (permission == Unrestricted)
				return this;
			else
			{
				VallaraLineRegion<ushort> bits = _bits.Inter(permission._bits);
				return bits.IsEmpty ? None : new VallaraPermission(bits);
			}
		}

		public VallaraPermission Minus(VallaraPermission permission)
		{
			if (this == None || permission == None) return None;

			if (permission == Unrestricted)
				return None;
			else
			{
				VallaraLineRegion<ushort> bits = _bits.Minus(permission._bits);
				return bits.IsEmpty ? None : new VallaraPermission(bits);
			}
		}

		public VallaraPermission Union(VallaraPermission permission)
		{
			// The union of two non-empty regions cannot be empty, which is what the assert checks.
			if (this == Unrestricted || permission == Unrestricted) return Unrestricted;
			if (this == None) return permission;
			if (permission == None) return this;
			VallaraLineRegion<ushort> bits = _bits.Union(permission._bits);
			VallaraCore.Assert(!bits.IsEmpty);
			return new VallaraPermission(bits);
		}

		public bool IsSubsetOf(VallaraPermission permission)
		{
			// None is tested first, so None is a subset of everything, while Unrestricted is a
			// subset only of Unrestricted.
			if (this == None)
				return true;
			else if (permission == Unrestricted)
				return true;
			else if (this == Unrestricted)
				return false;
			else
				return permission._bits.Contains(this._bits);
		}

		// STATIC
		public static VallaraPermission Make(object obj, VallaraPermissionOperation op)
		{
			lock (_byIndex.SyncRoot)
			{
				// The key is lowercased, so "Read Foo" and "read foo" return the same instance,
				// which keeps the casing of the first call; the first call overall gets index 0.
				string name = (op + " " + obj).ToLower();
				VallaraPermission permission = (VallaraPermission) _byName[name];
				if (permission == null)
				{
					permission = new VallaraPermission(obj, op, _byIndex.Count);
					_byName[name] = permission;
					_byIndex.Add(permission);
				}

				return permission;
			}
		}

		public static VallaraPermission Make(string name)
		{
			// The key becomes "unknown " plus the lowercased name.
			return Make(name, VallaraPermissionOperation.Unknown);
		}
	}
}
