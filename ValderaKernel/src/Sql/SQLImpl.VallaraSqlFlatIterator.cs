/*
 * Two forward-only iterators over a SQL result set: one builds one object per row through the
 * factory, the other reads only the first row and yields the factory's FlatCount instances from
 * it, each told its position. Both close the result set when rows run out, and Dispose releases
 * any still open.
 */
using System;
using System.Data.SqlClient;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql {
  public sealed class VallaraSqlFlatIterator : VallaraIterator, IDisposable {
    VallaraCache          _cache;
    PrinoraSqlDialect     _dialect;
    VallaraBaseObject.Factory    _factory;
    VallaraSqlResultSet   _rs;
    internal VallaraSqlFlatIterator(PrinoraSqlDialect dialect, VallaraCache cache, VallaraBaseObject.Factory factory, VallaraSqlResultSet rs){
      _dialect = dialect;
      _cache = cache;
      _factory = factory;
      _rs = rs;}
    public VallaraSqlResultSet Rs {get{return _rs;}}
    /// <summary>
    /// Counts MoveNext calls; it is also the position passed to CreateNewFlatInstance.
    /// </summary>
    int _flatI = 0;
    /// <summary>
    /// Only the first call reads a row; later calls stay on it. With FlatCount 3 and a row present,
    /// calls one to three return true and call four returns false.
    /// </summary>
    public override bool MoveNext() {
      _flatI++;
      if (_flatI == 1) {
        bool ret =_rs.MoveNext();
        if (ret == false) {
          _rs.Close(); _rs = null;
        }
        return ret;
      }
      return _flatI <= _factory.FlatCount;
    }
    public override object Current {get {return _factory.CreateNewFlatInstance(_cache,_dialect,_rs,_flatI);}}
    public override void Reset() {throw new VallaraException("Reset not supported on SQL readers");}
    /// <summary>
    /// Needed when iteration stops before the reader reports no more rows.
    /// </summary>
    public void Dispose() {
      if (_rs != null) {
        _rs.Dispose(); _rs = null;}}
  }

  public sealed class VallaraSqlIterator : VallaraIterator, IDisposable {
    VallaraCache          _cache;
    PrinoraSqlDialect     _dialect;
    VallaraBaseObject.Factory    _factory;
    VallaraSqlResultSet   _rs;
    internal VallaraSqlIterator(PrinoraSqlDialect dialect, VallaraCache cache, VallaraBaseObject.Factory factory, VallaraSqlResultSet rs){
      _dialect = dialect;
      _cache = cache;
      _factory = factory;
      _rs = rs;}
    public VallaraSqlResultSet Rs {get{return _rs;}}
    /// <summary>
    /// Each call moves to the next row; the result set is closed as soon as none remain.
    /// </summary>
    public override bool MoveNext() {
      bool ret =_rs.MoveNext();
      if (ret == false) {
        _rs.Close(); _rs = null;}
      return ret;
    }
    public override object Current {get {return _factory.NewInstance(_cache,_dialect,_rs);}}
    public override void Reset() {throw new VallaraException("Reset not supported on SQL readers");}
    public void Dispose() {
      if (_rs != null) {
        _rs.Dispose(); _rs = null;}}
  }
}
