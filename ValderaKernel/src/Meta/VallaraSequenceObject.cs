/*
 * Persistent named counter that hands out successive values, either as a number or as a string
 * built from prefix, padded number and suffix. Its settings and current value live in properties
 * declared by the nested Factory and keyed by Name. AllocateValue advances the value under a
 * per-instance lock. When the cache is distributed, it reads and writes through the AppFabric
 * driver. A SequenceContext passed in overrides the stored range and formatting. FixInitialValue
 * only raises the stored value, and queues the sequence on the manager's modified list for a later
 * commit.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta.AppFabric;

namespace Valdera.Kernel.Meta
{
	[Serializable]
	public sealed class VallaraSequenceObject : VallaraBaseObject
	{
		/// <summary>
		/// Set true only by Factory.CreateObject; nothing here clears it.
		/// </summary>
		private bool _notInitialized = false;

		/// <summary>
		/// use lock because it is the only way to guaranty local consistency 
		/// (mutex is faster but it is reentrant)
		/// </summary>
		private readonly VallaraLock _valueLock = new VallaraLock();

		private VallaraSequenceObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng)
		{
		}

		public bool IsNotInitialized
		{
			get { return _notInitialized; }
		}

		public string Name
		{
			get{ return StringPropertyValue(_getFactory().NameProperty); }
			private set{ SetStringPropertyValue(_getFactory().NameProperty,value); }
		}

		public string Souche
		{
			get{ return StringPropertyValue(_getFactory().SoucheProperty); }
			private set{ SetStringPropertyValue(_getFactory().SoucheProperty,value); }
		}

		public string Suffix
		{
			get{ return StringPropertyValue(_getFactory().SuffixProperty); }
			private set{ SetStringPropertyValue(_getFactory().SuffixProperty,value); }
		}

		public long Value
		{
			get{ return LongPropertyValue(_getFactory().ValueProperty); }
			private set{ SetLongPropertyValue(_getFactory().ValueProperty,value); }
		}

		public bool IsNum
		{
			get{ return BooleanPropertyValue(_getFactory().IsNumProperty); }
			private set{ SetBooleanPropertyValue(_getFactory().IsNumProperty,value); }
		}

		public string Pad
		{
			get{ return StringPropertyValue(_getFactory().PadProperty); }
			private set{ SetStringPropertyValue(_getFactory().PadProperty,value); }
		}

		public long Min
		{
			get{ return LongPropertyValue(_getFactory().MinProperty); }
			private set{ SetLongPropertyValue(_getFactory().MinProperty,value); }
		}

		public long Max
		{
			get{ return LongPropertyValue(_getFactory().MaxProperty); }
			private set{ SetLongPropertyValue(_getFactory().MaxProperty,value); }
		}

		private Factory _getFactory()
		{
			return (Factory)GetFactory();
		}

		public Object AllocateValue()
		{
			return AllocateValue(null);
		}

		public object AllocateValue(SequenceContext context)
		{
			object result = null;

			// The allocated number, later used both for the boxed result and for pad formatting.
			long doptsval = 0;

			lock (_valueLock)
			{
				object seqlock = null;
				try
				{
					// Distributed path: the value comes from GetAndLockSequence and seqlock
					// carries the lock to PutAndUnlockSequence in the finally block. The unlock
					// therefore runs even if the steps between them throw.
					if (Cache.UseDistributedCache)
					{
						// distributed networks use the side effects of GetAndLock, 
						// doptsval+1 of previous sequence call is passed to PutAndUnlock 
						// resulting in 2 calls by transaction per sequence
						// instead of 4 if passing through the cache
						doptsval = PrinoraAppFabricHelper.Driver.GetAndLockSequence(this, out seqlock) + 1;
					}
					else
					{
						// Local path: the next value is the stored Value plus one.
						doptsval = Value + 1;
					}

					// A max of -1 means no upper bound. Example: min 1, max 999, stored 999 gives
					// 1000, which exceeds 999 and wraps to 1. There is no check against going
					// below min.
					long min = context != null ? context.MinValue : Min;
					long max = context != null ? context.MaxValue : Max;
					if (doptsval > max && max != -1)
						doptsval = min;

					result = VallaraInteger.BoxLong(doptsval);
					// Stores the allocated number as the current value, so the next call continues
					// from it.
					BizlogContext.ModifyProperty(_getFactory().ValueProperty, result, false);
				}
				finally
				{
					if (Cache.UseDistributedCache)
					{
						PrinoraAppFabricHelper.Driver.PutAndUnlockSequence(this, seqlock);
					}
				}
			}

			// Formatting runs outside the lock and uses only local values.
			if (context != null ? context.IsNumeric : IsNum)
			{
				return result;
			}
			else
			{
				string res = "";

				var souche = context != null ? context.Prefix : Souche;
				if (souche != null)
					res += souche;

				var pad = context != null ? context.Pad : Pad;
				if (pad != null)
				{
					// pad is a .NET numeric format string: pad "00000" with 42 gives "00042". With
					// prefix "INV-" and suffix "/A" the result is "INV-00042/A".
					res += doptsval.ToString(pad);
				}
				else
				{
					// Without a pad, the boxed number is appended in its default form, e.g. "42".
					res += result;
				}

				var suffix = context != null ? context.Suffix : Suffix;
				if (suffix != null)
					res += suffix;

				return res;
			}
		}

		/// <summary>
		/// A val lower than or equal to the current value is ignored. A higher one is stored and
		/// queued so that CommitModifiedSequences writes it.
		/// </summary>
		internal void FixInitialValue(long val)
		{
			if (Value < val)
			{
				VallaraBaseObject.BizlogContextClass localCxt = BizlogContext;
				localCxt.ModifyProperty(_getFactory().ValueProperty, VallaraInteger.BoxLong(val), false);
				localCxt.Cache.SequenceManager.AddModifiedSequence(this);
			}
		}

		/// <summary>
		/// Settings that can override a stored sequence. The name-only constructor gives no prefix,
		/// suffix or pad, min 0, max -1 (never wraps) and numeric output.
		/// </summary>
		[Serializable]
		public sealed class SequenceContext
		{
			private string _name;
			private string _prefix;
			private string _suffix;
			private bool _isNumeric;
			private string _pad;
			private long _minValue;
			private long _maxValue;

			public SequenceContext(string name) : this(name, null, null, null, 0, -1, true)
			{
			}

			public SequenceContext(string name, string prefix, string suffix, string pad, long minValue, long maxValue, bool isNumeric)
			{
				_name = name;
				_prefix = prefix;
				_suffix = suffix;
				_pad = pad;
				_minValue = minValue;
				_maxValue = maxValue;
				_isNumeric = isNumeric;
			}

			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}

			public string Prefix
			{
				get { return _prefix; }
				set { _prefix = value; }
			}

			public string Suffix
			{
				get { return _suffix; }
				set { _suffix = value; }
			}

			public bool IsNumeric
			{
				get { return _isNumeric; }
				set { _isNumeric = value; }
			}

			public string Pad
			{
				get { return _pad; }
				set { _pad = value; }
			}

			public long MinValue
			{
				get { return _minValue; }
				set { _minValue = value; }
			}

			public long MaxValue
			{
				get { return _maxValue; }
				set { _maxValue = value; }
			}
		}

		#region Factory

		[Serializable]
		public sealed class Factory : VallaraBaseObject.Factory, IPrinoraSystemFactory
		{
			internal readonly VallaraProperty NameProperty;
			internal readonly VallaraProperty ValueProperty;
			internal readonly VallaraProperty SoucheProperty;
			internal readonly VallaraProperty SuffixProperty;
			internal readonly VallaraProperty MinProperty;
			internal readonly VallaraProperty MaxProperty;
			internal readonly VallaraProperty IsNumProperty;
			internal readonly VallaraProperty PadProperty;

			#region Constructor

			internal Factory(VallaraSequenceManagerObject.Factory managerFactory)
				: base(managerFactory.WorldObject, typeof(VallaraSequenceObject), "VallaraSequence")
			{
				// Name is mandatory, has a length of 128 and becomes the primary key below.
				NameProperty = new VallaraProperty(this, "Name", VallaraString.Domain.Make(128, true), VallaraProperty.Flags.Mandatory);
				ValueProperty = new VallaraProperty(this, "Value", VallaraInteger.Int64Domain);
				SoucheProperty = new VallaraProperty(this, "Souche", VallaraString.Domain.Make(64, true));
				SuffixProperty = new VallaraProperty(this, "Suffix", VallaraString.Domain.Make(8, true));
				PadProperty = new VallaraProperty(this, "Pad", VallaraString.Domain.Make(12, true));
				MinProperty = new VallaraProperty(this, "Min", VallaraInteger.Int64Domain);
				MaxProperty = new VallaraProperty(this, "Max", VallaraInteger.Int64Domain);
				IsNumProperty = new VallaraProperty(this, "IsNum", VallaraBoolean.DefaultDomain);

				// Initialize properties.
				// ---------------------
				MaxProperty.DefaultValue = -1;
				// Max defaults to -1, the no-bound value AllocateValue checks. IsNum defaults to
				// true, so unset sequences return numbers.
				IsNumProperty.DefaultValue = true;

				// The index name "IdxPrimaryKey" is the one the manager's Sequences collection
				// path refers to.
				MakePrimaryKey("IdxPrimaryKey", NameProperty);
				SetAllowsDirectUpdate();
			}

			#endregion Constructor

			#region Methods

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraSequenceObject(this, mainMng);
			}

			internal VallaraSequenceObject CreateObject(VallaraCache cache, SequenceContext context, long initialValue)
			{
				VallaraSequenceObject newOne = (VallaraSequenceObject)NewInstance(cache.RootObject);

				// must be done first to fix sequences IDs
				newOne.Init(cache, null);
				// Every context field is copied onto the new object, with Prefix stored as Souche
				// and IsNumeric as IsNum.
				newOne.Name = context.Name;
				newOne.Value = initialValue;
				newOne.Souche = context.Prefix;
				newOne.Suffix = context.Suffix;
				newOne.Pad = context.Pad;
				newOne.Min = context.MinValue;
				newOne.Max = context.MaxValue;
				newOne.IsNum = context.IsNumeric;
				// Set last; IsNotInitialized reports it to callers.
				newOne._notInitialized = true;

				return newOne;
			}

			#endregion Methods
		}
		#endregion Factory
	}
}
