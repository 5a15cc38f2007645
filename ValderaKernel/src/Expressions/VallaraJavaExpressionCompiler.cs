/*
 * Resolves bare method calls and bare names for a compiler. An optional this domain is tried
 * first, then registered global variables, the compilation context and the base compiler's
 * lookups. The Make* methods throw VallaraException when nothing matches, while the Try* methods
 * return null. Globals are added through RegisterGlobalDomain and the table is frozen by
 * EndImportedPackage. Clean nulls both tables, so it must come after any further registration,
 * resolution or EndImportedPackage call.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Expressions {
  public class VallaraJavaExpressionCompiler : VallaraExpressionCompiler {

    private readonly VallaraDomain _thisDomain;

    /// <summary>
    /// Maps a name to its VallaraGlobalVariableExpression; it is filled by RegisterGlobalDomain and
    /// made read-only in EndImportedPackage.
    /// </summary>
    private VallaraHashtable _globalObjects = new VallaraHashtable();
    /// Table containing domains without bizlog methods
    /// that are used for java low-level conversion (see the constructors).
    private VallaraHashtable _supportDomains = new VallaraHashtable();

    /// <summary>
    /// Both constructors seed the same two date domains and freeze the table at once, so it holds
    /// exactly those entries. This constructor leaves _thisDomain null, so lookups skip the
    /// member-of-this step.
    /// </summary>
    public VallaraJavaExpressionCompiler () {
      // Initial support domains used by java expressions.
      _supportDomains["Valdera.Kernel.DateTime.VallaraDate"] = DateTime.VallaraDate.DefaultDomain;
      _supportDomains["Valdera.Kernel.DateTime.VallaraTimestamp"] = DateTime.VallaraTimestamp.DefaultDomain;
      _supportDomains.SetReadOnly();
    }

    public VallaraJavaExpressionCompiler (VallaraDomain thisDomain) {
      // Initial support domains used by java expressions.
      _supportDomains["Valdera.Kernel.DateTime.VallaraDate"] = DateTime.VallaraDate.DefaultDomain;
      _supportDomains["Valdera.Kernel.DateTime.VallaraTimestamp"] = DateTime.VallaraTimestamp.DefaultDomain;
      _supportDomains.SetReadOnly();

      _thisDomain = thisDomain;
    }

    public void RegisterGlobalDomain (string name, Type type) {
      // The variable's domain is obtained from VallaraDomain.ForType on the given type.
      _globalObjects[name] = new VallaraGlobalVariableExpression(name, VallaraDomain.ForType(type));
    }

    private VallaraGlobalVariableExpression _getGlobalVariableExpression (string name) {
      return (VallaraGlobalVariableExpression) _globalObjects[name];
    }

    public override VallaraExpression MakeGlobalMethodCall (VallaraCompilationContext compileContext, string name, VallaraExpression[] args) {
      VallaraExpression result = TryMakeGlobalMethodCall(compileContext, name, args);
      if (result != null) 
        return result;
      
      
      // The message names the this domain when one exists, because only then was a method lookup
      // on it also attempted.
      if (_thisDomain != null) {
        throw new VallaraException(name + " is neither a type name, nor a public method of " + _thisDomain.Name);
      }
      throw new VallaraException(name + " is not a valid type name");
    }

    public VallaraExpression TryMakeGlobalMethodCall (VallaraCompilationContext compileContext, string name, VallaraExpression[] args) {
      // A new VallaraThisExpression is built for each lookup so the name is first tried as a
      // method of the this object. The base global lookup is used only when that attempt returns
      // null.
      if (_thisDomain != null) {
        VallaraExpression thisExpression = new VallaraThisExpression(_thisDomain);
        VallaraExpression method = base.MakeMethodCall(compileContext, thisExpression, name, args);
        if (method != null)
          return method;
      }
      
      VallaraExpression result = base.MakeGlobalMethodCall(compileContext, name, args);
      if (result != null) 
        return result;
      
      return null;
    }

    public override VallaraExpression MakeVariableGet (VallaraCompilationContext compileContext, string name) {
      VallaraExpression result = TryMakeVariableGet(compileContext, name, true);
      if (result != null)
        return result;

      throw new VallaraException(name + " is undefined in this context");
    }

    /// <summary>
    /// Lookup order is: a property of the this domain, then, if shouldDoResolveName is set, a
    /// registered global or a name resolved by the context, then the base variable lookup. For
    /// example, with a global "x" and a property "x" on the this domain, the property wins.
    /// </summary>
    public VallaraExpression TryMakeVariableGet (VallaraCompilationContext compileContext, string name, bool shouldDoResolveName) {
      if (_thisDomain != null) {
        VallaraExpression thisExpression = new VallaraThisExpression(_thisDomain);
        VallaraExpression thisProperty = base.MakePropertyGet(compileContext, thisExpression, name);
        if (thisProperty != null)
          return thisProperty;
      }
      
      if (shouldDoResolveName) {
        object resolvedName = ResolveName(compileContext, name);
        // ResolveName can return a non-expression object from the compilation context; such a
        // result is ignored here and lookup falls through to base.MakeVariableGet.
        VallaraExpression exp = resolvedName as VallaraExpression;
        if (exp != null) 
          return exp;
      }
      
      VallaraExpression variable = base.MakeVariableGet(compileContext, name);
      if (variable != null) 
        return variable;
      
      return null;
    }

    public object ResolveName (VallaraCompilationContext compileContext, string name) {
      // Registered globals shadow names known to the compilation context; with no global and a
      // null context the result is null.
      VallaraGlobalVariableExpression bond = _getGlobalVariableExpression(name);
      if (bond != null) {
        return bond;
      } else if (compileContext != null) {
        return compileContext.ResolveName(name);
      }
      return null;
    }

    public void Clean () {
      _globalObjects = null;
      _supportDomains = null;
    }

    public override void EndImportedPackage ()
    {
      // The base class finishes the imported package first, then the global table is frozen
      // against further registration.
      base.EndImportedPackage();
      _globalObjects.SetReadOnly();
    }

  }
}
