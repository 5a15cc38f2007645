/*
 * Base for quantities held as a decimal plus a unit, where each unit's Factor maps values onto a
 * common scale. Arithmetic first converts the other operand into this value's unit, then builds
 * the result through this value's factory, keeping its unit and format precision. Ordering uses
 * the normalized value (value times Factor), while Equals requires the same decimal, the same unit
 * instance and the same runtime type. The nested factory lists the units, finds them by symbol
 * ignoring case, and parses a number followed by a unit symbol.
 */
namespace Valdera.Kernel.Quantities
{
using System;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

[Serializable]
public abstract class VallaraPhysicalValue : VallaraBaseObject, IComparable
{
  private VallaraUnit _unit;
  private decimal _decimalValue;
  private int _formatPrecision;

  protected internal VallaraPhysicalValue(VallaraBaseObject.Factory factory, VallaraUnit unit, decimal val, int formatPrecision)
  : base(factory)
  {
                _unit = unit;
                _decimalValue = val;
    _formatPrecision = formatPrecision;
  }


  /// <summary>
  /// This constructor leaves the unit null. NormalizedValue, CompareTo, UnitSymbol and GetHashCode
  /// dereference the unit and throw NullReferenceException until Unit is set.
  /// </summary>
  protected internal VallaraPhysicalValue(VallaraBaseObject.Factory factory)
  : base(factory)
  {
  }

  protected internal VallaraPhysicalValue(VallaraBaseObject.Factory factory, VallaraUnit unit, decimal val)
  : base(factory)
  {
                _unit = unit;
                _decimalValue = val;
    _formatPrecision = -6;
        }

  protected internal VallaraPhysicalValue(VallaraBaseObject.Factory factory, VallaraUnit unit, double val)
  : base(factory)
  {
                _unit = unit;
                // new decimal(double) keeps about 15 significant digits and throws
                // OverflowException for NaN, infinities or out-of-range values. The DoubleValue
                // setter behaves the same way.
                _decimalValue = new decimal(val);
      _formatPrecision = -6;
        }
        
   protected internal VallaraPhysicalValue(VallaraBaseObject.Factory factory, VallaraPhysicalValue physicalValue)
   : base(factory)
  {
                _unit = physicalValue.Unit;
                _decimalValue = physicalValue.DecimalValue;
       _formatPrecision = physicalValue.FormatPrecision;
  }

  //-------------------------------------------------------------
  // PROPERTIES
  //-------------------------------------------------------------

  public VallaraUnit Unit
  { get { return _unit; }
        set { _unit = value; } }

      public decimal DecimalValue
  { get { return _decimalValue; }
        set { _decimalValue = value; } }

  public double DoubleValue
  { get { return decimal.ToDouble(_decimalValue) ; }
        set { _decimalValue =  new decimal(value); } }

  public int FormatPrecision
  { get { return _formatPrecision; }
        set { _formatPrecision = value; } }

  //-------------------------------------------------------------
  // SPECIAL FUNCTIONS
  //-------------------------------------------------------------

  public static bool IsZeroOrNull(VallaraPhysicalValue val)
  { return (val==null || val.DecimalValue==0); }
 
  /// <summary>
  /// Every derived value goes through this method, so the factory must be a
  /// VallaraPhysicalValueFactory, or the cast throws InvalidCastException.
  /// </summary>
  private VallaraPhysicalValue _make(VallaraUnit unit, decimal val, int formatPrecision)
  { return ((VallaraPhysicalValueFactory)GetFactory()).Make(unit,val,formatPrecision) ; }

  /// <summary>
  /// Only the stored value changes, and the unit and format precision carry over. After rounding to
  /// 2 places, ToString still uses the old display precision.
  /// </summary>
  public VallaraPhysicalValue TruncatedAt(int prec)
  { return _make(_unit, VallaraDecimal.Truncate(_decimalValue,prec), _formatPrecision); }

  public VallaraPhysicalValue RoundedAt(int prec)
  { return _make(_unit, VallaraDecimal.Round(_decimalValue,prec), _formatPrecision); }


