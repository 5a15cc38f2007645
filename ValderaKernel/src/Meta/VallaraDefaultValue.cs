/*
 * Pairs a property with a default value parsed by that property's domain, and reads and writes
 * lists of such pairs as text. The text shape is Factory.prop="value" with each entry followed by
 * ';'. Parse reads one entry from a shared position; ParseList loops it over the whole string and
 * FormatList writes ToString forms joined by ';'.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
  public sealed class VallaraDefaultValue : VallaraObject
  {
    private VallaraProperty _prop;
    private object _value;

    public VallaraDefaultValue(VallaraProperty prop, object val)
    {
      _prop = prop;
      _value = val;
    }

    public VallaraDefaultValue(VallaraBaseWorld world, string className, string propName, string valueStr)
    {
      VallaraBaseObject.Factory factory = world.FindFactory(className);
      _prop = factory.FindPropertyByName(propName);
      _value = _prop.Domain.ParseValue(valueStr);
    }

    public VallaraProperty Property
    {
      get { return _prop; }
    }

    public object Value
    {
      get { return _value; }
    }

    public override string ToString()
    {
      return _prop.FullName + "=\"" + _value + "\"";
    }

    public static VallaraDefaultValue Parse(VallaraBaseWorld world, string s, VallaraParsePosition pos)
    {
      int index = pos.Index;
      if (index == s.Length)
        return null;

      int dotIndex = s.IndexOf('.', index);
      // Parse assumes the exact layout: the character after '=' is the opening quote, and the
      // value ends at the next quote, so a value cannot itself contain a double quote.
      int eqIndex = s.IndexOf('=', dotIndex + 1);
      int quotIndex = s.IndexOf('\"', eqIndex + 2);

      // Example: for Order.status="open"; from index 0, the dot is at 5, '=' at 12 and the closing
      // quote at 18. That yields "Order", "status" and "open", and pos moves to 20, past the ';'.
      string factoryName = s.Substring(index, dotIndex - index);
      string propName = s.Substring(dotIndex + 1, eqIndex - (dotIndex + 1));
      string value = s.Substring(eqIndex + 2, quotIndex - (eqIndex + 2));
      // The position moves on before the lookups, so an entry that returns null below is still
      // consumed.
      pos.Index = quotIndex + 2;

      VallaraBaseObject.Factory factory = world.LookupFactory(factoryName);
      if (factory == null)
        return null;

      VallaraProperty prop = factory.GetPropertyByName(propName);
      if (prop == null)
        return null;

      object val = prop.Domain.ParseValue(value);
      return new VallaraDefaultValue(prop, val);
    }

    public static string FormatList(VallaraDefaultValue[] defVals)
    {
      string s = "";
      for (int i = 0; i < defVals.Length; ++i)
      {
        s += defVals[i] + ";";
      }
      return s;
    }

    public static VallaraDefaultValue[] ParseList(VallaraBaseWorld world, string s)
    {
      VallaraArrayList l = new VallaraArrayList();
      VallaraParsePosition pos = new VallaraParsePosition(0);
      VallaraDefaultValue defVal;
      // An entry whose class or property is unknown is skipped, and parsing goes on with the
      // next entry.
      while (pos.Index < s.Length)
      {
        defVal = Parse(world, s, pos);
        if (defVal != null)
          l.Add(defVal);
      }
      VallaraDefaultValue[] result = new VallaraDefaultValue[l.Count];
      l.CopyTo(result);
      return result;
    }
  }
}
