/*
 * Caches the results of ordered lookups on one index of a class map as a sorted list of half-open
 * key ranges, each holding the instances or unresolved markers found between its bounds. A lookup
 * first tries the cached ranges under the map's own lock. On a miss it takes the class map's DB
 * lock, checks the cache again, queries the database for a page of rows and registers the new
 * ranges, merging or truncating any ranges they overlap. Local changes queued by
 * SetNewOrDeletedObjects are applied lazily before each cached lookup, while distributed version
 * infos drop whole ranges. Markers are turned into instances on demand through ResolveMarker,
 * which queries further pages. For abstract classes, the work is spread over the index maps of
 * their concrete subclasses.
 */
namespace Valdera.Kernel.Meta {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.SqlTypes;
	using System.Diagnostics;
	using System.IO;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Diagnostics;
	using Valdera.Kernel.Diagnostics.MonitorService;
	using Valdera.Kernel.DateTime;
	using Valdera.Kernel.DB;
	using Valdera.Kernel.Meta.Marker;
	using Valdera.Kernel.Sql;
	using Valdera.Kernel.Sql.MonitorService;
	using System.Xml;

	/// <summary>
	/// Per-index cache of sorted, non-overlapping key ranges (VallaraCollectionReference) held in
	/// _collectionRefs, ordered by factory name then bounds. All mutations of _collectionRefs
	/// happen under _syncRoot; database queries happen under the class map lock with the cache lock
	/// not held.
	/// </summary>
	internal sealed class VallaraIndexMap : VallaraObject, IPrinoraMarkerResolver {

		/// <summary>
		/// Adapts RefsKey.CompareTo(VallaraCollectionReference) to IComparer so that LookupSorted
		/// can binary-search _collectionRefs with a key instead of a reference. The first argument
		/// must be a RefsKey and the second an element of the list.
		/// </summary>
		internal class KeyComparator : IComparer {
			public KeyComparator() {
			}

			public int Compare(Object o1, Object o2) {
				return ((RefsKey)o1).CompareTo((VallaraCollectionReference)o2);
			}
		}

        /// <summary>
        /// List behind _collectionRefs. It shares the map's _syncRoot and turns off its own
        /// cross-thread access checks, so all access to it has to go through that lock.
        /// </summary>
        private class RefsArrayList : VallaraArrayList {
			private readonly VallaraIndexMap _enclosingInstance;

			internal RefsArrayList(VallaraIndexMap enclosingInstance)
				: base(enclosingInstance._syncRoot) {
				_enclosingInstance = enclosingInstance;
				this.MultiThreadAccessChecking = false;
			}

			/// <summary>
			/// Orders references by factory name, then compares the first reference's HighBound
			/// with the second's LowBound. A result of 0 becomes -1, so a range that ends exactly
			/// where another begins sorts before it: [a, k) against [k, z) gives -1.
			/// </summary>
			public override int Compare(object o1, Object o2) {
				var ref1 = (VallaraCollectionReference)o1;
				var ref2 = (VallaraCollectionReference)o2;
				var value = ref1.EltClassMap.Factory.Name.CompareTo(ref2.EltClassMap.Factory.Name);
				if (value != 0) {
					return value;
				}

				object[] high1 = ref1.HighBound;
				object[] high2 = ref2.LowBound;
				value = _enclosingInstance._index.CompareKeys(high1, high2);
				return value == 0 ? -1 : value;
			}
		}

		// Order : Factory - LowBound - HighBound
        private class RefsKey {
			private readonly VallaraIndex _index;
			private readonly VallaraBaseObject.Factory _factory;
			private readonly Object[] _values;

			internal RefsKey(
				VallaraIndex index,
				VallaraBaseObject.Factory factory,
				object[] values) {
				_index = index;
				_factory = factory;
				_values = values;
			}

			/// <summary>
			/// Places a key against a reference's range. The result is negative below it (factory
			/// name first, then below LowBound), positive above HighBound and 0 inside. A key equal
			/// to LowBound counts as inside. A key equal to HighBound counts as inside only if it
			/// is the shared _highestValues array or a partial key shorter than the index, so a
			/// prefix search can start here. A full key equal to HighBound returns 1, so it is
			/// looked for in the next range.
			/// </summary>
			internal int CompareTo(VallaraCollectionReference reference) {
				int value = _factory.Name.CompareTo(
					reference.EltClassMap.Factory.Name);
				if (value != 0) {
					return value;
				}

				value = _index.CompareKeys(_values, reference.LowBound);
				if (value <= 0) {
					return value;
				}

				value = _index.CompareKeys(_values, reference.HighBound);
				if (value > 0) {
					return value;
				}

                if (value == 0) {
                    if (_values == _highestValues) {
                        return 0;
                    } else if (_values.Length < _index.Properties.Length) {//it is a firstKey and may be lower than current reference
                        return 0;
                    } else {
                        return 1;//last key : search in next reference
                    }
                } else {
                    return 0;
                }
			}

			/// <summary>
			/// Orders two keys by factory name, then by index key order. _checkCollectionRefs uses
			/// it for ordering checks, and _registerCollectionWithoutChecks uses it to test whether
			/// a new range ends at an old range's high bound.
			/// </summary>
			internal int CompareTo(RefsKey refsKey) {
				int value = _factory.Name.CompareTo(refsKey._factory.Name);
				return value != 0 ? value : _index.CompareKeys(_values, refsKey._values);
			}
		}

		/// <summary>
		/// Result of a cached lookup: the slice [FirstIndex, LastIndex] of Collection plus the
		/// bounds of the range it came from. Resolved means the cache alone answered, possibly with
		/// no element. When Resolved is false the caller must query the database, even if a slice
		/// is present.
		/// </summary>
		private class CacheResult {
			internal readonly int ColCount;
			internal readonly object[] LowBound;
			internal readonly object[] HighBound;
			internal readonly VallaraCollection Collection;
			internal readonly int FirstIndex;
			internal readonly int LastIndex;
			internal readonly bool Resolved;

			internal CacheResult(VallaraCollection collection, int firstIndex, int lastIndex,
				bool resolved, object[] lowBound, object[] highBound) {
				Collection = collection;
				LowBound = lowBound;
				HighBound = highBound;
				// ColCount records the collection size at construction; only the bounds-problem
				// trace reads it.
				ColCount = collection.Count;
				FirstIndex = firstIndex;
				LastIndex = lastIndex;
				Resolved = resolved;
			}

			internal CacheResult(VallaraCollectionReference colRef,
				VallaraCollection collection, int firstIndex, int lastIndex,
				bool resolved)
				: this(collection, firstIndex, lastIndex, resolved, colRef.LowBound, colRef.HighBound) {
			}

			/// <summary>
			/// Result without a collection. Both indexes are -1, so GetSingleObject yields null.
			/// With resolved true, it states that the cache proves nothing matches.
			/// </summary>
			internal CacheResult(bool resolved) {
				FirstIndex = -1;
				LastIndex = -1;
				Resolved = resolved;
			}

			/// <summary>
			/// Less and LessOrEqual want the nearest object below the key, which is the last
			/// element of the slice. Every other operator takes the first element. For slice 2..5,
			/// Less returns element 5 and GreaterOrEqual returns element 2.
			/// </summary>
			internal object GetSingleObject(int op) {
				if (op == DB.FactoryLookupOperation.Less ||
					op == DB.FactoryLookupOperation.LessOrEqual) {
					return LastIndex >= 0 ? Collection[LastIndex] : null;
				} else {
					return FirstIndex >= 0 ? Collection[FirstIndex] : null;
				}
			}
		}

		private readonly VallaraClassMap _classMap;

		private readonly VallaraIndex _index;
		/// <summary>
		/// Ranges ordered by factory name and then by bounds. Each range holds a collection sorted
		/// in ascending index order.
		/// </summary>
		private VallaraIndexMap.RefsArrayList _collectionRefs;
		private readonly VallaraLock _syncRoot = new VallaraLock();
		/// <summary>
		/// An all-null key as wide as the index. It serves as the low bound of a range that reaches
		/// the start of the data, and as the search key for null Greater/GreaterOrEqual values.
		/// </summary>
		private readonly object[] _lowestValues;
		/// <summary>
		/// Index this map was created for. _index is its unique variant, while this one is passed
		/// into the index info of returned collections and names the statistics items.
		/// </summary>
		private VallaraIndex _originalIndex;
		/// <summary>
		/// Tick up to which queued patches have been applied. It differs from _nextPatchObjectTick
		/// only while _patchObjects holds unapplied work.
		/// </summary>
		private long _transactionTick;
		private long _nextPatchObjectTick;
		/// <summary>
		/// Queue of new, changed or deleted instances (and markers) waiting for _applyPatchObjects.
		/// It is sorted again in index order before use.
		/// </summary>
		private VallaraCollection _patchObjects;
		private int _nbPatchDeletedObjects;
		/// <summary>
		/// True only when internal markers are enabled and no index property is volatile. It
		/// decides whether queries may return markers and whether returned collections get this map
		/// as their marker resolver.
		/// </summary>
		private bool _canReturnMarkers;
		private PrinoraMarkerBuilder _markerBuilder;
		/// <summary>
		/// Shared empty array marking a range with no upper end. The code tests it by reference
		/// (==), so only this instance carries that meaning.
		/// </summary>
		private static readonly object[] _highestValues = VallaraArray.Empty;
		private readonly IComparer _keyComparator;
		/// <summary>
		/// Percentage threshold that _syncResolveMarker uses to choose how many elements one
		/// resolving query asks for.
		/// </summary>
		private static readonly int PercentResolvedMarkers = 60;

		// counters
		private long _objectRequestCount;
		private long _objectHitCount;
		private long _collectionRequestCount;
		private long _collectionHitCount;

		/// <summary>
		/// Works on the unique variant of the given index (MakeUnique) and keeps the original in
		/// _originalIndex. A marker builder exists only when markers are allowed. The lock gets a
		/// descriptive name and lock level 2.
		/// </summary>
		internal VallaraIndexMap(VallaraClassMap classMap, VallaraIndex index) {
			_keyComparator = new KeyComparator();

			_classMap = classMap;
			_originalIndex = index;
			_index = index.MakeUnique();
			_collectionRefs = new RefsArrayList(this);

			_lowestValues = new object[_index.Properties.Length];
			_patchObjects = VallaraCollection.ForDomain(_index.DeclaringClass, _index.Expressions, 0);
			_patchObjects.MultiThreadAccessChecking = false;

			if (!PrinoraCacheConfigContainer.UseInternalMarkers) {
				_canReturnMarkers = false;
			} else {
				_canReturnMarkers = true;
                foreach (var prop in Index.Properties) {
                    if (prop.IsVolatile) {
                        _canReturnMarkers = false;
                        break;
                    }
				}
			}

			if (_canReturnMarkers) {
				_markerBuilder = new PrinoraMarkerBuilder(_index, ClassMap.Factory);
			}
			
			_syncRoot.Name = "IndexMap(" + _classMap.Cache.Name
				+ "." + _classMap.Factory.Name + "." + index.Name + ")";
			_syncRoot.LockLevel = 2;
		}

		/// <summary>
		/// Sums the sizes of the collections of all cached ranges. Markers are counted along with
		/// instances.
		/// </summary>
		internal int ComputeCachedInstancesCount() {
			int count = 0;
			for (int i = 0; i < _collectionRefs.Count; ) {
				var colRef = (VallaraCollectionReference)_collectionRefs[i++];
				VallaraCollection col = colRef.GetCollection(false);
				count += col.Count;
			}
			return count;
		}

		private PrinoraSqlDialect _getSqlDialect() {
			return _classMap.Cache.ConnectionInfo.Dialect;
		}

		/// <summary>
		/// When the dialect reports SupportDbSort, the database ORDER BY is trusted instead of
		/// sorting again in memory, and _loosenOp may turn First into GreaterOrEqual.
		/// </summary>
		private bool _useDbSort() {
			return _getSqlDialect().SupportDbSort;
		}

