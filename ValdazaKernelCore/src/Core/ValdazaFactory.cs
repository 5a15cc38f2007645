using System;
using System.Reflection;
using System.Text;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Core
{
  /**
   * <summary>Object factory.</summary>
   * <remarks>
   * this class provides tools to create and initialize dynamically 
   * valdaza objects when class name is known at runtime.
   * All VALDAZA objects are compiled in a specific namespace
   * and can be instantiate dynamically.
   * <p>
   * Creation of an component instance is done with this factory.
   * The followed steps are :
   * <ul>
   * <li>
   * build the full class name from the package path, the class prefix and the component name
   * </li>
   * <li>
   * instantiate dynamically the corresponding object with the constructor matching the arguments
   * </li>
   * </ul></remarks>*/

  public class ValdazaFactory
  {
    /**
     * <summary>Clone factory.</summary>*/

    public ValdazaFactory(ValdazaFactory factory)
    {
      // Only the prefix and the path are copied, and both are plain strings.
      _classPrefix = factory._classPrefix;
      _packagePath = factory._packagePath;
    }
    /**
     * <summary>Build a factory with a class prefix.</summary>
     * <param name="packagePath">component namespace.</param>
     * <param name="classPrefix">component class prefix.</param>*/

    public ValdazaFactory(string packagePath, string classPrefix)
    {
      _classPrefix = classPrefix;
      _packagePath = packagePath;
    }
    /**
     * <summary>Build a factory without package path and class prefix.</summary>*/

    public ValdazaFactory()
    {
      // A factory built here must have PackagePath and ClassPrefix set before NewInstance, which
      // uses both without a null check.
      _classPrefix = null;
      _packagePath = null;
    }
    /**
     * <summary>Dump as a String the state of the object.</summary>
     * <returns></returns>*/

    public override string ToString()
    {
      StringBuilder lstrBuf = new StringBuilder();
      lstrBuf.Append("packagePath         : " + _packagePath + "\n");
      lstrBuf.Append("classPrefix         : " + _classPrefix + "\n");

      return lstrBuf.ToString();
    }
    /**
     * <summary>Gets component name space.</summary>*/

    public string PackagePath
    {
      get
      {
        return _packagePath;
      }
      set
      {
        _packagePath = value;
      }
    }
    /**
     * <summary>Gets component class prefix (only use for include).</summary>*/

    public string ClassPrefix
    {
      get
      {
        return _classPrefix;
      }
      set
      {
        _classPrefix = value;
      }
    }

    /**
     * <summary>Create a new instance of a component.</summary>
     * <param name="className">name of the class, with optional prefix (prefix option is use for include)</param>
     * <returns></returns>*/

    public object NewInstance(string className)
    {
      return NewInstance(className, null, null);
    }
    /**
     * <summary>Create a new instance of a component.</summary>
     * <param name="className">name of the class, with optional prefix (prefix option is use for include)</param>
     * <param name="args">arguments objects</param>
     * <returns></returns>*/

    public object NewInstance(string className, object[] args)
    {
      return NewInstance(className, null, args);
    }
    /**
     * <summary>Create a new instance of a component.</summary>
     * <param name="className">name of the class, with optional prefix (prefix option is use for include)</param>
     * <param name="subPackage">optional sub namespace.</param>
     * <param name="args">arguments objects</param>
     * <returns></returns>*/

    public object NewInstance(string className, string subPackage, object[] args)
    {
      object lo = null;
      string lclassName = null;

      // This remapping runs before prefix removal and capitalisation, so "row" goes on to become
      // "LayoutRow" when the prefix has no trailing separator.
      if (_packagePath.Equals("Valdaza.Kernel.Core.LayoutV2"))
      {
        // hack for layout v2 to have layoutRow and layoutCell instead of row and cell
        if (className.Equals("row"))  className = "layoutRow";
        else if (className.Equals("cell")) className = "layoutCell";
        else if (className.Equals("table")) className = "layoutTable";
      }

      //
      // prefix removal
      //
      if (className.IndexOf(_classPrefix) == 0)
      {
        // The name is stripped only when it starts with the prefix, so names with or without the
        // prefix resolve to the same class. With prefix "valdaza_", both "valdaza_text" and "text" become
        // "text".
        className = VallaraString.SubString(className, _classPrefix.Length);
      }

      //
      // change component name to class name
      //
      if (_classPrefix.EndsWith("-") || _classPrefix.EndsWith("_"))
      {
        // If the prefix ends with "-" or "_", the name is appended unchanged, so "text" with
        // prefix "valdaza_" gives Path.valdaza_text.
        if (subPackage != null)
        {
          lclassName = _packagePath + "." + subPackage + "." + _classPrefix + className;
        }
        else
        {
          lclassName = _packagePath + "." + _classPrefix + className;
        }
      }
      else
      {
        if (subPackage != null)
        {
          // Otherwise only the first letter is upper-cased. With path "A.B" and prefix "Valdaza",
          // "button" gives "A.B.ValdazaButton".
          lclassName = _packagePath + "." + subPackage + "." + _classPrefix + VallaraString.SubString(className, 0, 1).ToUpper() + VallaraString.SubString(className, 1);
        }
        else
        {
          lclassName = _packagePath + "." + _classPrefix + VallaraString.SubString(className, 0, 1).ToUpper() + VallaraString.SubString(className, 1);
        }
      }

      Type ltype = VallaraReflect.LookupType(lclassName);
      if (ltype != null)
      {
        Type[] largClasses = null;
        if (args != null)
        {
          largClasses = new Type[args.Length];
          // Constructor lookup uses the runtime type of each argument, so a null argument throws
          // here.
          for (int i = 0; i < args.Length; i++) { largClasses[i] = args[i].GetType(); }
        }
        else
        {
          // With no arguments, the lookup goes for a parameterless constructor.
          args = VallaraArray.Empty;
          largClasses = VallaraReflect.EmptyTypeArray;
        }

        ConstructorInfo lci = VallaraReflect.LookupConstructor(ltype, largClasses);

        if (lci != null)
        {
          lo = VallaraReflect.Instantiate(lci, args);
        }
      }
      // Returns null when either the type or a matching constructor is not found, so callers must
      // check the result.
      return lo;
    }

    private string _packagePath;
    private string _classPrefix;
  }
}
