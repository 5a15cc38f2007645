/*
 * Caches linked nodes by site name and then by key, with each key's variants chained in a
 * SiteEntry in the order they were added. AddObject creates the site table and entry on demand,
 * RemoveObject unlinks a node and drops an entry once its chain is empty, and GetObject gives the
 * chain head. Enumerators copy the nodes into a list when they are created, so they do not see
 * later changes; the thread-safe overloads hold the shared lock only while that copy is made.
 */
using System.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tools.Cache
{
	/// <summary>
	/// The variants cached under one key for one site: a list chained through NextNode,
	/// in the order they were added.
	/// </summary>
	public class SiteEntry
	{
		public VallaraLinkedNode firstNode;

		/// <summary>
		/// A node already in the chain is left where it is, so adding it twice keeps one copy.
		/// </summary>
		internal void Add(VallaraLinkedNode node)
		{
			VallaraLinkedNode last = null;
			for (VallaraLinkedNode n = firstNode; n != null; n = n.NextNode)
			{
				if (n == node)
					return;
				last = n;
			}
			// Clears the node's old link so the appended node ends the chain and cannot drag other
			// nodes along with it.
			node.SetNextNode(null);
			if (last == null)
				firstNode = node;
			else
				last.SetNextNode(node);
		}

		internal void Remove(VallaraLinkedNode node)
		{
			if (firstNode == node)
			{
				firstNode = node.NextNode;
				node.SetNextNode(null);
				return;
			}
			// When the node is not in the chain, the loop finds no predecessor and nothing
			// changes.
			for (VallaraLinkedNode prev = firstNode; prev != null; prev = prev.NextNode)
			{
				if (prev.NextNode == node)
				{
					prev.SetNextNode(node.NextNode);
					node.SetNextNode(null);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Walks the cached objects, every variant included.
	/// </summary>
	public class EntryEnumerator : IEnumerator
	{
		private readonly ArrayList _items;
		private int _index = -1;

		internal EntryEnumerator(ArrayList items)
		{
			_items = items;
		}

		public object Current { get { return _items[_index]; } }

		public bool MoveNext()
		{
			// Holds the index at Count, so further calls after the end keep returning false.
			if (_index >= _items.Count)
				return false;
			_index++;
			return _index < _items.Count;
		}

		public void Reset()
		{
			_index = -1;
		}
	}

	/// <summary>
	/// Cache of objects by key and site name. Objects added under the same key and site are
	/// chained as variants; GetObject returns the first one. Callers hold the lock given to the
	/// constructor while they change the cache; thread-safe enumerators take it themselves.
	/// </summary>
	public class SiteHash
	{
		private readonly object _lock;
		private readonly Hashtable _sites = new Hashtable();

		public SiteHash(object syncLock)
		{
			// When the caller gives no lock, the cache uses a private object that only the
			// thread-safe enumerators take.
			_lock = syncLock ?? new object();
		}

		private Hashtable _site(string siteName, bool create)
		{
			// A null site name and "" share one site table.
			string name = siteName ?? "";
			Hashtable entries = (Hashtable)_sites[name];
			// Lookups pass create as false so they never add empty site tables.
			if (entries == null && create)
			{
				entries = new Hashtable();
				_sites[name] = entries;
			}
			return entries;
		}

		public SiteEntry GetSiteEntry(string key, string siteName)
		{
			Hashtable entries = _site(siteName, false);
			return entries == null ? null : (SiteEntry)entries[key];
		}

		public object GetObject(string key, string siteName)
		{
			SiteEntry entry = GetSiteEntry(key, siteName);
			return entry == null ? null : entry.firstNode;
		}

		public void AddObject(string key, string siteName, VallaraLinkedNode obj)
		{
			Hashtable entries = _site(siteName, true);
			SiteEntry entry = (SiteEntry)entries[key];
			if (entry == null)
			{
				entry = new SiteEntry();
				entries[key] = entry;
			}
			entry.Add(obj);
		}

		public void RemoveObject(string key, string siteName, VallaraLinkedNode obj)
		{
			Hashtable entries = _site(siteName, false);
			if (entries == null)
				return;
			SiteEntry entry = (SiteEntry)entries[key];
			if (entry == null)
				return;
			entry.Remove(obj);
			// Removing the entry once its chain is empty makes GetObject return null again; the
			// site table itself stays.
			if (entry.firstNode == null)
				entries.Remove(key);
		}

		public void Clear()
		{
			_sites.Clear();
		}

		private static void _collect(Hashtable entries, ArrayList items)
		{
			if (entries == null)
				return;
			foreach (SiteEntry entry in entries.Values)
				for (VallaraLinkedNode node = entry.firstNode; node != null; node = node.NextNode)
					items.Add(node);
		}

		private EntryEnumerator _enumerator(string siteName, bool allSites)
		{
			// Copying into a new list keeps the enumeration valid even when the cache changes
			// afterwards.
			ArrayList items = new ArrayList();
			if (allSites)
			{
				foreach (Hashtable entries in _sites.Values)
					_collect(entries, items);
			}
			else
				_collect(_site(siteName, false), items);
			return new EntryEnumerator(items);
		}

		/// <summary>All objects of all sites.</summary>
		public EntryEnumerator EntryEnumerator
		{
			get { return _enumerator(null, true); }
		}

		public EntryEnumerator GetEntryEnumerator(bool threadSafe)
		{
			if (!threadSafe)
				return _enumerator(null, true);
			lock (_lock)
				return _enumerator(null, true);
		}

		public EntryEnumerator GetEntryEnumerator(string siteName)
		{
			return _enumerator(siteName, false);
		}

		public EntryEnumerator GetEntryEnumerator(string siteName, bool threadSafe)
		{
			if (!threadSafe)
				return _enumerator(siteName, false);
			lock (_lock)
				return _enumerator(siteName, false);
		}
	}
}
