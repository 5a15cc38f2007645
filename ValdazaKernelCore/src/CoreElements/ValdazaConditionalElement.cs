/*
 * Base for elements whose rendering depends on a condition. A nested Factory registers four
 * scripted properties, and the element stores them as parsed expressions or as a plain
 * device-visibility string. CompileExpression swaps the parsed expressions for compiled ones.
 * GetConditionResult then evaluates them against a rendering context, choosing between the runtime
 * condition pair and a design-time override depending on whether output is editable or in design
 * mode, and combines the outcome with the device check in CalcVis. PropagateOperationToExpression
 * hands a single operation to each stored expression in turn.
 */
using System;
using System.ComponentModel;
using Valdera.Desktop.Design;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Sage.Shared.Core;

namespace Valdaza.Kernel.Core.CoreElements 
{
  public abstract class ValdazaConditionalElement : ValdazaElement 
  {
    private VallaraExpression _condition;
    private VallaraExpression _compileCondition;
    /// <summary>
    /// Held as a plain object rather than a VallaraExpression, because its property has no
    /// expression mode; GetDesignTimeCondition reads it through GetStringValue.
    /// </summary>
    private object _designTimeCondition;
    /// <summary>
    /// Raw text such as "+all" or "-name", searched by substring in CalcVis and never parsed or
    /// compiled.
    /// </summary>
    private String _deviceVis;

    /// <summary>
    /// The `new` modifier hides the FACTORY inherited from ValdazaElement, so this field describes
    /// the abstract conditional type.
    /// </summary>
    public new static ValdazaConditionalElement.Factory FACTORY = 
      new ValdazaConditionalElement.Factory("ValdazaConditionalElement", "", "", typeof(ValdazaConditionalElement));

    [GlobalizedObject("Valdaza.Kernel.Core.CoreStrings.ValdazaCoreStringsBase")]
    public class Factory : ValdazaElement.Factory 
    {
      public readonly VallaraValdazaProperty ConditionProperty;
      public readonly VallaraValdazaProperty CompileConditionProperty;
      public readonly VallaraValdazaProperty DesignTimeConditionProperty;
      public readonly VallaraValdazaProperty DeviceVisProperty;

      public Factory(String name, String valdazaTagName, String valdazaTagPrefix, Type tp)
        : base(name, valdazaTagName, valdazaTagPrefix, tp) 
      {
        // Both runtime conditions require expression mode, so their values are parsed as
        // expressions that GetBooleanValue later evaluates.
        this.ConditionProperty = new VallaraValdazaProperty(this, "condition", "condition", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Must);
        this.CompileConditionProperty = new VallaraValdazaProperty(this, "compileCondition", "compileCondition", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Must);
        // Unlike the other two conditions, the design-time condition has no expression mode,
        // so its value is read as a plain string such as "always" or "never".
        this.DesignTimeConditionProperty = new VallaraValdazaProperty(this, "designTimeCondition", "designTimeCondition", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.None);
        this.DeviceVisProperty = new VallaraValdazaProperty(this, "deviceVis", "deviceVis", VallaraString.DefaultDomain);
      }

      /// <summary>
      /// The type is abstract and not editable, and CreateObject throws, so instances come only
      /// through subclass factories.
      /// </summary>
      public override bool IsAbstract 
      {
        get {
          return true;
        }
      }

      public override Boolean IsEditEnabled 
      {
        get {
          return false;
        }
      }

      public override VallaraSerializableObject CreateObject(Object parent) {
        throw new VallaraException(" class");
      }
    }

    public ValdazaConditionalElement(ValdazaConditionalElement.Factory factory, Object parent) : base(factory, parent) 
    {
    }

    [Category("Scripting")]
    [TypeConverter(typeof(VallaraBooleanConverter))]
    public string Condition 
    {
      get {
        return (Format(this._condition));
      }
      set {
        // The cast requires Parse to yield an expression; the getter formats it back to text.
        this._condition = (VallaraExpression)Parse(value);
      }
    }

    [TypeConverter(typeof(VallaraBooleanConverter))]
    [Category("Scripting")]
    public string CompileCondition 
    {
      get {
        return (Format(this._compileCondition));
      }
      set {
        this._compileCondition = (VallaraExpression)Parse(value);
      }
    }

    [Browsable(false), Category("Scripting"), ReadOnly(true)]
    public string DesignTimeCondition 
    {
      get {
        return (Format(this._designTimeCondition));
      }
      set {
        this._designTimeCondition = Parse(value);
      }
    }

    [Browsable(false), Category("Scripting"), ReadOnly(true)]
    public string DeviceVis 
    {
      get {
        return this._deviceVis;
      }
      set {
        this._deviceVis = value;
      }
    }

    /// <summary>
    ///   Returns the device visibility string.
    /// </summary>
    /// <returns>The device vis string, or null if there isn't one.</returns>
    public String GetDeviceVis() {
      return this._deviceVis;
    }

