/*
 * Represents a measurement unit as an id, a scale factor, a symbol and two callbacks that produce
 * its singular and plural names. Every unit constructed registers itself in one process-wide
 * table, under a key made of its type's simple name, a slash and its id. Serializing a unit writes
 * only that key. On reading, the Serialized proxy looks the key up in the same table and returns
 * the registered instance, so deserialized units are the same objects held in the unit tables.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Serialization;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Quantities
{
	/// <summary>
	/// Unit of measurement
	/// </summary>
	[Serializable]
	public class VallaraUnit : VallaraScriptable, ISerializable
	{
		#region Fields

		/// <summary>
		/// Shared by all units of all quantity types. Reads and writes lock its SyncRoot, so the
		/// duplicate check and the insert happen as one step.
		/// </summary>
		private static readonly VallaraHashtable _map = new VallaraHashtable();
		private string _key;
		private int _id;
		private decimal _factor;
		private string _symbol;

		private VallaraStringResourceDelegate _resourceDelegateForSingular;
		private VallaraStringResourceDelegate _resourceDelegateForPlural;

		#endregion

		#region Ctor

		private VallaraUnit(Type type, int id, decimal factor, string symbol)
		{
			// Type.Name carries no namespace, so VallaraVolume with id 9 gives "VallaraVolume/9".
			// Two types with the same simple name would collide here.
			_key = type.Name + "/" + id;
			_id = id;
			_factor = factor;
			_symbol = symbol;
			lock (_map.SyncRoot)
			{
				// A non-null entry means the key is already taken. Throwing inside a static field
				// initializer makes the owning UnitEnum's type initialization fail.
				if (_map[_key] != null)
					throw new VallaraException("duplicate unit: " + _key);
				_map[_key] = this;
			}
		}

		

		public VallaraUnit(Type type, int id, decimal factor, string symbol, VallaraStringResourceDelegate resourceDelegateForSingular, VallaraStringResourceDelegate resourceDelegateForPlural)
			: this(type, id, factor, symbol)
		{
			_resourceDelegateForSingular = resourceDelegateForSingular;
			_resourceDelegateForPlural = resourceDelegateForPlural;
		}


		#endregion

		#region Properties

		public int Id
		{
			get { return _id; }
		}

		public decimal Factor
		{
			get { return _factor; }
		}

		public string Symbol
		{
			get { return _symbol; }
		}

		public string Name
		{
			get { return GetName(false); }
		}

		#endregion

		#region ISerializable

		/// <summary>
		/// Required by the ISerializable interface
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(typeof(Serialized));
			info.AddValue("Key", _key);
		}

		#endregion

		#region Serialized class

		/// <summary>
		/// Serialized VallaraUnit object
		/// </summary>
		[Serializable]
		public class Serialized : IObjectReference, ISerializable
		{
			#region Ctor

			protected internal Serialized(
				SerializationInfo info, StreamingContext context)
			{
				// The key resolves only if the owning UnitEnum has already been initialized in
				// this process, since registration happens only in the constructor.
				string key = info.GetString("Key");
				lock (_map.SyncRoot)
				{
					_unit = (VallaraUnit)_map[key];
				}
				if (_unit == null)
					throw new VallaraException("unit not found: " + key);
			}

			#endregion

			#region IObjectReference Membres
			/// <summary>
			/// Required by ISerializable interface
			/// </summary>
			/// <param name="info"></param>
			/// <param name="context"></param>
			[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				// Serialized is only created from stream data, and writing one back out is
				// rejected.
				throw new VallaraException("invalid call to GetObjectData");
			}
			
			/// <summary>
			/// Required by ISerializable interface
			/// </summary>
			/// <param name="context"></param>
			/// <returns></returns>
			[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
			public object GetRealObject(StreamingContext context)
			{
				return _unit;
			}

			#endregion

			private VallaraUnit _unit;
		}

		#endregion

		public string GetName(bool plural)
		{
			// The names are fetched through the delegates on every call, not cached, so the text
			// follows whatever the resource member returns at that moment.
			return plural ? _getPluralString() : _getSingularString();
		}


		private string _getPluralString()
		{
			return _resourceDelegateForPlural();
		}

		private string _getSingularString()
		{
			return _resourceDelegateForSingular();
		}

	}
}
