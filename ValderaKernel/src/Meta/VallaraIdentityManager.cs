/*
 * Answers identity questions about an interface against one cache. Each interface is mapped to a
 * factory through its remote name, and objects are looked up by parsed key inside a lazily scoped
 * context. Counts and builders come from the cache's main manager. The nested iterator walks
 * identities in one of three modes. It can scan a whole index in chunks, go through a given
 * collection, or read one bounded window from a start key with an optional filter.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
  public sealed class VallaraIdentityManager : IVallaraIdentityManager
  {
    private readonly VallaraCache _cache;

    internal VallaraIdentityManager(VallaraCache cache)
    {
      _cache = cache;
    }

    private VallaraBaseObject.Factory _findFactory(VallaraInterface interf)
    {
      return (VallaraBaseObject.Factory)_cache.World.FindDomainByRemoteName(interf.Name);
    }

    public string GetIdentityDescription(VallaraInterface interf, string key)
    {
      // FindIdentity throws when no object has this key, so the description is never read from
      // null.
      VallaraTransactable bizlogObj = FindIdentity(interf, key);
      return bizlogObj.FriendlyName;
    }

    public IVallaraIdentityEnumerator GetIdentityEnumerator(VallaraInterface interf)
    {
      VallaraBaseObject.Factory fact = _findFactory(interf);
      return new BizlogIterator(_cache, fact.PrimaryKey);
    }

    public IVallaraIdentityEnumerator GetIdentityEnumerator(VallaraInterface interf, string suchThat, string sortedBy, string distinctOn, bool interactive)
    {
      VallaraCollection coln = _cache.QueryInterface(interf.Name, suchThat, sortedBy, distinctOn, interactive);
      return new BizlogIterator(_cache, coln);
    }

    public IVallaraIdentityEnumerator GetIdentityEnumerator(VallaraInterface interf, string startKey, int max, string filter)
    {
      VallaraBaseObject.Factory fact = _findFactory(interf);
      VallaraExpression filterExpr = string.IsNullOrEmpty(filter) ? null : interf.ParsePredicate(filter);
      // Without a start key the window starts from a key of all nulls the length of the primary
      // key.
      object[] startVals = startKey == null ?
        new object[fact.PrimaryKey.Properties.Length] :
        interf.ParseIdentity(startKey);

      return new BizlogIterator(_cache, fact.PrimaryKey, startVals, max, filterExpr);
    }

    public bool IdentityExists(VallaraInterface interf, string key)
    {
      using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator())
      {
        VallaraBaseObject.Factory mainFact = _findFactory(interf);
        object[] kvs = interf.ParseIdentity(key);
        return _cache.BizlogLookupObject(ctx, mainFact, kvs) != null;
      }
    }

    public VallaraTransactable GetIdentity(VallaraInterface interf, string key)
    {
      using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator())
      {
        VallaraBaseObject.Factory mainFact = _findFactory(interf);
        object[] kvs = interf.ParseIdentity(key);
        return _cache.BizlogLookupObject(ctx, mainFact, kvs);
      }
    }

    public VallaraTransactable FindIdentity(VallaraInterface interf, string key)
    {
      VallaraTransactable result = GetIdentity(interf, key);
      if (result == null)
        throw new VallaraException("identity not found: " + interf.Name + "/" + key);
      return result;
    }

    public int GetIdentityCount(VallaraInterface interf)
    {
      VallaraBaseObject.Factory mainFact = _findFactory(interf);
      // Counts every row of the factory, without any filter.
      return _cache.MainManager.GetRowCount(mainFact);
    }

    public VallaraObjectBuilder CreateBuilder(VallaraInterface interf, VallaraTransactable obj)
    {
      return interf.CreateBuilder(_cache.MainManager, obj);
    }

    public VallaraObjectBuilder CreateBuilder()
    {
      return new VallaraObjectBuilder(_cache.MainManager);
    }

    public VallaraBaseWorld Model
    {
      get { return _cache.World; }
    }

    public VallaraMainManager VallaraMainManager
    {
      get { return _cache.RootObject; }
    }

    public class BizlogIterator : IVallaraIdentityEnumerator
    {
      private readonly VallaraCache _cache;
      private readonly VallaraIndex _index;
      private System.Collections.IEnumerator _window;
      /// <summary>
      /// True only for the whole-index mode; the other modes stop when their single window runs
      /// out.
      /// </summary>
      private readonly bool _scanAll;
      private readonly VallaraExpression _filter;
      private PrinoraQueryContext _queryContext = new PrinoraQueryContext();

      public BizlogIterator(VallaraCache cache, VallaraIndex index)
      {
        _cache = cache;
        _index = index;
        _scanAll = true;
      }

      public BizlogIterator(VallaraCache cache, VallaraCollection coln)
      {
        _cache = cache;
        _window = coln.GetEnumerator();
      }

      public BizlogIterator(VallaraCache cache, VallaraIndex index, object[] startValues, int max, VallaraExpression filter)
      {
        _cache = cache;
        _index = index;
        _window = _cache.BizlogLookupObjects(_index, VallaraBaseObject.PositionEnum.GreaterOrEqual, startValues, max).GetEnumerator();
        _scanAll = false;
        _filter = filter;
      }

      public bool MoveNext()
      {
        while (_moveNext())
        {
          // The filter is set only by the windowed constructor; objects for which it is false are
          // skipped and the next one is tried.
          if (_filter == null || (bool)_filter.GetValue(_queryContext.Context, Current))
            return true;
        }
        return false;
      }

      private bool _moveNext()
      {
        VallaraBaseObject bizlogObj = null;
        if (_window != null)
        {
          // The current object is kept before advancing because, when the window runs out, its key
          // values are the starting point for the next chunk.
          bizlogObj = (VallaraBaseObject)_window.Current;
          if (_window.MoveNext())
            return true;
        }

        if (!_scanAll)
          return false;
        object[] startValues;
        // The first chunk starts from an all-null key; later chunks start strictly after the last
        // object seen.
        if (bizlogObj == null)
          startValues = new object[_index.Properties.Length];
        else
        {
          using (PrinoraContext ctx = PrinoraContext.FromLazyScopeEvaluator())
          {
            startValues = _index.GetObjectKeyValues(ctx, bizlogObj);
          }
        }
        _window = _cache.BizlogLookupObjects(_index, VallaraBaseObject.PositionEnum.GreaterThan, startValues, PrinoraCacheConfigContainer.QueryChunkSize).GetEnumerator();
        // An empty chunk ends the scan.
        return _window.MoveNext();
      }

      public object Current
      {
        get { return _window.Current; }
      }

      public string CurrentValue
      {
        get { return ((VallaraBaseObject)_window.Current).IdentityValue; }
      }

      public string CurrentDescription
      {
        get { return ((VallaraBaseObject)_window.Current).FriendlyName; }
      }

      public void Reset()
      {
        // In the whole-index mode the next MoveNext starts again from the first chunk; in the
        // other modes it returns false.
        _window = null;
      }
    }
  }
}
