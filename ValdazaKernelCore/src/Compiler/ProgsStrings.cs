/*
 * Central string constants for prog resources: the tag prefixes for prog and page resources, the
 * prog resource type name, and the attribute names used by prog elements.
 */
namespace Valdaza.Kernel.Core.Compiler
{
  /* ---------------------------------------------------------------------------- */
  public sealed class ProgsStrings
  {
    /// <summary>
    /// These are static but not readonly or const, so any code can reassign them at run time, and
    /// every later reader sees the new value.
    /// </summary>
    public static string PROG_RESOURCE_PREFIX = "valdaza-prog:";
    public static string PAGE_RESOURCE_PREFIX = "valdaza-page:";
    public static string RESOURCE_TYPE_PROG = "prog";

    public static string ATTR_CONDITION = "condition";
    public static string ATTR_COLLECTION = "collection";
    public static string ATTR_DATASOURCE_TYPE = "datasourcetype";

    public static string ATTR_EVENT = "event";
    public static string ATTR_EXPRESSION = "expression";
    public static string ATTR_EXCEPTION = "exception";

    public static string ATTR_FIRSTINDEX = "firstIndex";
    public static string ATTR_LASTINDEX = "lastIndex";
    public static string ATTR_ID = "id";
    public static string ATTR_NAME = "name";
    public static string ATTR_READONLY = "readonly";
    public static string ATTR_RETURNTYPE = "returnType";
    public static string ATTR_RESOURCE = "resource";
    public static string ATTR_SCOPE = "scope";
    public static string ATTR_TARGET = "target";
    public static string ATTR_THIS = "this";
    public static string ATTR_TYPE = "type";
    public static string ATTR_VALUE = "value";
    public static string ATTR_VARIABLE = "variable";
  }
}
