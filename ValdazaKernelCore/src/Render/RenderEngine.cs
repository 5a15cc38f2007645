//------------------------------  IMPORTS  ------------------------------------
using System;
using System.Web;
using System.Collections;
using System.Collections.Specialized;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Diagnostics;
using Valdaza.Kernel.Core.Script;
using Valdaza.Kernel.Core.Debuger;
using Valdaza.Kernel.Tools.Log;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools.Config;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.CoreElements;


namespace Valdaza.Kernel.Core.Render
{
  //--------------------------------------------------------------------------
  // classe RenderEngine
  //--------------------------------------------------------------------------
  public class RenderEngine
  {
    #region ----attributes----
    /// <summary>
    /// Output factories keyed by their Device name. RegisterOutputPackage fills this,
    /// GetOutputPackage reads it, and _initDeviceElement walks its keys to know which devices
    /// exist.
    /// </summary>
    VallaraHashtable _outputFactories = new VallaraHashtable();

    // Enregistre les elements Device pour gerer les differences de rendu
    readonly VallaraHashtable _deviceElements = new VallaraHashtable();
    /// <summary>
    /// Device layouts keyed as device@name. InitDeviceLayout writes keys like "html@Gridlayout";
    /// GetDeviceLayout reads the key built from ctx.DeviceName and layoutType as given.
    /// </summary>
    readonly VallaraHashtable _deviceLayouts = new VallaraHashtable();
    /// <summary>
    /// Taken only by Render in design mode, so that whole renders run one at a time there.
    /// </summary>
    readonly VallaraLock _lock = new VallaraLock();

    /// <summary>
    /// Register the element HostController built.
    /// At the next request, if the session is not associated with StandaloneContext, the controller is retrieved from this HT.
    /// </summary>
    VallaraHashtable _topHostContainer = new VallaraHashtable();

    /// <summary>
    /// Used by EndInit to fetch the extender and to walk the world's domains when building device
    /// elements.
    /// </summary>
    ValdazaServer _server = null;
    /// <summary> pour recuperer les evenements
    /// </summary>
    IRenderEngineExtender _extender = null;
    #endregion

    /// <summary>
    /// Only stores the server; EndInit must run after every RegisterOutputPackage and
    /// InitDeviceLayout call, because it reads the registered factories and then marks the tables
    /// read-only.
    /// </summary>
    public RenderEngine(ValdazaServer server)
    {
      _server = server;
    }

    public void EndInit()
    {
      // The extender is looked up by name and cast to IRenderEngineExtender. RenderMainResource
      // calls it when a cached top container is out of date.
      _extender = (IRenderEngineExtender)_server.GetEngineExtender("RenderEngineExtender");
      // Must come after all packages are registered, because it creates one device element per
      // registered device; it seals _deviceElements itself.
      _initDeviceElement();
      _outputFactories.SetReadOnly();

      _deviceLayouts.SetReadOnly();
    }

    public void InitDeviceLayout(string layoutName, string deviceName)
    {
      // The factory is asked for a class named from the layout. For example, "Grid" gives
      // "DeviceGridlayout"; if the factory cannot build it, allocation throws.
      IBaseDeviceLayout deviceLayout = AllocDeviceLayout(deviceName, layoutName);
      // Example: device "html" with layout "Grid" gives the key "html@Gridlayout".
      string key = deviceName + "@" + layoutName + "layout";
      _deviceLayouts[key] = deviceLayout;
    }

    private void _initDeviceElement()
    {
      // Every device is crossed with every domain, so the work grows as devices times domains.
      // Each qualifying factory yields one cached element per device.
      foreach (string deviceName in _outputFactories.Keys)
      {
        ValdazaWorld valdazaWorld = _server.World;
        foreach (VallaraDomain domain in valdazaWorld.Domains)
        {
          // Only concrete render element factories with the valdaza-render prefix and a non-empty tag
          // name get a device element for each registered device.
          if (domain is ValdazaElement.Factory)
          {
            ValdazaElement.Factory valdazaFact = (ValdazaElement.Factory)domain;
            if (valdazaFact.ValdazaTagPrefix.Equals("valdaza-render"))
            {
              // A factory with the render prefix that is not a render-element factory is skipped,
              // as is an abstract one.
              if (!(domain is ValdazaRenderElement.Factory))
                continue;
              if (domain.IsAbstract)
                continue;
              string factoryName = valdazaFact.ValdazaTagName;
              // An empty tag name gets no device element.
              if (factoryName.Length > 0)
                AllocDeviceElement(deviceName, factoryName);
            }
          }
        }
      }
      // From here on, the table is only read by GetDeviceElement; AllocDeviceElement can still
      // write to it on a miss.
      _deviceElements.SetReadOnly();
    }