  //-------------------------------------------------------------
  // ARITHMETIC
  //-------------------------------------------------------------

  protected internal VallaraPhysicalValue GenericConvertedTo(VallaraUnit unit)
  {
    if (unit==_unit) { return this; }

    // Units are matched by reference, and a match returns this same instance. Otherwise the value
    // is scaled through the common base: 2 in a Factor 1000 unit becomes 2*1000/1 = 2000 in a
    // Factor 1 unit. A target Factor of 0 throws DivideByZeroException.
    return _make(unit, _decimalValue*_unit.Factor/unit.Factor,
                                           _formatPrecision);
  }

  protected internal VallaraPhysicalValue GenericAdd(VallaraPhysicalValue pv)
  {
    // The result is in this value's unit: 1 (Factor 1000) plus 500 (Factor 1) converts the 500 to
    // 0.5 and yields 1.5.
    pv=pv.GenericConvertedTo( _unit);

    return _make(_unit, _decimalValue + pv._decimalValue,_formatPrecision); 
  }

  protected internal VallaraPhysicalValue GenericSubtract(VallaraPhysicalValue pv)
  {
    pv=pv.GenericConvertedTo( _unit);

    return _make(_unit, _decimalValue - pv._decimalValue,_formatPrecision); 
  }

  protected internal VallaraPhysicalValue GenericMultipliedBy(decimal factor)
  { return _make(_unit, _decimalValue * factor, _formatPrecision); }

  protected internal VallaraPhysicalValue GenericDividedBy(decimal div)
  { return _make(_unit, _decimalValue / div, _formatPrecision); }

  public VallaraPhysicalValue MultipliedBy(double factor)
  { return GenericMultipliedBy(new decimal(factor)); }

  public VallaraPhysicalValue DividedBy(double div)
  { return GenericDividedBy(new decimal(div)); }

  public decimal NormalizedValue
  { get { return _decimalValue*_unit.Factor; } }

  //-------------------------------------------------------------
  // COMPARISONS
  //-------------------------------------------------------------

  public sealed override int CompareTo(object obj)
  { VallaraPhysicalValue pv=(VallaraPhysicalValue)obj;

    // The comparison works across units: 1 in Factor 1000 and 1000 in Factor 1 give 0 here, yet
    // Equals returns false. A null argument throws NullReferenceException, and a
    // non-physical-value argument throws InvalidCastException.
    return NormalizedValue.CompareTo( pv.NormalizedValue );
  }

  public static bool operator <=(VallaraPhysicalValue v1, VallaraPhysicalValue v2)
  { return v1.CompareTo(v2)<=0; }

  public static bool operator >=(VallaraPhysicalValue v1, VallaraPhysicalValue v2)
  { return v1.CompareTo(v2)>=0; }

  public static bool operator  <(VallaraPhysicalValue v1, VallaraPhysicalValue v2)
  { return v1.CompareTo(v2)<0; }

  public static bool operator  >(VallaraPhysicalValue v1, VallaraPhysicalValue v2)
  { return v1.CompareTo(v2)>0; }

  //-------------------------------------------------------------
  // TO STRING
  //-------------------------------------------------------------

  public string UnitString
  { get 
    { 
      // Exactly 1 prints the bare symbol. Any other value uses the decimal's own text with its
      // scale, so 2.50 gives "2.50 m" and FormatPrecision is ignored.
      if (_decimalValue==1) return this.UnitSymbol ;
      return _decimalValue+" "+UnitSymbol;
    } 
  }

  public string UnitSymbol
  { get { return _unit.Symbol; } }
  

  private static string _format(decimal val, int precision)
  {
    string str= VallaraDecimal.Format (val, Math.Abs(precision), null);

    if ( precision >=0 ) return str ;

    int length=str.Length ;
    
    // Trailing zeros are dropped, then a trailing non-digit such as the separator. If Format gives
    // "2.500000" the result is "2.5", and "3.000000" becomes "3". "0.000000" loses its zeros down
    // to "0." and then the dot.
    while (length >1)
      if (str[length-1] == '0') length--;
      else break;
    
    if (length >1)
            if (! Char.IsDigit (str[length-1])) length--;
    
    if (length == str.Length) return str ;
    
    return str.Substring (0,length) ;
  }

