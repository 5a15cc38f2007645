using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
  /// <summary>
  /// This class is used as a place-holder for domains of factories in XmlMeta.
  /// After the meta-loading, the thunk is replaced by the domain it points to.
  /// </summary>
  [Serializable]
  public sealed class VallaraDomainThunk : VallaraDomain
  {
    private readonly VallaraBaseWorld _world;
    private readonly string _name;
    
    public VallaraDomainThunk(string name) : this(null, name)
    {
    }

    public VallaraDomainThunk(VallaraBaseWorld world, string name)
      : base(VallaraTypeCode.None, typeof(VallaraDomainThunk), typeof(VallaraDomainThunk).FullName + "/" + name, true)
    {
      _world = world;
      _name = name;
    }

    public override bool IsRegistrable()
    {
      return false;
    }

    /// <summary>
    /// With no world, the name is resolved through the global domain registry.
    /// </summary>
    public override VallaraDomain ResolveThunk()
    {
      if (_world == null)
        return VallaraDomain.Lookup(_name); 
      return _world.FindDomain(_name);
    }

    private static VallaraException _invalidThunkCall()
    {
      return new VallaraException("invalid thunk call");
    }

    /// <summary>
    /// A thunk has no SQL or value behaviour; every such call throws until the thunk is resolved.
    /// </summary>
    public override string GetSqlTypeString(PrinoraSqlDialect dialect)
    {
      throw _invalidThunkCall();
    }

    #region sql operations

    public override Object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
    {
      throw _invalidThunkCall();
    }

    #endregion sql operations


    #region value operations

    public override object ParseValue(string val)
    {
      throw _invalidThunkCall();
    }

    public override int CompareValues(object val1, object val2)
    {
      throw _invalidThunkCall();
    }

    public override object ConvertValue(object val)
    {
      throw _invalidThunkCall();
    }

    #endregion value operations
  }
}
