/*
 * Collects the JavaScript a page needs while it is being built, then writes it out in a fixed
 * order when RenderScripts is called. Registration methods store global variables, global and
 * per-device functions, events, external script files, raw row scripts, and free-form global and
 * init code in name-keyed ordered maps and buffers. Most of them keep only the first entry for a
 * given name. RenderScripts walks these collections in this order: header, file includes,
 * variables, functions, the _browser alias object, global code, events and row scripts. The actual
 * output goes through protected virtual hooks, which are empty here, so a derived class decides
 * where the text lands. The class also generates form submit, pre-submit and validation functions
 * as JavaScript text and registers them as global functions, so these must be added before
 * rendering.
 */
namespace Valdaza.Kernel.Core.Script
{
  using System;
  using System.Text;
  using System.Xml;
  using Valdaza.Kernel.Core.Binding;
  using Valdaza.Kernel.Core.Connector;
  using Valdaza.Kernel.Core.FileManager;
  using Valdaza.Kernel.Core.Render;
  using Valdaza.Kernel.Tools.StringHelpers;
  using Valdera.Kernel.Collections;
  using Valdera.Kernel.Core;
  using Valdera.Kernel.Domains;
  using Valdera.Kernel.Http;

  /// <summary>
  /// This class manage javaScript
  /// </summary>
  public class ScriptManager
  {

    #region properties

    /// <summary>
    /// Variable name to value text, written as var statements in index order by _renderVars;
    /// RegisterGlobalVariable adds without checking for an existing name.
    /// </summary>
    private VallaraOrderedMap.Builder _globalVars;

    /// <summary>
    /// ScriptEvent entries keyed by name; _renderEvents writes only events that have no Source.
    /// </summary>
    private VallaraOrderedMap.Builder _globalEvents;

    /// <summary>
    /// ScriptFunction entries keyed by name. Entries with a Source are pulled in as file includes,
    /// the others are written inline, and every one gets a _browser alias in _renderBrowserObject.
    /// </summary>
    private VallaraOrderedMap.Builder _globalFunctions;

    /// <summary>
    /// ScriptDevice entries keyed by device name; the constructor registers three, and device
    /// functions are attached to these objects.
    /// </summary>
    private VallaraOrderedMap.Builder _devices;

    /// <summary>
    /// External script files keyed by a logical name; RegisterExternalScript keeps the first file
    /// given for a name.
    /// </summary>
    private VallaraOrderedMap.Builder _externalSource;

    /// <summary>
    /// Raw script text keyed by name, passed to RenderRowScript after all other sections.
    /// </summary>
    private VallaraOrderedMap.Builder _externalRowSource;

    /// <summary>
    /// Stays null until AddGlobalCode is first called; while null, no global code section content
    /// is rendered.
    /// </summary>
    private StringBuilder _globalCode;

    /// <summary>
    /// Stays null until AddInitCode is first called; when set, it is appended after all _browser
    /// assignments.
    /// </summary>
    private StringBuilder _initCode;

    /// <summary>
    /// URL paths already included by this instance. Nothing in this class clears it, so a file
    /// shared by several functions, devices or scripts is included once per manager.
    /// </summary>
    private VallaraHashtable _alreadyInclude;

    #endregion

    #region constructor

    public ScriptManager()
    {
      // All six ordered maps below are built on this single domain, made from VallaraString's
      // default domain.
      VallaraMap.Domain strDomain = VallaraMap.MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true);

      this._externalSource = new VallaraOrderedMap.Builder(strDomain);
      this._externalRowSource = new VallaraOrderedMap.Builder(strDomain);
      this._globalVars = new VallaraOrderedMap.Builder(strDomain);
      this._globalFunctions = new VallaraOrderedMap.Builder(strDomain);
      this._globalEvents = new VallaraOrderedMap.Builder(strDomain);
      this._devices = new VallaraOrderedMap.Builder(strDomain);

      // Device default
      this.RegisterDevice(Valdaza.Kernel.Core.Render.RenderStrings.IE_BROWSER, Valdaza.Kernel.Core.Render.RenderStrings.IE_PREFIX, Valdaza.Kernel.Core.Render.RenderStrings.DETECT_IE);
      this.RegisterDevice(Valdaza.Kernel.Core.Render.RenderStrings.NAVIGATOR_BROWSER, Valdaza.Kernel.Core.Render.RenderStrings.NAVIGATOR_PREFIX, Valdaza.Kernel.Core.Render.RenderStrings.DETECT_NAV);
      this.RegisterDevice(Valdaza.Kernel.Core.Render.RenderStrings.MOZILLA_BROWSER, Valdaza.Kernel.Core.Render.RenderStrings.MOZILLA_PREFIX, Valdaza.Kernel.Core.Render.RenderStrings.DETECT_MOZ);

      this._alreadyInclude = new VallaraHashtable();
    }

    #endregion

    #region Add Scripts

    /// <summary>
    /// Add elements for stylesheets of the globalScript element to the given <c>RenderingContext</c>
    /// </summary>
    /// <param name="ctx">the <c>RenderingContext</c> to add the stylesheets</param>
    public void RenderScripts(RenderingContext ctx)
    {

      // Each script section gets a fresh builder with a capacity of 10000, so text from one
      // section never leaks into the next.
      StringBuilder buffer;

      // simplify mode
      if (!ctx.HasJSSupport())
      {
        // Without JavaScript support, only clients flagged as spiders get any script at all; other
        // non-JS clients return with nothing written.
        if (!ctx.DeviceCapabilities.IsSpider)
        {
          return;
        }

        // In simplified mode, the compatibility file is the only include, and it is deduplicated
        // through _alreadyInclude like any other include.
        FileEntry btn = ctx.TryGetFileEntry("ECommerce/compatibility.js");

        if (btn != null)
        {
          // PushIgnoreIndex and PopIgnoreIndex must stay paired around the include, because the
          // context keeps them as a stack.
          ctx.PushIgnoreIndex();
          this._renderIncludeFunction(ctx, btn);
          ctx.PopIgnoreIndex();
        }

        // The simplified browser object begins with the same header as the full path, but
        // _renderBrowserHeaderObject writes nothing unless the request is not async.
        buffer = new StringBuilder(10000);
        this._renderSimplifyBrowserObject(ctx, buffer);

        this.RenderScript(ctx, "globalScript", buffer.ToString(), null, null);
        return;
      }

      // Everything below runs inside one ignore-index scope, which is popped only at the end of
      // the method.
      ctx.PushIgnoreIndex();

      // In HtmlAsync mode, each section is wrapped in its own javaScript element. The element is
      // pushed, one blank space is added, the section is rendered, and the element is popped. The
      // same pattern repeats for every section below.
      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        XmlElement element = ctx.CreateNewElement("javaScript");
        ctx.PushElement(element);
        ctx.CreateNewBlankSpace(1);
      }

      ////************   BrowserObject Header 