		/// <summary>
		/// Runs one SQL page query and turns the rows into one or more range references without
		/// touching _collectionRefs; the caller registers them under _syncRoot. When
		/// VerifySynchronization is on, it checks that the class map lock is held and the cache
		/// lock is not.
		/// </summary>
		private List<VallaraCollectionReference> _queryValuesFromDatabase(
			VallaraSqlConnection cnx, PrinoraQueryContext query, string sqlQueryString,
			int op, object[] firstKey, object[] lastKey,
			bool returnMarkers) {
			if (PrinoraCacheConfigContainer.VerifySynchronization) {
				_classMap.CheckLockIsAcquired();
				_classMap.Cache.CheckLockIsNotAcquired();
			}

			var colRefs = new List<VallaraCollectionReference>();

			bool completeInstance;
			VallaraProperty[] propertiesToQuery = query.PropertiesToQuery;
			VallaraBaseObject.Factory mainFactory = query.MainFactory;
			PrinoraContext context = query.Context;
			int maxResultCount = query.MaxResultCount;

            // With markers no instances are built. Otherwise completeInstance is set only when the
            // caller gave an explicit property list. In that case each object gets a local key in
            // the scope, and the reference is registered with the scope. With no list, all factory
            // properties are loaded and the rows are interned into the class map.
            if (returnMarkers) {
                completeInstance = false;
            } else {
			    if (propertiesToQuery == null) {
				    propertiesToQuery = mainFactory.Properties;
				    completeInstance = false;
			    } else {
				    completeInstance = true;
			    }
            }

			// Forward operators walk upward through the index. For the others the SQL orders rows
			// descending, starting from the key.
			bool forward = (op == DB.FactoryLookupOperation.GreaterOrEqual ||
				op == DB.FactoryLookupOperation.Greater ||
				op == DB.FactoryLookupOperation.First);
			var col = mainFactory.NewCollection();
			col.MultiThreadAccessChecking = false;

			if (returnMarkers) {
				cnx.QueryMarkersFromDatabase(_classMap.Cache, sqlQueryString,_markerBuilder, col);
			} else {
				cnx.Query(_classMap.Cache, sqlQueryString, col, mainFactory, propertiesToQuery);
			}

			int count = col.Count;

			using (PrinoraContext scopeContext = PrinoraContext.FromScope(null)) {
				if (!returnMarkers) {
					if (completeInstance) {
						foreach (VallaraBaseObject i in col) {
							i.BizlogContext.GetLocalKey(scopeContext);
						}
					} else {
						_classMap.Cache.GetClassMap(mainFactory).Intern(col);
					}
				}

				// Backward pages arrive in descending order. Reversing them keeps every cached
				// collection in ascending index order, which LookupKey and the range bounds rely
				// on.
				if (!forward) {
					col.Reverse();
				}

				col.SetIndexInfo(_index.Expressions);
				// Without database sorting the page is sorted in memory. With it, the order is
				// only verified, and only when VerifySort is on.
				if (!_useDbSort()) {
					col.SortAgain(scopeContext);
				} else if (PrinoraCacheConfigContainer.VerifySort) {
					col.CheckSorted(scopeContext);
				}
			}

			Object[] extraValue = null;
			// the query returned maxResultCount values, 
			// it is likely there are more to query !
			if (count == maxResultCount) {
				if (col.LastElement != null && op != DB.FactoryLookupOperation.First) {
					if (returnMarkers) {
						extraValue = ((PrinoraMarker)col.LastElement).Values;
					} else {
						extraValue = _index.GetObjectKeyValues(context, (VallaraBaseObject)col.LastElement);
					}
					//remove the object or marker corresponding to extraValue
					col.RemoveAt(col.Count - 1);
				}
			}
			col.Compact();
			var collection = col;

			// Only the dropped extra row came back, so this page leaves nothing to cache.
			if (col.Count == 0 && count != 0) {
				// the last chunk has been queried yet 
				// none of them match the requested pattern
				return colRefs;
			}

			object[] low, high;
			bool fullRef;

			// First keeps the requested keys as bounds. Forward starts at firstKey and ends at
			// _highestValues when the page came back short (the data ran out), or else at
			// extraValue.
			if (op == DB.FactoryLookupOperation.First) {
				low = firstKey;
				high = lastKey;
			} else if (forward) {
				low = firstKey;
				if (count < maxResultCount) {
					high = _highestValues;
				} else {
					high = extraValue == null ? _highestValues : extraValue;
				}
			} else {
				// Backward: a short page reached the start of the data, so low is _lowestValues. A
				// full page starts at the key of its first remaining element. High is extraValue
				// if one was taken, else lastKey.
				if (count < maxResultCount) {
					low = _lowestValues;
				} else {
					if (collection.FirstElement == null) {
						low = _lowestValues;
					} else {
						if (returnMarkers) {
							low = ((PrinoraMarker)collection.FirstElement).Values;
						} else {
							low = _index.GetObjectKeyValues(query.Context, (VallaraBaseObject)collection.FirstElement);
						}
					}
				}
				if (extraValue != null) {
					high = extraValue;
				} else {
					high = lastKey;
				}
			}

            if (completeInstance) {
                fullRef = false;
            } else {
				// Only marker pages larger than QueryMinPageSize are split. Instance pages and
				// explicit-property pages always form a single reference.
				if (returnMarkers) {
                    if (collection.Count > PrinoraCacheConfigContainer.QueryMinPageSize) {
                        fullRef = true;
                    } else {
                        fullRef = false;
                    }
                } else {
					fullRef = false;
				}
			}

			// _splitLargeCollection large collection for memory optimization
			if (fullRef) {
				_splitLargeCollection(query.Context, collection, colRefs, low, high);
			} else {
				var colRef = new VallaraCollectionReference(_classMap.Cache, 
					collection, _index, low, high);
				colRefs.Add(colRef);
				// A page loaded with an explicit property list is registered with the real current
				// scope when there is one.
				if (completeInstance) {
					if (context.RealCurrentScope != null) {
						context.RealCurrentScope.RegisterCollectionReferenceWithPartialInstances(colRef);
					}
				}
			}

			if (PrinoraCacheConfigContainer.TraceIndexMap) {
				foreach (VallaraCollectionReference newRef in colRefs) {
					_traceQuery(mainFactory, op, lastKey, newRef);
				}
			}

			return colRefs;
		}

		/// <summary>
		/// Cuts a large collection into consecutive ranges of at most QueryMinPageSize elements
		/// whose bounds chain together. Example: page size 100 and 250 markers give [low,
		/// key(#100)), [key(#100), key(#200)), [key(#200), high), where #n is the 0-based element
		/// position.
		/// </summary>
		private void _splitLargeCollection(PrinoraContext context, VallaraCollection largeCol,
			List<VallaraCollectionReference> smallColRefs, object[] lowBound,
			object[] highBound) {
			int bulkSize = PrinoraCacheConfigContainer.QueryMinPageSize;
			int startIndex = 0;
			int remaining = largeCol.Count;
			object[] nextLowBound = lowBound;

			while (remaining > 0) {
				bool finalRef = remaining <= bulkSize;
				int lengthCol = finalRef ? remaining : bulkSize;
				VallaraCollection smallCol;
				// A collection that fits in one chunk is reused as is, without ExtractRange.
				if (startIndex == 0 && finalRef) {
					smallCol = largeCol;
				} else {
					smallCol = largeCol.ExtractRange(startIndex, lengthCol);
				}

				object[] nextHighBound;
				if (finalRef) {
					nextHighBound = highBound;
				} else {
					// The element just past this chunk is the first element of the next chunk. Its
					// key closes this range and opens the next, so neighbouring ranges share a
					// bound.
					var lastObject = largeCol[startIndex + lengthCol];
					if (lastObject is PrinoraMarker) {
						nextHighBound = ((PrinoraMarker)lastObject).Values;
					} else {
						nextHighBound = _index.GetObjectKeyValues(context, (VallaraBaseObject)lastObject);
					}
				}

				var smallColRef = new VallaraCollectionReference(_classMap.Cache,
					smallCol, _index, nextLowBound, nextHighBound);
				smallColRefs.Add(smallColRef);

				startIndex += lengthCol;
				remaining -= lengthCol;
				nextLowBound = nextHighBound;
			}
		}

		/// <summary>
		/// Under this map's lock, drops every cached range that holds a key named in the
		/// distributed version infos and passes their contents to the caller to invalidate. The two
		/// dts steps time the work. A log line, spanning the first info's FromTick to the last
		/// info's ToTick, is written only if some range was removed.
		/// </summary>
		internal void ApplyVersionInfos(
			List<VallaraClassMap.DistributedVersionInfo> versionInfos, 
			PrinoraDateTimeStack dts, List<Object> instancesOrMarkersToInvalidate) {

			using (var lk = new PrinoraLocker(this.SyncRoot)) {
				if (_collectionRefs.Count == 0) {
					return;
				}

				dts.AddStep();

				int nb = _collectionRefs.Count;
				foreach (VallaraClassMap.DistributedVersionInfo info in versionInfos) {
					_applyVersionInfo(info, instancesOrMarkersToInvalidate);
				}

				dts.AddStep();

				if (_collectionRefs.Count != nb) {
					var fromTick = versionInfos[0].FromTick;
					var toTick = versionInfos[versionInfos.Count - 1].ToTick;
					VallaraLog.Info(PrinoraLogDomains.DISTRIBUTED_PATCH, "IndexMap(" + ClassMap.Factory.Name + "." + _index.Name
						+ ") has been patched from version " + fromTick + " to " + toTick + ", "
						+ _collectionRefs.Count + " colRefs remaining out of " + nb
						+ ", duration = " + dts.LastStepDurationInMillis + " ms");
				}
			}
		}

		/// <summary>
		/// Sorts the items by their keys for this index, so the bisection below can treat any run
		/// of them as ordered. An empty cache or an empty item list changes nothing.
		/// </summary>
		private void _applyVersionInfo(
			VallaraClassMap.DistributedVersionInfo versionInfo, List<Object> instancesOrMarkersToInvalidate) {
			if (_collectionRefs.Count == 0) {
				return;
			}

			List<VallaraClassMap.DistributedVersionInfo.InfoItem> items = versionInfo.Items;

			if (items.Count == 0) {
				return;
			}

			items.Sort(delegate (VallaraClassMap.DistributedVersionInfo.InfoItem x, VallaraClassMap.DistributedVersionInfo.InfoItem y) {
				return _index.CompareKeys(x.GetKeysForIndex(_index), y.GetKeysForIndex(_index)); });

			_applyVersionInfo(items, 0, items.Count - 1, instancesOrMarkersToInvalidate);
		}

		/// <summary>
		/// Bisects the sorted items [left, right]. When the first and last item fall in the same
		/// range, every item between them does too, so that single range is invalidated and
		/// removed. If both fall in the same gap (same negative insertion result), nothing is
		/// cached for them. Otherwise the run is halved; the halves share the middle item, and each
		/// recursion looks its ranges up again after earlier removals.
		/// </summary>
		private void _applyVersionInfo(
			List<VallaraClassMap.DistributedVersionInfo.InfoItem> items, int left, int right, List<Object> instancesOrMarkersToInvalidate) {

			var key1 = new RefsKey(_index, ClassMap.Factory, items[left].GetKeysForIndex(_index));
			var key2 = new RefsKey(_index, ClassMap.Factory, items[right].GetKeysForIndex(_index));
			int r1 = _collectionRefs.LookupSorted(key1, _keyComparator);
			int r2 = _collectionRefs.LookupSorted(key2, _keyComparator);
			if (r1 == r2) {
				if (r1 < 0) {
					// colRef is not in the IndexMap
					return;
				}

				_fillInstancesOrMarkersToInvalidate((VallaraCollectionReference) _collectionRefs[r1], instancesOrMarkersToInvalidate);
				_collectionRefs.RemoveAt(r1);
			} else {
				int middle = (left + right) / 2;
				// Two neighbouring items in different ranges. The higher position r2 is removed
				// first, so r1 still points at the right range when it is removed.
				if (middle == left || middle == right) {
					if (r2 >= 0) {
						_fillInstancesOrMarkersToInvalidate((VallaraCollectionReference)_collectionRefs[r2], instancesOrMarkersToInvalidate);
						_collectionRefs.RemoveAt(r2);
					}

					if (r1 >= 0) {
						_fillInstancesOrMarkersToInvalidate((VallaraCollectionReference)_collectionRefs[r1], instancesOrMarkersToInvalidate);
						_collectionRefs.RemoveAt(r1);
					}
				} else {
					_applyVersionInfo(items, left, middle, instancesOrMarkersToInvalidate);
					_applyVersionInfo(items, middle, right, instancesOrMarkersToInvalidate);
				}
			}
		}

		/// <summary>
		/// Copies raw elements, markers as well as instances, so the caller can invalidate both.
		/// </summary>
		private void _fillInstancesOrMarkersToInvalidate(VallaraCollectionReference colRef, 
			List<Object> instancesOrMarkersToInvalidate) {
			var col = colRef.GetCollection(false);
			foreach (Object o in col.GetRawEnumerable()) {
				instancesOrMarkersToInvalidate.Add(o);
			}
		}

		/// <summary>
		/// Needs the class map lock. An empty where clause uses the class map's RowCount instead of
		/// running a COUNT query.
		/// </summary>
		private int _queryCount(
			VallaraSqlConnection cnx, VallaraBaseObject.Factory factory, String where) {
			_classMap.CheckLockIsAcquired();
			if (String.IsNullOrEmpty(where)) {
				return _classMap.RowCount;
			} else {
				return _classMap.Cache.GetSelectCount(cnx, factory, where);
			}
		}

		/// <summary>
		/// Needs _syncRoot. Returns the element count of the new references as they arrived, before
		/// merging, then checks range order if VerifySort is on.
		/// </summary>
		private int _addCollections(List<VallaraCollectionReference> collectionReferences,
               bool colRefResolved) {
			CheckLockIsAcquired();
			int count = 0;

			foreach (VallaraCollectionReference colRef in collectionReferences) {
				count += colRef.InnerCollection.Count;
				_registerCollectionWithoutChecks(colRef, colRefResolved);
			}

			_checkCollectionRefs();
			return count;
		}