    public virtual bool GetConditionResult(RenderingContext ctx) 
    {
      bool condition = false;

      ProgEvalContext evalCtx = ctx.EvalContext;

      // Editable output accepts four override words, while design mode accepts only "always" and
      // "never"; any other non-null string falls back to evaluating both conditions.
      if (ctx.IsOutputEditable()) 
      {
        String designTimeCondition = GetDesignTimeCondition(evalCtx);

        // Without an override both conditions must hold, but HiddenFlag forces true so the element
        // is rendered regardless of its conditions.
        if (designTimeCondition == null) 
        {
          condition = GetCondition(evalCtx) && GetCompileCondition(evalCtx);

          if (ctx.HiddenFlag) // if we're rendering conditionals
          {
            condition = true;
          }
        }
        else if (designTimeCondition.Equals("true")) 
        {
          condition = true;
        } 
        else if (designTimeCondition.Equals("false")) 
        {
          condition = false;
        } 
        else if (designTimeCondition.Equals("always")) 
        {
          condition = true;
        } 
        else if (designTimeCondition.Equals("never")) 
        {
          condition = false;
        } 
        else 
        {
          condition = GetCondition(evalCtx) && GetCompileCondition(evalCtx);
        }
      } 
      else if (ctx.IsDesignMode())
      {
        String designTimeCondition = GetDesignTimeCondition(evalCtx);

        if (designTimeCondition == null) 
        {
          condition = GetCondition(evalCtx) && GetCompileCondition(evalCtx);

          if (ctx.HiddenFlag) // if we're rendering conditionals
          {
            condition = true;
          }
        }
        else if (designTimeCondition.Equals("always")) 
        {
          condition = true;
        } 
        else if (designTimeCondition.Equals("never")) 
        {
          condition = false;
        } 
        else 
        {
          condition = GetCondition(evalCtx) && GetCompileCondition(evalCtx);
        }
      } 
      else 
      {
        // Outside editing and design mode the design-time value is ignored entirely.
        condition = GetCondition(evalCtx) && GetCompileCondition(evalCtx);
      }

      // Example: in design mode with "never" the result is false whatever CalcVis returns; with no
      // override and both conditions null, the result equals CalcVis.
      return condition && CalcVis(ctx);
    }

    private bool CalcVis(RenderingContext ctx) 
    {
      // No visibility text means visible on every device.
      if (this._deviceVis == null) 
      {
        return true;
      }

      // Lowercases the stored string in place, so the DeviceVis getter afterwards returns the
      // lowered text.
      this._deviceVis = this._deviceVis.ToLower();

      // An explicit exclusion wins: "+all,-phone" with device "Phone" returns false before "+all"
      // is checked.
      if (this._deviceVis.IndexOf("-" + ctx.DeviceName.ToLower()) >= 0) 
      {
        return false;
      }

      if (this._deviceVis.IndexOf("+all") >= 0) 
      {
        return true;
      }

      return this._deviceVis.IndexOf("+" + ctx.DeviceName.ToLower()) < 0 || true;
    }

    /// <summary>
    /// Write-only bridge: the bool becomes "True" or "False" and passes through the Condition
    /// setter's parsing.
    /// </summary>
    public bool ConditionAtb 
    {
      set {
        this.Condition = "" + value;
      }
    }

    public bool GetCondition(ProgEvalContext evalCtx) 
    {
      // A missing condition counts as satisfied, so it never blocks rendering.
      if (this._condition == null) 
      {
        return true;
      }

      return GetBooleanValue(this._condition, evalCtx);
    }

    public bool GetCompileCondition(ProgEvalContext evalCtx) 
    {
      if (this._compileCondition == null) 
      {
        return true;
      }

      return GetBooleanValue(this._compileCondition, evalCtx);
    }

    public string GetDesignTimeCondition(ProgEvalContext evalCtx) 
    {
      return GetStringValue(this._designTimeCondition, evalCtx);
    }

    protected override void CompileExpression(ProgCompileContext compileContext) 
    {
      // The base compiles first, then each field is replaced by its compiled form, which the Get
      // methods evaluate later.
      base.CompileExpression(compileContext);

      this._condition = (VallaraExpression) Compile("ValdazaConditionalElement@condition", this._condition, compileContext);
      this._compileCondition = (VallaraExpression) Compile("ValdazaConditionalElement@compileCondition", this._compileCondition, compileContext);
      this._designTimeCondition = Compile("ValdazaConditionalElement@designTimeCondition", this._designTimeCondition, compileContext);
    }

    public override bool PropagateOperationToExpression(VallaraOperation operation, VallaraOperationParameter parameter) 
    {
      bool flag = true;

      // Short-circuits: once any step returns false, the remaining expressions are not visited and
      // false is returned.
      flag = flag && base.PropagateOperationToExpression(operation, parameter);
      flag = flag && operation.ApplyTo(GetExpression(this._condition), parameter);
      flag = flag && operation.ApplyTo(GetExpression(this._compileCondition), parameter);
      flag = flag && operation.ApplyTo(GetExpression(this._designTimeCondition), parameter);

      return flag;
    }
  }
}