    public void RegisterOutputPackage(ValdazaOutputFactory factory)
    {
      // Registering a second factory for the same Device replaces the first.
      _outputFactories[factory.Device] = factory;
    }

    public ValdazaOutputFactory GetOutputPackage(string name)
    {
      // A missing or null entry is turned into a Valdaza error that names the device, rather than
      // returning null.
      ValdazaOutputFactory result = (ValdazaOutputFactory)_outputFactories[name];
      if (result == null)
      {
        throw ErrorHelper.GetValdazaError(null, "ValdazaInternalError: try to use a factory not registred: " + name);
      }
      return result;
    }

    //---------------------------------------------------------------------
    // AllocRenderingContext
    //
    //
    //---------------------------------------------------------------------
    public RenderingContext AllocRenderingContext(String deviceName, FileManager.FileManager fileManager)
    {
      // The new context receives this engine as a constructor argument. The fields below are
      // filled in order because Canvas and LayoutManager are built with ctx itself.
      object o = GetOutputPackage(deviceName).NewInstance("RenderingContext", new Object[] { this });
      // The `is` test also rejects null, so a factory that returns nothing raises the same error.
      if (!(o is RenderingContext))
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a RenderingContext");
      RenderingContext ctx = (RenderingContext)o;
      ctx.FileManager = fileManager;
      ctx.Canvas = AllocDeviceCanvas(ctx, deviceName);
      ctx.ScriptManager = AllocScriptManager(deviceName);
      // ctx.CssManager est stocké dans le OutputObjectFactory
      ctx.LayoutManager = AllocDeviceLayoutManager(ctx, deviceName);
      return ctx;
    }

    public Valdaza.Kernel.Core.Script.ScriptManager AllocScriptManager(string deviceName)
    {
      // No constructor arguments are passed, unlike Canvas and LayoutManager, which receive the
      // context.
      object o = GetOutputPackage(deviceName).NewInstance("ScriptManager");
      if (!(o is Valdaza.Kernel.Core.Script.ScriptManager))
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a ScriptManager");
      return (Valdaza.Kernel.Core.Script.ScriptManager)o;
    }

    public Canvas AllocDeviceCanvas(RenderingContext ctx, string deviceName)
    {
      // The context is passed in the third argument, so the canvas can reach the FileManager
      // already set on ctx.
      object o = GetOutputPackage(deviceName).NewInstance("Canvas", null, new Object[] { ctx });
      if (!(o is Canvas))
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a Canvas");
      return (Canvas)o;
    }

    public ILayoutManager AllocDeviceLayoutManager(RenderingContext ctx, string deviceName)
    {
      // Built last in AllocRenderingContext, after Canvas and ScriptManager are attached to ctx.
      object o = GetOutputPackage(deviceName).NewInstance("LayoutManager", null, new Object[] { ctx });
      if (!(o is ILayoutManager))
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a LayoutManager");
      return (ILayoutManager)o;
    }

    public IBaseDeviceLayout AllocDeviceLayout(string deviceName, string layoutName)
    {
      // Example: layoutName "Grid" asks the factory for "DeviceGridlayout", with "Layout" passed
      // as the second argument.
      object o = GetOutputPackage(deviceName).NewInstance("Device" + layoutName + "layout", "Layout", null);
      if (!(o is IBaseDeviceLayout))
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a ILayout for : " + deviceName + "/" + layoutName);
      return (IBaseDeviceLayout)o;
    }