		/// <summary>
		/// Inserts a new range while keeping _collectionRefs sorted and non-overlapping. It finds
		/// the cached ranges that hold the new low and high bounds. Each of them is cut, kept as a
		/// neighbour or merged into the new reference. Finally every range between the two
		/// positions is replaced by the result. colRefResolved is true when the new collection
		/// holds instances rather than markers.
		/// </summary>
		private void _registerCollectionWithoutChecks(VallaraCollectionReference colRef, 
			bool colRefResolved) {
			CheckLockIsAcquired();
			// IndexMap are normalized since distinct VallaraBaseObject.Classes (and 
			// therefore distinct Index) lead to distinct IndexMaps.
			VallaraBaseObject.Factory factory = colRef.EltClassMap.Factory;

			var refKey1 = new RefsKey(_index, factory, colRef.LowBound);
			var refKey2 = new RefsKey(_index, factory, colRef.HighBound);
			int refIndex1 = _collectionRefs.LookupSorted(refKey1, _keyComparator);
			int refIndex2 = _collectionRefs.LookupSorted(refKey2, _keyComparator);
			if (refIndex1 >= 0) {
				var oldColRef1 = (VallaraCollectionReference)_collectionRefs[refIndex1];
				// The new range lies inside one cached range. Instances are merged into it. A
				// marker page is dropped, since the cached range already covers it.
				if (refIndex1 == refIndex2) {
					if (colRefResolved) {
						// colRef is cached and low/high bounds identifies the same reference
						_collectionRefs[refIndex1] = 
							_mergeCollections(oldColRef1, colRef, colRefResolved);
					} else {
						//nothing
					}
					return;
				} else {
					// colRef is cached and low/high bounds identifies 2 different references
					var key = new RefsKey(_index, factory, oldColRef1.HighBound);
					// The high-bound lookup lands in the next range when the new high equals
					// oldColRef1's high, because a full key at a HighBound compares as 1. This
					// test catches that case and handles it like the single-range case.
					if (refKey2.CompareTo(key) == 0) {
                        if (colRefResolved) {
                            _collectionRefs[refIndex1] = _mergeCollections(oldColRef1, colRef, true);
						} else {
							//nothing
						}
					    return;
					}
					var col1 = oldColRef1.GetCollection(false);
					// When oldColRef1 starts before the new range and holds more than
					// MaxSegmentSize elements, it is cut at the new low bound instead of merged.
					// refIndex1 then moves past it so the final replacement keeps it. No cut is
					// made when oldColRef1 already ends at that same bound array.
					if (_index.CompareKeys(oldColRef1.LowBound, colRef.LowBound) != 0
						&& col1 != null && col1.Count > PrinoraCacheConfigContainer.MaxSegmentSize) {
						//cool optim
						if (oldColRef1.HighBound == colRef.LowBound) {
							//nothing
						} else {
							_collectionRefs[refIndex1] = 
								_truncateCollection(oldColRef1, colRef.LowBound, false);
						}
						refIndex1++;
					} else if (_index.CompareKeys(oldColRef1.HighBound, colRef.LowBound) == 0) {
						if (_index.CompareKeys(oldColRef1.LowBound, oldColRef1.HighBound) == 0) {
							colRef = _mergeCollections(oldColRef1, colRef, colRefResolved);
						} else {
							refIndex1++;
						}
					} else {
						colRef = _mergeCollections(oldColRef1, colRef, colRefResolved);
					}
				}
			} else {
				// No range holds the low bound. LookupSorted returned -(insertion point + 1), so
				// this recovers the insertion point.
				refIndex1 = -(refIndex1 + 1);
			}

			if (refIndex2 >= 0) {
				var oldColRef2 = (VallaraCollectionReference)_collectionRefs[refIndex2];
				var col2 = oldColRef2.GetCollection(false);
				// Mirror of the low side. A large range reaching past the new high is cut to start
				// at that high and kept (refIndex2--). A range starting exactly at the new high is
				// kept as a neighbour. Any other range is merged.
				if (_index.CompareKeys(oldColRef2.HighBound, colRef.HighBound) != 0
					&& col2 != null && col2.Count > PrinoraCacheConfigContainer.MaxSegmentSize) {
					//cool optim
					_collectionRefs[refIndex2] = 
						_truncateCollection(oldColRef2, colRef.HighBound, true);
					refIndex2--;
				} else if (_index.CompareKeys(oldColRef2.LowBound, colRef.HighBound) == 0) {
					refIndex2--;
				} else {
					colRef = _mergeCollections(oldColRef2, colRef, colRefResolved);
				}
			} else {
				// No range holds the high bound, so the last covered range is the one just before
				// the insertion point. Example: insertion point 4 gives refIndex2 = 3.
				refIndex2 = -(refIndex2 + 1) - 1;
			}

			// Positions refIndex1..refIndex2 are all covered by colRef. The extra ones are removed
			// from the top down and refIndex1 is overwritten. If refIndex1 > refIndex2, nothing is
			// covered and colRef is inserted. Example: ranges [0,10) and [20,30) with a new [5,25)
			// and small collections merge into [0,30) at position 0, and position 1 is removed.
			if (refIndex1 <= refIndex2) {
				for (; refIndex1 < refIndex2; refIndex2--) {
					_collectionRefs.RemoveAt(refIndex2);
				}
				_collectionRefs[refIndex1] = colRef;
			} else {
				_collectionRefs.Insert(refIndex1, colRef);
			}
		}

		/// <summary>
		/// Keeps one side of a cached range, split at bound. With high=true it keeps the elements
		/// from the bound's position onward, as [bound, old high). Otherwise it keeps the elements
		/// before that position, as [old low, bound). If the bound is missing, its insertion point
		/// is the split. Example: 1000 elements with the bound at position 400 keep 600 elements
		/// (high) or 400 elements (low).
		/// </summary>
		private VallaraCollectionReference _truncateCollection(
			VallaraCollectionReference oldColRef, 
			object[] bound, bool high) {
			// colRef is cached and bound squats sub-colRef mainly because 
			// Collection objects are too big
			VallaraCollection col = oldColRef.GetCollection(false);
			int index = col.LookupKey(ClassMap.Cache.ContextWithNullScope, bound);
			if (index >= 0) {
				//ok
			} else {
				index = -(index + 1);
			}
			VallaraCollection newCol;
			if (high) {
				newCol = col.ExtractRange(index, col.Count - index);
				return new VallaraCollectionReference(_classMap.Cache, 
					newCol, _index, bound, oldColRef.HighBound);
			} else {
				newCol = col.ExtractRange(0, index);
                return new VallaraCollectionReference(_classMap.Cache, newCol, _index, oldColRef.LowBound, bound);
			}
		}

		/// <summary>
		/// Runs only with VerifySort. It throws if a range's low is above its high, or if a range
		/// starts below the previous range's high (comparing factory name first).
		/// </summary>
		private void _checkCollectionRefs() {
			if (!PrinoraCacheConfigContainer.VerifySort) {
				return;
			}
			RefsKey prevKey = null;
			for (int i = 0; i < _collectionRefs.Count; i++) {
				VallaraCollectionReference colRef = 
					(VallaraCollectionReference)_collectionRefs[i];
				if (_index.CompareKeys(colRef.LowBound, colRef.HighBound) > 0) {
					throw new VallaraException("colRef bounds out of order: index=" 
						+ _index.FullName + ", i=" + i);
				}
				var refKey = new RefsKey(_index, colRef.EltClassMap.Factory, colRef.LowBound);
				if (prevKey != null && prevKey.CompareTo(refKey) > 0) {
					throw new VallaraException("colRefs entries out of order: index="
						+ _index.FullName + ", i=" + i);
				}
				prevKey = new RefsKey(_index, colRef.EltClassMap.Factory, colRef.HighBound);
			}
		}

		/// <summary>
		/// Merges two ranges of the same class map into a new reference whose bounds are the
		/// smaller low and the larger high, so [0,10) and [5,25) give [0,25). If either collection
		/// is absent, the other reference is returned unchanged.
		/// </summary>
		private VallaraCollectionReference _mergeCollections(VallaraCollectionReference colRef1,
			VallaraCollectionReference colRef2, bool colRef2Resolved) {
			//colRefs have most likely to be different.
			VallaraCore.Assert(colRef1.EltClassMap == colRef2.EltClassMap);
			VallaraCollection col1 = colRef1.GetCollection(false);
			VallaraCollection col2 = colRef2.GetCollection(false);
			if (col1 == null) {
				return colRef2;
			} else if (col2 == null) {
				return colRef1;
			}

			VallaraCollection newCol;
			// The resolved flag picks which collection receives CompactMerge.
			if (colRef2Resolved) {
				newCol = col1.CompactMerge(ClassMap.Cache.ContextWithNullScope, col2);
			} else {
				newCol = col2.CompactMerge(ClassMap.Cache.ContextWithNullScope, col1);
			}
			
			object[] newLow;
			object[] newHigh;
			if (_index.CompareKeys(colRef1.LowBound, colRef2.LowBound) > 0) {
				newLow = colRef2.LowBound;
			} else {
				newLow = colRef1.LowBound;
			}
			if (_index.CompareKeys(colRef1.HighBound, colRef2.HighBound) < 0) {
				newHigh = colRef2.HighBound;
			} else {
				newHigh = colRef1.HighBound;
			}
			// After the merge neither source reference holds a collection; only newColRef does.
			colRef1.InnerCollection = null;
			colRef2.InnerCollection = null;

			var newColRef = new VallaraCollectionReference(_classMap.Cache, 
               newCol, _index, newLow, newHigh);

			if (PrinoraCacheConfigContainer.TraceIndexMap) {
				VallaraLog.Debug("Merge("
					+ _classMap.Factory.Name + ") : "
					+ _getTraceMerge(colRef1, col1.Count)
					+ " + "
					+ _getTraceMerge(colRef2, col2.Count)
					+ " = "
					+ _getTraceMerge(newColRef, newColRef.InnerCollection.Count));
			}

			return newColRef;
		}
		
		/// <summary>
		/// Formats as "(count) [low, high[", the half-open notation of the ranges.
		/// </summary>
		private string _getTraceMerge(VallaraCollectionReference colRef, int count) {
			return "(" + count + ") [" + BoundToString(colRef.LowBound) + ", " 
				+ BoundToString(colRef.HighBound) + "[";
		}

		/// <summary>
		/// Turns strict operators into inclusive ones so the boundary row is fetched and cached
		/// too. First becomes GreaterOrEqual only when the database sorts rows itself; other
		/// operators pass through unchanged.
		/// </summary>
		private int _loosenOp(int op) {
			switch (op) {
				case DB.FactoryLookupOperation.First:
					return _useDbSort() ? FactoryLookupOperation.GreaterOrEqual : op;
				case DB.FactoryLookupOperation.Greater:
					return FactoryLookupOperation.GreaterOrEqual;
				case DB.FactoryLookupOperation.Less:
					return FactoryLookupOperation.LessOrEqual;
				default:
					return op;
			}
		}

		/// <summary>
		/// Asks for markers only when the caller gave no explicit property list and this map may
		/// build markers. The page size is recomputed (fixCount false).
		/// </summary>
		private int _queryValues(PrinoraQueryContext query,
            object[] firstKey, Object[] lastKey, int op,
            bool disablePredictiveFeature) {

			bool returnMarkers = false;
			if (query.PropertiesToQuery == null) {
				returnMarkers = _canReturnMarkers;
			} else {
                returnMarkers = false;
			}
			
			return _queryValues(query, firstKey, lastKey, op, disablePredictiveFeature, false, returnMarkers);
		}

        /// <summary>
        /// Fetches one page for a lookup and registers it, returning the number of elements added,
        /// or 0 when nothing came back. The class map lock must be held and the cache lock free.
        /// The database connection is closed before _syncRoot is taken. With fixCount true, the
        /// caller's MaxResultCount and operator are used unchanged.
        /// </summary>
        private int _queryValues(PrinoraQueryContext query,
			object[] firstKey, Object[] lastKey, int op,
			bool disablePredictiveFeature, bool fixCount, bool returnMarkers) {

			if (PrinoraCacheConfigContainer.VerifySynchronization) {
				_classMap.CheckLockIsAcquired();
				_classMap.Cache.CheckLockIsNotAcquired();
			}

			query.SetUseDistributedCache(_classMap.Cache.UseDistributedCache);

			PrinoraMonitorCk ck = null;
			if (PrinoraCacheConfigContainer.MonitorCacheRequestsExtended && returnMarkers) {
				ck = PrinoraCacheMonitorService.Instance.StartMonitorSection();
			}
                
				try {

					// Pending distributed changes are pulled in before querying, even though the
					// class map lock is held.
					if (_classMap.Cache.UseDistributedCache) {
						_classMap.PatchFromDistributedCacheIfNeededEvenWhenLocked(true);
					}

					int maxResultCount = query.MaxResultCount;
					var dialect = _getSqlDialect();
					object[] extremeValues = _index.FixedValues(lastKey);
					int realOp = op;
					List<VallaraCollectionReference> newColRefs;

					using (VallaraSqlConnection cnx = _classMap.Cache.AllocDbConnection()) {
						if (_classMap.Cache.UseDistributedCache) {
							cnx.OpenSnapShotForReading();
						}

						// For First, Greater and Less, when FixedValues returned lastKey itself,
						// the page size becomes the count of rows matching lastKey plus one. The
						// extra row lets _queryValuesFromDatabase tell whether more rows follow.
						// Example: 40 matching rows give maxResultCount 41. An unlimited
						// (negative) count becomes half of VallaraInteger.MaxValue.
						if (!fixCount) {
                            if ((op == DB.FactoryLookupOperation.First || op == DB.FactoryLookupOperation.Greater ||
                                op == DB.FactoryLookupOperation.Less) && extremeValues == lastKey) {
                                //before requesting a 'chunk', we estimate count according to restrictions/selection
                                string whereClause = VallaraIndex.GetSqlPositionPredicate(_classMap.Cache, _index.Properties, dialect, lastKey, DB.FactoryLookupOperation.First);
								maxResultCount = _queryCount(cnx, query.MainFactory, whereClause) + 1;
							} else if (maxResultCount < 0) {
                                maxResultCount = VallaraInteger.MaxValue / 2;
                            }
                            
                            if (query.PropertiesToQuery != null) {
                                //query not cachable
                                disablePredictiveFeature = true;
                            }
							// Predictive mode widens the page to at least QueryChunkSize and
							// loosens the operator, so that a lookup for one row caches its
							// neighbours too. Example: with max 1 and a chunk size of 500, 500
							// rows are asked for.
							if (!disablePredictiveFeature) {
								maxResultCount = Math.Max(maxResultCount, PrinoraCacheConfigContainer.QueryChunkSize);
							}
							query = query.SetMaxResultCount(maxResultCount);

							if (disablePredictiveFeature) {
								realOp = op;
							} else {
								realOp = _loosenOp(op);
							}
						}

						// Marker queries load only the columns the marker builder needs.
						if (returnMarkers) {
							query = query.SetPropertiesToQuery(_markerBuilder.PropertiesToQueryForMarkers);
						}
						query = query.SetSqlWhereClause(VallaraIndex.GetSqlPositionPredicate(
							_classMap.Cache, _index.Properties, dialect, extremeValues, realOp));

						// The ORDER BY direction follows the requested operator: ascending for
						// First/Greater/GreaterOrEqual, descending otherwise.
						bool forward = (op == DB.FactoryLookupOperation.GreaterOrEqual ||
							op == DB.FactoryLookupOperation.Greater ||
							op == DB.FactoryLookupOperation.First);
						query = query.SetSqlOrderByClause(_index.GetSqlColumnNames(dialect,
							forward ? "ASC" : "DESC"));

						string sqlQueryString = 
							query.MainFactory.SqlGetQueryString(query);

						newColRefs = 
							_queryValuesFromDatabase(cnx, query, sqlQueryString,
							realOp, firstKey, lastKey, returnMarkers);
						if (newColRefs.Count == 0) {
							return 0;
						}
					}           // closing of cnx

					// Only registration runs under _syncRoot. Instance pages count as resolved and
					// marker pages do not.
					using (new PrinoraLocker(_syncRoot)) {
						return _addCollections(newColRefs, !returnMarkers);
					}
				} finally {
					if (PrinoraCacheConfigContainer.MonitorCacheRequestsExtended && returnMarkers) {
						if (this.OriginalIndex != null) {
							PrinoraCacheMonitorService.Instance.EndMonitorSection(ck, this.OriginalIndex.StatisticsItemNameDb, 1);
						} else {
							PrinoraCacheMonitorService.Instance.EndMonitorSection(ck, Index.StatisticsItemNameDb, 1);
						}
						PrinoraCacheMonitorService.Instance.EndMonitorSection(ck, PrinoraCacheMonitorService.Instance.IndexDbResolution, 1);
					}
				}
		}

