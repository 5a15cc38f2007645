/*
 * Defines the objects a class map exchanges with the distributed cache: DistributedInfo holds the
 * latest commit tick, DistributedVersionInfo describes one commit range with one InfoItem per
 * changed instance, and ItemsContainer carries those items in fragments. A version info serializes
 * only its two ticks. WriteItems stores the items separately in fragments of at most
 * SerializationSegmentSize, and LoadItems fetches every fragment back before the items are used.
 * After a version info is read, SetClassMap must be called before LoadItems or any key lookup,
 * since fragment keys, value conversion and primary-key lookups all go through the class map and
 * its distributed property layout.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta; 
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Diagnostics;

namespace Valdera.Kernel.Meta
{
	public partial class VallaraClassMap
	{
		#region Distributed cache part 

		/// <summary>
		/// Object stored under distributed key "Cachename/ClassName"
		/// </summary>
		[Serializable]
		public class DistributedInfo : IPrinoraAppFabricSerializationInfo
		{
			/// <summary>
			/// Copied from the map's TransactionTick at construction; readers compare it with their
			/// own tick.
			/// </summary>
			public long TransactionTick;
			
			internal DistributedInfo(VallaraClassMap classMap)
			{
				TransactionTick = classMap.TransactionTick;
			}
		}

		/// <summary>
		/// Object stored under distributed key "Cachename/ClassName/$tick" (e.g. "BIZLOG/VallaraSite/1234:431")
		/// But in fact the value cannot changed once read: the object stored at key=X doesn't change
		/// (if a transaction is happening at that moment in another appserver then tick=X+1 is not yet written).
		/// </summary>
		[Serializable]
		public class DistributedVersionInfo : IPrinoraAppFabricSerializationInfo, ISerializable
		{
			/// <summary>
			/// The version covers the commits after FromTick up to ToTick, and readers chain
			/// versions by following FromTick.
			/// </summary>
			public long FromTick;
			public long ToTick;
			/// <summary>
			/// Not serialized; it is attached again by SetClassMap after a read.
			/// </summary>
			[NonSerialized]
			VallaraClassMap _classMap;
			List<InfoItem> ei;
			
			public DistributedVersionInfo()
			{
				Items = new List<InfoItem>();
			}
			
			/// <summary>
			/// Restores only the ticks and starts with an empty item list, which LoadItems fills.
			/// </summary>
			public DistributedVersionInfo(SerializationInfo info, StreamingContext context)
			{
				FromTick = info.GetInt64("f");
				ToTick = info.GetInt64("t");
				Items = new List<InfoItem>();
			}

			[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.SetType(typeof(DistributedVersionInfo));
				info.AddValue("f", FromTick);
				info.AddValue("t", ToTick);
			}

			public List<InfoItem> Items {
				get { return ei; }
				private set { ei = value; }
			}
			
				/// <summary>
				/// Set only once every fragment has been read, so a failed load can be retried.
				/// </summary>
				bool _itemsLoaded = false;
			readonly object _loadLock = new object();

			Dictionary<object,InfoItem> _infoItemsByPk = null;


			public bool LoadItems()
			{
				lock (_loadLock) {
				if (_itemsLoaded) return true;
				// Marked as loaded only once every fragment has been fetched and converted.
				List<InfoItem> items = new List<InfoItem>();

				// Fragment 0 is read first because it carries the fragment count.
				string key = GetDistributedKeyForItemsContainer(0);
				ItemsContainer container;
				object version;
				container = PrinoraAppFabricHelper.Driver.Get<ItemsContainer>(
					PrinoraAppFabricHelper.Driver.GetRegionName(_classMap.Cache, PrinoraAppFabricObjectTypeEnum.ClassMapTickVersionItems)
					, key
					, out version
					, "VallaraClassMap.LoadItems(" + ToString() + ")"
				);
						
				if (container == null) {
					return false; // UNSUPPORTED
				}
				int fragmentCount = container.FragmentCount;
				if (fragmentCount == 1) {
					items = container.Items;
				} else {
					items.AddRange(container.Items);
					for (int iContainer = 1; iContainer < fragmentCount; iContainer++) {
						container = PrinoraAppFabricHelper.Driver.Get<ItemsContainer>(
							PrinoraAppFabricHelper.Driver.GetRegionName(_classMap.Cache, PrinoraAppFabricObjectTypeEnum.ClassMapTickVersionItems)
							, GetDistributedKeyForItemsContainer(iContainer)
							, out version
							, "VallaraClassMap.LoadItems(" + ToString() + " - " + (iContainer+1) + "/" + fragmentCount + " )"
						);
						// Any missing fragment returns false without changing Items.
						if (container == null) {
							return false; // UNSUPPORTED
						}
						items.AddRange(container.Items);
					}
				}
				// Converts the loaded values back to their raw domain before the items are
				// published.
				foreach (InfoItem info in items) info.SetVersionInfo(this);
				Items = items;
				_itemsLoaded = true;
				return true;
				}
			}

			void _writeItemsContainer(ItemsContainer container)
			{
				string key = GetDistributedKeyForItemsContainer(container.FragmentId);
				PrinoraAppFabricHelper.Driver.Put(
					PrinoraAppFabricHelper.Driver.GetRegionName(_classMap.Cache, PrinoraAppFabricObjectTypeEnum.ClassMapTickVersionItems)
					, key
					, container
					, new TimeSpan(0,0,0,0,PrinoraAppFabricHelper.Driver.VersionInfosTimeToLiveInMillis)
					, null // No tag
					, "VallaraClassMap.WriteItems(" + ToString() + " - " + (container.FragmentId + 1) + " / " + container.FragmentCount + ")"
				);
			}
			
			internal void WriteItems()
			{
				int batchSize = PrinoraAppFabricHelper.Driver.SerializationSegmentSize;
				
				// With a segment size of 100, 250 items make 3 fragments of 100, 100 and 50, while
				// exactly 100 items take the else branch as a single fragment.
				if (Items.Count < batchSize) {
					_writeItemsContainer(new ItemsContainer() { Items = Items, FragmentId = 0, FragmentCount = 1 });
				} else {
					int fragmentCount = (int) Math.Ceiling((double) Items.Count / batchSize);
					int done = 0;
					// Fragments are cut from a copied array, a fixed snapshot of Items.
					InfoItem[] allItemsCopy = new InfoItem[Items.Count];
					Items.CopyTo(allItemsCopy);
					for (int iFragment = 0; iFragment < fragmentCount; iFragment++) {
						ItemsContainer container = new ItemsContainer() { FragmentId = iFragment, FragmentCount = fragmentCount };
						int fragmentSize = batchSize;
						if (fragmentSize + done > allItemsCopy.Length) fragmentSize = allItemsCopy.Length - done;
						InfoItem[] fragment = new InfoItem[fragmentSize];
						Array.Copy(allItemsCopy,done,	fragment, 0, fragmentSize);
						container.Items = new List<InfoItem>(fragment);
						_writeItemsContainer(container);
						done += fragmentSize;
					}
				}
			}
			
			internal string GetDistributedKeyForItemsContainer(int fragmentId)
			{
				// Fragment keys extend the version key, so a version key K gives K/0, K/1 and so
				// on.
				return _classMap.GetDistributedKeyForVersionInfo(ToTick) + "/" + fragmentId;
			}

			internal VallaraClassMap GetClassMap() { return _classMap; }
			
			internal void SetClassMap(VallaraClassMap classMap)
			{
				_classMap = classMap;
				// Items created later get their version info through their own constructor.
				foreach (InfoItem info in Items) info.SetVersionInfo(this);
			}

			public InfoItem this[object[] primaryKeyValues] {
				get {
					// The primary-key lookup is built once, on first use; items added afterwards
					// are not in it.
					if (_infoItemsByPk == null) {
						_infoItemsByPk = new Dictionary<object,InfoItem>();
						foreach (InfoItem info in Items) {
							object[] keys = info.GetKeysForIndex(_classMap.Factory.PrimaryKey);
							_infoItemsByPk[_computeKeyForInfoItem(keys)] = info;
						}
					}
					InfoItem result;
					if (_infoItemsByPk.TryGetValue(_computeKeyForInfoItem(primaryKeyValues), out result)) return result;
					return null;
				}
			}

			object _computeKeyForInfoItem(object[] primaryKeyValues)
			{
				// A single value is used as is, and several are joined with colons, so 12 and A
				// give 12:A.
				if (primaryKeyValues.Length == 0) return null;
				if (primaryKeyValues.Length == 1) return primaryKeyValues[0];
				return string.Join(":", Array.ConvertAll<object, string>(primaryKeyValues, Convert.ToString));
			}

			public override string ToString()
			{
				string result = "Version ] " + FromTick + ", " + ToTick + " ]";
				if (_classMap != null) result += " : " + _classMap.Factory.Name;
				return result;
			}
			
			[Serializable]
			public class ItemsContainer : IPrinoraAppFabricSerializationInfo 
			{
				public int FragmentId;
				public int FragmentCount;
				public List<InfoItem> Items;
			}
			/// <summary>
			/// Change information about one instance
			/// </summary>
			[Serializable]
			public class InfoItem
			{
				[NonSerialized]
				DistributedVersionInfo _versionInfo;
				public object[] AllValues;
				public ModificationTypeEnum ModificationType;
				BitArray ej;

				public InfoItem() {}
				
				internal InfoItem(PrinoraContext context, DistributedVersionInfo versionInfo, VallaraBaseObject instance, ModificationTypeEnum modificationType, BitArray updatedProperties)
				{
					_versionInfo = versionInfo;
					VallaraClassMap classMap = _versionInfo.GetClassMap();
					// Reads a value for every distributed property, in _distributedProperties
					// order, and stores it in SQL form for serialization.
					object[] values = new object[classMap._distributedProperties.Length];
					for (int i = 0; i < classMap._distributedProperties.Length; i++) {
						VallaraProperty property = classMap._distributedProperties[i];
						object value = instance.GetPropertyValue(context,property);
						values[i] = property.RawDomain.SqlDomain.ConvertValue(value);
					}
					AllValues = values;
					ModificationType = modificationType;
					UpdatedProperties = updatedProperties;
				}
				
				internal void SetVersionInfo(DistributedVersionInfo versionInfo)
				{
					_versionInfo = versionInfo;
					VallaraClassMap classMap = _versionInfo.GetClassMap();
					for (int i = 0; i < AllValues.Length; i++) {
						VallaraProperty property = classMap._distributedProperties[i];
						// Converts stored values back through the raw domain; positions must match
						// the class map's _distributedProperties.
						AllValues[i] = property.RawDomain.ConvertValue(AllValues[i]);
					}
				}

				public BitArray UpdatedProperties {
					get { return ej; }
					private set { ej = value; }
				}
				
				public enum ModificationTypeEnum { Creation, Update, Deletion }

				public string FormatAsString(int maxValuesCount)
				{
					string result = ModificationType.ToString();
					if (ModificationType == ModificationTypeEnum.Update) {
						result += "(props=";
						bool first = true;
						// For updates only, lists the bit positions of the updated properties.
						for (int i = 0; i < UpdatedProperties.Count; i++) {
							if (! UpdatedProperties[i]) continue;
							if (!first) result += ", ";
							result += i;
							first = false;
						}
						result += ")";
					}
					result += "-";
					for (int i = 0; i < AllValues.Length; i++) {
						// -1 means no limit; otherwise values up to index maxValuesCount are
						// printed, so 3 prints four values followed by an ellipsis.
						if (maxValuesCount != -1 && i > maxValuesCount) {
							result += ", ...";
							break;
						}
						if (i>0) result += ", ";
						result += AllValues[i];
					}
					return result;
				}
				
				public override string ToString()
				{
					return FormatAsString(3);
				}

				[NonSerialized]
				Dictionary<VallaraIndex, Object[]> _valuesByUniqueIndex = new Dictionary<VallaraIndex, object[]>();

				internal Object[] GetKeysForIndex(VallaraIndex uniqueIndex)
				{
					VallaraCore.Assert(uniqueIndex.IsUnique);
					Object[] result;
					// The cache field is not serialized and can be null after a read, so it is
					// recreated here; results are cached per unique index.
					if (_valuesByUniqueIndex == null) _valuesByUniqueIndex = new Dictionary<VallaraIndex, object[]>();
					else {
						if (_valuesByUniqueIndex.TryGetValue(uniqueIndex, out result)) return result;
					}
					VallaraClassMap classMap = _versionInfo.GetClassMap();
					result = classMap.GetValuesFromDistributedInfoItem(this, uniqueIndex);
					_valuesByUniqueIndex[uniqueIndex] = result;
					return result;
				}
			}
		}
		#endregion Distributed cache part 
	}
}