    //---------------------------------------------------------------------
    // AllocDeviceElement
    //
    // Retourne un element Device
    //
    //---------------------------------------------------------------------
    public DeviceElement AllocDeviceElement(string deviceName, string elmClassName)
    {
      // Only the text after the last underscore is kept. "Render_Button" gives "Button". A name
      // without an underscore is kept whole, since LastIndexOf returns -1 and the start becomes 0.
      string tagName = VallaraString.SubString(elmClassName, elmClassName.LastIndexOf("_") + 1);
      string key = deviceName + "@" + tagName;

      // look in HashTable first
      DeviceElement elm = null;
      // A cached element is reused. A null from NewInstance is not cached, so the next call tries
      // again.
      elm = (DeviceElement)_deviceElements[key];
      if (elm == null)
      {
        // The factory instance is created by tag name. The cast throws if it returns something
        // that is not a DeviceElement.
        elm = (DeviceElement)GetOutputPackage(deviceName).NewInstance(tagName);
        if (elm != null)
          _deviceElements[key] = elm;
      }
      return elm;
    }

    public DeviceElement GetDeviceElement(string deviceName, string elmClassName)
    {
      // Same key rule as AllocDeviceElement, so a class named "X_Button" finds the element built
      // for tag "Button".
      string tagName = VallaraString.SubString(elmClassName, elmClassName.LastIndexOf("_") + 1);
      string key = deviceName + "@" + tagName;

      // Read only, no allocation: this returns null when no element was built for the pair during
      // init.
      return (DeviceElement)_deviceElements[key];
    }

    public IBaseDeviceLayout GetDeviceLayout(RenderingContext ctx, string layoutType)
    {
      string deviceName = ctx.DeviceName;
      string key = deviceName + "@" + layoutType;
      // A null entry is reported as a layout that this device does not implement.
      IBaseDeviceLayout layout = (IBaseDeviceLayout)_deviceLayouts[key];
      if (layout == null)
      {
        throw ErrorHelper.GetValdazaError(null, "Layout " + layoutType + " is not implemented for this device " + deviceName);
      }
      return layout;
    }

    //-----------------------------------
    // GetDeviceElement
    //
    // cherche un elmDevice
    //-----------------------------------
    public DeviceElement GetDeviceElement(RenderingContext ctx, ValdazaRenderElement elm)
    {
      DeviceElement result = null;
      // The element's runtime class name is used, so lookup follows the tag-after-underscore rule.
      result = GetDeviceElement(ctx.DeviceName, elm.GetType().Name);
      // Sets the current element and its name on the context even when no device element exists.
      // Later hooks and error reporting run with these values.
      ctx.CurrentElement = elm;
      ctx.CurrentElementName = elm.GetNameOrId(ctx.EvalContext);
      return result;
    }

    #region -----------------------------------------------------Render element -----------------------

    /// <summary>
    /// Drops a cached top container. The next RenderMainResource for that id, with host control in
    /// use, renders the resource from scratch.
    /// </summary>
    public void InvalElement(string id)
    {
      lock (_topHostContainer.SyncRoot)
      {
        // Same lock as RenderMainResource, so removal does not interleave with its reads and
        // writes of the cache.
        _topHostContainer.Remove(id);
      }
    }