		/// <summary>
		/// Pads a partial key with nulls up to the index width. A full key comes back as the same
		/// array, so later firstKey == lastKey means a full key and firstKey != lastKey means a
		/// prefix search. Example: index (A,B,C) with values [5] gives firstKey [5,null,null] and
		/// lastKey [5].
		/// </summary>
		private object[] _getFirstKey(object[] values) {
			int max = _index.Properties.Length;
			if (values.Length == max) {
				return values;
			} else {
				var retVal = new Object[max];
				Array.Copy(values, 0, retVal, 0, values.Length);
				return retVal;
			}
		}

		/// <summary>
		/// lastKey is always the caller's array, so the reference test against firstKey stays
		/// meaningful.
		/// </summary>
		private static object[] _getLastKey(object[] values) {
			return values;
		}

		/// <summary>
		/// True when the range just before position i belongs to the same factory and its HighBound
		/// equals values on their prefix. The sought key may then continue just below range i, so
		/// the lookup must step back.
		/// </summary>
		private bool _matchesPrevious(
			VallaraBaseObject.Factory factory, int i, object[] values) {
			if (i <= 0) {
				return false;
			}
			var colRef = (VallaraCollectionReference)_collectionRefs[i - 1];
			if (colRef.EltClassMap.Factory != factory) {
				return false;
			}
			return _index.ComparePartialKeys(values, colRef.HighBound) == 0;
		}

		/// <summary>
		/// Mirror of _matchesPrevious: the next range, same factory, with a LowBound matching
		/// values on their prefix.
		/// </summary>
		private bool _matchesNext(VallaraBaseObject.Factory factory, 
			int i, object[] values) {
			if (i >= _collectionRefs.Count - 1) {
				return false;
			}
			var colRef = (VallaraCollectionReference)_collectionRefs[i + 1];
			if (colRef.EltClassMap.Factory != factory) {
				return false;
			}
			return _index.ComparePartialKeys(values, colRef.LowBound) == 0;
		}

		/// <summary>
		/// Position of firstKey in the collection, or its insertion point when absent. Either way
		/// it is the index of the first element not below it.
		/// </summary>
		private int _lookupFirstKey(VallaraCollection col, object[] firstKey) {
			int cmp = col.LookupKey(ClassMap.Cache.ContextWithNullScope, firstKey);
			return cmp >= 0 ? cmp : -(cmp + 1);
		}

		/// <summary>
		/// Drops all cached ranges and queued patches. Setting the next tick back to the applied
		/// tick makes _applyPatchObjects see nothing to do. The cache lock must not be held.
		/// </summary>
		internal void Invalidate() {
			_classMap.Cache.CheckLockIsNotAcquired();
			using (new PrinoraLocker(_syncRoot)) {
				_collectionRefs.Clear();
				_patchObjects.Clear();
				_nbPatchDeletedObjects = 0;
				_nextPatchObjectTick = _transactionTick;
			}
		}