      this._renderBrowserHeaderObject(ctx, buffer = new StringBuilder(10000));
      // In async modes the header buffer stays empty, because _renderBrowserHeaderObject returns
      // early, yet an empty globalScript is still handed to RenderScript.
      this.RenderScript(ctx, "globalScript", buffer.ToString(), null, null);

      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        ctx.PopElement();
      }

      ////************   Include functions  
      this._renderIncludes(ctx);
      // External scripts are included before the files of registered functions. Both go through
      // _alreadyInclude, so a file listed in both places is emitted once, at its first position.
      this._renderIncludesFunctions(ctx);
      ////************   General Scripting

      buffer = new StringBuilder(10000);

      // 1 - Vars
      this._renderVars(ctx, buffer);

      // 2/ Functions
      this._renderFunctions(ctx, buffer);

      // 3 - Browser object
      this._renderBrowserObject(ctx, buffer);

      // Variables, inline function definitions and _browser assignments share one buffer and one
      // globalScript. The order matters: the assignments at the end refer to functions defined
      // earlier in the same block.
      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        XmlElement element = ctx.CreateNewElement("javaScript");
        ctx.PushElement(element);
        ctx.CreateNewBlankSpace(1);
      }

      this.RenderScript(ctx, "globalScript", buffer.ToString(), null, null);

      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        ctx.PopElement();
      }

      ////************   Global code
      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        XmlElement element = ctx.CreateNewElement("javaScript");
        ctx.PushElement(element);
        ctx.CreateNewBlankSpace(1);
      }

      // Global code is only rendered when AddGlobalCode was called at least once; the javaScript
      // wrapper is still emitted in HtmlAsync mode even when it is null.
      if (this._globalCode != null)
      {
        this.RenderGlobalCode(ctx, this._globalCode.ToString());
      }

      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        ctx.PopElement();
      }

      ////************   Describe Events      
      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        XmlElement element = ctx.CreateNewElement("javaScript");
        ctx.PushElement(element);
        ctx.CreateNewBlankSpace(1);
      }

      // Events come after global code and the browser object, so their handlers can use _browser
      // members.
      this._renderEvents(ctx);

      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        ctx.PopElement();
      }

      // Row scripts go last and are not wrapped in a javaScript element, even in HtmlAsync mode.
      this._renderRowScript(ctx);

      ctx.PopIgnoreIndex();
    }

    private void _renderIncludes(RenderingContext ctx)
    {
      // Walks external scripts by index, in registration order; each one goes through the per-URL
      // deduplication.
      for (int i = 0; i < this._externalSource.Count; i++)
      {
        FileEntry source = (FileEntry)this._externalSource[i];
        this._renderIncludeFunction(ctx, source);
      }
    }

    private void _renderRowScript(RenderingContext ctx)
    {
      // Enumerates the row-script map's entries as strings.
      foreach (string rowSource in this._externalRowSource)
      {
        // Null or empty entries are skipped, so no empty row script reaches RenderRowScript.
        if (string.IsNullOrEmpty(rowSource))
        {
          continue;
        }

        this.RenderRowScript(ctx, rowSource);
      }
    }

    private void _renderIncludesFunctions(RenderingContext ctx)
    {
      DeviceCaps deviceCaps = ctx.DeviceCapabilities;
      // Inline global functions have a null Source and are ignored by _renderIncludeFunction, so
      // only file-backed functions produce includes.
      for (int i = 0; i < this._globalFunctions.Count; i++)
      {
        ScriptFunction function = (ScriptFunction)this._globalFunctions[i];
        this._renderIncludeFunction(ctx, function.Source);
      }

      for (int i = 0; i < this._devices.Count; i++)
      {
        ScriptDevice device = (ScriptDevice)this._devices[i];
        string deviceName = device.DeviceName;
        VallaraOrderedMap.Builder functions = device.Functions;

        // When the server already knows the engine, only the matching device's files are included.
        // With client-side detection, every device's files are included, because the choice
        // happens in the browser.
        if (!deviceCaps.ClientSideDetection && deviceName != deviceCaps.ShortEngine)
        {
          continue;
        }

        for (int j = 0; j < functions.Count; j++)
        {
          ScriptFunction function = (ScriptFunction)functions[j];
          this._renderIncludeFunction(ctx, function.Source);
        }
      }
    }

    private void _renderFunctions(RenderingContext ctx, StringBuilder scriptBuffer)
    {
      // Only functions with no Source are written here; file-backed functions were already
      // included as files.
      for (int i = 0; i < this._globalFunctions.Count; i++)
      {
        ScriptFunction function = (ScriptFunction)this._globalFunctions[i];
        if (function.Source == null)
        {
          this.RenderFunction(ctx, scriptBuffer, function);
        }
      }

      // Inline device functions are written for every device, without the engine filter used for
      // includes. Only their _browser assignments are filtered, in _renderBrowserObject.
      for (int i = 0; i < this._devices.Count; i++)
      {
        ScriptDevice device = (ScriptDevice)this._devices[i];
        VallaraOrderedMap.Builder functions = device.Functions;

        for (int j = 0; j < functions.Count; j++)
        {
          ScriptFunction function = (ScriptFunction)functions[j];
          if (function.Source == null)
          {
            this.RenderFunction(ctx, scriptBuffer, function);
          }
        }
      }
    }

    private void _renderEvents(RenderingContext ctx)
    {
      // Events registered with a Source are skipped; only events with inline code become handler
      // functions.
      for (int i = 0; i < this._globalEvents.Count; i++)
      {
        ScriptEvent evt = (ScriptEvent)this._globalEvents[i];
        if (evt.Source == null)
        {
          this.RenderEvent(ctx, evt);
        }
      }
    }

    private void _renderVars(RenderingContext ctx, StringBuilder scriptBuffer)
    {

      // Keys and values are read at the same index, so each name stays paired with its value.
      for (int i = 0; i < this._globalVars.Count; i++)
      {
        string name = (string)this._globalVars.Keys[i];
        string value = (string)this._globalVars[i];
        this.RenderVariable(ctx, scriptBuffer, name, value);
      }

    }

    private void _renderIncludeFunction(RenderingContext ctx, FileEntry source)
    {
      // A null source is a no-op, which lets callers pass function.Source without checking whether
      // the function is inline.
      if (source == null)
      {
        return;
      }

      // The key is the URL path the context gives for the file, so one file registered under
      // several names is still included once.
      if (this._alreadyInclude[source.GetUrlPath(ctx)] != null)
      {
        return;
      }
      else
      {
        this._alreadyInclude[source.GetUrlPath(ctx)] = VallaraBoolean.True;
      }

      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        XmlElement element = ctx.CreateNewElement("javaScript");
        ctx.PushElement(element);
        ctx.CreateNewBlankSpace(1);
      }

      // The include is rendered with an empty name; only the FileEntry identifies it.
      this.RenderIncludeScript(ctx, string.Empty, source);

      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync)
      {
        ctx.PopElement();
      }

    }

    private void _renderBrowserHeaderObject(RenderingContext ctx, StringBuilder scriptBuffer)
    {
      // The header is written only for full, non-async page renders; any async mode leaves the
      // buffer untouched.
      if (ctx.IsAsync != RenderingContext.AsyncMode.None)
      {
        return;
      }

      // Emits the declaration of the browser variable, initialised with RenderStrings.NEW_BROWSER,
      // through RenderVariable.
      this.RenderVariable(ctx, scriptBuffer, RenderStrings.BROWSERVAR, RenderStrings.NEW_BROWSER);

      if (ctx.IsDesignMode())
      {
        this.RenderCode(ctx, scriptBuffer, "_browser.IsDesignMode\t\t= true;" + RenderStrings.CRLF);
      }
      else
      {
        this.RenderCode(ctx, scriptBuffer, "_browser.IsDesignMode\t\t= false;" + RenderStrings.CRLF);
      }

      // Emits an empty function named RenderStrings.BROWSER, with no parameters, right after the
      // design-mode flag.
      this.RenderFunctionHeader(ctx, scriptBuffer, RenderStrings.BROWSER, string.Empty);
      this.RenderFunctionEnd(ctx, scriptBuffer);
    }

    public void _renderSimplifyBrowserObject(RenderingContext ctx, StringBuilder scriptBuffer)
    {
      // DefaultUrl stays an empty string when the HTTP connector redirects by domain.
      string defaultUrl = String.Empty;
      bool domainRedirect = false;

      this._renderBrowserHeaderObject(ctx, scriptBuffer);

      // DomainRedirect is read only from an HTTP connector; any other connector is treated as not
      // redirecting.
      if (ctx.ValdazaConnector is ValdazaHttpConnector)
      {
        domainRedirect = ((ValdazaHttpConnector)ctx.ValdazaConnector).DomainRedirect;
      }

      if (!domainRedirect)
      {
        // Example: a registered "main" path of "/app" becomes "/app/", and with site name "shop"
        // the result is "/app/shop". A path already ending in "/" is not doubled.
        defaultUrl = ctx.FileManager.GetRegisterUrlPath("main");

        if (!defaultUrl.EndsWith("/"))
        {
          defaultUrl += "/";
        }

        defaultUrl += ctx.Site.SiteName;
      }

      // Simplified mode always sets SimplifyMode to true and _isAjaxMode to false, whatever the
      // session or context says.
      this.RenderCode(ctx, scriptBuffer, "_browser.DefaultUrl\t\t= '" + defaultUrl + "';" + RenderStrings.CRLF);
      this.RenderCode(ctx, scriptBuffer, "_browser.SimplifyMode\t= true;" + RenderStrings.CRLF);
      this.RenderCode(ctx, scriptBuffer, "_browser._isAjaxMode\t= false;" + RenderStrings.CRLF);
    }

    private void _renderBrowserObject(RenderingContext ctx, StringBuilder scriptBuffer)
    {
      DeviceCaps deviceCaps = ctx.DeviceCapabilities;

      // Setting event handler
      for (int i = 0; i < this._devices.Count; i++)
      {
        ScriptDevice device = (ScriptDevice)this._devices[i];
        string deviceDetection = device.DeviceDetection;
        string functionPrefix = device.FunctionPrefix;
        string deviceName = device.DeviceName;

        // A device is used when detection happens on the client, or when its name equals the
        // engine the server detected. Example: without client-side detection and with ShortEngine
        // equal to the Mozilla device's name, only that device's assignments are written.
        if (deviceCaps.ClientSideDetection || deviceName == deviceCaps.ShortEngine)
        {
          if (deviceCaps.ClientSideDetection)
          {
            // With client-side detection, each device's assignments are wrapped in "if (detection)
            // { ... }", so the browser picks the matching set at run time.
            this.RenderCode(ctx, scriptBuffer, "if (" + deviceDetection + ") {" + RenderStrings.CRLF);
          }

          VallaraOrderedMap.Builder functions = device.Functions;

          for (int j = 0; j < functions.Count; j++)
          {
            ScriptFunction function = (ScriptFunction)functions[j];
            string name = function.Name;
            // Example: for function getElement and device prefix P, this writes
            // "_browser.getElement = PgetElement;" with OP_EQUAL and SEMICOLON taken from
            // RenderStrings.
            this.RenderCode(ctx, scriptBuffer,
                                "_browser." + name + " "
                              + RenderStrings.OP_EQUAL + " "
                              + functionPrefix + name
                              + RenderStrings.SEMICOLON + RenderStrings.CRLF);

          }

          if (deviceCaps.ClientSideDetection)
          {
            this.RenderCode(ctx, scriptBuffer, "}" + RenderStrings.CRLF);
          }
        }
      }

      // Every global function, whether file-backed or inline, gets an alias. For name validate
      // this writes "_browser.validate = " + BROWSER + "_validate;".
      for (int i = 0; i < this._globalFunctions.Count; i++)
      {
        ScriptFunction function = (ScriptFunction)this._globalFunctions[i];
        string name = function.Name;
        this.RenderCode(ctx, scriptBuffer,
                            "_browser." + name + " "
                          + RenderStrings.OP_EQUAL + " "
                          + RenderStrings.BROWSER + "_"
                          + name
                          + RenderStrings.SEMICOLON + RenderStrings.CRLF);
      }

      // Same default-URL rule as the simplified browser object: "main" path, a trailing slash if
      // missing, then the site name; empty under domain redirect.
      string defaultUrl = String.Empty;
      bool domainRedirect = false;

      if (ctx.ValdazaConnector is ValdazaHttpConnector)
      {
        domainRedirect = ((ValdazaHttpConnector)ctx.ValdazaConnector).DomainRedirect;
      }

      if (!domainRedirect)
      {
        defaultUrl = ctx.FileManager.GetRegisterUrlPath("main");

        if (!defaultUrl.EndsWith("/"))
        {
          defaultUrl += "/";
        }

        defaultUrl += ctx.Site.SiteName;
      }

      this.RenderCode(ctx, scriptBuffer, "_browser.DefaultUrl\t\t= '" + defaultUrl + "';" + RenderStrings.CRLF);

      // The session's SimplifyUrlState is concatenated as its string form, directly after the
      // equals sign.
      this.RenderCode(ctx, scriptBuffer, "_browser.SimplifyMode\t= " + ctx.Session.SimplifyUrlState + RenderStrings.CRLF);

      this.RenderCode(ctx, scriptBuffer, "_browser._text\t\t= null;" + RenderStrings.CRLF);
      this.RenderCode(ctx, scriptBuffer, "_browser._days\t\t= null;" + RenderStrings.CRLF);
      this.RenderCode(ctx, scriptBuffer, "_browser._leapDays = null;" + RenderStrings.CRLF);
      // The localized validation error text is passed through JsQuote before being assigned to
      // _browser._validError.
      this.RenderCode(ctx, scriptBuffer, "_browser._validError = " + VallaraString.JsQuote(RenderLocalizedStringsBase.ERROR_VALID, false) + ";" + RenderStrings.CRLF);
      // Decimal and thousands separators are written inside single quotes, straight from
      // VallaraCoreStringsPublic.
      this.RenderCode(ctx, scriptBuffer, "_browser.DEC_SEP = '" + VallaraCoreStringsPublic.DecimalSeparator + "';" + RenderStrings.CRLF);
      this.RenderCode(ctx, scriptBuffer, "_browser.THO_SEP = '" + VallaraCoreStringsPublic.ThousandsSeparator + "';" + RenderStrings.CRLF);
      // Language and country are joined with an underscore; for example, "fr" and "FR" give
      // '_browser.CurrentServerLang = 'fr_FR';'.
      this.RenderCode(ctx, scriptBuffer,
                          "_browser.CurrentServerLang = '"
                          + ctx.Session.Language + "_" + ctx.Session.LanguageCountry
                          + "';" + RenderStrings.CRLF);

      // _isAjaxMode is true only when the render is HtmlAsync and the context reports Ajax
      // support; every other case writes false.
      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync && ctx.AjaxSupport)
      {
        this.RenderCode(ctx, scriptBuffer, "_browser._isAjaxMode\t\t= true;" + RenderStrings.CRLF);
      }
      else
      {
        this.RenderCode(ctx, scriptBuffer, "_browser._isAjaxMode\t\t= false;" + RenderStrings.CRLF);
      }

      if (this._initCode != null)
      {
        // Init code is appended after every _browser assignment, so it can rely on the aliases and
        // settings above.
        scriptBuffer.Append(this._initCode.ToString());
      }
    }

    #endregion

    #region protected technical part

    /// <summary>
    /// Empty here: nothing is emitted for includes unless a derived class overrides this hook.
    /// </summary>
    protected virtual void RenderIncludeScript(RenderingContext ctx, string name, FileEntry source)
    {
      //EMPTY
    }

    /// <summary>
    /// Empty here: global code collected by AddGlobalCode produces no output unless a derived class
    /// overrides this hook.
    /// </summary>
    protected virtual void RenderGlobalCode(RenderingContext ctx, string code)
    {
      //EMPTY
    }

    /// <summary>
    /// forEvent and evt are null for plain scripts; RenderEvent passes the target and event name
    /// for inline handlers. The body is empty here.
    /// </summary>
    protected virtual void RenderScript(RenderingContext ctx, string name, string content, string forEvent, string evt)
    {
      //EMPTY
    }

    /// <summary>
    /// Empty here: row scripts are dropped unless a derived class overrides this hook.
    /// </summary>
    protected virtual void RenderRowScript(RenderingContext ctx, string rowContent)
    {
      //EMPTY
    }

    /// <summary>
    /// Example: varName x and value 1 give VAR + " x " + OP_EQUAL + " 1 " + SEMICOLON + CRLF. The
    /// value is appended as given, so string values must arrive already quoted.
    /// </summary>
    protected virtual void RenderVariable(RenderingContext ctx, StringBuilder buff, string varName, string value)
    {
      buff.Append(RenderStrings.VAR);
      buff.Append(" ");
      buff.Append(varName);
      buff.Append(" ");
      buff.Append(RenderStrings.OP_EQUAL);
      buff.Append(" ");
      buff.Append(value);
      buff.Append(" ");
      buff.Append(RenderStrings.SEMICOLON);
      buff.Append(RenderStrings.CRLF);
    }

    /// <summary>
    /// A null param yields empty parentheses. The header ends with the opening brace and a line
    /// break, so RenderFunctionEnd must follow to close it.
    /// </summary>
    protected void RenderFunctionHeader(RenderingContext ctx, StringBuilder buff, string functionName, string param)
    {
      buff.Append(RenderStrings.FUNCTION);
      buff.Append(" ");
      buff.Append(functionName);
      buff.Append(RenderStrings.OPEN_BRACKET);

      if (param != null)
        buff.Append(param);

      buff.Append(RenderStrings.CLOSED_BRACKET);
      buff.Append(RenderStrings.CRLF);
      buff.Append(RenderStrings.OPEN_BRACE);
      buff.Append(RenderStrings.CRLF);
    }

    /// <summary>
    /// Appends the code unchanged, with no separator; callers add their own CRLF.
    /// </summary>
    protected void RenderCode(RenderingContext ctx, StringBuilder buff, string code)
    {
      buff.Append(code);
    }

    /// <summary>
    /// Closes the function body and leaves a blank line before whatever follows.
    /// </summary>
    protected void RenderFunctionEnd(RenderingContext ctx, StringBuilder buff)
    {
      buff.Append(RenderStrings.CLOSED_BRACE);
      buff.Append(RenderStrings.CRLF);
      buff.Append(RenderStrings.CRLF);
    }

    protected void RenderFunction(RenderingContext ctx, StringBuilder buff, ScriptFunction function)
    {
      this.RenderFunction(ctx, buff, function, false);
    }

    /// <summary>
    /// ignoreBrowserObject chooses the bare Name over FullName. The four-argument overload without
    /// the flag passes false, so the functions rendered by _renderFunctions are named by FullName.
    /// </summary>
    protected void RenderFunction(RenderingContext ctx, StringBuilder buff, ScriptFunction function, bool ignoreBrowserObject)
    {
      string functionName = null;
      string param = function.Parameters;

      if (ignoreBrowserObject)
      {
        functionName = function.Name;
      }
      else
      {
        functionName = function.FullName;
      }

      this.RenderFunctionHeader(ctx, buff, functionName, param);
      this.RenderCode(ctx, buff, function.Contents);
      this.RenderFunctionEnd(ctx, buff);
    }

    protected void RenderEvent(RenderingContext ctx, ScriptEvent evt)
    {
      string eventFor = evt.For;
      string eventName = evt.Event;
      string content = evt.Contents;
      string functionName = evt.Name;

      StringBuilder buf = new StringBuilder(10000);

      // Every '#' is replaced so the name is a valid function name. For a name such as
      // "btn#onclick", the handler becomes btn_onclick.
      string name = functionName.Replace('#', '_');

      // The generated handler always takes one parameter, named event.
      this.RenderFunctionHeader(ctx, buf, name, "event");

      this.RenderCode(ctx, buf, content);
      this.RenderFunctionEnd(ctx, buf);

      // On Mozilla engines, the handler is attached by an addEvent call appended to the same
      // script. The event name is cut at position 2 when it starts with "on", so "onclick" is
      // passed as "click".
      if (ctx.DeviceCapabilities.IsMozillaEngine)
      {
        if (eventName.StartsWith("on"))
        {
          eventName = VallaraString.SubString(eventName, 2);
        }

        buf.Append("addEvent(\"");
        buf.Append(eventName);
        buf.Append("\", ");
        buf.Append(eventFor);
        buf.Append(", " + name + ");");

        this.RenderScript(ctx, functionName, buf.ToString(), null, null);
      }
      else
      {
        // On other engines, the function definition is rendered first. Then a second script, bound
        // to the target and event name, calls it with "return name(event);".
        this.RenderScript(ctx, functionName, buf.ToString(), null, null);
        this.RenderScript(ctx, functionName, "return " + name + "(event);", eventFor, eventName);
      }
    }

    #endregion

    #region Register for bizDomain

    public virtual void RegisterScript(RenderingContext ctx)
    {

      // Without JavaScript support, nothing is registered.
      if (!ctx.HasJSSupport())
      {
        return;
      }

      FileEntry source = ctx.TryGetFileEntry("Valdaza/Common.js");

      // In any async mode, the method returns before registering anything, even though the common
      // file was already looked up.
      if (ctx.IsAsync != RenderingContext.AsyncMode.None)
      {
        return;
      }

      // Common part
      if (source != null)
      {
        // Functions from the common and form files are registered as external globals. They are
        // emitted as file includes plus _browser aliases, never as inline code.
        this.RegisterExternalGlobalFunction("displayMessage", source);
        this.RegisterExternalGlobalFunction("preGetLanguageText", source);
        this.RegisterExternalGlobalFunction("getLanguageText", source);
      }

      // Form part
      source = ctx.TryGetFileEntry("Valdaza/Form.js");

      if (source != null)
      {
        this.RegisterExternalGlobalFunction("submitSource", source);
        this.RegisterExternalGlobalFunction("precheck", source);
        this.RegisterExternalGlobalFunction("checkNumericInput", source);
        this.RegisterExternalGlobalFunction("get_FieldValue", source);
        this.RegisterExternalGlobalFunction("set_FieldValue", source);
        this.RegisterExternalGlobalFunction("validate", source);
        this.RegisterExternalGlobalFunction("getDateFormat", source);
        this.RegisterExternalGlobalFunction("isValidDate", source);
        this.RegisterExternalGlobalFunction("parseDate", source);
      }

      // Dom for Microsoft Internet Explorer
      source = ctx.TryGetFileEntry("Valdaza/Dom.js");

      if (source != null)
      {
        // The device names "IE", "MOZ" and "NAV" must match registered device names. If GetDevice
        // finds none, RegisterExternalDeviceFunction returns without registering.
        this.RegisterExternalDeviceFunction("resetElement", source, "IE");
        this.RegisterExternalDeviceFunction("showInlineError", source, "IE");
        this.RegisterExternalDeviceFunction("showMessageError", source, "IE");
        this.RegisterExternalDeviceFunction("getElement", source, "IE");
        this.RegisterExternalDeviceFunction("focusElement", source, "IE");
        this.RegisterExternalDeviceFunction("getElements", source, "IE");
        this.RegisterExternalDeviceFunction("getFormElement", source, "IE");
        this.RegisterExternalDeviceFunction("getLanguage", source, "IE");
        this.RegisterExternalDeviceFunction("showElement", source, "IE");
        this.RegisterExternalDeviceFunction("onSetActiveCheck", source, "IE");
        this.RegisterExternalDeviceFunction("resetForms", source, "IE");
        this.RegisterExternalDeviceFunction("setAbsElementPos", source, "IE");
        this.RegisterExternalDeviceFunction("setElementWidthHeight", source, "IE");
        this.RegisterExternalDeviceFunction("setElementWidthHeight", source, "IE");
        this.RegisterExternalDeviceFunction("valdazaCheck", source, "IE");
      }

      // Dom for Mozilla
      source = ctx.TryGetFileEntry("Valdaza/Dom_Mozilla.js");

      if (source != null)
      {
        this.RegisterExternalDeviceFunction("resetElement", source, "MOZ");
        this.RegisterExternalDeviceFunction("showInlineError", source, "MOZ");
        this.RegisterExternalDeviceFunction("showMessageError", source, "MOZ");
        this.RegisterExternalDeviceFunction("getElement", source, "MOZ");
        this.RegisterExternalDeviceFunction("focusElement", source, "MOZ");
        this.RegisterExternalDeviceFunction("getElements", source, "MOZ");
        this.RegisterExternalDeviceFunction("getFormElement", source, "MOZ");
        this.RegisterExternalDeviceFunction("getLanguage", source, "MOZ");
        this.RegisterExternalDeviceFunction("showElement", source, "MOZ");
        this.RegisterExternalDeviceFunction("onSetActiveCheck", source, "MOZ");
        this.RegisterExternalDeviceFunction("resetForms", source, "MOZ");
        this.RegisterExternalDeviceFunction("setAbsElementPos", source, "MOZ");
        this.RegisterExternalDeviceFunction("setElementWidthHeight", source, "MOZ");
        this.RegisterExternalDeviceFunction("setElementWidthHeight", source, "MOZ");
        this.RegisterExternalDeviceFunction("valdazaCheck", source, "MOZ");
      }

      // Dom for Netscape
      source = ctx.TryGetFileEntry("Valdaza/Dom_NS.js");

      if (source != null)
      {
        this.RegisterExternalDeviceFunction("resetElement", source, "NAV");
        this.RegisterExternalDeviceFunction("showInlineError", source, "NAV");
        this.RegisterExternalDeviceFunction("showMessageError", source, "NAV");
        this.RegisterExternalDeviceFunction("getElement", source, "NAV");
        this.RegisterExternalDeviceFunction("focusElement", source, "NAV");
        this.RegisterExternalDeviceFunction("getElements", source, "NAV");
        this.RegisterExternalDeviceFunction("getFormElement", source, "NAV");
        this.RegisterExternalDeviceFunction("getLanguage", source, "NAV");
        this.RegisterExternalDeviceFunction("showElement", source, "NAV");
        this.RegisterExternalDeviceFunction("onSetActiveCheck", source, "NAV");
        this.RegisterExternalDeviceFunction("resetForms", source, "NAV");
        this.RegisterExternalDeviceFunction("setAbsElementPos", source, "NAV");
        this.RegisterExternalDeviceFunction("setElementWidthHeight", source, "NAV");
        this.RegisterExternalDeviceFunction("setElementWidthHeight", source, "NAV");
        this.RegisterExternalDeviceFunction("valdazaCheck", source, "NAV");
      }

      // Plain external scripts go by logical name; a name registered earlier keeps its first file.
      source = ctx.TryGetFileEntry("ECommerce/compatibility.js");

      if (source != null)
      {
        this.RegisterExternalScript("ECommerceCompatibility", source);
      }

      source = ctx.TryGetFileEntry("Utils/popup.js");

      if (source != null)
      {
        this.RegisterExternalScript("Utils", source);
      }

      source = ctx.TryGetFileEntry("Utils/multiviewcomponent.js");

      if (source != null)
      {
        this.RegisterExternalScript("MultiviewComponent", source);
      }

      // Uses the session's AjaxSupport, not ctx.AjaxSupport, which decides _isAjaxMode at render
      // time.
      if (ctx.Session.AjaxSupport)
      {
        this.AddCalendarScript(ctx);
        this.AddMenuScript(ctx);
        this.AddTreeViewScript(ctx);
      }
    }

    public void AddCalendarScript(RenderingContext ctx)
    {
      // The calendar is skipped only when the render is HtmlAsync and the calendar was already
      // marked inserted. Menu and tree view skip on any async mode.
      if (ctx.IsAsync == RenderingContext.AsyncMode.HtmlAsync && ctx.GetScriptInserted("calendar"))
      {
        return;
      }

      FileEntry source = ctx.GetFileEntry("Utils/calendar.js");

      if (source != null)
      {
        this.RegisterExternalScript("calendar", source);
      }

      // The marker is set even when the file was not found.
      ctx.SetScriptInserted("calendar");
    }

    public void AddMenuScript(RenderingContext ctx)
    {

      // Skipped only when the render is async and the menu was already marked inserted; otherwise
      // registration relies on RegisterExternalScript's name check.
      if (ctx.IsAsync != RenderingContext.AsyncMode.None && ctx.GetScriptInserted("menu"))
      {
        return;
      }

      FileEntry source = ctx.GetFileEntry("Menu/menu.js");

      if (source != null)
      {
        this.RegisterExternalScript("menu", source);
      }

      // The menu marker is set even when the file was not found.
      ctx.SetScriptInserted("menu");
    }

    public void AddTreeViewScript(RenderingContext ctx)
    {

      // Same rule as the menu: skipped only in async mode after an earlier insertion.
      if (ctx.IsAsync != RenderingContext.AsyncMode.None && ctx.GetScriptInserted("treeview"))
      {
        return;
      }

      FileEntry source = ctx.GetFileEntry("Menu/treeview.js");

      if (source != null)
      {
        this.RegisterExternalScript("treeview", source);
      }

      // The tree-view marker is set whether or not a file was registered.
      ctx.SetScriptInserted("treeview");
    }

    #endregion

    #region Registration methods

    public void RegisterDevice(string deviceName, string devicePrefix, string deviceDetect)
    {
      // Only the first registration of a device name is kept; later calls with another prefix or
      // detection string are ignored.
      if (this._devices.Lookup(deviceName) == null)
      {
        ScriptDevice device = new ScriptDevice(this, deviceName, devicePrefix, deviceDetect, false);
        this._devices.Add(deviceName, device);
      }
    }

    public ScriptDevice GetDevice(string deviceName)
    {
      // Returns null when no device has that name.
      return (ScriptDevice)this._devices.Lookup(deviceName);
    }

    public void RegisterExternalScript(string name, FileEntry source)
    {
      // First registration wins; a later source under the same name is ignored.
      if (this._externalSource.Lookup(name) == null)
      {
        this._externalSource.Add(name, source);
      }
    }

    public void RegisterRowTopScript(string name, string rowSource)
    {
      // First row script per name wins. Null or empty text can be stored here, but it is skipped
      // when rendering.
      if (this._externalRowSource.Lookup(name) == null)
      {
        this._externalRowSource.Add(name, rowSource);
      }
    }

    public ScriptFunction GetFunction(string name)
    {
      return (ScriptFunction)this._globalFunctions.Lookup(name);
    }

    public ScriptEvent GetEvent(string eventFor, string eventId)
    {
      // Events are keyed as eventFor + "#" + eventId; for example, GetEvent("btn", "onclick")
      // looks up "btn#onclick".
      return (ScriptEvent)this._globalEvents.Lookup(eventFor + "#" + eventId);
    }

    public void RegisterExternalGlobalFunction(string name, FileEntry source)
    {
      // If a function of that name already exists, even an inline one, nothing changes.
      ScriptFunction function = this.GetFunction(name);
      if (function == null)
      {
        function = new ScriptFunction(name);
        function.Source = source;
        this._globalFunctions.Add(name, function);
      }
    }

    public void RegisterExternalGlobalEvents(string eventFor, string eventId, FileEntry source)
    {
      // Skips registration when an event with that key already exists.
      ScriptEvent function = this.GetEvent(eventFor, eventId);
      if (function == null)
      {
        function = new ScriptEvent(eventFor, eventId);
        function.Source = source;
        // Stored under the eventFor#eventId key with a Source, so _renderEvents never writes it as
        // an inline handler.
        this._globalEvents.Add(eventFor + "#" + eventId, function);
      }
    }

    /// <summary>
    /// Unlike RegisterGlobalFunction, this adds without checking for an existing name. Duplicates
    /// depend on how VallaraOrderedMap.Builder.Add treats them.
    /// </summary>
    public void RegisterFunction(ScriptFunction function)
    {
      // A null function is silently ignored.
      if (function != null)
      {
        this._globalFunctions.Add(function.Name, function);
      }
    }

    public void RegisterEvent(ScriptEvent evt)
    {
      if (evt != null)
      {
        // Stored under evt.Name, while GetEvent searches by eventFor + "#" + eventId. The two meet
        // only when ScriptEvent forms its Name that way.
        this._globalEvents.Add(evt.Name, evt);
      }
    }

    public void RegisterExternalDeviceFunction(string name, FileEntry source, string deviceName)
    {
      // An unknown device name makes the call a silent no-op.
      ScriptDevice device = this.GetDevice(deviceName);
      if (device == null)
        return;

      // Calls AddFunction on every call without checking for the name first; how a repeat is
      // handled depends on ScriptDevice.
      ScriptFunction func = device.AddFunction(name);
      func.Source = source;
    }

    public void RegisterGlobalFunction(string name, string code)
    {
      // Delegates with null parameters, so the function is declared with empty parentheses.
      this.RegisterGlobalFunction(name, null, code);
    }

    public void RegisterGlobalVariable(string name, string value)
    {
      // No existing-name check is made here, unlike the function registrations.
      this._globalVars.Add(name, value);
    }

    public void RegisterGlobalFunction(string name, string parameters, string code)
    {
      // First registration wins, and later calls are ignored entirely, code included. So calling
      // AddSubmitFunction twice for one form keeps the first body.
      if (this.GetFunction(name) == null)
      {
        ScriptFunction function = new ScriptFunction(name);

        if (parameters != null)
        {
          function.Parameters = parameters;
        }

        if (code != null)
        {
          function.AppendContents(code);
        }

        this._globalFunctions.Add(name, function);
      }
    }

    public void AddGlobalEventCode(string eventFor, string eventId, string code)
    {
      // Appends to an existing event's body, or creates the event with this code and no
      // parameters.
      ScriptEvent evt = this.GetEvent(eventFor, eventId);

      if (evt != null)
      {
        evt.AppendContents(code);
      }
      else
      {
        this.RegisterGlobalEvent(eventFor, eventId, null, code);
      }
    }

    public void RegisterGlobalEvent(string eventFor, string eventId, string parameters, string code)
    {
      ScriptEvent evt = this.GetEvent(eventFor, eventId);

      if (evt == null)
      {
        evt = new ScriptEvent(eventFor, eventId);

        // Parameters are applied only when the event is created; a later call cannot change them.
        if (parameters != null)
          evt.Parameters = parameters;

        this._globalEvents.Add(evt.Name, evt);
      }

      // Code is appended whether the event is new or already existed, so repeated calls
      // concatenate bodies.
      if (code != null)
      {
        evt.AppendContents(code);
      }
    }

    public void RegisterDeviceFunction(string name, string parameters, string code, string deviceName)
    {
      ScriptDevice device = this.GetDevice(deviceName);
      if (device == null)
        return;

      // An existing device function with this name is left unchanged, code included.
      if (device.GetFunction(name) == null)
      {
        ScriptFunction function = device.AddFunction(name);

        if (parameters != null)
          function.Parameters = parameters;

        if (code != null)
          function.AppendContents(code);
      }
    }

    public void AddGlobalCode(string code)
    {
      // Lazily created, so a null _globalCode means no global code was ever added.
      if (this._globalCode == null)
      {
        this._globalCode = new StringBuilder();
      }

      this._globalCode.Append(code);
    }

    public void AddInitCode(string code)
    {
      // Lazily created; appended code accumulates in call order.
      if (this._initCode == null)
      {
        this._initCode = new StringBuilder();
      }

      this._initCode.Append(code);
    }

    #endregion

    #region RegisterCode for bizDomain

    /// <summary>
    /// Suffix for generated submit functions; form f1 gets f1_form_onsubmit.
    /// </summary>
    public static readonly string ONSUBMIT = "_form_onsubmit";

    /// <summary>
    /// Suffix for generated pre-submit functions; form f1 gets f1_form_presubmit.
    /// </summary>
    public static readonly string PRESUBMIT = "_form_presubmit";

    private void _addPrecheck(StringBuilder builder, string name, string formName, string stype, bool isUpper)
    {
      // Writes _browser.precheck(name, formName, type, true|false); with JsQuote-quoted strings;
      // the last parameter closes the parenthesis.
      builder.Append("_browser.precheck(");
      this._addFunctionParameter(builder, VallaraString.JsQuote(name, false));
      this._addFunctionParameter(builder, VallaraString.JsQuote(formName, false), false);
      this._addFunctionParameter(builder, VallaraString.JsQuote(stype, false));
      this._addFunctionParameter(builder, isUpper ? "true" : "false", true);
      builder.Append(";");
    }

    public void AddSubmitFunction(RenderingContext ctx, string htmlAction, string formName, string pageName, VallaraOrderedMap.Builder submitElements, VallaraHashtable bindingTranslation, VallaraValidateConstraints validateConstraints, ValdazaValidateModeEnum? validateMode)
    {
      StringBuilder buf = new StringBuilder(500);
      string validateMethodName;

      // The generated function returns true at once when the form element is not on the page.
      buf.Append("if (_browser.getElement('" + formName + "')==null)");

      buf.Append(RenderStrings.CRLF);

      buf.Append("   return true;");
      buf.Append(RenderStrings.CRLF);

      // The source of the action is reported before any hidden field is set.
      buf.Append("_browser.submitSource(action_source, '" + formName + "');");

      // The hidden context and script fields are set only when the form has the Valdaza fields.
      // Validation is also wired only in that case.
      if (ctx.Form == null || !ctx.Form.GetNoValdazaField())
      {
        // The context key and action script are written into the form's __valdaza_contextKey and
        // __valdaza_script fields.
        buf.Append("document.");
        buf.Append(formName);
        buf.Append(".__valdaza_contextKey.value = contextKey;");
        buf.Append(RenderStrings.CRLF);

        buf.Append("document.");
        buf.Append(formName);
        buf.Append(".__valdaza_script.value = action_script;");
        buf.Append(RenderStrings.CRLF);

        // A validator is generated only when there is at least one constraint, and only for forms
        // that carry the Valdaza fields.
        if (validateConstraints != null && validateConstraints.ValidationCount > 0)
        {
          // The validator is named formName + "_form_onvalidate", is registered first as a global
          // function, and is called through its _browser alias.
          validateMethodName = formName + "_form_onvalidate";
          this.AddValidateFunction(ctx, validateMethodName, formName, submitElements, bindingTranslation, validateConstraints, validateMode);

          // The validator runs only for the action modes default, skipsequencecheck and validate,
          // compared in lower case.
          buf.Append("if (action_mode.toLowerCase() == 'default' ||\t");
          buf.Append(RenderStrings.CRLF);
          buf.Append("    action_mode.toLowerCase() == 'skipsequencecheck' ||\t");
          buf.Append(RenderStrings.CRLF);
          buf.Append("    action_mode.toLowerCase() == 'validate')\t");
          buf.Append(RenderStrings.CRLF);

          // The validator call is emitted only for non-Navigator engines.
          if (!ctx.DeviceCapabilities.IsNavigatorEngine)
          {
            buf.Append("if (!_browser.");
            buf.Append(validateMethodName);
            buf.Append("())\t\t");
            buf.Append(RenderStrings.CRLF);
            buf.Append("   return false;\t\t\t\t\t\t\t\t\t\t\t\t");
          }

          // This semicolon always closes the generated if, whether or not the validator call was
          // emitted.
          buf.Append(";" + RenderStrings.CRLF);
          buf.Append(RenderStrings.CRLF);
        }
      }

      // For async and Ajax submits, the form fields are serialised as "name=value&". The names and
      // values are URL-encoded, and the request is sent to htmlAction instead of submitting the form.
      buf.Append("if (isAsync || isAjax)" + RenderStrings.CRLF);
      buf.Append("{" + RenderStrings.CRLF);
      // Control When Valdaza uses Ajax or Async  
      buf.Append("    postVar='';" + RenderStrings.CRLF);
      buf.Append("    " + RenderStrings.CRLF);
      // The form's .all collection is used first, falling back to .elements when .all is null.
      buf.Append("    col = document." + formName + ".all;" + RenderStrings.CRLF);
      buf.Append("    if (col==null) col = document." + formName + ".elements;" + RenderStrings.CRLF);
      buf.Append("    " + RenderStrings.CRLF);
      buf.Append("    for (i=0;i<col.length;i++)" + RenderStrings.CRLF);
      buf.Append("    {" + RenderStrings.CRLF);
      buf.Append("          elm = col[i];" + RenderStrings.CRLF);
      // Elements with an empty type or no name are left out of postVar.
      buf.Append("          if (elm.type!='' && elm.name!=undefined)" + RenderStrings.CRLF);
      buf.Append("          {" + RenderStrings.CRLF);
      buf.Append("              postVar = postVar + encodeURIComponent(elm.name) + '=' + encodeURIComponent(elm.value) + '&';" + RenderStrings.CRLF);
      buf.Append("          }" + RenderStrings.CRLF);
      buf.Append("    }" + RenderStrings.CRLF);
      buf.Append(RenderStrings.CRLF);

      // When both flags are set, the async path wins over the Ajax one.
      buf.Append("    if (isAsync)" + RenderStrings.CRLF);
      buf.Append("    {" + RenderStrings.CRLF);
      buf.Append("     goAsyncAction('" + htmlAction + "', postVar);" + RenderStrings.CRLF);
      buf.Append("    }" + RenderStrings.CRLF);

      buf.Append("    else if (isAjax)" + RenderStrings.CRLF);
      buf.Append("    {" + RenderStrings.CRLF);
      buf.Append("         goAjaxAction('" + htmlAction + "', postVar);" + RenderStrings.CRLF);
      buf.Append("    }" + RenderStrings.CRLF);

      buf.Append("}" + RenderStrings.CRLF);
      buf.Append("else" + RenderStrings.CRLF);
      buf.Append("{" + RenderStrings.CRLF);
      // Control When Valdaza uses NORMAL SUBMIT  
      buf.Append("     if (needSecurityContext)" + RenderStrings.CRLF);
      buf.Append("     {" + RenderStrings.CRLF);
      // The security token is copied from the _xmlToken element into __valdaza_contextSecurity
      // only when needSecurityContext is true.
      buf.Append("        securityToken = _browser.getElement(\"_xmlToken\");" + RenderStrings.CRLF);

      buf.Append("document.");
      buf.Append(formName);
      buf.Append(".__valdaza_contextSecurity.value = securityToken.value;");
      buf.Append(RenderStrings.CRLF);

      buf.Append("     }" + RenderStrings.CRLF);

      // The form action is set to htmlAction just before submit(), so the normal submit posts
      // there.
      buf.Append("     document." + formName + ".action = '" + htmlAction + "';" + RenderStrings.CRLF);

      buf.Append("     document." + formName + ".submit();" + RenderStrings.CRLF);
      buf.Append("}" + RenderStrings.CRLF);
      buf.Append(RenderStrings.CRLF);
      // After the guard, the generated function returns false at its end, once it has handled the
      // submit itself.
      buf.Append("return false;");
      buf.Append(RenderStrings.CRLF);

      // The parameter list is fixed, and callers of the generated function must pass arguments in
      // exactly this order.
      this.RegisterGlobalFunction(formName + ONSUBMIT, "contextKey, action_source, action_mode, action_script, isAsync, isAjax, needSecurityContext", buf.ToString());
    }

    public void AddPreSubmitFunction(RenderingContext ctx, string formName, VallaraOrderedMap.Builder submitElements)
    {
      StringBuilder buf = new StringBuilder(500);

      int i;
      int size = 0;

      // Check if Form is in page
      buf.Append("if (_browser.getElement('" + formName + "')==null)");

      buf.Append(RenderStrings.CRLF);

      buf.Append("   return;");
      buf.Append(RenderStrings.CRLF);

      // A null submitElements leaves size at 0, so the function contains only the form guard.
      if (submitElements != null)
      {
        size = submitElements.Count;
      }

      for (i = 0; i < size; i++)
      {
        SubmitElement subm = (SubmitElement)submitElements[i];
        string name = subm.Name;
        VallaraValidateElement.FieldTypeEnum type = subm.Type;
        // The enum member name is passed to precheck as the type string.
        string typeValue = type.ToString();
        bool isUpper = subm.IsUpper;

        // A precheck is emitted only for upper-case fields, checkboxes and radio inputs.
        if (isUpper || type == VallaraValidateElement.FieldTypeEnum.CheckBox || type == VallaraValidateElement.FieldTypeEnum.InputRadio)
        {
          this._addPrecheck(buf, name, formName, typeValue, isUpper);
          buf.Append(RenderStrings.CRLF);
        }
      }

      // Registered through the two-argument overload, so the function has no parameters.
      this.RegisterGlobalFunction(formName + PRESUBMIT, buf.ToString());
    }

    public void AddValidateFunction(RenderingContext ctx, string validateMethodName, string formName, VallaraOrderedMap.Builder submitElements, VallaraHashtable bindingTranslation, VallaraValidateConstraints validateConstraints, ValdazaValidateModeEnum? validateMode)
    {
      StringBuilder buf = new StringBuilder(1000);
      int i;
      int size = 0;

      // Tracks names already reset, so each field gets at most one resetElement call even when it
      // has several constraints.
      VallaraHashtable displayMessageDone = new VallaraHashtable();

      if (validateConstraints != null)
      {
        size = validateConstraints.ValidationCount;
      }

      // failed stays false unless an inline or tooltip check fails.
      buf.Append("var failed = false;\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
      buf.Append(RenderStrings.CRLF);

      // With no form on the page, the validator returns failed, which is still false here.
      buf.Append("if (_browser.getElement('" + formName + "')==null)");
      buf.Append(RenderStrings.CRLF);

      buf.Append("   return failed;");
      buf.Append(RenderStrings.CRLF);

      // With mode None, only the guard and the final return are generated.
      if (validateMode != ValdazaValidateModeEnum.None)
      {
        for (i = 0; i < size; i++)
        {
          VallaraValidateElement constraint = validateConstraints.GetValidateElement(i);
          string name = constraint.Name;
          string resetName = null;

          // bindingTranslation maps a constraint name to the field name used in the page. An
          // untranslated name is kept as is.
          string tmpName = (string)bindingTranslation[name];

          if (tmpName != null)
          {
            name = tmpName;
          }

          // resetName is set only in the inline and tooltip modes; in every other mode it stays
          // null and no reset is written.
          if (validateMode == ValdazaValidateModeEnum.Inline || validateMode == ValdazaValidateModeEnum.TooltipManu || validateMode == ValdazaValidateModeEnum.TooltipForce || validateMode == ValdazaValidateModeEnum.TooltipAuto)
          {
            resetName = name;
          }

          if (displayMessageDone[name] == null && resetName != null)
          {
            buf.Append("_browser.resetElement(");
            this._addFunctionParameter(buf, VallaraString.JsQuote(name, false));
            this._addFunctionParameter(buf, VallaraString.JsQuote(resetName + "Error", false), true);
            buf.Append(";\t\t\t\t\t");
            buf.Append(RenderStrings.CRLF);

            displayMessageDone[name] = VallaraBoolean.True;
          }
        }

        buf.Append(" \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
        buf.Append(RenderStrings.CRLF);

        buf.Append(" \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
        buf.Append(RenderStrings.CRLF);

        for (i = 0; i < size; i++)
        {
          VallaraValidateElement constraint = validateConstraints.GetValidateElement(i);

          // The message is encoded here, and JsQuote is applied on top wherever it is emitted.
          string message = StringEncoder.Encode(constraint.Message);
          string name = constraint.Name;
          VallaraValidateElement.OperatorEnum ope = constraint.Operator;
          string resetName = null;

          string tmpName = (string)bindingTranslation[name];

          if (tmpName != null)
          {
            name = tmpName;
          }

          if (validateMode == ValdazaValidateModeEnum.Inline || validateMode == ValdazaValidateModeEnum.TooltipManu || validateMode == ValdazaValidateModeEnum.TooltipForce || validateMode == ValdazaValidateModeEnum.TooltipAuto)
          {
            resetName = name;
          }

          // A constraint with no Value that is neither a date nor a number produces no check.
          if (constraint.Value != null || constraint.IsDate || constraint.IsNumber)
          {
            string fieldType = "";

            // Dates win over numeric types; a constraint whose type is neither Integer nor Decimal
            // gets an empty field type.
            if (constraint.IsDate)
            {
              fieldType = "date";
            }
            else
            {
              if (constraint.Type == VallaraValidateElement.FieldTypeEnum.Integer)
              {
                fieldType = "integer";
              }
              else if (constraint.Type == VallaraValidateElement.FieldTypeEnum.Decimal)
              {
                fieldType = "decimal";
              }
            }

            string displayMessageValue = message;

            // In the inline and tooltip modes, validate gets a null message, because
            // showInlineError displays it instead.
            if (resetName != null)
              displayMessageValue = null;

            // The lookup uses the translated name; a constraint with no matching submit element
            // produces no check.
            SubmitElement submE = (SubmitElement)submitElements.Lookup(name);

            if (submE != null)
            {
              // A check is skipped only for a mandatory constraint on a checkbox.
              if (!(submE.Type == VallaraValidateElement.FieldTypeEnum.CheckBox)
              || !(constraint.ValidationType == VallaraValidateElement.ValidationTypeEnum.Mandatory))
              {
                buf.Append("if (!_browser.validate(");
                this._addFunctionParameter(buf, VallaraString.JsQuote(name, false));
                this._addFunctionParameter(buf, VallaraString.JsQuote(formName, false));
                this._addFunctionParameter(buf, VallaraString.JsQuote(fieldType, false));
                this._addFunctionParameter(buf, VallaraString.JsQuote(constraint.TypeFormat, false));
                this._addFunctionParameter(buf, VallaraString.JsQuote((string)constraint.ValidationType.SqlValue, false));
                this._addFunctionParameter(buf, VallaraString.JsQuote((string)ope.SqlValue, false));
                this._addFunctionParameter(buf, VallaraString.JsQuote(constraint.Value, false));
                this._addFunctionParameter(buf, VallaraString.JsQuote(displayMessageValue, false), true);
                buf.Append(") {\t\t\t\t\t\t\t\t\t\t\t\t\t");
                buf.Append(RenderStrings.CRLF);

                if (validateMode == ValdazaValidateModeEnum.Inline || validateMode == ValdazaValidateModeEnum.TooltipManu || validateMode == ValdazaValidateModeEnum.TooltipForce || validateMode == ValdazaValidateModeEnum.TooltipAuto)
                {
                  // Inline and tooltip modes mark the failure and go on, so every failing field
                  // shows its error in one pass.
                  buf.Append("\tfailed = true; \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                  buf.Append(RenderStrings.CRLF);

                  if (resetName != null)
                  {
                    buf.Append("    _browser.showInlineError(");
                    this._addFunctionParameter(buf, VallaraString.JsQuote(formName, false));
                    this._addFunctionParameter(buf, VallaraString.JsQuote(name, false));
                    this._addFunctionParameter(buf, VallaraString.JsQuote(resetName, false));
                    this._addFunctionParameter(buf, VallaraString.JsQuote(validateMode.ToString(), false));
                    this._addFunctionParameter(buf, VallaraString.JsQuote(message, false), true);
                    buf.Append(";\t\t\t\t");
                    buf.Append(RenderStrings.CRLF);
                  }
                }
                else if (validateMode == ValdazaValidateModeEnum.MessageBox)
                {
                  // MessageBox mode shows the error and returns false at the first failing field,
                  // so later fields are not checked.
                  buf.Append("    _browser.showMessageError(");
                  this._addFunctionParameter(buf, VallaraString.JsQuote(formName, false));
                  this._addFunctionParameter(buf, VallaraString.JsQuote(name, false));
                  this._addFunctionParameter(buf, VallaraString.JsQuote(resetName + "Error", false));
                  this._addFunctionParameter(buf, VallaraString.JsQuote(message, false), true);
                  buf.Append(";\t\t\t\t");
                  buf.Append(RenderStrings.CRLF);

                  buf.Append("    return false;\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                  buf.Append(RenderStrings.CRLF);
                }

                buf.Append("} \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                buf.Append(RenderStrings.CRLF);
                buf.Append(" \t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                buf.Append(RenderStrings.CRLF);
              }
            }
          }
        }
      }

      // The result is true only when no inline or tooltip check failed.
      buf.Append("return !(failed);\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
      buf.Append(RenderStrings.CRLF);

      // Registered with an empty parameter string, so the function is declared with empty
      // parentheses.
      this.RegisterGlobalFunction(validateMethodName, "", buf.ToString());
    }

    private void _addFunctionParameter(StringBuilder builder, string value)
    {
      this._addFunctionParameter(builder, value, false);
    }

    /// <summary>
    /// Each value is followed by ", ", or by ")" when atEnd is true. The caller writes the opening
    /// parenthesis itself.
    /// </summary>
    private void _addFunctionParameter(StringBuilder builder, string value, bool atEnd)
    {
      builder.Append(value);
      if (atEnd)
      {
        builder.Append(")");
      }
      else
      {
        builder.Append(", ");
      }
    }
    #endregion
  }
}