    /// <summary>
    /// Render a resource
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="resource"></param>
    /// <returns></returns>
    public object RenderMainResource(RenderingContext ctx, ValdazaResource resource)
    {
      try
      {
        // The render monitor is reset per main resource, so each dump in the finally block covers
        // one page.
        if (ValdazaEnvironment.TimingMonitor)
        {
          VallaraMonitor.GetMonitor("render").ResetMonitor();
          VallaraMonitor.GetMonitor("render").StartMonitorSection("RenderMainResource " + resource.Identifier, false);
          VallaraMonitor.GetMonitor("render").StartTask("RenderMainResource " + resource.Identifier, null);
        }

        HostContainer topHostContainer = null;
        string idMain = null;

        //Look in top controller cache, only if Session is associated with Context
        if (ctx.NeedHostControl())
        {
          // The cache is keyed by the resource's UniqId and consulted only when the context uses
          // host controls.
          idMain = resource.UniqId;
          lock (_topHostContainer.SyncRoot)
          {
            topHostContainer = (HostContainer)_topHostContainer[idMain];
          }
        }

        // version
        if (topHostContainer != null && topHostContainer.Version != resource.LoadCount)
        {
          // The cached container was built from an older load of the resource. For example,
          // Version 3 against LoadCount 4 makes the extender invalidate it, and it is removed so a
          // full render follows.
          _extender.InvalidateTopHostContainer(topHostContainer);
          topHostContainer = null;
          lock (_topHostContainer.SyncRoot)
          {
            _topHostContainer.Remove(idMain);
          }
        }

        if (topHostContainer == null)
        {
          // A full render with no parent container. The result becomes the new top container.
          topHostContainer = Render(ctx, resource);

          if (ctx.NeedHostControl()) // mise en cache
          {
            // Stamped with the current load count so a later reload is detected by the version
            // check.
            topHostContainer.Version = resource.LoadCount;
            lock (_topHostContainer.SyncRoot)
            {
              _topHostContainer[idMain] = topHostContainer;
            }
          }
        }
        else if (ctx.NeedHostControl())
        {
          // A fresh cached container is kept and only refreshed. firstRefresh is false, and a null
          // parent makes Refresh look the element up in the top cache.
          VallaraLog.Debug("Refresh main resource:" + resource.UniqId);
          Refresh(ctx, resource, null, false);
        }
        return topHostContainer;
      }
      catch (Exception ex)
      {
        // Unlike RenderElement, failures here are rethrown, wrapped with the page name and its
        // file position.
        VallaraException _ex = null;
        if (resource != null)
        {
          _ex = _getRenderingError(ex, ctx, RenderLocalizedStringsBase.ERR_RENDERING_PAGE + ":" + resource.GetName(ctx.EvalContext), resource.ValdazaFilePosition);
        }
        else
        {
          _ex = _getRenderingError(ex, ctx, RenderLocalizedStringsBase.ERR_RENDERING_PAGE + ": null", null);
        }

        throw _ex;

      }
      finally
      {
        // Closes the task and section opened at the top and dumps the timings for this resource.
        if (ValdazaEnvironment.TimingMonitor)
        {
          VallaraMonitor.GetMonitor("render").EndTask("RenderMainResource " + resource.Identifier, null);
          VallaraMonitor.GetMonitor("render").StopMonitorSection("RenderMainResource " + resource.Identifier);
          VallaraMonitor.GetMonitor("render").DumpPerf();
        }
      }
    }

    /// <summary>
    /// Rendering to memory
    /// </summary>
    public HostContainer Render(RenderingContext ctx, ValdazaRenderElement elm)
    {
      return Render(ctx, elm, null);
    }

    /// <summary>
    /// RenderControl
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="elm"></param>
    public HostContainer Render(RenderingContext ctx, ValdazaRenderElement elm, HostContainer hostContainer)
    {
      // In design mode, renders are serialized on _lock; otherwise no lock is taken.
      if (ValdazaServer.IsDesignModeS)
      {
        lock (_lock)
        {
          // The top element has no parent container and no context change. The result is cast to
          // HostContainer, so a control that is not a container throws here.
          return (HostContainer)RenderElement(ctx, elm, false, hostContainer, null, false);
        }
      }
      else
      {
        return (HostContainer)RenderElement(ctx, elm, false, hostContainer, null, false);
      }
    }