		/// <summary>
		/// Once the patch queue grows past PatchQueueLimit, the cache is dropped instead of
		/// patched. Invalidate takes _syncRoot again while it is already held here.
		/// </summary>
		internal void InvalidateIfNeeded() {
			using (new PrinoraLocker(_syncRoot)) {
				if (_patchObjects.Count > PrinoraCacheConfigContainer.PatchQueueLimit) {
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Queues changes for the next lookup and records the class map's tick as the tick they
		/// bring the cache up to. Deleted counts add up until the queue is applied or invalidated.
		/// </summary>
		internal void SetNewOrDeletedObjects(IEnumerable newOrDeletedObjects,
			int nbDeletedObjects) {
			using (new PrinoraLocker(_syncRoot)) {
				_nextPatchObjectTick = _classMap.TransactionTick;
				_patchObjects.FillFrom(newOrDeletedObjects);
				_nbPatchDeletedObjects += nbDeletedObjects;
			}
		}

		/// <summary>
		/// Removes each listed instance from its cached range. The range is found from the key
		/// values of the instance currently in cache (CurrentInCache). Instances whose key falls in
		/// no cached range are skipped.
		/// </summary>
		internal void PropagateModifiedIndex(List<VallaraBaseObject> list) {
			using (new PrinoraLocker(_syncRoot)) {
				foreach (VallaraBaseObject vallaraBaseObject in list) {
					var instance = vallaraBaseObject.BizlogContext.CurrentInCache;
					var keys = _index.GetObjectKeyValues(ClassMap.Cache.ContextWithNullScope, instance);
					var key = new RefsKey(_index, _classMap.Factory,
						keys);
					int refIndex = _collectionRefs.LookupSorted(key, _keyComparator);
					if (refIndex >= 0) {
						var colRef = (VallaraCollectionReference)_collectionRefs[refIndex];
						colRef.InnerCollection.TryRemoveObject(ClassMap.Cache.ContextWithNullScope, instance);
					}
				}
			}
		}

		/// <summary>
		/// Brings the cached ranges up to date with the queued changes. The caller must hold
		/// _syncRoot (checked), and the tick test is repeated under the lock. The queue is sorted
		/// in index order and the ranges are sorted, so a single forward cursor i walks both, like
		/// a merge join.
		/// </summary>
		private void _applyPatchObjects() {
			CheckLockIsAcquired();

			if (_transactionTick == _nextPatchObjectTick) {
				return;
			}

			bool debugDumped = false;

			using (new PrinoraLocker(_syncRoot)) {
				if (_transactionTick == _nextPatchObjectTick) {
					return;
				}

				// With nothing cached, the queue is simply discarded.
				if (_collectionRefs.Count == 0) {
					_patchObjects.Clear();
					_nbPatchDeletedObjects = 0;
					return;
				}

				if (_patchObjects.Count == 0) {
					return;
				}

				using (PrinoraContext context = PrinoraContext.FromScope(null)) {
					var updatedColRefs = new VallaraHashtable(); //Key=colref ;value=colref
					var i = 0;
					var colRef = (VallaraCollectionReference)_collectionRefs[i];
					_patchObjects.SortAgain(context);

					foreach (object element in _patchObjects) {
						VallaraBaseObject instanceNew = null;
						object[] values;
						if (element is VallaraBaseObject) {
							instanceNew = (VallaraBaseObject)element;
							long transactionTick = instanceNew.BizlogContext.TransactionTick;
							// An instance whose tick is not newer than the applied tick was
							// already reflected in the cache.
							if (transactionTick <= _transactionTick) {
								continue;
							}
							values = _index.BizlogGetObjectKeyValues(null, instanceNew);//local transaction is closed
						} else {
							values = ((PrinoraMarker) element).Values;
						}

						int cmp;
						var refKey = new RefsKey(_index, _classMap.Factory, values);
						cmp = refKey.CompareTo(colRef);
						// Moves the cursor to the first range not below the key. Running past the
						// end leaves cmp > 0, and the element is skipped.
						while (cmp > 0) {
							i++;
							if (i >= _collectionRefs.Count) {
								break;
							}
							colRef = (VallaraCollectionReference)_collectionRefs[i];
							cmp = refKey.CompareTo(colRef);
						}
						// A key in a gap between ranges is not cached, so there is nothing to
						// patch.
						if (cmp != 0) {
							continue;
						}

                        // Ranges whose element tick already equals the class map's tick, and dead
                        // ranges, are left alone.
                        if (colRef.EltTransactionTick == _classMap.TransactionTick) {
							continue;
						}

                        if (colRef.IsDead) {
                            continue;
                        }

						if (!updatedColRefs.ContainsKey(colRef)) {
							updatedColRefs[colRef] = colRef;
						}
						VallaraBaseObject.StateEnum state;
						// Queued markers carry no instance and count as deletions. Because their
						// state is Deleted, the || on the next test stops before instanceNew is
						// read.
						if (instanceNew == null) {
							state = VallaraBaseObject.StateEnum.Deleted;
						} else {
							state = instanceNew.BizlogContext.TransactionState;
						}
                        if (state == VallaraBaseObject.StateEnum.Deleted || instanceNew.ECommerceIsDeleted || _classMap.IsDead(instanceNew)) {
							colRef.InnerCollection.TryRemoveObject(context, element);
						} else {
							colRef.InnerCollection.AddOrReplaceObject(context, instanceNew);
							int idx = colRef.InnerCollection.AddOrReplaceObject(context, instanceNew);
							// With the debug flag set, a range whose order breaks after a patch is
							// dumped to a file and logged with the whole patch list, only once per
							// call.
							if ((PrinoraCacheConfigContainer.DebugAction & PrinoraCacheConfigContainer.DebugActionEnum.CheckColRefOnPatchObject) != 0) {
								if (!debugDumped && !CheckCollectionRefOrder(colRef)) {
									debugDumped = true;
									string dumpFile = DumpToFile();
									string msg = "Wrong sort order after patching " + instanceNew.BizlogContext.PrimaryKey
										+ " on colRef(low=" + BoundToString(colRef.LowBound) + ", high=" + BoundToString(colRef.HighBound)
										+ "), p = " + cmp + ", idx = " + idx + ", dumpfile = " + dumpFile + ", patchList = ";
									foreach (var o in _patchObjects) {
										msg += "(" + GetIdForInstance((VallaraBaseObject)o) + "),";
									}
									VallaraLog.Error(PrinoraLogDomains.DEBUG_PRINORA, msg);
								}
							}
						}
					}

					// Every range touched in this pass is stamped with the tick of the batch just
					// applied.
					foreach (DictionaryEntry entry in updatedColRefs) {
						colRef = (VallaraCollectionReference)entry.Key;
						colRef.EltTransactionTick = _nextPatchObjectTick;
					}

					// allows the InterningContext to garbage unused objects
					_patchObjects.Clear();
					_nbPatchDeletedObjects = 0;
					// Clearing the queue and advancing the tick makes later calls return at once
					// until SetNewOrDeletedObjects queues more.
					_transactionTick = _nextPatchObjectTick;
				}
			}
		}

		/// <summary>
		/// Returns false and logs when CheckSorted throws. A reference without a collection logs a
		/// warning and counts as ordered.
		/// </summary>
		public static bool CheckCollectionRefOrder(VallaraCollectionReference colRef) {
			VallaraCollection col = colRef.InnerCollection;
			if (col == null) {
				VallaraLog.Warning(PrinoraLogDomains.DEBUG_PRINORA, "Null colref");
				return true;
			}

			try {
				using (PrinoraContext context = PrinoraContext.FromScope(null)) {
					col.CheckSorted(context);
				}
			} catch (Exception ex) {
				VallaraLog.Exception(ex);
				VallaraLog.Error(PrinoraLogDomains.DEBUG_PRINORA, VallaraException.GetFullMessage(ex));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Answers a lookup from the cached ranges alone; the caller holds _syncRoot. It starts in
		/// the range holding lastKey. For Less/Greater at a range edge it may step one range left
		/// or right when that neighbour's bound matches lastKey, then retry. If the walk comes back
		/// to the starting range, the loop ends in an internal error.
		/// </summary>
		private CacheResult _syncLookupCached(
			VallaraBaseObject.Factory factory, int op, Object[] firstKey, Object[] lastKey) {
			var key = new RefsKey(_index, factory, lastKey);
			int i = _collectionRefs.LookupSorted(key, _keyComparator);

			if (i < 0) {
				return new CacheResult(false);
			}

			int i0 = i;
			do {
				var colRef = (VallaraCollectionReference)_collectionRefs[i];
				VallaraCollection col = colRef.GetCollection(true);
				// A range whose collection is gone is removed on the spot, and the lookup reports
				// a miss.
				if (col == null) {
					_collectionRefs.RemoveAt(i);
					return new CacheResult(false);
				}

				int lastIndex = col.LookupKey(ClassMap.Cache.ContextWithNullScope, lastKey);
				// An exact hit implies a full key. The operator picks the slice. Example: hit at 3
				// in 10 elements gives LessOrEqual 0..3, GreaterOrEqual 3..9, Less 0..2 and
				// Greater 4..9.
				if (lastIndex >= 0) {
					VallaraCore.Assert(firstKey == lastKey);
					switch (op) {
						case DB.FactoryLookupOperation.First:
							return new CacheResult(colRef, col, lastIndex, lastIndex, true);
						case DB.FactoryLookupOperation.LessOrEqual:
							return new CacheResult(colRef, col, 0, lastIndex, true);
						case DB.FactoryLookupOperation.GreaterOrEqual:
							return new CacheResult(colRef, col, lastIndex, col.Count - 1, true);

						case DB.FactoryLookupOperation.Less:
							// The hit is the first element. If the range starts at the lowest key,
							// nothing lies below and the result is resolved empty. If the previous
							// range ends at lastKey, its last element may be the answer, so the
							// loop steps back. Otherwise the cache cannot tell, and the result is
							// unresolved.
							if (lastIndex > 0) {
								return new CacheResult(colRef, col, 0, lastIndex - 1, true);
							} else if (_index.ComparePartialKeys(colRef.LowBound,
										_lowestValues) == 0) {
								// there is no lowest object in the based set
								return new CacheResult(true);
							} else if (_matchesPrevious(factory, i, lastKey)) {
								// need to know if last element in prev reference is actually lastKey
								--i;
							} else {
								return new CacheResult(colRef, col, 0, 0, false);
							}
							break;

						case DB.FactoryLookupOperation.Greater:
							// Mirror for Greater at the last element. A range ending at
							// _highestValues proves nothing lies above; a matching next range
							// makes the loop step forward.
							if (lastIndex < col.Count - 1) {
								return new CacheResult(colRef, col, lastIndex + 1, col.Count - 1, true);
							} else if (colRef.HighBound == _highestValues) {
								// there is no highest object in the based set
								return new CacheResult(true);
							} else if (_matchesNext(factory, i, lastKey)) {
								// need to know if first element in next reference is actually lastKey
								++i;
							} else {
								return new CacheResult(colRef, col, col.Count - 1, col.Count - 1, false);
							}
							break;

						default:
							throw new VallaraException("bad operator " + op);
					}
				} else {
					// Not found: firstIndex is lastKey's insertion point, which is also the number
					// of elements below it.
					int firstIndex = -(lastIndex + 1);

					int gap;
					switch (op) {
						case DB.FactoryLookupOperation.First:
							// For First with a prefix, the matches run from firstKey's position up
							// to just before lastKey's insertion point. If firstKey lies below
							// this range's low bound, the run can span several ranges.
							if (firstKey != lastKey) {
								VallaraCore.Assert(_index.CompareKeys(lastKey, colRef.HighBound) <= 0);

								if (_index.CompareKeys(firstKey, colRef.LowBound) < 0) {
									// firstKey is lower than LowBound
									// query on mulitple refs
									key = new RefsKey(_index, factory, firstKey);
									int firstRefIndex = _collectionRefs.LookupSorted(key, _keyComparator);
									// Ranges firstRefIndex..i count only if they are contiguous,
									// each low equal to the previous high. Any gap means
									// unresolved.
									if (firstRefIndex < 0) {
										return new CacheResult(false);
									}
									var nextColRef = (VallaraCollectionReference)_collectionRefs[firstRefIndex];
									for (int j = firstRefIndex + 1; j <= i; j++) {
										var nextColRef2 = (VallaraCollectionReference)_collectionRefs[j];
										if (_index.CompareKeys(nextColRef2.LowBound, nextColRef.HighBound) != 0) {
											return new CacheResult(false);
										}
										nextColRef = nextColRef2;
									}
									// Their collections are joined into one temporary collection
									// that takes the last collection's domain and sort settings.
									List<VallaraCollection> colList = new List<VallaraCollection>();
									VallaraCollection firstCol = null;
									VallaraCollection lastCol = null;
									int colCount = 0;
									for (int j = firstRefIndex; j <= i; j++) {
										var anotherCol = ((VallaraCollectionReference)_collectionRefs[j]).GetCollection(true);
										if (firstCol == null) {
											firstCol = anotherCol;
										}
										lastCol = anotherCol;
										colCount += anotherCol.Count;
										colList.Add(anotherCol);
									}
									var newColArray = new object[colCount];
									int k = 0;
									foreach (VallaraCollection anotherCol in colList) {
										anotherCol.CopyTo(newColArray, k, true);
										k += anotherCol.Count;
									}
									var multipleRefCol = new VallaraCollection(lastCol.ElementDomain, newColArray, 
										lastCol.SortExpressions, lastCol.SortBits, lastCol.RestrictingValues, lastCol.IsReadOnly);
									// A result of -1 means lastKey sorts before every element, so
									// nothing matches and the result is resolved empty. Otherwise
									// the insertion point minus one is the last match, capped at
									// colCount-1. Example: insertion point 7 gives 6.
									gap = multipleRefCol.LookupKey(ClassMap.Cache.ContextWithNullScope, lastKey);
									if (gap < 0) {
										if (gap == -1) {
											return new CacheResult(true);
										}
										gap = -(gap + 1);
										if (gap > colCount - 1) {
											gap = colCount - 1;
										} else {
											gap = gap - 1;
										}
									}
									// firstKey is located in the first collection, which is also
									// where the joined collection starts, so the position carries
									// over.
									return new CacheResult(multipleRefCol, _lookupFirstKey(firstCol, firstKey),
										  gap, true,
										  ((VallaraCollectionReference)_collectionRefs[firstRefIndex]).LowBound,
										  ((VallaraCollectionReference)_collectionRefs[i]).HighBound);
								} else {
									// firstKey is greater than LowBound
									int q = _lookupFirstKey(col, firstKey);
									if (q < firstIndex) {
										return new CacheResult(colRef, col, q, firstIndex - 1, true);
									}
								}
							}
							// A full key not found, or a prefix with no match, inside a cached
							// range: the cache proves there is no such object.
							return new CacheResult(true);

						case DB.FactoryLookupOperation.Less:
						case DB.FactoryLookupOperation.LessOrEqual:
							// Prefix search: q < firstIndex means some elements match. LessOrEqual
							// returns up to the last match. Less lowers firstIndex to q so only
							// elements below the prefix remain. Example: q 4, firstIndex 7 gives
							// LessOrEqual 0..6 and Less 0..3.
							if (firstKey != lastKey) {
								int q = _lookupFirstKey(col, firstKey);
								if (q < firstIndex) {
									if (op == DB.FactoryLookupOperation.LessOrEqual)
										return new CacheResult(colRef, col, 0, firstIndex - 1, true);
									firstIndex = q;
								}
							}

							if (firstIndex > 0) {
								return new CacheResult(colRef, col, 0, firstIndex - 1, true);
							}

							if (_index.ComparePartialKeys(colRef.LowBound, _lowestValues) == 0) {
								// there is no lowest object in the based set
								return new CacheResult(true);
							}

							if (_matchesPrevious(factory, i, lastKey)) {
								// need to know if last element in prev reference is actually lastKey
								// we might still need it if firstKey is lower than the lower bound
								--i;
							} else {
								// An empty collection has no element 0 to hand back, so it is
								// reported as a plain miss.
								if (col.Count == 0) {
									return new CacheResult(false);
								}
								return new CacheResult(colRef, col, 0, 0, false);
							}
							break;

						case DB.FactoryLookupOperation.Greater:
						case DB.FactoryLookupOperation.GreaterOrEqual:
							// For GreaterOrEqual with a prefix, the slice runs from the first
							// match to the end. Greater keeps firstIndex, which already lies past
							// the matches. Example: q 4, firstIndex 7 in 10 elements gives
							// GreaterOrEqual 4..9 and Greater 7..9.
							if (firstKey != lastKey) {
								if (op == DB.FactoryLookupOperation.GreaterOrEqual) {
									int q = _lookupFirstKey(col, firstKey);
									if (q < firstIndex) {
										return new CacheResult(colRef, col, q, col.Count - 1, true);
									}
								}
							}

							if (firstIndex < col.Count) {
								return new CacheResult(colRef, col, firstIndex, col.Count - 1, true);
							}

							if (colRef.HighBound == _highestValues) {
								// there is no highest object in the based set
								return new CacheResult(true);
							}

							if (_matchesNext(factory, i, lastKey)) {
								// need to know if first element in next reference is actually lastKey
								// we might still need it if firstKey is greater than the higher bound
								++i;
							} else {
								if (col.Count == 0) {
									return new CacheResult(false);
								}
								return new CacheResult(colRef, col, col.Count - 1, col.Count - 1, false);
							}
							break;

						default:
							throw new VallaraException("bad operator " + op);
					}
				}
			} while (i != i0);

			throw VallaraCore.InternalError("infinite loop in index map lookup: " +
				"index=" + _index + ", firstKey=" + VallaraArray.Format(firstKey) + ", lastKey=" + VallaraArray.Format(lastKey) + " i0=" + i0);
		}

		/// <summary>
		/// Null values become the whole-range key for the direction: _highestValues for Less ops,
		/// _lowestValues for Greater ops. First with null throws. Each string is replaced by
		/// VallaraString.TailTrim's result, in the same array, so the caller's array is changed.
		/// </summary>
		private object[] _fixValues(int op, object[] values) {
			object[] valuesToFix;
			if (values == null) {
				switch (op) {
					case DB.FactoryLookupOperation.LessOrEqual:
					case DB.FactoryLookupOperation.Less:
						valuesToFix = _highestValues;
						break;
					case DB.FactoryLookupOperation.GreaterOrEqual:
					case DB.FactoryLookupOperation.Greater:
						valuesToFix = _lowestValues;
						break;
					default:
						throw new VallaraException("bad operator for null values: op=" + op);
				}
			} else {
				valuesToFix = values;
			}

			for (int i = 0; i < valuesToFix.Length; i++) {
				String str = valuesToFix[i] as String;
				if (str != null) {
					valuesToFix[i] = VallaraString.TailTrim(str);
				}
			}

			return valuesToFix;
		}

		/// <summary>
		/// Applies queued patches and reads the cache while holding _syncRoot once, so the lookup
		/// sees every queued change.
		/// </summary>
		private CacheResult _lookupCached(
			VallaraBaseObject.Factory factory, int op, object[] firstKey, Object[] lastKey) {
			using (new PrinoraLocker(_syncRoot)) {
				_applyPatchObjects();
				return _syncLookupCached(factory, op, firstKey, lastKey);
			}
		}

		/// <summary>
		/// Empty collection sorted by the index expressions, descending (-1) for Less ops so merged
		/// subclass results come out nearest first.
		/// </summary>
		private VallaraCollection _newBuilder(VallaraBaseObject.Factory factory, int op) {
			int sortBits = op == DB.FactoryLookupOperation.Less ||
				op == DB.FactoryLookupOperation.LessOrEqual ? -1 : 0;
			return VallaraCollection.ForDomain(factory,
				_index.Expressions, sortBits);
		}

		/// <summary>
		/// Builds the frozen result collection. An unresolved result, or one without a collection,
		/// gives an empty frozen collection. It returns null when checkBounds is set, a First slice
		/// starts at its range's first element and the range's low is above firstKey. In that case
		/// the cache cannot rule out earlier matches, and the caller queries instead.
		/// </summary>
		private VallaraCollection _collectionResult(
			VallaraBaseObject.Factory factory, int op,
			CacheResult result, object[] firstKey, object[] lastKey, int max, bool checkBounds) {
			VallaraCollection col = factory.NewCollection();
			if (result.Resolved && result.Collection != null) {
				if (op == DB.FactoryLookupOperation.First) {
					if (checkBounds && result.FirstIndex == 0
						&& _index.CompareKeys(result.LowBound, firstKey) > 0) {
						// "lowBound" > keys, ack
						if (PrinoraCacheConfigContainer.TraceIndexMap) {
							_traceBoundsProblem(factory, result.LowBound, result.HighBound,
								result.ColCount, lastKey);
						}
						return null;
					}
				}
				int first = result.FirstIndex;
				int last = result.LastIndex;
				// max limits the slice from the end nearest the key. Example: slice 2..9 with max
				// 3 keeps 2..4 for forward ops and 7..9 for Less ops.
				if (max >= 0) {
					if (op == DB.FactoryLookupOperation.Less ||
						op == DB.FactoryLookupOperation.LessOrEqual) {
						first = Math.Max(0, last - max + 1);
					} else {
						last = Math.Min(first + max - 1, result.LastIndex);
					}
				}

				// A slice spanning the whole collection is copied in one pass.
				if (first == 0 && last == result.Collection.Count - 1) {
					// direct access
					col.FillFrom(result.Collection.GetRawEnumerable());
				} else {
					for (int i = first; i <= last; i++) {
						col.Add(result.Collection.GetRawValueAt(i));
					}
				}
			}

			// First passes lastKey along as extra index info. Less results are reversed so the
			// nearest comes first, and they are marked with direction -1.
			Object[] extraValue = op == DB.FactoryLookupOperation.First ?
				lastKey : null;
			int dir;
			switch (op) {
				case DB.FactoryLookupOperation.Less:
				case DB.FactoryLookupOperation.LessOrEqual:
					dir = -1;
					break;
				default:
					dir = 0;
					break;
			}

			if (dir == -1) {
				col.Reverse();
			}
			col.SetIndexInfo(_originalIndex, _index.Expressions, dir, extraValue);
			// Collections that may hold markers resolve them through this map.
			if (_canReturnMarkers) {
				col.MarkerResolver = this;
			}
			return col.Freeze();
		}

		/// <summary>
		/// Tries the cache under _syncRoot first. It then takes the class map's DbSyncRoot and
		/// checks again, since the range may have been loaded while waiting. Next it queries a page
		/// of at least one row and reads the cache once more. A resolved result without an object
		/// still goes to the database. Any exception is rethrown wrapped with the factory, operator
		/// and values.
		/// </summary>
		private VallaraBaseObject _lookupObject(PrinoraContext context,
			VallaraBaseObject.Factory factory, int op, object[] values,
			bool disablePredictiveFeature) {
			if (PrinoraCacheConfigContainer.VerifySynchronization) {
				CheckLockIsAcquired();
				_classMap.CheckLockIsAcquired();
				_classMap.Cache.CheckLockIsNotAcquired();
			}

			try {
				// The counters are dumped before being incremented, so a report at count N is
				// written on request N+1.
				_dumpObjectCounters();
				_objectRequestCount++;

				values = _fixValues(op, values);
				object[] firstKey = _getFirstKey(values);
				object[] lastKey = _getLastKey(values);

				CacheResult result;

				result = _lookupCached(factory, op, firstKey, lastKey);
				if (result.Resolved) {
					var instance = result.GetSingleObject(op) as VallaraBaseObject;
					if (instance != null) {
						_objectHitCount++;
						VallaraCachePerfMonitor.IncrementObjectLookupHitCount();
						return instance;
					}
				}

				using (new PrinoraLocker(_classMap.DbSyncRoot)) {
					// Re-lookup at resultCache using SafeSection
					result = _lookupCached(factory, op, firstKey, lastKey);
					if (result.Resolved) {
						var instance = result.GetSingleObject(op) as VallaraBaseObject;
						if (instance != null) {
							_objectHitCount++;
							VallaraCachePerfMonitor.IncrementObjectLookupHitCount();
							return instance;
						}
					}

					PrinoraQueryContext query = context.QueryContext
						.SetMainManager(_classMap.Cache.MainManager)
						.SetMainFactory(factory)
						.SetMaxResultCount(1);
					_queryValues(query, firstKey, lastKey, op, disablePredictiveFeature, false, false);

					result = _lookupCached(factory, op, firstKey, lastKey);
					if (result.Resolved) {
						VallaraCachePerfMonitor.IncrementObjectLookupMissCount();
						return (VallaraBaseObject)result.GetSingleObject(op);
					}

					VallaraCachePerfMonitor.IncrementObjectLookupFailedCount();
					return null;
				}      // closing of LockDB()
			} catch (Exception ex) {
				throw new VallaraException(ex, "_lookupObject failed: factory=" + factory.Name + ", op=" + op +
					", values=" + VallaraArray.Format(values));
			}
		}

		/// <summary>
		/// Collection variant of the same three steps: cache, cache again under DbSyncRoot, then
		/// query. An unbounded lookup with no key values is checked against the class map's query
		/// threshold. The final build uses checkBounds false, so the freshly queried range is
		/// accepted as is.
		/// </summary>
		private VallaraCollection _bizlogLookupAndQueryObjects(PrinoraQueryContext queryContext,
			int op, object[] values) {
			if (queryContext.MaxResultCount < 0 && values.Length == 0) {
				_classMap.CheckQueryThreshold();
			}

			_dumpCollectionCounters();
			_collectionRequestCount++;

			values = _fixValues(op, values);
			var firstKey = _getFirstKey(values);
			var lastKey = _getLastKey(values);

			CacheResult result = null;
			result = _lookupCached(queryContext.MainFactory, op, firstKey, lastKey);
			if (result.Resolved) {
				VallaraCollection col = _collectionResult(queryContext.MainFactory, op, result,
					firstKey, lastKey, queryContext.MaxResultCount, true);
				if (col != null) {
					_collectionHitCount++;
					return col;
				}
			}

			// Re-lookup at resultCache using SafeSection
			using (new PrinoraLocker(_classMap.DbSyncRoot, true, true)) {
				result = _lookupCached(queryContext.MainFactory, op, firstKey, lastKey);
				if (result != null && result.Resolved) {
					VallaraCollection col = _collectionResult(queryContext.MainFactory, op, result,
						firstKey, lastKey, queryContext.MaxResultCount, true);
					if (col != null) {
						_collectionHitCount++;
						return col;
					}
				}
				_queryValues(queryContext, firstKey, lastKey, op, false);
				result = _lookupCached(queryContext.MainFactory, op, firstKey, lastKey);
				return _collectionResult(queryContext.MainFactory, op, result,
					firstKey, lastKey, queryContext.MaxResultCount, false);
			}
		}

		/// <summary>
		/// For an abstract declaring class, each concrete subclass's index map is asked, and the
		/// nearest result wins. Less ops keep the largest by index order, Greater ops the smallest,
		/// and other operators keep the first found. Concrete classes are looked up directly.
		/// </summary>
		private VallaraBaseObject _lookupObject(
			int op, object[] values, bool disablePredictiveFeature) {
			VallaraBaseObject.Factory facto = _index.DeclaringClass;
			if (facto.IsAbstract) {
				VallaraBaseObject instance = null;
				VallaraClass[] subClasss = facto.GetAllSubclasses();

				foreach (VallaraBaseObject.Factory facto2 in subClasss) {
					if (facto2.IsAbstract) {
						continue;
					}
					VallaraIndex index = facto2.GetIndexByName(_index.Name);
					// A unique index made by MakeUnique may not exist on the subclass under its
					// own name. The name with the unique suffix removed is then tried.
					if (index == null && _index.IsCreatedByMakeUnique) {
						index = facto2.GetIndexByName(_index.Name.Substring(0, _index.Name.Length - VallaraIndex.SuffixForUniqueIndex.Length));
					}
					VallaraBaseObject lu;
					VallaraIndexMap im = _classMap.Cache.GetClassMap(facto2).GetIndexMap(index);
					using (var ctx = PrinoraContext.FromScope(null)) {
						lu = im._lookupObject(ctx, facto2, op, values, disablePredictiveFeature);
					}

					if (lu == null) {
					} else if (instance == null) {
						instance = lu;
					} else {
						if (op == DB.FactoryLookupOperation.LessOrEqual
							|| op == DB.FactoryLookupOperation.Less) {
							if (_index.CompareObjects(lu, instance) > 0) {
								instance = lu;
							}
						} else if (op == DB.FactoryLookupOperation.GreaterOrEqual
							|| op == DB.FactoryLookupOperation.Greater) {
							if (_index.CompareObjects(lu, instance) < 0) {
								instance = lu;
							}
						}
					}
				}

				return instance;
			}

			using (var context2 = PrinoraContext.FromScope(null)) {
				return _lookupObject(context2, facto, op, values, disablePredictiveFeature);
			}
		}

		/// <summary>
		/// Reads the key values from the context's query. For an abstract class it concatenates
		/// each concrete subclass's result into one collection sorted by the index. Otherwise it
		/// looks up directly, with the scope cleared but the real current scope kept so that
		/// partial-instance pages can register with it.
		/// </summary>
		private VallaraCollection _bizlogLookupObjectsFromCache(PrinoraContext context, int op) {
			object[] values = context.QueryContext.ValuesForIndex;
			VallaraTransactionScope realCurrentScope = VallaraTransactionScope.GetScope(
				_classMap.Cache.MainManager);
			VallaraBaseObject.Factory fact = _index.DeclaringClass;

			if (fact.IsAbstract) {
				var col = _newBuilder(fact, op);
				VallaraClass[] subClasss = fact.GetAllSubclasses();
				foreach (VallaraBaseObject.Factory fact2 in subClasss) {
					if (fact2.IsAbstract) {
						continue;
					}
					VallaraIndex index = fact2.GetIndexByName(_index.Name);
                    if (index == null && _index.IsCreatedByMakeUnique) {
                        index = fact2.GetIndexByName(_index.Name.Substring(0, _index.Name.Length - VallaraIndex.SuffixForUniqueIndex.Length));
                    }
					VallaraIndexMap im = _classMap.Cache.GetClassMap(fact2).GetIndexMap(index);
					using (var context2 = PrinoraContext.FromSourceContext(context)) {
						context2.SetScope(null);
						var qc2 = context2.QueryContext.SetMainFactory(fact2);
						var subCol = im._bizlogLookupAndQueryObjects(qc2, op, values);
						col.AddEnumeration(subCol.GetRawCollectionIterator());
					}
				}

				var extraValue = op == DB.FactoryLookupOperation.First ? values : null;
				col.SetIndexInfo(_originalIndex, col.SortExpressions,
					col.SortBits, extraValue);
				if (_canReturnMarkers) {
					col.MarkerResolver = this;
				}
				return col.Freeze();
			}

			using (var context2 = PrinoraContext.FromSourceContext(context)) {
				context2.SetScope(null).SetRealCurrentScope(realCurrentScope);
				return _bizlogLookupAndQueryObjects(context2.QueryContext, op, values);
			}
		}

		/// <summary>
		/// Page size for marker resolution: RowCount times QueryRatioPageSize percent, kept between
		/// QueryMinPageSize and QueryMaxPageSize. Example: 50000 rows at 2% give 1000, cut to a
		/// maximum of 500 when that is the configured limit.
		/// </summary>
		private int _getQueryPageSize() {
			double ratio = PrinoraCacheConfigContainer.QueryRatioPageSize / 100.0;
			return Math.Min(Math.Max(
				Convert.ToInt32(_classMap.RowCount * ratio),
				PrinoraCacheConfigContainer.QueryMinPageSize),
				PrinoraCacheConfigContainer.QueryMaxPageSize);
		}

		/// <summary>
		/// Returns the instances a marker stands for, with _syncRoot held. For abstract classes it
		/// collects the results of each concrete subclass map under that map's lock. Otherwise it
		/// finds the marker's range and counts how many elements to resolve. It then queries that
		/// many rows from the marker's key, removes markers that no longer match rows, and copies
		/// out the resolved instances.
		/// </summary>
		private VallaraBaseObject[] _syncResolveMarker(PrinoraMarker marker, bool tryToAllResolve) {
			CheckLockIsAcquired();
			if (_classMap.Factory.IsAbstract) {
				int op1 =
					_index.UseAscendingSortOrder ?
					DB.FactoryLookupOperation.GreaterOrEqual :
					DB.FactoryLookupOperation.LessOrEqual;
				var col = VallaraCollection.ForDomain(_classMap.Factory, _index.Expressions,
					_index.UseAscendingSortOrder ? 0 : -1);
				VallaraClass[] subClasss = _classMap.Factory.GetAllSubclasses();

				foreach (VallaraBaseObject.Factory facto2 in subClasss) {
					if (facto2.IsAbstract) {
						continue;
					}
					VallaraIndex index = facto2.GetIndexByName(_index.Name);
					if (index == null && _index.IsCreatedByMakeUnique) {
						index = facto2.GetIndexByName(_index.Name.Substring(0, _index.Name.Length - VallaraIndex.SuffixForUniqueIndex.Length));
					}
					VallaraIndexMap im = _classMap.Cache.GetClassMap(facto2).GetIndexMap(index);
					using (new PrinoraLocker(im._syncRoot)) {
						VallaraBaseObject[] someInstancesInCache =
							im._syncResolveMarker(marker, tryToAllResolve);
						if (someInstancesInCache != null) {
							col.AddEnumeration(someInstancesInCache.GetEnumerator());
						}
					}
				}
				var objectsToRetVal = new VallaraBaseObject[col.Count];
				col.CopyTo(objectsToRetVal);
				return objectsToRetVal;
			} else {
				int maxResultCount = _getQueryPageSize();

				var op = _index.UseAscendingSortOrder ?
					DB.FactoryLookupOperation.GreaterOrEqual : DB.FactoryLookupOperation.LessOrEqual;
				var key = new RefsKey(_index, _classMap.Factory, marker.Values);
				int refIndex = _collectionRefs.LookupSorted(key, _keyComparator);
				object[] values = _fixValues(op, marker.Values);
				object[] firstKey = _getFirstKey(marker.Values);
				object[] lastKey = _getLastKey(marker.Values);

				_applyPatchObjects();

				// The marker's range is not cached: one page is queried from the marker's key,
				// with one row more than the page for the extra-row check, and the lookup is
				// retried.
				if (refIndex < 0) {
					// Query NOW the concerned range
					using (PrinoraContext context = PrinoraContext.FromScope(null)) {
						PrinoraQueryContext query = context.QueryContext
							.SetMainManager(_classMap.Cache.MainManager)
							.SetMainFactory(_classMap.Factory)
							.SetMaxResultCount(maxResultCount + 1);
						_queryValues(query, firstKey, lastKey, op, false, true, false);
					}

					refIndex = _collectionRefs.LookupSorted(key, _keyComparator);
					if (refIndex < 0) {
						//still unlucky
						return null;
					}
				}

				var colRef = (VallaraCollectionReference)_collectionRefs[refIndex];
				int posRootElm;
				using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator()) {
					posRootElm = colRef.InnerCollection.LookupKey(context, marker.Values);
				}
				// The marker is not in its range. A marker of this factory is gone; one from
				// another factory starts at its insertion point, and past the end there is nothing
				// to resolve.
				if (posRootElm < 0) {
					if (marker.Factory == _classMap.Factory) {
						// Unlucky: not here anymore
						return null;
					}
					// Probably a PrinoraColMarker
					posRootElm = -(posRootElm + 1);
					if (posRootElm >= colRef.InnerCollection.Count) return null;
				}
				var fromColRef = colRef;
				var fromRef = refIndex;
				var fromElm = posRootElm;

				int resolvedCount = 0;
				int unresolvedCount = 0;
				int resolvedCountBefore = 0;
				bool keepAncestor = true;
				// True when the element at the marker's position is already an instance. Then only
				// the run of instances up to the next marker is returned, with no query.
				bool foundObjectAt0 = !(colRef.InnerCollection[posRootElm] is PrinoraMarker);

				int n = 0;
				// Walks at most maxResultCount elements (no limit when tryToAllResolve), moving
				// into the next range only when it starts at the current range's high bound and
				// holds elements. resolvedCountBefore counts the leading run of markers, or of
				// instances when foundObjectAt0; unresolvedCount counts the instances seen.
				while (n < maxResultCount || tryToAllResolve) {
					if (fromColRef.InnerCollection[fromElm] is PrinoraMarker) {
						if (foundObjectAt0) {
							break;
						}
						if (keepAncestor) resolvedCountBefore++;
					} else {
						unresolvedCount++;
						keepAncestor = false;
						if (foundObjectAt0) resolvedCountBefore++;
					}
					n++;
					fromElm++;
					if (fromElm >= fromColRef.InnerCollection.Count) {
						// Exhaust this colRef, goto the next one ?

						if (fromRef + 1 < _collectionRefs.Count) {
							var nextColRef = (VallaraCollectionReference)_collectionRefs[fromRef + 1];
							if (_index.CompareKeys(fromColRef.HighBound, nextColRef.LowBound) == 0) {
								// Are they the same Objects Range ?

								if (nextColRef.InnerCollection != null && nextColRef.InnerCollection.Count > 0) {
									fromRef++;
									fromColRef = nextColRef;
									fromElm = 0;
									continue;
								}
							}
						}
						break; // no next colRef
					}
				}

				if (foundObjectAt0) {
					resolvedCount = resolvedCountBefore;
				} else {
					if (tryToAllResolve) {
						resolvedCount = n;
					} else {
						// Share of instances among the walked elements. Below 60%, up to
						// QueryMinPageSize elements are resolved at once; otherwise only the
						// leading marker run. Example: 10 walked with 3 instances gives 30%, so
						// min(10, QueryMinPageSize).
						var percentResolvedMarkers = 100 * unresolvedCount / n;
						if (percentResolvedMarkers < PercentResolvedMarkers) {
							resolvedCount = Math.Min(n, PrinoraCacheConfigContainer.QueryMinPageSize);
						} else {
							resolvedCount = resolvedCountBefore;
						}
					}
					// One row more is asked for, so that the query's extra-row check can tell
					// whether more rows follow.
					resolvedCount++;

					// QueryMore to resolve all
					int obtainedCount;
					using (PrinoraContext context = PrinoraContext.FromScope(null)) {
						PrinoraQueryContext query = context.QueryContext
							.SetMainManager(_classMap.Cache.MainManager)
							.SetMainFactory(_classMap.Factory)
							.SetMaxResultCount(resolvedCount);
						obtainedCount =
							_queryValues(query, firstKey, lastKey, op, false, true, false);
					}

					refIndex = _collectionRefs.LookupSorted(key, _keyComparator);
					VallaraCore.Assert(refIndex >= 0);
					colRef = (VallaraCollectionReference)_collectionRefs[refIndex];
					using (PrinoraContext context2 = PrinoraContext.FromLazyScopeEvaluator()) {
						posRootElm = colRef.InnerCollection.LookupKey(context2, marker.Values);
					}
					if (marker.Factory != _classMap.Factory && posRootElm < 0)
						posRootElm = -(posRootElm + 1);
					VallaraCore.Assert(posRootElm >= 0);
					// The query returned fewer rows than asked for, so markers at the position no
					// longer match rows. If none came back, up to resolvedCount markers are
					// removed and null is returned. Otherwise markers are removed from the
					// position to the end of each range, moving into the following range while a
					// whole tail was markers.
					if (resolvedCount != obtainedCount + 1) {
						// Found resolvedCount resolved => retry
						if (obtainedCount == 0) {
							// Failed : Only markers in the next resolution !!!
							int cnt = Math.Min(resolvedCount, colRef.InnerCollection.Count - posRootElm);
							_removeMarkers(refIndex, posRootElm, posRootElm + cnt - 1);
							return null;
						}
						int count;
						while (true) {
							count = colRef.InnerCollection.Count - posRootElm;
							int removedCount = _removeMarkers(
								refIndex, posRootElm, posRootElm + count - 1);
							if (removedCount != count) {
								break;
							}
							// If _removeMarkers dropped the emptied range, the following range has
							// already shifted into refIndex. Otherwise refIndex is advanced by
							// hand.
							if (colRef.InnerCollection != null) {
								// Found and removed markers extending till other collection refs
								refIndex++;
								if (_index.CompareKeys(colRef.HighBound, ((VallaraCollectionReference)_collectionRefs[refIndex]).LowBound) == 0)
									colRef.HighBound = ((VallaraCollectionReference)_collectionRefs[refIndex]).LowBound;
							}
							posRootElm = 0;
							colRef = (VallaraCollectionReference)_collectionRefs[refIndex];
						}
					}
					resolvedCount = obtainedCount;
				}

				return _collectObjects(refIndex, posRootElm, resolvedCount);
			}
		}

		/// <summary>
		/// Copies countElm raw elements starting at posElm, continuing into the following ranges
		/// until enough are taken or the ranges run out. Example: start 8 in a range of 10 with
		/// countElm 5 takes 2 elements, then 3 from the start of the next range.
		/// </summary>
		private VallaraBaseObject[] _collectObjects(int posColRef, int posElm, int countElm) {
			CheckLockIsAcquired();

			var colRef = (VallaraCollectionReference)_collectionRefs[posColRef];
			var possibleObjects =
				VallaraCollection.ForDomain(_classMap.Factory);
			while (true) {
				int countCopied = countElm - (colRef.InnerCollection.Count - posElm);
				if (countCopied <= 0) {
					possibleObjects.AddEnumeration(
						colRef.InnerCollection.ExtractRange(posElm, countElm)
						.GetRawCollectionIterator());
					break;
				}
				if (posElm == 0) {
					possibleObjects.AddEnumeration(
						colRef.InnerCollection.GetRawCollectionIterator()); 
				} else {
					possibleObjects.AddEnumeration(
						colRef.InnerCollection.ExtractRange(posElm, colRef.InnerCollection.Count - posElm)
						.GetRawCollectionIterator());
					posElm = 0;
				}
				countElm = countCopied;
				posColRef++;

				if (posColRef == _collectionRefs.Count) {
					break; // exhaust to end of cache
				}

				colRef = (VallaraCollectionReference)_collectionRefs[posColRef];
			}
			var codes = new VallaraBaseObject[possibleObjects.Count];
			possibleObjects.CopyTo(codes, true);
			return codes;
		}

		/// <summary>
		/// Takes the DbSyncRoot of each class map in syncList in list order, one per recursion
		/// level, then this map's _syncRoot, and resolves while holding them all.
		/// </summary>
		private VallaraBaseObject[] _resolveMarker(
			PrinoraMarker marker, bool tryToAllResolve,
			VallaraArrayList syncList, int index) {
			if (index < syncList.Count) {
				var cm = (VallaraClassMap)syncList[index];
				using (new PrinoraLocker(cm.DbSyncRoot)) {
					return _resolveMarker(marker, tryToAllResolve, syncList, index + 1);
				}
			}

			using (new PrinoraLocker(_syncRoot)) {
				return _syncResolveMarker(marker, tryToAllResolve);
			}
		}

		/// <summary>
		/// Builds the lock list from this class map followed by the class maps of all subclasses,
		/// added sorted and without duplicates, so their DB locks are taken in a consistent order.
		/// </summary>
		public VallaraBaseObject[] ResolveMarker(Object owner, PrinoraMarker marker,
			bool tryToAllResolve) {
			var cms = new VallaraArrayList();
			cms.Add(_classMap);
			VallaraBaseObject.Factory fact = _index.DeclaringClass;
			VallaraClass[] subClasss = fact.GetAllSubclasses();
			foreach (VallaraBaseObject.Factory fact2 in subClasss) {
				cms.AddSortedIfNew(_classMap.Cache.GetClassMap(fact2));
			}

			return _resolveMarker(marker, tryToAllResolve, cms, 0);
		}

		/// <summary>
		/// Removes consecutive markers from startIndex, at most lastIndex - startIndex + 1 of them,
		/// stopping at the first instance, and returns how many were removed. If removal started at
		/// 0, an emptied range is dropped. Otherwise its low bound moves to the first remaining
		/// element's key, and a previous range that ended at the old low is moved along to keep the
		/// two contiguous.
		/// </summary>
		private int _removeMarkers(int idxColRef, int startIndex, int lastIndex) {
			CheckLockIsAcquired();

			var colRef = (VallaraCollectionReference)_collectionRefs[idxColRef];
			int remainingCount = lastIndex - startIndex + 1;
			int removedCount = 0;

			while (startIndex < colRef.InnerCollection.Count
				&& colRef.InnerCollection[startIndex] is PrinoraMarker
				&& remainingCount > 0) {
				colRef.InnerCollection.RemoveAt(startIndex);
				removedCount++;
				remainingCount--;
			}

			if (removedCount > 0) {
				if (startIndex == 0) {
					if (colRef.InnerCollection.Count == 0) {
						colRef.InnerCollection = null;
						_collectionRefs.Remove(colRef);
					} else {
						using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator()) {
							if (_index.CompareKeys(colRef.LowBound, _lowestValues) != 0) {
								if (colRef.LowBound[colRef.LowBound.Length - 1] != null) {
									// Update bound if not a squatter of prev colRef
									object[] oldLow = colRef.LowBound;
									colRef.LowBound =
										_index.GetObjectKeyValues(context, (VallaraBaseObject)colRef.InnerCollection[0]);
									if (idxColRef > 0) {
										var prevColRef =
											(VallaraCollectionReference)_collectionRefs[idxColRef - 1];
										if (_index.CompareKeys(prevColRef.HighBound, oldLow) == 0) {
											prevColRef.HighBound = colRef.LowBound;
										}
									}
								}
							}
						}
					}
				}
			}

			return removedCount;
		}

		/// <summary>
		/// Public single-object lookup with predictive paging on.
		/// </summary>
		public VallaraBaseObject BizlogLookupObject(
			VallaraBaseObject.PositionEnum position, object[] values) {
			return BizlogLookupObject(position, values, false);
		}

		internal VallaraBaseObject BizlogLookupObject(
			VallaraBaseObject.PositionEnum position, object[] values, bool disablePredictiveFeature) {
			VallaraBaseObject instance;
			instance = _lookupObject(position.Operator, values, disablePredictiveFeature);
			if (instance == null) {
				return null;
			}

			// Historized classes return null when the nearest object is not valid at the cache's
			// history validity time.
			if (instance.GetFactory().BizlogSupportsHistorization) {
				if (!_bizlogObjectMatchesCurrentHistoryTime(instance)) {
					// the instance matches all criteria except the current history time
					return null;
				}
			}

			return instance;
		}

        /// <summary>
        /// Collection lookup from cache or database, then history filtering.
        /// </summary>
        private VallaraCollection _bizlogLookupObjects(
			PrinoraContext context, VallaraBaseObject.PositionEnum position) {
			var rawCollection = _bizlogLookupObjectsFromCache(context,
				position.Operator);
			return _applyHistorizationCriteria(rawCollection);
		}

		/// <summary>
		/// Runs a collection lookup for the given position, key values and maximum count, starting
		/// from the declaring class of the index.
		/// </summary>
		public VallaraCollection BizlogLookupObjects(VallaraBaseObject.PositionEnum position,
			object[] values, int max) {
			using (PrinoraContext context = PrinoraContext.FromMainManager(_classMap.Cache.MainManager)) {
				context.QueryContext.SetMainFactory(Index.DeclaringClass)
					.SetMaxResultCount(max)
					.SetUseDistributedCache(_classMap.Cache.UseDistributedCache)
					.SetValuesForIndex(values);
				return _bizlogLookupObjects(context, position);
			}
		}

		internal VallaraCollection BizlogLookupObjects(VallaraProperty[] propertiesToQuery,
			VallaraBaseObject.PositionEnum position, object[] values, int max) {
			using (PrinoraContext context = PrinoraContext.FromMainManager(_classMap.Cache.MainManager)) {
				context.QueryContext.SetMainFactory(Index.DeclaringClass)
					.SetPropertiesToQuery(propertiesToQuery)
					.SetMaxResultCount(max)
					.SetUseDistributedCache(_classMap.Cache.UseDistributedCache)
					.SetValuesForIndex(values);
				return _bizlogLookupObjects(context, position);
			}
		}

		public VallaraCollection BizlogLookupObjects(object[] values) {
			return BizlogLookupObjects(values, false);
		}

		internal VallaraCollection BizlogLookupObjects(VallaraProperty[] propertiesToQuery, object[] values) {
			return BizlogLookupObjects(propertiesToQuery, values, false);
		}

		internal VallaraCollection BizlogLookupObjects(object[] values, bool bypassHistoryManagement) {
			return BizlogLookupObjects(null, values, bypassHistoryManagement);
		}

        /// <summary>
        /// Reads the whole index order from the context's key values: First for ascending indexes,
        /// LessOrEqual for descending ones. bypassHistoryManagement skips history filtering.
        /// </summary>
        internal VallaraCollection BizlogLookupObjects(PrinoraContext context, bool bypassHistoryManagement) {
            context.QueryContext.SetMainFactory(Index.DeclaringClass);
			context.QueryContext.SetUseDistributedCache(_classMap.Cache.UseDistributedCache);
			VallaraCollection rawCollection = _bizlogLookupObjectsFromCache(context, _index.UseAscendingSortOrder ?
				 DB.FactoryLookupOperation.First : DB.FactoryLookupOperation.LessOrEqual);

			if (bypassHistoryManagement)
				return rawCollection;

			return _applyHistorizationCriteria(rawCollection);
		}

		internal VallaraCollection BizlogLookupObjects(VallaraProperty[] propertiesToQuery, object[] values,
			bool bypassHistoryManagement) {
			using (PrinoraContext context = PrinoraContext.FromMainManager(_classMap.Cache.MainManager)) {
				context.QueryContext.SetMainFactory(Index.DeclaringClass)
					.SetPropertiesToQuery(propertiesToQuery)
					.SetUseDistributedCache(_classMap.Cache.UseDistributedCache)
					.SetValuesForIndex(values);
				return BizlogLookupObjects(context, bypassHistoryManagement);
			}
		}

		/// <summary>
		/// Returns the raw collection when there is no cache, the factory is not historized, or
		/// nothing was found. Otherwise it keeps only instances valid at a single history time read
		/// once.
		/// </summary>
		private VallaraCollection _applyHistorizationCriteria(
			VallaraCollection rawCollection) {
			if (_classMap.Cache == null
				|| !_classMap.Factory.BizlogSupportsHistorization || rawCollection.Count == 0) {
				return rawCollection;
			}

			VallaraCollection resultCollection = rawCollection.MakeEmpty(false);
			var now = _classMap.Cache.HistoryValidityTime;
			foreach (VallaraBaseObject instance in rawCollection) {
				if (_bizlogObjectMatchesHistoryTime(instance, now)) {
					resultCollection.Add(instance);
				}
			}

			return resultCollection;
		}

		private bool _bizlogObjectMatchesCurrentHistoryTime(
			VallaraBaseObject instance) {
			return _bizlogObjectMatchesHistoryTime(instance,
				_classMap.Cache.HistoryValidityTime);
		}

		/// <summary>
		/// Valid means historyTime lies in [HistoryMinTime, HistoryMaxTime) and the object is
		/// defined in history at that time.
		/// </summary>
		private bool _bizlogObjectMatchesHistoryTime(
			VallaraBaseObject instance, VallaraTimestamp historyTime) {
			var bizlogContext = instance.BizlogContext;
			if (historyTime >= bizlogContext.HistoryMinTime
				&& historyTime < bizlogContext.HistoryMaxTime) {
				return bizlogContext.IsDefinedInHistory(_classMap.Cache, historyTime);
			}
			return false;
		}

		/// <summary>
		/// Logs every ObjectLookupDumpRate-th request when the rate is positive. Example: rate 1000
		/// logs at counts 1000, 2000 and so on.
		/// </summary>
		private void _dumpObjectCounters() {
			if (PrinoraCacheConfigContainer.ObjectLookupDumpRate > 0 && _objectRequestCount % PrinoraCacheConfigContainer.ObjectLookupDumpRate == 0 
				&& _objectRequestCount > 0) {
				VallaraLog.Debug("IndexMap Object Counters: factory=" + _index.DeclaringClass.Name 
					+ ", requested=" + _objectRequestCount + ", hit=" + _objectHitCount
					+ ", hitRate=" + VallaraDouble.PercentFormat(100.0 * _objectHitCount / _objectRequestCount));
			}
		}

		/// <summary>
		/// Same reporting for collection lookups, at CollectionLookupDumpRate.
		/// </summary>
		private void _dumpCollectionCounters() {
			if (PrinoraCacheConfigContainer.CollectionLookupDumpRate > 0 && _collectionRequestCount % PrinoraCacheConfigContainer.CollectionLookupDumpRate == 0
				&& _collectionRequestCount > 0) {
				VallaraLog.Debug("IndexMap Collection Counters: factory=" + _index.DeclaringClass.Name
					+ ", requested=" + _collectionRequestCount + ", hit=" + _collectionHitCount
					+ ", hitRate=" + VallaraDouble.PercentFormat(100.0 * _collectionHitCount / _collectionRequestCount));
			}
		}

		/// <summary>
		/// Debug trace of one new range created by a query.
		/// </summary>
		private static void _traceQuery(
			VallaraBaseObject.Factory factory, int op, object[] values, VallaraCollectionReference colRef) {
			VallaraLog.Debug("IndexMap Query: factory=" + factory.Name + ", op=" + op
				+ ", values=" + VallaraArray.Format(values)
				+ ", resultCount=" + colRef.GetCollection(false).Count
				+ ", low=" + VallaraArray.Format(colRef.LowBound)
				+ ", high=" + VallaraArray.Format(colRef.HighBound));
		}

		private static void _traceMerge(VallaraCollectionReference colRef) {
			VallaraLog.Debug("IndexMap Merge: factory=" + colRef.GetCollection(false).ElementDomain.Name
				+ ", resultCount=" + colRef.GetCollection(false).Count
				+ ", low=" + VallaraArray.Format(colRef.LowBound)
				+ ", high=" + VallaraArray.Format(colRef.HighBound));
		}

		/// <summary>
		/// Debug trace when a cached First slice starts above the requested key.
		/// </summary>
		private static void _traceBoundsProblem(
			VallaraBaseObject.Factory factory, object[] lowBound, object[] highBound, 
			int colCount, object[] values) {
			VallaraLog.Debug("IndexMap BOUNDS PROBLEM: factory=" + factory.Name
				+ ", values=" + VallaraArray.Format(values)
				+ ", resultCount=" + colCount
				+ ", low=" + VallaraArray.Format(lowBound)
				+ ", high=" + VallaraArray.Format(highBound));
		}

		/// <summary>
		/// Joins the bound values with "|", writing NULL for nulls. Example: [5, null, "x"] gives
		/// "5|NULL|x".
		/// </summary>
		internal static string BoundToString(object[] bound) {
			var sb = new string[bound.Length];
			for (int i = 0; i < bound.Length; i++) {
				if (bound[i] == null) {
					sb[i] = "NULL";
				} else {
					sb[i] = bound[i].ToString();
				}
			}
			return String.Join("|", sb);
		}

		/// <summary>
		/// Writes one ColRef element with both bounds and one Marker or Object child per element,
		/// giving its 1-based position and key values.
		/// </summary>
		private void _dumpColRef(XmlWriter writer, VallaraCollectionReference colRef) {
			writer.WriteStartElement("ColRef");
			writer.WriteAttributeString("lowBound", BoundToString(colRef.LowBound));
			writer.WriteAttributeString("highBound", BoundToString(colRef.HighBound));
			using (var ctx = PrinoraContext.FromLazyScopeEvaluator()) {
				for (int i = 0; i < colRef.InnerCollection.Count; i++) {
					object row = colRef.InnerCollection[i];
					if (row is PrinoraMarker) {
						var marker = (PrinoraMarker)row;
						writer.WriteStartElement("Marker");
						writer.WriteAttributeString("pos", (i + 1).ToString());
						writer.WriteAttributeString("values", BoundToString(marker.Values));
						writer.WriteEndElement();
					} else {
						var instance = (VallaraBaseObject)row;
						var keys = _index.GetObjectKeyValues(ctx, instance);
						writer.WriteStartElement("Object");
						writer.WriteAttributeString("pos", (i + 1).ToString());
						writer.WriteAttributeString("values", BoundToString(keys));
						writer.WriteEndElement();
					}
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Renders DumpXml into a string, then parses it back into an XmlDocument.
		/// </summary>
		internal XmlDocument GetXmlDebug() {
			var retVal = new XmlDocument();
			using (StringWriter sw = new StringWriter()) {
				using (var xw = XmlWriter.Create(sw)) {
					this.DumpXml(xw);
				}
				retVal.LoadXml(sw.ToString());
			}
			return retVal;
		}

		/// <summary>
		/// Writes every range under _syncRoot, so the dump shows one consistent state.
		/// </summary>
		internal void DumpXml(XmlWriter writer) {
			using (new PrinoraLocker(_syncRoot)) {
				writer.WriteStartElement("IndexMap");
				writer.WriteAttributeString("name", _index.Name);
				writer.WriteAttributeString("props", string.Join(", ", _index.PropertyNames));
				writer.WriteAttributeString("factory", this._classMap.Factory.Name);
				for (int j = 0; j < _collectionRefs.Count; j++) {
					VallaraCollectionReference colRef = (VallaraCollectionReference)_collectionRefs[j];
					_dumpColRef(writer, colRef);
				}
				
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes an indented XML dump to the common Log folder, named by factory, index and local
		/// time. On failure it logs the error and still returns the file name.
		/// </summary>
		internal string DumpToFile() {
			DateTime now = DateTime.Now;
			string fileName = VallaraApplicationData.CommonFolder + "\\Log\\dump." +
				this.ClassMap.Factory.Name + "." + Index.Name + "-" +
				now.ToString("yyyy-MM-dd HH-mm-ss") + ".xml";
			try {
				using (TextWriter tr = new StreamWriter(fileName)) {
					XmlWriterSettings xws = new XmlWriterSettings();
					xws.Indent = true;
					using (var xw = XmlWriter.Create(tr, xws)) {
						DumpXml(xw);
					}
				}

			} catch (Exception exc) {
				VallaraLog.Error(PrinoraLogDomains.DEBUG_PRINORA, "Could not dump index '" +
					this.ClassMap.Factory.Name + "." + Index.Name + "' into file '" + fileName + "', reason = "
					+ VallaraException.GetFullMessage(exc));
				VallaraLog.Exception(exc);
			}
			return fileName;
		}

		/// <summary>
		/// Identifies an instance by its key values for this index, formatted as in BoundToString.
		/// </summary>
		internal string GetIdForInstance(VallaraBaseObject instance) {
			using (var ctx = PrinoraContext.FromLazyScopeEvaluator()) {
				return BoundToString(_index.GetObjectKeyValues(ctx, instance));
			}
		}

		/// <summary>
		/// Adds each cached range that holds the instance itself, or a marker with the same key
		/// values. It stops scanning a range at its first match.
		/// </summary>
		public void FillColRefs(VallaraBaseObject instance, List<VallaraCollectionReference> colRefs) {
			var keys = _index.GetObjectKeyValues(ClassMap.Cache.ContextWithNullScope, instance);
			foreach (VallaraCollectionReference colRef in _collectionRefs) {
				var col = colRef.InnerCollection;
				for (var i = 0; i < col.Count; i++) {
					var obj = col.GetRawValueAt(i);
					if (obj == instance) {
						colRefs.Add(colRef);
						break;
					}
					else
					{
						var marker = obj as PrinoraMarker;
						if (marker != null) {
							if (_index.CompareKeys(keys, marker.Values) == 0) {
								colRefs.Add(colRef);
								break;
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Removes dead ranges in place. The position advances only when nothing was removed, so
        /// the range that shifts into it is checked too.
        /// </summary>
        internal void PurgeDeadReferences() {
			int i = 0;
			int nbRemoved = 0;
			while(i < _collectionRefs.Count) {
				var colRef = (VallaraCollectionReference)_collectionRefs[i];
                if (colRef.IsDead) {
          			_collectionRefs.RemoveAt(i);
                    nbRemoved++;
				} else {
                    i++;
                }
			}
		}

		public VallaraClassMap ClassMap {
			get {
				return _classMap;
			}
		}

		internal VallaraIndex Index {
			get {
				return _index;
			}
		}

		internal VallaraIndex OriginalIndex {
			get {
				return _originalIndex;
			}
		}

		internal void ResetStats() {
		}

		/// <summary>
		/// Checks only when VerifySynchronization is on, and throws if _syncRoot is not held.
		/// </summary>
		internal void CheckLockIsAcquired() {
			if (!PrinoraCacheConfigContainer.VerifySynchronization) return;
			if (!_syncRoot.IsAcquired)
				throw new VallaraException(
					"Locking strategy violation : lock " + _syncRoot.Name
					+ " should be acquired !!!");
		}

		/// <summary>
		/// Checks only when VerifySynchronization is on, and throws if _syncRoot is held.
		/// </summary>
		internal void CheckLockIsNotAcquired() {
			if (!PrinoraCacheConfigContainer.VerifySynchronization) return;
			if (_syncRoot.IsAcquired)
				throw new VallaraException(
					"Locking strategy violation : lock " + _syncRoot.Name
					+ " should **NOT** be acquired !!!");
		}

		/// <summary>
		/// Checks that the cache lock is not held before handing out this map's lock;
		/// ApplyVersionInfos locks through this getter.
		/// </summary>
		internal VallaraLock SyncRoot {
			get {
				ClassMap.Cache.CheckLockIsNotAcquired();
				return _syncRoot;
			}
		}
	}
}
