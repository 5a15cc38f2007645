using System.Timers;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// An VallaraCustomizableProvider ensures a cache variant management avoiding to do several times the same calculation of the best fit variant.
	/// The key is the Key property of the VallaraCustomizable (what is the unique key of the tree (a config file))
	/// </summary>
	public class VallaraCustomizableProvider
	{
		private VallaraCustomizableManager _cm = null;
		private VallaraHashtable _variantCache = null;

		public VallaraCustomizableProvider()
		{
			_cm = VallaraCustomizableManager.Instance;
			_variantCache = new VallaraHashtable();
		}

		public void Invalidate()
		{
			lock(_variantCache.SyncRoot)
				_variantCache.Clear();

		}

		public void Clean()
		{
			lock(_variantCache.SyncRoot)
				_variantCache.Clear();
		}

		/// <summary>
		/// If no specific selectorParam is needed, use VallaraCustomizable.GetCurrentVariant provided method instead, selectorParam=null.
		/// If no specific VallaraCustomizableSelector needed, in VallaraCustomizable config's definition, always the first variant will be returned.
		/// </summary>
		/// <param name="selector">GetProperties is a function that gives, for each property(the property in question is obtain internally), its current value.
		/// You can let your client implement a version of this function returning for example the app.config or runtime properties.
		/// For the provider, you must offer a class that standards for this, offering a function with the same signature as the client.
		/// So the provider can call the client's function to get back its customized instance.
		/// </param>
		/// <param name="firstVariante">The main object without any specific criterias.</param>
		/// <param name="selectorParam">selectorParam is a anyobject that it can modulate its selector according its value.
		/// </param>
		/// <returns></returns>
		public object GetCurrentVariant(VallaraCustomizableSelector selector, VallaraCustomizable firstVariante, object selectorParam)
		{
			// With no selector the first variant is returned and nothing is cached.
			if (selector == null) return firstVariante;
			if (firstVariante == null) return null;

			string key = firstVariante.Key;
			object currVariant = null;
			lock(_variantCache.SyncRoot)
			{
				// The cache is keyed by Key alone, so one result is stored per tree whatever
				// selector or selectorParam is passed later.
				currVariant = _variantCache[key];
				// A null result is never served from the cache, so it is recomputed on each call.
				if (currVariant != null) return currVariant;
				// Computed while holding the lock, so concurrent callers for the same key see one
				// computation and one stored result.
				currVariant = _cm.GetCurrentVariant(selector, firstVariante, selectorParam);
				_variantCache[key] = currVariant;
				return currVariant;
			}
		}
	}
}