    /// <summary>
    /// Rafraichit elm et ses descendants, ainsi que la cible de elm s'il s'agit d'un element ValdazaRenderChained.
    /// </summary>
    public void Refresh(RenderingContext ctx, ValdazaRenderElement elm, HostContainer parentHostContainer, bool firstRefresh)
    {
      try
      {
        // Kept to detect whether BeginRefresh hands back a different element.
        ValdazaElement oldElm = elm;
        HostControl hostControl = null;
        HostContainer actualParentHostContainer = null;
        DeviceElement devElm = GetDeviceElement(ctx, elm);
        if (parentHostContainer != null)
        {
          // The existing control is found by UniqId, in the parent or, at top level, in the
          // top-container cache.
          hostControl = parentHostContainer.GetChild(elm.UniqId);
        }
        else
        {
          hostControl = (HostControl)_topHostContainer[elm.UniqId];
        }
        // Children are refreshed under this control when it is a container; otherwise they stay
        // under the current parent.
        if (hostControl != null && hostControl is HostContainer)
        {
          actualParentHostContainer = ((HostContainer)hostControl);
        }
        else
        {
          actualParentHostContainer = parentHostContainer;
        }
        if (ctx.NeedHostControl())
        {
          // Visibility is re-applied from the condition only when host controls are in use and a
          // device element exists.
          bool conditionResult = elm.GetConditionResult(ctx);
          if (devElm != null)
          {
            devElm.SetObjVisibility(hostControl, conditionResult);
          }
        }
        // BeginRefresh may return null, which ends the refresh with no children and no EndRefresh.
        // It may also return another element, which is refreshed in its place under the same
        // parent.
        elm = elm.BeginRefresh(ctx, devElm, hostControl, parentHostContainer, firstRefresh);
        if (elm == null)
          return;
        if (oldElm != elm)
        {
          Refresh(ctx, elm, parentHostContainer, firstRefresh);
          return;
        }
        // A chained element that asks for direct refresh also gets its target resource refreshed,
        // under this element's container.
        if ((elm is ValdazaRenderChainedElement) && ((ValdazaRenderChainedElement)elm).DirectRefresh())
        {
          ValdazaRenderChainedElement chainedElm = (ValdazaRenderChainedElement)elm;
          ValdazaElement chainedResource = (ValdazaRenderElement)chainedElm.GetResource(ctx);
          if (chainedResource != null && chainedResource is ValdazaRenderElement)
            Refresh(ctx, (ValdazaRenderElement)chainedResource, actualParentHostContainer, firstRefresh);
        }
        // Every child is cast to ValdazaRenderElement here; any other child type throws and ends
        // in the catch below.
        IEnumerator children = elm.GetChildrenEnumerator();
        while (children.MoveNext())
        {
          ValdazaRenderElement subElm = (ValdazaRenderElement)children.Current;
          Refresh(ctx, subElm, actualParentHostContainer, firstRefresh);
        }
        // Runs after all children and any chained target have been refreshed.
        elm.EndRefresh(ctx, devElm, hostControl, parentHostContainer, firstRefresh);
      }
      catch (Exception ex)
      {
        // Errors are not rethrown. They overwrite the session's error message, are logged, and
        // Refresh returns normally.
        VallaraException cex = _getRenderingError(ex, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(cex);
        VallaraLog.Exception(cex);
      }
    }

    private static VallaraException _getRenderingError(Exception ex, RenderingContext ctx, string prefix, ValdazaFilePosition filePos)
    {
      // Every field defaults to "unknow" when the site, session or connector is missing.
      string siteName = "unknow";
      string currentPage = "unknow";
      string translator = "unknow";
      string section = "unknow";
      string url = "unknow";
      NameValueCollection queryStringValues = null;

      if (ctx.Site != null)
      {
        siteName = ctx.Site.SiteName;
      }
      if (ctx.Session != null)
      {
        currentPage = ctx.Session.CurrentPageName;
        section = ctx.Session.CurrentSection;
        translator = ctx.Session.Key;
        if (ctx.Session.ValdazaConnector != null)
        {
          url = ctx.Session.ValdazaConnector.RequestUrl;
          queryStringValues = ctx.Session.ValdazaConnector.QueryStringValues;
        }
      }
      // The message reads "prefix:site : key : page : section : url : query", with the query
      // collection concatenated as an object.
      return ErrorHelper.GetValdazaError(ex, prefix + ":" + siteName + " : " + translator + " : " + currentPage + " : " + section + " : " + url + " : " + queryStringValues, filePos);
    }

    /// <summary>
    /// Render an element and its descendant.
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="elm">Element to render.</param>
    /// <param name="bypassLayout"></param>
    /// <param name="hostControl">HostControl that is created by the parent element if not STANDALONE_CONTROL. null if STANDALONE_CONTROL.</param>
    /// <param name="parentHostContainer">Container of HostControl that contains the new HostControl built against elm. Null if STANDALONE_CONTROL.</param>
    /// <param name="contextChange">
    /// True if this function is called from Engine, not from a RenderElement caller.
    /// Used by resource containers to change context in a specific and centralized way.
    /// If true, the parentContainer is the same of the new HostControl (that has been created by resource container itself).
    /// </param>
    /// <returns>HostControl built against elm. Null if STANDALONE_CONTROL.</returns>
    public HostControl RenderElement(RenderingContext ctx, ValdazaRenderElement elm, bool bypassLayout, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
    {
      // Read once before the try, so the whole element uses one layout manager.
      ILayoutManager layoutManager = ctx.LayoutManager;

      try
      {
        // Also sets the context's current element, which the error text and hooks below rely on.
        DeviceElement devElm = GetDeviceElement(ctx, elm);

        if (ValdazaEnvironment.TimingMonitor)
        {
          // A monitor section is opened only for elements with children; the finally block closes
          // it under the same test.
          if (elm.ChildrenCount > 0)
          {
            VallaraMonitor.GetMonitor("render").StartMonitorSection("RenderElement " + elm.Identifier, false);
          }
          VallaraMonitor.GetMonitor("render").StartTask("RenderElement " + elm.Identifier, null);
        }

        // Compiled before the condition is read, since the condition comes from the element.
        if (elm.IsNeedCompilation)
          elm.Compile(ctx.CompileContext, false);

        // vérifie la condition
        bool conditionResult = elm.GetConditionResult(ctx);
        // With no device element, nothing is rendered and null is returned. The finally block
        // still closes the timing task.
        if (devElm == null) //this case is possible when elm is comming of knowledge base.
          return null;


        #region Check if element has to be rendered
        // A sub-session limit context restricts rendering to listed elements. The Ajax context is
        // used instead only when none is open and Ajax is supported.
        ValdazaSubSessionLimitContext cntxt = (ValdazaSubSessionLimitContext)ctx.Session.GetOpenContext(typeof(ValdazaSubSessionLimitContext), false);

        if (cntxt == null && ctx.AjaxSupport)
        {
          cntxt = (ValdazaSubSessionLimitContext)ctx.Session.GetOpenContext(typeof(ValdazaSubSessionAjaxContext), false);
        }
        if (cntxt != null)
        {
          // An element counts as listed by its identifier or, failing that, by its evaluated name.
          bool renderIt = cntxt.ContainsElement(elm.Identifier);
          if (!renderIt)
          {
            renderIt = cntxt.ContainsElement(elm.GetName(ctx.EvalContext));
          }
          if (!renderIt)
          {
            // Unlisted while the context is active: the device element is dropped, so this element
            // produces no new host control or visibility change. Its children still run, so listed
            // descendants are reached.
            if (cntxt.IsActive)
            {
              devElm = null;
            }
            // Cleared so the reactivation below only happens for the listed element that switched
            // the context off.
            cntxt = null;
          }
          else
          { //to avoid checking recursively needed elements
            cntxt.IsActive = false;
          }
        }
        #endregion

        bool needHostControl = ctx.NeedHostControl();
        if (needHostControl)
        {
          // May swap in an existing child control of the parent or a newly created one.
          hostControl = InitHostControl(ctx, elm, devElm, bypassLayout, hostControl, parentHostContainer, contextChange, conditionResult);
        }

        int layoutRes = ILayoutManagerRetCodeEnum.RET_DEFAULT;
        ValdazaRenderResult renderRes = ValdazaRenderResult.Ok;

        //rendering starts here.
        try
        {
          // Any code other than RET_DEFAULT from the layout manager skips Start, children and End.
          // Section and end-of-element calls still go to the layout manager.
          if (!bypassLayout && layoutManager != null)
          {
            layoutRes = layoutManager.BeginElementRendering(ctx, elm, hostControl, parentHostContainer, contextChange, conditionResult);
          }

          if (layoutRes == ILayoutManagerRetCodeEnum.RET_DEFAULT)
          {
            // A false condition still renders when host controls are needed, so the control exists
            // and can be hidden. Without host controls, the element is skipped.
            if (conditionResult || needHostControl)
            {
              #region ------------------------------------------------------StartRenderElement---start
              renderRes = StartRenderElement(ctx, elm, devElm, bypassLayout, hostControl, parentHostContainer, contextChange, conditionResult);
              #endregion
            }
          }

          if (!bypassLayout && layoutManager != null && elm is ValdazaRenderContainerElement)
          {
            layoutManager.BeginSection(ctx, (ValdazaRenderContainerElement)elm, hostControl, parentHostContainer, contextChange, conditionResult);
          }

          // Children render only if BeginRender returned Ok.
          if (layoutRes == ILayoutManagerRetCodeEnum.RET_DEFAULT && renderRes == ValdazaRenderResult.Ok)
          {
            if (conditionResult || needHostControl)
            {
              #region ------------------------------------------------------RenderChild------------start
              RenderChild(ctx, elm, devElm, hostControl, parentHostContainer);
              #endregion
            }
          }

          if (layoutRes == ILayoutManagerRetCodeEnum.RET_DEFAULT)
          {
            if (conditionResult || needHostControl)
            {
              #region ------------------------------------------------------EndRenderElement------------start
              EndRenderElement(ctx, elm, devElm, hostControl, parentHostContainer);
              #endregion
            }
          }

          if (!bypassLayout && layoutManager != null)
          {
            if (elm is ValdazaRenderContainerElement)
            {
              layoutManager.EndSection(ctx, (ValdazaRenderContainerElement)elm, hostControl, parentHostContainer, contextChange, conditionResult);
            }
            layoutManager.EndElementRendering(ctx, elm, hostControl, parentHostContainer, contextChange, conditionResult);
          }
        }
        catch (VallaraException ex)
        {
          VallaraLog.Exception(ex);
        }

        if (cntxt != null)
        {
          cntxt.IsActive = true;
        }
      }
      catch (Exception ex)
      {
        VallaraException cex;
        // Detected by message text. The root resource's compile state is invalidated so it is
        // compiled again on a later render.
        if (ex.GetBaseException().Message.IndexOf("raw expression") >= 0)
        {
          VallaraLog.Error("RAW_EXPRESSION", "Raw expression detect, invalidate resource : " + elm.ParentRootResource.Name);
          // force the resource compilation if a raw expression exception detect.
          elm.InvalidateCompileStateToRootResource();
        }
        // Other failures are swallowed after recording the session error message and logging. The
        // method still returns the current hostControl.
        cex = _getRenderingError(ex, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(cex);
        VallaraLog.Exception(cex);
      }
      finally
      {
        if (ValdazaEnvironment.TimingMonitor)
        {
          VallaraMonitor.GetMonitor("render").EndTask("RenderElement " + elm.Identifier, null);
          if (elm.ChildrenCount > 0)
          {
            VallaraMonitor.GetMonitor("render").StopMonitorSection("RenderElement " + elm.Identifier);
          }
        }
      }
      // Null when host controls are not used and no control was passed in.
      return hostControl;
    }

    internal static HostControl InitHostControl(RenderingContext ctx, ValdazaRenderElement elm, DeviceElement devElm, bool bypassLayout, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender)
    {
      try
      {
        string id = elm.UniqId;
        if (parentHostContainer != null)
        {
          // An existing control for this UniqId in the parent is reused instead of building a new
          // one.
          hostControl = parentHostContainer.GetChild(id);
        }
        // A new control is built when none was found and a device element exists, or always on a
        // context change.
        if ((hostControl == null && devElm != null) || contextChange)
        {
          hostControl = devElm.InitHostElement(ctx, id, elm, parentHostContainer, contextChange);

          if (hostControl != null && parentHostContainer != null)
          {
            // Registered in the parent's children. It is attached to the rendered container only
            // when the control does not ignore it and this is not a context change, where the
            // resource container handles that.
            parentHostContainer.AddChilds(hostControl);
            if (!hostControl.IgnoreAddChild && !contextChange)
            {
              // add control to the host container buildup (render host)
              devElm.AttachChildObj(parentHostContainer, hostControl);
            }
          }
        }
        return hostControl;
      }
      catch (Exception ex)
      {
        // The saved context is restored before the error is built. The session message is set only
        // if empty, so the first recorded error is kept. The error is then rethrown.
        ctx.RestoreContext();
        VallaraException cex = _getRenderingError(ex, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        if (ctx.Session.ErrorMessage == null)
          ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(cex);
        throw cex;
      }
    }

    public static ValdazaRenderResult StartRenderElement(RenderingContext ctx, ValdazaRenderElement elm, DeviceElement devElm, bool bypassLayout, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender)
    {
      ValdazaRenderResult renderRes = ValdazaRenderResult.Ok;
      try
      {
        // On success this save is closed with UndoSaveContext; on failure RestoreContext is called
        // instead.
        ctx.SaveContext();
        // Checked again because this public static entry can be called without going through
        // RenderElement.
        if (elm.IsNeedCompilation)
          elm.Compile(ctx.CompileContext, false);
        Debug.Instance.CheckPoint(Debug.CK_RENDER, elm, elm.FilePosition);
        // A result other than Ok makes RenderElement skip the children.
        renderRes = elm.BeginRender(ctx, devElm, hostControl, parentHostContainer, contextChange);

        //element that have a no visual representation (for example field, preference, and all ValdazaRenderDataElement);
        if (ctx.NeedHostControl() && elm.ShouldSetVisibility && devElm != null)
        {
          // Only elements that ask for it get visibility set, from mayRender.
          devElm.SetObjVisibility(hostControl, mayRender);
        }

        // The first render also runs the refresh hook with firstRefresh true. Its return value is
        // ignored here, unlike in Refresh.
        elm.BeginRefresh(ctx, devElm, hostControl, parentHostContainer, true);

        ctx.UndoSaveContext();
        return renderRes;
      }
      catch (Exception ex)
      {
        ctx.RestoreContext();
        VallaraException cex = _getRenderingError(ex, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        if (ctx.Session.ErrorMessage == null)
          ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(cex);
        throw cex;
      }
    }

    public void RenderChild(RenderingContext ctx, ValdazaRenderElement elm, DeviceElement devElm, HostControl hostControl, HostContainer parentHostContainer)
    {
      try
      {
        ctx.SaveContext();

        // The element's own child hook runs before the engine walks its children.
        elm.RenderChild(ctx, devElm, hostControl, parentHostContainer);

        // recursive rendu des childrens
        if (elm.ChildrenCount > 0)
        {
          // changing the HostContainer if the element has a container control.
          HostContainer childParentHostContainer = hostControl as HostContainer;
          // Children hang under this element's control when it is a container; otherwise they stay
          // under the current parent.
          if (childParentHostContainer == null)
            childParentHostContainer = parentHostContainer;

          IEnumerator children = elm.GetChildrenEnumerator();
          while (children.MoveNext())
          {
            object o = children.Current;
            // Children that are not render elements are skipped.
            if (o is ValdazaRenderElement)
            {
              // A null hostControl is passed, so InitHostControl finds or creates each child's
              // control in the chosen container.
              RenderElement(ctx, (ValdazaRenderElement)o, false, null, childParentHostContainer, false);
            }
          }
        }
        ctx.UndoSaveContext();
      }
      catch (Exception ex)
      {
        ctx.RestoreContext();
        VallaraException cex = _getRenderingError(ex, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        if (ctx.Session.ErrorMessage == null)
          ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(cex);
        throw cex;
      }
    }

    public static void EndRenderElement(RenderingContext ctx, ValdazaRenderElement elm, DeviceElement devElm, HostControl hostControl, HostContainer parentHostContainer)
    {
      // Reset because rendering the children moved the current element to them.
      ctx.CurrentElement = elm;
      ctx.CurrentElementName = elm.GetNameOrId(ctx.EvalContext);
      try
      {
        ctx.SaveContext();

        elm.EndRender(ctx, devElm, hostControl, parentHostContainer);

        // The closing refresh hook mirrors the BeginRefresh in StartRenderElement.
        elm.EndRefresh(ctx, devElm, hostControl, parentHostContainer, true);

        ctx.UndoSaveContext();
      }
      catch (Exception ex)
      {
        ctx.RestoreContext();
        VallaraException cex = _getRenderingError(ex, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        // Unlike Start and RenderChild, errors are not rethrown. They overwrite the session
        // message and are logged.
        ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(cex);
        VallaraLog.Exception(cex);
      }
    }
    #endregion

    public IRenderEngineExtender Extender
    {
      // Null until EndInit has run.
      get { return _extender; }
    }
  }
}
