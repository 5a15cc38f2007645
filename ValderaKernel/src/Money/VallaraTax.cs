/*
 * Models a tax of type Vat given as a percent, a per-unit amount or a flat amount, with an
 * optional currency, reference, label and account id. The number is stored in either a decimal or
 * a double field, depending on the constructor used. The private _computeInDecimal and
 * _computeInDouble checks decide which field the value properties, AmountValue and ToString read.
 * Equals and GetHashCode compare the raw fields, so the storage choice is part of a tax's
 * identity. Every field except the settable TaxCost is readonly.
 */
namespace Valdera.Kernel.Money
{
  using System;
  using Valdera.Kernel.Core;



  using System.Collections.ObjectModel ;

  [Serializable]
  public sealed class VallaraTax : VallaraScriptable
  {
    
    #region Enums
    public enum TypeEnum
    {
      Vat
    }

    /// <summary>
    /// Members start at 1, so default(ModeEnum), which is 0, matches none of them and falls into
    /// the empty-string branch of ToString.
    /// </summary>
    public enum ModeEnum
    {
      Percent=1,
      Unit=2,
      Amount=3
    }
    #endregion 
    

    #region Fields
    private readonly TypeEnum _type;
    private readonly ModeEnum _mode;

    /// <summary>
    /// Each constructor sets only one of _doubleValue and _decimalValue and leaves the other at 0,
    /// which is how the helpers below tell which one holds the value.
    /// </summary>
    private readonly double _doubleValue;
    private readonly decimal _decimalValue;

    private readonly VallaraCurrency _currency;

    private readonly string _taxReference;
    private readonly string _taxLabel;
    private readonly string _taxAccountTaxID;
    #endregion 


    #region Public Constructors
    public VallaraTax(TypeEnum  type, ModeEnum  mode, decimal  val, VallaraCurrency  currency, string  reference)
    {
      _type          = type;
      _mode          = mode;
      _decimalValue  = val;
      _currency      = currency;
      _taxReference = reference;
    }


    public VallaraTax(TypeEnum type, ModeEnum mode, decimal  val, VallaraCurrency currency) : this(type,mode,val,currency,"")
    {
    }


    public VallaraTax(TypeEnum type, ModeEnum mode, decimal  val) : this(type,mode,val,null)
    {
    }
        
    public VallaraTax ( TypeEnum type, ModeEnum mode, double val, VallaraCurrency currency, string  reference)
    {
      _type         = type;
      _mode         = mode;
      _doubleValue  = val;
      _decimalValue = 0;
      _currency     = currency;
      _taxReference = reference;
    }

    public VallaraTax ( TypeEnum type, ModeEnum mode, double val, VallaraCurrency currency, string  reference, string label, string accountTaxID)
    {
      _type           = type;
      _mode           = mode;
      _doubleValue    = val;
      _decimalValue   = 0;
      _currency       = currency;
      _taxReference   = reference;
      _taxLabel       = label;
      _taxAccountTaxID= accountTaxID;
    }

    public VallaraTax(TypeEnum type, ModeEnum mode, double val, VallaraCurrency currency) : this(type,mode,val,currency,"")
    {
    }


    public VallaraTax(TypeEnum type, ModeEnum mode, double val) : this(type,mode,val,null)
    {
    }

    private  bool _computeInDecimal()
    {
       // This is true only when the value was given as a non-zero decimal. When both fields are 0
       // neither helper is true, and the properties fall back to converting 0.
       if ( _doubleValue == 0 && _decimalValue != 0) return true; 
       return false;
    }

    private  bool _computeInDouble()
    {
       if ( _decimalValue == 0 && _doubleValue != 0) return true; 
       return false;
    }
    #endregion


    #region Public Properties

    public TypeEnum Type
    {
      get { return _type; }
    }

    public ModeEnum Mode
    {
      get { return _mode; }
    }

    public decimal DecimalValue
    {
      // A double-built tax of 19.6 reads here as (decimal)19.6. That explicit conversion throws
      // OverflowException for NaN, infinities or values outside decimal's range.
      get { return _computeInDecimal() ?  _decimalValue : (decimal)_doubleValue; } 
    }

