/*
 * Evaluates compiled expressions at run time for one session, pairing the session's compile
 * context with a stack of current 'this' objects. GetValue wraps each evaluation in a
 * PrinoraContext built from this context and passes the top of the this stack as the target.
 * Callers push and pop around nested objects. In design mode, a static field remembers one main
 * evaluation context, reachable through Ctx, and IdGen produces random query-string ids.
 */
using System;
using System.Collections;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Core.Resource;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Globalization;


namespace Valdaza.Kernel.Core.Compiler
{
  /* ---------------------------------------------------------------------------- */
  public sealed class ProgEvalContext : VallaraEvaluationContext, VallaraScriptable
  {
    /* ---------------------------------------------------------------------------- */
    private ProgCompileContext _compileContext;
    private ValdazaSession _session;
    private RenderingContext _context;


    /// <summary>
    /// Each read returns "?id=" followed by a new random number. _rgen is created only by the
    /// design-mode hook.
    /// </summary>
    public string IdGen
    {
      get
      {
        _idGeneration++;
        return "?id=" + _rgen.Next();
      }
    }

    private int _idGeneration = 0;
    private Random _rgen;

    /* ---------------------------------------------------------------------------- */
    private void _initValdazaEditHook()
    {
      // Outside design mode the hook does nothing. Otherwise this context becomes the main one
      // when none exists, when the current main context has no session, or when it belongs to the
      // "_global" site. A main context tied to any other site is kept.
      if (!VallaraCore.IsDesignMode)
      {
        return;
      }

      if (_valdazaMainEvalContext == null)
      {
        _valdazaMainEvalContext = this;
      }
      else if (_valdazaMainEvalContext.Session == null)
      {
        _valdazaMainEvalContext = this;
      }
      else if (_valdazaMainEvalContext.SiteName != null && _valdazaMainEvalContext.SiteName.Equals("_global"))
      {
        _valdazaMainEvalContext = this;
      }

      _rgen = new Random();
    }

    /* ---------------------------------------------------------------------------- */
    private VallaraStack _thisStack = new VallaraStack();

    /* ---------------------------------------------------------------------------- */
    public ProgEvalContext(ValdazaSession session)
    {
      // The compile context is taken from the session, so session must not be null here.
      _session = session;

      // Compile Stack of Value by last defined first resolved
      _compileContext = _session.CompileContext;

      _initValdazaEditHook();
    }

    // Sage Designer attributes behaviours

    private static ProgEvalContext _valdazaMainEvalContext = null;

    public static ProgEvalContext Ctx
    {
      get
      {
        // Both accessors throw outside design mode, so runtime code can neither read nor replace
        // the shared main context.
        if (!VallaraCore.IsDesignMode)
        {
          throw new VallaraException("ProgEvalContext::Ctx : this call is invalid oustide of Sage Designer");
        }
        
        return _valdazaMainEvalContext;
      }

      set
      {
        if (!VallaraCore.IsDesignMode)
        {
          throw new VallaraException("ProgEvalContext::Ctx : this call is invalid oustide of Sage Designer");
        }

        _valdazaMainEvalContext = value;
      }
    }

    /* ---------------------------------------------------------------------------- */
    public ProgCompileContext CompileContext
    {
      get { return _compileContext; }
      set { _compileContext = value; }
    }

    /* ---------------------------------------------------------------------------- */
    public ValdazaSession Session
    {
      get { return _session; }
    }

    /* ---------------------------------------------------------------------------- */
    public RenderingContext RenderingContext
    {
      get { return _context; }
      set { _context = value; }
    }

    /* ---------------------------------------------------------------------------- */
    public string SiteName
    {
      get {
        // The session's site name wins. Without a session or site, the compile context's site name
        // is used.
        if (_session != null && _session.Site != null)
        {
          return _session.Site.SiteName;
        }

        return _compileContext.SiteName;
      }
    }

    /* ---------------------------------------------------------------------------- */
    public object GetValue(VallaraExpression exp)
    {
      try
      {
        // The PrinoraContext is disposed after each evaluation. Any exception, including one from
        // disposal, is rethrown as a VallaraException whose message adds the expression text.
        using (PrinoraContext ctx = PrinoraContext.FromExpressionContext(this))
        {
          object thisObj = this.ThisObj;
          return exp.GetValue(ctx, thisObj);
        }
      }
      catch (Exception e)
      {
        throw new VallaraException(e, EngineLocalizedStrings.ERR_EVAL_EXPRESSION + exp);
      }
    }

    /* ---------------------------------------------------------------------------- */
    public void PushThis(object thisObj)
    {
      _thisStack.Push(thisObj);
    }

    /* ---------------------------------------------------------------------------- */
    public void PopThis()
    {
      _thisStack.Pop();
    }

    /* ---------------------------------------------------------------------------- */
    public object ThisObj
    {
      get {
        // An empty stack yields null rather than throwing, so evaluation before any PushThis runs
        // against a null target.
        if (_thisStack.Count != 0)
        {
          return _thisStack.Peek();
        }
        else
        {
          return null;
        }
      }
    }

    /* ---------------------------------------------------------------------------- */
    public string ThisKey
    {
      get {
        object thisObject = this.ThisObj;
        if (thisObject != null)
        {
          // The key is computed against the compile context's top domain frame. That frame is null
          // unless a domain was pushed with PushThisType.
          return _session.GetObjectKey(_compileContext.ThisDomain, thisObject);
        }
        else
        {
          return null;
        }
      }
    }

    /* ---------------------------------------------------------------------------- */
    public void Clean()
    {
      _compileContext = null;
      _session = null;
      _context = null;
      _thisStack = null;
      // Also clears the static main context, even when it points to another instance.
      _valdazaMainEvalContext = null;
    }

    /* ---------------------------------------------------------------------------- */
    public override object GetGlobalValue(string name)
    {
      // Reads through Session.Site, so both a session and a site are required.
      return Session.Site.GetGlobalValue(name);
    }
  }
}