  public override string ToString()
  {
        // This is passed as is so that the default -6 trims to at most six decimals. A positive
        // stored precision pads instead.
        return _format(_decimalValue,_formatPrecision)+" "+UnitSymbol;
  }

  public string ToString(int precision)
  {
        return _format(_decimalValue,precision)+" "+UnitSymbol;
  }

  public static string ToString(VallaraPhysicalValue phVal, int precision)
  {
    return phVal==null ? "" : phVal.ToString(precision)  ;
  }

  public string ToFullString(int precision)
  {
        // True is passed to GetName only when the value exceeds 1, so 1, 0.5 and negative values
        // all take the false form.
        return _format(_decimalValue,precision)+" "+_unit.GetName(_decimalValue.CompareTo(1)>0);
  }

  public static string ToFullString(VallaraPhysicalValue phVal, int precision)
  {
    return phVal==null ? "" : phVal.ToFullString(precision)  ;
  }

  //-------------------------------------------------------------
  // OTHER
  //-------------------------------------------------------------

  public override bool  Equals (object obj)
  {
    VallaraPhysicalValue pv=obj as VallaraPhysicalValue;

    if (pv==null) return false ;

    // Decimal equality ignores scale, so 2.0 and 2.00 match, but the unit must be the same
    // instance and the runtime types identical.
    return _decimalValue.Equals(pv._decimalValue) && object.ReferenceEquals(_unit,pv._unit) &&
          object.ReferenceEquals(GetType(),pv.GetType());
  }

  public override int  GetHashCode()
  { return _decimalValue.GetHashCode() + _unit.Id; }

  [Serializable]
  public abstract class VallaraPhysicalValueFactory : VallaraBaseObject.Factory
  {
    private readonly VallaraProperty _formatPrecisionProperty;


    public abstract VallaraUnit[] Units { get ; }

    protected internal abstract VallaraPhysicalValue  Make(VallaraUnit unit, decimal val,
      int formatPrecision);

    protected internal VallaraPhysicalValueFactory(string name, Type type) : 
        base(name, type)
    {
      _formatPrecisionProperty = new VallaraProperty(this, "formatPrecision",
        VallaraInteger.Int32Domain);
    }

    public VallaraUnit LookupUnit(string  str)
    {
      VallaraUnit[] units=Units ;

      for (int i=0;i<units.Length;i++)
      {
        // Symbols are compared ignoring case and the first match in Units order wins, so of two
        // symbols differing only by case, the later unit is never found.
        if (String.Compare(units[i].Symbol,str,true)==0) return units[i];
      }

      return null;
    }


    public VallaraUnit FindUnit(string str)
    {
    VallaraUnit unit=LookupUnit(str) ;

    if (unit==null) throw new VallaraException("bad unit for "+Name+": "+str);

    return unit;
    }


    public VallaraPhysicalValue Parse(string  str, VallaraParsePosition  pos)
    {
      VallaraParsePosition localPos=(pos!=null) ? pos:new VallaraParsePosition(0);

      decimal val = VallaraDecimal.ParseCanonical(str, localPos);

      // Counts the digits after the last dot before the point where ParseCanonical stopped. If
      // "12.50 m" is read up to index 5, the dot at index 2 gives 5 - 2 - 1 = 2, and text without
      // a dot gives 0.
      int dotPos = str.LastIndexOf('.', localPos.Index);

      int precision = (dotPos < 0) ? 0 : localPos.Index - dotPos - 1;

      VallaraString.ParseSpaces(str, localPos);

      string unitStr = VallaraString.ParseWord(str, localPos);

      VallaraUnit unit = FindUnit(unitStr);

      // The parsed precision is never negative, so ToString on the result formats with that many
      // decimals and does no trimming.
      return this.Make(unit, val, precision);
    }

    protected internal override bool StandsForValue { get { return true; } }

  }

}}