    public  double DoubleValue
    {
      get { return _computeInDouble() ? _doubleValue : decimal.ToDouble(_decimalValue) ; } 
    }

    public VallaraCurrency Currency
    {
      get { return _currency; }
    }

    public  string Reference
    {
      get { return _taxReference; }
    }

    public  string Label
    {
      get { return _taxLabel; }
    }

    public  string AccountTaxID
    {
      get { return _taxAccountTaxID; }
    }
    
    public VallaraAmount AmountValue
    {
      get
      {
        // HasAmountValue tests the same condition, so callers can check it first. The two
        // VallaraAmount overloads below take their arguments in different orders.
        VallaraCore.Assert(_mode==ModeEnum.Amount || _mode==ModeEnum.Unit);
        
        if (_computeInDecimal()) return new VallaraAmount(_decimalValue,_currency);

        return new VallaraAmount(_currency,_doubleValue);  
      } 
    }
    
    /// <summary>
    /// TaxCost is settable and is not part of Equals or GetHashCode, so changing it does not change
    /// a tax's identity.
    /// </summary>
    public VallaraAmount TaxCost
    {
        get { return _taxCost; }
        set { _taxCost = value; }
    }
    #endregion

    
    #region Private Fields
    private VallaraAmount _taxCost;
    #endregion
    

    #region Public Methods

    public bool HasAmountValue()
    {
      return (_mode==ModeEnum.Amount || _mode==ModeEnum.Unit) ;
    }

    public override bool Equals(object obj)
    {
        VallaraTax tax = (obj as VallaraTax) ;
        if (tax==null) return false ;
        // Raw fields are compared, so a tax built from 5m and one built from 5.0 are not equal:
        // one holds (0, 5m), the other (5.0, 0). The currency must be the same instance, and
        // Label, AccountTaxID and TaxCost are ignored.
        return    _type==        tax._type
            &&    _mode==        tax._mode
            &&    _doubleValue== tax._doubleValue
            &&    _decimalValue.Equals(tax._decimalValue)
            &&    ReferenceEquals(_currency,tax._currency)
            &&    VallaraCore.AreEqual(_taxReference,tax._taxReference)
            ;
    }

    public override int GetHashCode()
    {  
      // The hash sums the compared fields, with the double scaled and truncated, so 19.6
      // contributes 1960. Equal taxes share the same field values and currency instance, so they
      // hash alike.
      return 
          (int) _type+
          (int) _mode+
          (int) (_doubleValue*100)+
           _decimalValue.GetHashCode() +
          (_currency==null       ? 0 : _currency.GetHashCode())+
          (_taxReference==null  ? 0 : _taxReference.GetHashCode()) 
          ;
    }

    public override string ToString()
    {
      switch(_mode)
      {
      case ModeEnum.Percent:
        if (_computeInDecimal()) return VallaraDecimal.PercentFormat(_decimalValue) ;

        return VallaraDouble.PercentFormat(_doubleValue); 
      case ModeEnum.Unit:
        return VallaraMoneyStrings.PerUnit(AmountValue) ;
      case ModeEnum.Amount:
          return AmountValue.ToString(); 
      default:
        return ""; 
      }
    }

    public static string ToString(VallaraTax tax)
    {
      return tax==null ? "" : tax.ToString() ;
    }

    public static string ToString(Collection<VallaraTax> taxes)
    {
      if (taxes==null) return "" ;

      System.Text.StringBuilder bld = new System.Text.StringBuilder();

      for (int i=0; i<taxes.Count; i++)
      {
         VallaraTax tax = taxes[i];
         
         if ( tax==null) continue ;
         
         // The separator is added only once the builder holds text, so leading null entries add no
         // comma, and two taxes give "A, B".
         if ( bld.Length > 0 ) bld.Append(", ") ;
         
         bld.Append(tax); 
      }

      return bld.ToString();
    }

    #endregion 

  }


}
