/*
 * A placeholder domain that reports no SQL type and yields null for every read, parsed or
 * converted value; VallaraInvalidExpression uses one shared instance for both its Domain and its
 * ThisDomain.
 */
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Expressions {
  public class VallaraInvalidDomain : VallaraDomain {

    public VallaraInvalidDomain () : base (1, typeof(VallaraInvalidDomain),  typeof(VallaraInvalidDomain).FullName, true) {
    }
    
    public override string GetSqlTypeString(PrinoraSqlDialect dialect) {
      return null;
    }
    
    public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex) {			
      return null;
    }
    
    public override object ParseValue (string val) {
      return null;
    }
    
    /// <summary>
    /// Always 0, so any two values compare as equal in this domain.
    /// </summary>
    public override int CompareValues (object val1, object val2) {
      return 0;
    }
    
    public override object ConvertValue(object val) {
      return null;
    }
  }
}
