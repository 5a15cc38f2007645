/*
 * Holds the per-request state a device-specific subclass needs to build output into an XML canvas,
 * and the helpers that element renderers call while doing so. A render runs BeginRender, then
 * renderers create, append, push and pop nodes through the canvas and register form submit fields,
 * actions, validation rules and error slots, then EndRender; both ends notify the connector, the
 * canvas, the output context when one is set, and each extender collected by InitSubContext.
 * Form-scoped tables exist from StartFormRendering until EndFormRendering. It also builds action
 * URLs (query-string, simplified-path or Ajax javascript form) and gathers meta tags and titles.
 * In design mode it tags rendered nodes with "sgxindex" attributes that map between indexes and
 * elements.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Collections;
using Valdera.Kernel.Http;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Script;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Core.Debuger;
using Valdaza.Kernel.Core.CoreInterface;

namespace Valdaza.Kernel.Core.Render
{
	#region RenderingContext

	/// <summary>
	/// Subclasses must supply RenderError and HideElement. They may override PeekPosition, which is
	/// needed for error slots to be recorded at all, and StartNewPage, which runs on each page
	/// advance.
	/// </summary>
	public abstract class RenderingContext
    {
        /// <summary>
        /// Character code 160 is the non-breaking space. CreateNewBlankSpace repeats this string
        /// and writes it as unparsed text.
        /// </summary>
        public static string SPACE = Convert.ToChar(160).ToString();
        /// <summary>
        /// These three flags start true and are replaced whenever DeviceCapabilities is assigned.
        /// HasJSSupport also requires the connector to report JavaScript support.
        /// </summary>
        private bool _hasJsSupport = true;
        private bool _hasGraphicSupport = true;
        private bool _hasUnicodeSupport = true;
        
        /// <summary>
        /// Integer and decimal digit counts of a decimal field. -1 means unset.
        /// InitFormInputContext resets both to -1, and InitDecimalConstraints fills each one only
        /// while it is still -1.
        /// </summary>
        int _fixPart = -1;
        int _decPart = -1;

        /// <summary>
        /// Stored and returned by IsAsync. Within this class it is read only by the nested-form
        /// debug log in StartFormRendering.
        /// </summary>
        public enum AsyncMode {
            None,
            HtmlAsync,
            JSONAsync
        };
        
        private Canvas _canvas = null;
        private ScriptManager _scriptManager = null;
        private string _deviceName;
        private ProgEvalContext _evalContext;
        private ValdazaSession _session;
        private DeviceCaps _deviceCaps;
        private bool _simplifyModeByCode;
        private FileManager.FileManager _fileManager;
        private ValdazaSite _site;
        private ValdazaConnector _req;
        private RenderEngine _renderEngine;
        
        // pages
        private ValdazaElement _firstPage;
        
        // form and binding infos
        private ValdazaBindingContainerObject _currentForm = null;
        
        // detach resource stack
        private ValdazaResource _mainResource = null;

        /// <summary>
        /// Form-scoped ordered maps keyed by field or action name. They are built by
        /// StartFormRendering and set to null by EndFormRendering.
        /// </summary>
        private VallaraOrderedMap.Builder _submitElements = null;
        private VallaraOrderedMap.Builder _actionElements = null;
        /// <summary>
        /// Maps a lowercased error-slot name to the Position where its error is rendered.
        /// InitErrorElement replaces it at each BeginRender.
        /// </summary>
        private VallaraHashtable _errorElements = null;

        /// <summary>
        /// Maps a binding's text to the submit field name it was registered under. AddSubmitElement
        /// fills it.
        /// </summary>
        private VallaraHashtable _bindingTranslationTable = null;
        /// <summary>
        /// Keyed by "resourceName#widgetName". Created once in the constructor, so its entries
        /// persist across renders.
        /// </summary>
        private VallaraHashtable _indirectActionTable = null;
        /// <summary>
        /// Field name to the "this" object that was current when the field was submitted. AddHidden
        /// adds an entry only when that object differs from the current action this.
        /// </summary>
        private VallaraHashtable _thisMap = null;
        
        private string _currentElementName = null;
        
        private AsyncMode _isAsync = AsyncMode.None;

        private ValdazaSubSessionContext _outputContext;
        
        private BaseFormContainer	 _formContainer = null;
        private VallaraValidateConstraints _validateConstraints;
        protected ValdazaRenderElement _currentValdazaElement = null;
        private bool _calendarScriptInserted = false;
        private bool _reloadFrameInserted = false;
        private bool _historyFrameInserted = false;
        private bool _asyncDivInserted = false;
        private bool _gridInserted = false;
        /// <summary>
        /// Top of _currentActionThisStack. SetBaseFormContainer keeps the two in step with the
        /// compile and eval contexts' this stacks.
        /// </summary>
        private VallaraPropertyContainer _currentActionThis = null;
        private VallaraStack _currentActionThisStack;
        private ILayoutManager _layoutManager;
        /// <summary>
        /// Per-input state that InitFormInputContext resets and fills for the field being rendered.
        /// Renderers read it through IsMandatory, IsUpperCase, ValType and EditLength.
        /// </summary>
        private bool _isMandatory;
        private bool _isUpperCase;
        private VallaraValidateElement.FieldTypeEnum _valType;
        private string _editLength;

        /// <summary>
        /// Next number used to build a "valdaza_N" design index. BeginRender resets it to 0 in
        /// design mode.
        /// </summary>
        private long _valdazaIndex;
        /// <summary>
        /// Holds two kinds of entries in one table: "valdaza_N" maps to the element, and the element
        /// name maps to "valdaza_N". This lets lookups go both ways.
        /// </summary>
        private VallaraHashtable _valdazaIndexTable;
        /// <summary>
        /// While true, setMainElement skips AddEditHook. _ignoreIndexStack saves earlier values so
        /// Push/PopIgnoreIndex calls can nest.
        /// </summary>
        private bool _ignoreIndex;
        private int _idGeneration;
        private Random _rgen;
        private VallaraStack _ignoreIndexStack;
        private bool _isDesignMode;
        private string _focusTo;
        private bool _renderUseHostControl = false;
        /// <summary>
        /// Extender name to extender. It is null until InitSubContext runs, and BeginRender,
        /// EndRender and InvalidateSubContext enumerate it without a null check.
        /// </summary>
        private VallaraHashtable _renderContextExtender;
        /// <summary>
        /// Output name to integer index. EndRender clears it.
        /// </summary>
        private VallaraHashtable _outputName;
        private Position _currentErrorPosition;
        private bool _enforceCompactLayout = false;
        private bool _isPopupMode = false;
        
        /// <summary>
        /// Meta entries keyed by lowercased meta key. Created once in the constructor and not
        /// cleared by BeginRender.
        /// </summary>
        private VallaraHashtable _metaInformation;
        private string _favicon;
        
        /// <summary>
        /// Page counter for paged output. It starts at 1 and is reset to 1 by BeginRender.
        /// </summary>
        private int _pageNumber = 1;

        /// <summary>
        /// AddErrorElement calls this with the computed message, the slot's Action, the error mode,
        /// its error flag as showError and its inScript flag as showLink.
        /// </summary>
        public abstract void RenderError(Position position, string target, string text, string action, ValdazaErrorModeEnum errorMode, bool showError, bool showLink);

        public abstract void HideElement(XmlElement element, bool noSpaceReserve, bool isForm);

        /// <summary>
        /// Design mode is read once from the server here. The index table, random generator and
        /// ignore stack exist only in design mode, so every method that uses them returns or throws
        /// early outside it.
        /// </summary>
        public RenderingContext(RenderEngine renderEngine)
        {
            _isDesignMode = ValdazaServer.IsDesignModeS;
                
            _renderEngine = renderEngine;

            if (_isDesignMode)
            {
                _valdazaIndexTable = new VallaraHashtable();
                _rgen = new Random();
                _ignoreIndexStack = new VallaraStack();
            }

            _metaInformation = new VallaraHashtable();
            
            _currentActionThisStack = new VallaraStack();
            _indirectActionTable = new VallaraHashtable();
            // Called with no form open, so nothing is logged. It builds empty submit, action,
            // translation, validation and this tables, so registration calls work even before the
            // first form.
            StartFormRendering(null);
            _enforceCompactLayout = false;
            _outputName = new VallaraHashtable();

            // When the debugger is enabled, the most recently constructed context becomes the one
            // the debugger sees.
            if (Valdaza.Kernel.Tools.Config.ValdazaEnvironment.DebugerEnabled)
            {
                Debug.Instance.Context = this;
            }
            _pageNumber = 1;
        }

        /// <summary>
        /// Asks every IEngineExtenderFactory registered on the server for an extender of kind
        /// "RenderingContext" bound to this context. Registry entries that are not factories, and
        /// factories that return null, are skipped. Each call replaces the whole table.
        /// </summary>
        public void InitSubContext()
        {
            _renderContextExtender = new VallaraHashtable();
            ValdazaServer server = ValdazaServer.Server;
            System.Collections.IDictionaryEnumerator iterator = server.GetEngineExtenderEnumerator();
            while (iterator.MoveNext())
            {
                System.Collections.DictionaryEntry kv = (System.Collections.DictionaryEntry)iterator.Current;
                string name = (string)kv.Key;
                object obj = kv.Value;
                if (obj is IEngineExtenderFactory)
                {
                    IEngineExtenderFactory extenderFactory = (IEngineExtenderFactory)obj;
                    IEngineExtender extender = extenderFactory.GetExtender("RenderingContext", this);
                    if (extender != null)
                    {
                        _renderContextExtender[name] = extender;
                    }
                }
            }
        }

        /// <summary>
        /// Entries are stored as IEngineExtender. This cast assumes the named extender also
        /// implements IRenderContextExtender.
        /// </summary>
        public IRenderContextExtender GetExtender(string extenderName)
        {
            return (IRenderContextExtender)_renderContextExtender[extenderName];
        }
        
        public ISessionExtender GetSessionExtender(string extenderName)
        {
            return _session.GetExtender(extenderName);
        }
                
		/// <summary>
		/// Returns -1 when the name was never set in this render. EndRender clears every name.
		/// </summary>
		public int GetOutputName(string name)
		{
			object idx = _outputName[name];
			if (idx == null) return -1;
			return (int)idx;
		}
		
		public void SetOutputName(string name, int index)
		{
			_outputName[name] = index;
		}
		
        /// <summary>
        /// Replaces every form-scoped table with a new empty one, so anything registered for an
        /// earlier form is dropped. A call while another form is open only writes debug lines and
        /// then switches to the new form.
        /// </summary>
        public void StartFormRendering(ValdazaBindingContainerObject form)
        {
            VallaraMap.Domain domain = VallaraMap.MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true);
            if (_currentForm != null)
            {
                VallaraLog.Debug("nexted form is not allowed: section : " + _session.CurrentSection + "  form: " + form.GetNameOrId(EvalContext) + "  oldForm: " + _currentForm.GetNameOrId(EvalContext) + "  isAsync: " + _isAsync);
                if( _outputContext is ValdazaSubSessionAjaxContext )
                {
                    ValdazaSubSessionAjaxContext ps = (ValdazaSubSessionAjaxContext)_outputContext;
                    VallaraLog.Debug("nexted form : current form in ajaxContext:" + ps.CurrentForm + " " + ps.ForceNoResetForm);
                }
            }
            _currentForm = form;
			_submitElements = new VallaraOrderedMap.Builder(domain);
			_actionElements = new VallaraOrderedMap.Builder(domain);
			_bindingTranslationTable = new VallaraHashtable();
			_validateConstraints = new VallaraValidateConstraints();
            _thisMap = new VallaraHashtable();
        }
        
        /// <summary>
        /// After this, AddSubmitElement, AddActionElement and AddValidateElement(name, type)
        /// dereference null tables until StartFormRendering runs again.
        /// </summary>
        public void EndFormRendering()
        {
            _currentForm = null;
			_submitElements = null;
			_actionElements = null;
			_bindingTranslationTable = null;
			_validateConstraints = null;
            _thisMap = null;
        }
        
        /// <summary>
        /// Order matters. The page counter, canvas and connector are reset first, then design
        /// indexes, headers and the error table. Scripts are registered next, then extenders are
        /// notified, then the host-control and popup flags are set, and the output context is told
        /// last so it sees the ready state.
        /// </summary>
        public virtual ValdazaRenderResult BeginRender()
        {
            _pageNumber = 1;
            _canvas.BeginRendering(this);
            _req.BeginRendering();
            _enforceCompactLayout = false;

            if (_isDesignMode)
            {
                _valdazaIndex = 0;
                _valdazaIndexTable.Clear();
            }

            if (_req != null)
            {
                _req.ContentType = ContentType;
                _req.Expires = null;
            }
            
            InitErrorElement();
            // Script registration depends on a file manager being set, but it calls the script
            // manager, which must then be set too.
            if (_fileManager != null)
            {
                _scriptManager.RegisterScript(this);
            }
            System.Collections.IDictionaryEnumerator iterator = _renderContextExtender.GetEnumerator();
            while (iterator.MoveNext())
            {
                IRenderContextExtender extender = (IRenderContextExtender)iterator.Value;
                extender.BeginRender();
            }
            
            // Any device name containing "form" switches host-control rendering on. Nothing in
            // this class switches it back off.
            if (DeviceName.IndexOf("form") >= 0)
            {
                _renderUseHostControl = true;
            }
            
            // Popup mode comes from the mere presence of the "__valdaza_popup" argument, whatever its
            // value. GetDefaultPath passes it on to generated links.
            _isPopupMode = _req.StringArg("__valdaza_popup") != null;
            
            if (_outputContext != null)
            {
                _outputContext.BeginRender(this);
            }
            
            return ValdazaRenderResult.Ok;
        }
        
        public bool IsPopupMode
        {
            get { return _isPopupMode; }
        }
        
        public bool NeedHostControl()
        {
            return _renderUseHostControl;
        }
        
        protected void InitErrorElement()
        {
            _errorElements = new VallaraHashtable();
        }
        
        /// <summary>
        /// Navigator-engine devices get the content type with no charset parameter. All others are
        /// told UTF-8.
        /// </summary>
        public virtual string ContentType
        {
            get
            {
                if (DeviceCapabilities.IsNavigatorEngine)
                {
                    return "text/html;";
                }
                return "text/html; charset=UTF-8";
            }
        }
        
        /// <summary>
        /// The output context is finished first, then the connector and the canvas, then each
        /// extender. Output names are cleared last so extenders can still read them.
        /// </summary>
        public virtual ValdazaRenderResult EndRender()
        {
            if( _outputContext != null )
            {
                _outputContext.EndRender(this);
            }
            _req.EndRendering();
            _canvas.EndRendering(this);
            System.Collections.IDictionaryEnumerator iterator = _renderContextExtender.GetEnumerator();
            while (iterator.MoveNext())
            {
                IRenderContextExtender extender = (IRenderContextExtender)iterator.Value;
                extender.EndRender();
            }
            _outputName.Clear();
            return ValdazaRenderResult.Ok;
        }
        
        /// <summary>
        /// In design mode nothing is released, so design-mode lookups keep working after the
        /// render. Otherwise this drops references to form tables, services and element state. The
        /// meta table, extenders and design index table are kept.
        /// </summary>
        public void Clean()
        {
            if (VallaraCore.IsDesignMode)
            {
                return;
            }
            _submitElements = null;
            _actionElements = null;
            _validateConstraints = null;
            _errorElements = null;
            _scriptManager = null;
            _session = null;
            _evalContext = null;
            _deviceCaps = null;
            _fileManager = null;
            _renderEngine = null;
            _currentForm = null;
            _mainResource = null;
            _errorElements = null;
            _formContainer = null;
            _currentValdazaElement = null;
            _currentActionThis = null;
            _currentActionThisStack = null;
            _layoutManager = null;
            _outputName = null;
        }
        
        
        /// <summary>
        /// Assume it is called when the http server kill the page/framse
        /// </summary>
        public void InvalidateSubContext()
        {
            // Gives each render-context extender a chance to reset. It needs InitSubContext to
            // have run.
            System.Collections.IDictionaryEnumerator iterator = _renderContextExtender.GetEnumerator();
            while (iterator.MoveNext())
            {
                IRenderContextExtender extender = (IRenderContextExtender)iterator.Value;
                extender.Reset();
            }
        }
        
        public virtual void CreateNewText(string text)
        {
            CreateNewText(text, true, true);
        }

        public virtual void CreateNewText(string text, bool addBr)
        {
            CreateNewText(text, addBr, true);
        }
        
        public void CreateDocumentType(string contentType)
        {
            XmlCanvas canvas = (XmlCanvas)_canvas;
            canvas.CreateDocumentType(contentType); 
        }

        /// <summary>
        /// With addBr, each '\n' ends a segment. The segment becomes a text node followed by a
        /// &lt;br&gt; element, and both are always appended. Example: "a\nb" appends "a" and
        /// &lt;br&gt;, then the final node "b" is appended only when append is true. A trailing
        /// newline leaves an empty final segment. A null text skips the split loop.
        /// </summary>
        public virtual XmlNode CreateNewText(string text, bool addBr, bool append)
        {
            XmlNode node;
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            int ibegin = 0;
            if (addBr && text != null)
            {
                int i;
                for (; (i = text.IndexOf('\n', ibegin)) >= 0; ibegin = i + 1)
                {
                    node = xmlCanvas.CreateNewText(VallaraString.SubString(text, ibegin, i));
                    AppendElement(node, null); 
                    node = xmlCanvas.CreateNewElement("br");
                    AppendElement(node, null);
                }
            }
            node = xmlCanvas.CreateNewText(ibegin > 0 ? VallaraString.SubString(text, ibegin) : text);
            if (append)
            {
                AppendElement(node, null);
            }
            return node;
        }
        
        public void CreateComment(string text)
        {
            XmlNode node;
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            node = xmlCanvas.CreateNewComment(text);
            AppendElement(node, null);
        }
        
        /// <summary>
        /// Builds count non-breaking spaces and appends them as one unparsed (CDATA) node. A count
        /// of 0 appends an empty CDATA section.
        /// </summary>
        public void CreateNewBlankSpace(int count)
        {
            StringBuilder buffer = new StringBuilder(count * SPACE.Length);
			for (int i = 0; i < count; ++i) 
			{
				buffer.Append (SPACE);
			}
            CreateNewTextUnparsed(buffer.ToString());
        }
        
        public XmlCDataSection CreateNewTextUnparsed(string text)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            XmlCDataSection node = xmlCanvas.CreateNewTextUnparsed(text);
            AppendElement(node, null);
            return node;
        }

        /// <summary>
        /// Creates the element and appends it under the canvas's current element, because the
        /// parent passed is null.
        /// </summary>
        public virtual XmlElement CreateNewElement(string elementName)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            XmlElement elm = xmlCanvas.CreateNewElement(elementName);
            AppendElement(elm, null);
            return elm;
        }
        
        public virtual XmlElement CreateNewElement(string elementName, string ns)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            XmlElement elm = xmlCanvas.CreateNewElement(elementName, ns);
            AppendElement(elm, null);
            return elm;
        }

        public virtual void setMainElement(XmlElement element)
        {
            setMainElement(element, true);
        }
        
        public virtual void setMainElement(XmlElement element, bool forceName)
        {
            setMainElement(element, forceName, "name");
        }
        
        /// <summary>
        /// Does nothing when no element is being rendered. Otherwise it passes on that element's
        /// name or id, which may be null.
        /// </summary>
        public virtual void setMainElement(XmlElement element, bool forceName, string nameAttribute)
        {
            if (_currentValdazaElement == null) return;
            string name = _currentValdazaElement.GetNameOrId(EvalContext);
            setMainElement(element, forceName, nameAttribute, name);
        }
        
        /// <summary>
        /// In design mode the name attribute is written even when forceName is false. It is never
        /// written when the name is null or no element is current.
        /// </summary>
        public virtual void setMainElement(XmlElement element, bool forceName, string nameAttribute, string name)
        {
            if (_isDesignMode && !_ignoreIndex)
            {
                AddEditHook(element);
            }
                
            if (forceName || _isDesignMode)
            {
                if (_currentValdazaElement != null && name != null)
                {
                    element.SetAttribute(nameAttribute, name);
                }
            }
        }
        
        /// <summary>
        /// The returned node is not attached; the caller must place it with AppendElement or an
        /// insert method.
        /// </summary>
        public XmlElement CreateNewElementWithoutInsert(string elementName)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            return xmlCanvas.CreateNewElement(elementName);
        }
        
        /// <summary>
        /// Behaves like AppendElement here. Only AppendElement is virtual, so subclass overrides do
        /// not affect this variant.
        /// </summary>
        public void AppendElementWithoutErrorPos(XmlNode n1, XmlNode parentElement)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            xmlCanvas.AppendChild(n1, parentElement);
        }

        //* Add element to the current element or add element
        //*  child of parentElement
        public virtual void AppendElement(XmlNode n1, XmlNode parentElement)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            xmlCanvas.AppendChild(n1, parentElement);
        }

        public void InsertBeforeElement(XmlElement n1, XmlNode insertReference, XmlNode parentElement)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            xmlCanvas.InsertBeforeChild(n1, insertReference, parentElement);
        }

        public void InsertAfterElement(XmlElement n1, XmlNode insertReference, XmlNode parentElement)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            xmlCanvas.InsertAfterChild(n1, insertReference, parentElement);
        }

        public void PushElementWithoutErrorPos(XmlElement element)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            xmlCanvas.Push(element);
        }
        
        /// <summary>
        /// Makes the element the canvas's current parent for later appends. Each push must be
        /// matched by PopElement, or later content lands in the wrong parent.
        /// </summary>
        public virtual void PushElement(XmlElement element)
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            xmlCanvas.Push(element);
        }
        
        public void PopElementWithoutErrorPos()
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            xmlCanvas.Pop(); 
        }
        
        public virtual void PopElement()
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            xmlCanvas.Pop(); 
        }
        
        /// <summary>
        /// Casts the canvas top to XmlElement, so the top must be an element node.
        /// </summary>
        public XmlElement PeekElement()
        {
            XmlCanvas xmlCanvas = (XmlCanvas)_canvas;
            return (XmlElement)xmlCanvas.Peek();
        }

        //
        // Scripting support
        //
        public ProgCompileContext CompileContext
        {
            // Reads through the eval context, which must be set first, either directly or by
            // assigning Session.
            get
            {
                return _evalContext.CompileContext;
            }
        }
        
        public ProgEvalContext EvalContext
        {
            get
            {
                return _evalContext;
            }
            set
            {
                _evalContext = value;
            }
        }

        //
        // Session
        //
        public ValdazaSession Session
        {
            get
            {
                return _session;
            }
            // Assigning a session also replaces EvalContext with the session's own. Set Session
            // first if a different eval context is wanted. A null session throws here.
            set
            {
                _session = value;
                _evalContext = value.EvalContext;
            }
        }
        
        //
        // The parent context
        //
        public Canvas Canvas
        {
            get
            {
                return _canvas;
            }
            set
            {
                _canvas = value;
            }
        }
        
        // Discover the device name
        // 'html' or 'wap' or 'nokia7100' or 'samsungsgh600'
        // named is retrieved in the SGXDEVICE attribute in the XML
        //
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
            }
        }
        
        //
        // Device capabilities, may be null if this is not a browser access
        //
        public DeviceCaps DeviceCapabilities
        {
            get
            {
                return _deviceCaps;
            }

            // A null capability set means no JavaScript, with graphics and Unicode assumed
            // available.
            set
            {
                _deviceCaps = value;

                if (_deviceCaps != null)
                {
                    _hasJsSupport = _deviceCaps.HasJsSupport;
                    _hasGraphicSupport = _deviceCaps.HasGraphicSupport;
                    _hasUnicodeSupport = _deviceCaps.HasUnicodeSupport;
                }
                else
                {
                    _hasJsSupport = false;
                    _hasGraphicSupport = true;
                    _hasUnicodeSupport = true;
                }
            }
        }

        //
        // File Manager
        //
        public FileManager.FileManager FileManager
        {
            get
            {
                return _fileManager;
            }

            set
            {
                _fileManager = value;
            }
        }
        
        public ValdazaSite Site
        {
            get
            {
                return _site;
            }

            set
            {
                _site = value;
            }
        }

        //
        // Connector
        //
        public ValdazaConnector ValdazaConnector
        {
            get
            {
                return _req;
            }

            set
            {
                _req = value;
            }
        }

        public RenderEngine RenderEngine
        {
            get
            {
                return _renderEngine;
            }
        }
        
        public ScriptManager ScriptManager
        {
            get
            {
                return _scriptManager;
            }
            set
            {
                _scriptManager = value;
            }
        }
        
        //
        // Layout support
        //
        public ILayoutManager LayoutManager
        {
            get
            {
                return _layoutManager;
            }

            set
            {
                _layoutManager = value;
            }
        }
        
        //
        // Main resource
        //
        public ValdazaResource MainResource
        {
            get
            {
                return _mainResource;
            }

            set
            {
                _mainResource = value;
            }
        }
        
        public ValdazaElement FirstPage
        {
            get
            {
                return _firstPage;
            }

            set
            {
                _firstPage = value;
            }
        }
        
        public bool ReloadFrameInserted
        {
            get
            {
                return _reloadFrameInserted;
            }
            set
            {
                _reloadFrameInserted = value;
            }
        }
        
        public bool HistoryFrameInserted
        {
            get
            {
                return _historyFrameInserted;
            }
            set
            {
                _historyFrameInserted = value;
            }
        }

        public bool AsyncDivInserted
        {
            get
            {
                return _asyncDivInserted;
            }
            set
            {
                _asyncDivInserted = value;
            }
        }

        public bool GridInserted
        {
            get => _gridInserted;
            set => _gridInserted = value;
        }

        public bool CalendarScriptInserted
        {
            get => _calendarScriptInserted;
            set => _calendarScriptInserted = value;
        }
		        
        /// <summary>
        /// Setting Form directly changes only the current form. Unlike StartFormRendering, it does
        /// not rebuild the form tables.
        /// </summary>
        public ValdazaBindingContainerObject Form
        {
            get
            {
                return _currentForm;
            }
            set
            {
                _currentForm = value;
            }
        }
        
        /// <summary>
        /// Null when no form is open; otherwise the form's name or id from the current eval
        /// context.
        /// </summary>
        public string FormName
        {
            get {
                if (_currentForm == null)
                    return null;
                else 
                    return _currentForm.GetNameOrId(_evalContext);
            }
        }
        
        /// <summary>
        /// Session form errors are usable only when no form is open, or when the session's current
        /// binding object is this very form (reference equality). Otherwise
        /// GetFormElementErrorContainer returns null and no field errors are shown.
        /// </summary>
        public bool MayUseErrorContainer {
            get { 
                return (_session.CurrentBindingObj == _currentForm) || _currentForm == null; 
            }
        }

        public BaseFormContainer BaseFormContainer
        {
            get { 
                return _formContainer; 
            }
        }
        
		/// <summary>
		/// The object instance behind the base form container, or null when no container is set.
		/// </summary>
		public VallaraPropertyContainer FormContainer
		{
			get { 
				if (_formContainer != null) { 
                    return _formContainer.Instance; 
                } else { 
                    return null; 
                }
            }
        }
        
		public bool IsFormContext
		{ 
            get { 
                return _currentForm != null;
            }
        }
        
        public VallaraPropertyContainer CurrentActionThis
        {
            get { return _currentActionThis; }
        }
        
        /// <summary>
        /// A non-null container pushes its instance onto this class's stack and onto the compile
        /// and eval this stacks. Null pops all three and restores the outer instance as the current
        /// action this. Calls must come in push/pop pairs, and BaseFormContainer stays null after a
        /// pop even when an outer container exists.
        /// </summary>
        public void SetBaseFormContainer(BaseFormContainer formContainer)
        {
            _formContainer = formContainer;
            if (_formContainer != null) { 
				_currentActionThis = _formContainer.Instance;
                _currentActionThisStack.Push(_currentActionThis);
                CompileContext.PushThisType(_currentActionThis);
                EvalContext.PushThis(_currentActionThis);
			} else {
				_currentActionThisStack.Pop(); 
				if (_currentActionThisStack.Count > 0) { 
					_currentActionThis = (VallaraPropertyContainer)_currentActionThisStack.Peek(); 
				} else {
					_currentActionThis = null; 
				}
                CompileContext.PopThisType();
                EvalContext.PopThis();
			}
        }

        public ValdazaRenderElement CurrentElement
        {
            get
            {
                return _currentValdazaElement;
            }
            set
            {
                _currentValdazaElement = value;
            }
        }

		public VallaraOrderedMap.Builder SubmitElements {
            get { 
                return _submitElements; 
            }
        }
        
        public VallaraOrderedMap.Builder ActionElements {
            get { 
                return _actionElements; 
            }
        }
        
        public VallaraHashtable BindingTranslation
        {
            get { 
                return _bindingTranslationTable; 
            }
        }
        
        public VallaraValidateConstraints ValidateConstraints
        {
            get {
                return _validateConstraints;
            }
        }
        
		/// <summary>
		/// Same as the four-argument form with addErrorField true, so an error slot is recorded at
		/// the current position.
		/// </summary>
		public bool AddSubmitElement(string name, VallaraExpression binding, VallaraValidateElement.FieldTypeEnum type) {
            return AddSubmitElement(name, binding, type, true);
		}
        
        /// <summary>
        /// Combines the session's error container, which is null when the form may not use it, with
        /// the field lookup below.
        /// </summary>
        public VallaraError GetFormElementError(string name, VallaraExpression binding)
        {
            VallaraErrorContainer formErr = GetFormElementErrorContainer();
            return GetFormElementError(formErr, name, binding);
        }
        
        //
        // Evaluate an error in the form context, return null if no error
        //
		public VallaraError GetFormElementError(VallaraErrorContainer formErr, string name, VallaraExpression binding) {
			if (formErr == null) return null;
            VallaraPropertyContainer ctx = null;
            if (_formContainer != null)
            {
                ctx = _formContainer.Instance;
            }

            if (binding != null && binding is VallaraJavaFieldExpression) {
                VallaraJavaFieldExpression javaExp = (VallaraJavaFieldExpression)binding;
                VallaraExpression ctxExpr = javaExp.Target;
                if (ctxExpr is IProperty)
                {
                    IProperty iprop = (IProperty)ctxExpr;
                    object ctxObj = iprop.GetValue(PrinoraContext.FromExpressionContext(EvalContext));
                    if (ctxObj is VallaraPropertyContainer)
                    {
                        ctx = (VallaraPropertyContainer)ctxObj;
                    }
                }
            }
            
            return formErr.Lookup(ctx, name);
        }
        
        public VallaraErrorContainer GetFormElementErrorContainer()
        {
			// The session is read before the check, so a session must be set even when the result
			// will be null.
			VallaraErrorContainer formErr = Session.FormErrors;
            if (!MayUseErrorContainer)
            {
                return null;
            }
            return formErr;
        }
        
        /// <summary>
        /// The first action registered under a name wins. Later ones with the same name are
        /// ignored.
        /// </summary>
        public void AddActionElement(string name, ValdazaRenderActionElement elm)
        {
            if (_actionElements.Lookup(name) == null)
            {
                _actionElements.Add(name, elm);
            }
        }

        /// <summary>
        /// Returns false when the name is new and true when it was already registered. A new field
        /// records the current uppercase flag and binding, gets an error slot at the current
        /// position, and has any existing error rendered there at once. The translation table is
        /// updated on every call, repeats included.
        /// </summary>
        public bool AddSubmitElement(string name, VallaraExpression binding, VallaraValidateElement.FieldTypeEnum type, bool addErrorField) {
			bool alreadySubmitted = true;
			
			if (_submitElements.Lookup(name) == null) {
                SubmitElement se = new SubmitElement(name, type);
                se.IsUpper = _isUpperCase;
                se.BindingExpression = binding;
                
				_submitElements.Add(name, se);

				// The check looks for a slot named name + "Error", while the new slot is recorded
				// under the bare name (lowercased by SetErrorPosition).
				if (addErrorField && !IsErrorPositionDefine(name + "Error")) {
					SetErrorPosition(name, null);
				}
				AddErrorElement(name, binding);
				alreadySubmitted = false;
			}
				
			// Example: name "f1" bound to an expression whose text is "customer.name" maps
			// "customer.name" to "f1". With no binding, or one whose text is "f1", the entry maps
			// "f1" to itself.
			if ((binding != null) && (! binding.ToString().Equals(name))) {
				_bindingTranslationTable[binding.ToString()] = name;
			} else {
				_bindingTranslationTable[name] = name;
			}
			
            return alreadySubmitted;
        }
		
        public object ThisObj
        {
            get {
				return EvalContext.ThisObj;
			}
        }
        
		/// <summary>
		/// Records the eval context's current this object under the field name, unless it is null
		/// or is the current action this. The table is null outside a form.
		/// </summary>
		public void AddHidden(string name) {
			object obj = EvalContext.ThisObj;
            if ((obj != null) && (obj !=  _currentActionThis))
            {
				_thisMap.Add(name, obj);
			}
		}
		
		public VallaraHashtable ThisMap {
			get { 
                return _thisMap; 
            }
        }
        
		public void AddErrorElement(string name)
		{
			AddErrorElement(name, null);
		}

		/// <summary>
		/// Builds the message for one error slot and passes it to RenderError at the position
		/// recorded for the name. Names starting with "valdaza_GlobalForm" show the form-wide message,
		/// or a generic error when only field errors exist. "valdaza_Global" shows the session message.
		/// Any other name shows that field's own error.
		/// </summary>
		public void AddErrorElement(string name, VallaraExpression binding) {
            StringBuilder msg = new StringBuilder();
            VallaraErrorContainer formErr = GetFormElementErrorContainer();
            ValdazaErrorModeEnum mode = ValdazaErrorModeEnum.Default;
            
            
            bool error = false;
            bool inScript = false;
            // StartsWith makes any name with this prefix, such as a numbered variant, a form-wide
            // slot. The exact "valdaza_Global" test below only handles the session-wide slot.
            if (name.StartsWith("valdaza_GlobalForm"))
            {
                if (formErr != null)
                {
                    String glob = formErr.GlobalMessage;
                    if (!string.IsNullOrEmpty(glob))
                    {
                        msg.Append(glob);
                        error = true;
                    }
                    else if (formErr.ErrorCount > 0)
                    {
                        // Only field errors exist, so the generic localized error text stands in
                        // for a missing form-wide message.
                        msg.Append(RenderLocalizedStringsBase.ERROR);
                        error = true;
                    }
                }
                mode = ValdazaErrorModeEnum.GlobalForm;
            }
            else if (name.Equals("valdaza_Global"))
            {
                string global = Session.ErrorMessage;
                if (!string.IsNullOrEmpty(global))
                {
                    msg.Append(global);
                    error = true;
                }
                mode = ValdazaErrorModeEnum.Global;
            }
            else if (formErr != null)
            {
                VallaraError formError = GetFormElementError(name, binding);
                if (formError != null) 
                {
                    msg.Append(formError.Message);
                    error = true;
                    inScript = true;
                }

                // For HTML devices whose form validates by tooltip, the error flag is cleared. The
                // message and the inScript flag are still passed to RenderError.
                if (_currentForm != null)
                {
                    ValdazaValidateModeEnum? validateMode = _currentForm.GetValidateMode();
                    if(DeviceName.Equals("html")
                        && (validateMode == ValdazaValidateModeEnum.TooltipAuto || validateMode == ValdazaValidateModeEnum.TooltipManu))
                    {
                        error = false;
                    }
                }
            }

			// Slot names are stored lowercased. Without a recorded position nothing is rendered,
			// and the computed message is discarded.
			Position pos = (Position) _errorElements[name.ToLower()];
			if (pos != null) {
                String updateAction = null;
                updateAction = pos.Action;
                // PDF output skips positions that are not resolved yet.
                if (_deviceName.Equals("pdf") && !pos.IsResolve)return;
				RenderError(pos, name, msg.ToString(), updateAction, mode, error, inScript);
			}
		}

		/// <summary>
		/// The slot is the position returned by PeekPosition. The base class returns null, so
		/// nothing is recorded unless a subclass overrides it. param is written onto that position
		/// object itself and later becomes the update action passed to RenderError.
		/// </summary>
		public void SetErrorPosition(string name, string param) {
			_currentErrorPosition = PeekPosition;
			if (_currentErrorPosition == null) return;
            _currentErrorPosition.Action = param;
			_errorElements[name.ToLower()] = _currentErrorPosition;
		}
        
        public Position CurrentErrorPosition
        {
            get
            {
                return _currentErrorPosition;
            }
            set
            {
                _currentErrorPosition = value;
            }
        }
                
		/// <summary>
		/// Base implementation has no position tracking. Subclasses override this to report where
		/// the next error should go.
		/// </summary>
		public virtual Position PeekPosition {
			get {
                return null;
            }
		}
        
        public void RemoveErrorPosition(string name) 
        {
			_errorElements.Remove(name.ToLower());
        }
		
		public Position GetErrorPosition(string name) {
			return (Position) _errorElements[name.ToLower()];
		}
		
		public bool IsErrorPositionDefine(string name) {
			return _errorElements[name.ToLower()] != null;
		}
		
        /// <summary>
        /// Returns false without registering anything when no form is open. A hidden ownership
        /// entry is added only on first registration, and only if the form allows valdaza fields.
        /// </summary>
        public bool SubmitFormElement(String name, VallaraExpression binding, VallaraValidateElement.FieldTypeEnum type)
        {
			if (_currentForm == null) return false;
			bool alreadySubmitted = AddSubmitElement(name, binding, type);
			// The hidden ownership entry is added only for a new field, and only when the form
			// does not disable valdaza fields.
			if (!alreadySubmitted && !_currentForm.GetNoValdazaField()) {
				AddHidden(name);
			}
            return alreadySubmitted;
        }
        
        /// <summary>
        /// Null when no form is open; otherwise the form's default action evaluated in the current
        /// context.
        /// </summary>
        public string DefaultAction
        {
            get {
                return _currentForm == null ? null : _currentForm.GetDefaultAction(EvalContext);
            }
        }
        
        public string CurrentElementName
        {
            get 
            {
                return _currentElementName;
            }
            set
            {
                _currentElementName = value;
            }
        }

        /// <summary>
        /// An Automatic type is replaced by the type the field was submitted with, when a submit
        /// entry exists. The rule is added to the open form's constraints; this overload has no
        /// null guard.
        /// </summary>
        public VallaraValidateElement AddValidateElement(string name, VallaraValidateElement.FieldTypeEnum type)
        {
            SubmitElement submitElm = (SubmitElement)_submitElements.Lookup(name);
            if (submitElm != null && type == VallaraValidateElement.FieldTypeEnum.Automatic)
            {
                type = submitElm.Type;
            }
            VallaraValidateElement elt = new VallaraValidateElement(name, type);
            _validateConstraints.AddRawValidation(elt);
            return elt;
        }

        /// <summary>
        /// Silently ignored when no form tables exist, for example after EndFormRendering.
        /// </summary>
        public void InsertValidateElement(int index, VallaraValidateElement elt)
        {
            if ( _validateConstraints == null ) return;
            _validateConstraints.InsertRawValidation(index, elt);
        }
        
        public void AddValidateElement(VallaraValidateElement elt)
        {
            if ( _validateConstraints == null ) return;
            _validateConstraints.AddRawValidation(elt);
        }
               
        /// <summary>
        /// Without a file manager a new empty FileEntry is returned. The connector filters the
        /// entry only when it is not null, so a missing file yields null.
        /// </summary>
        public FileEntry TryGetFileEntry(String searchName)
        {
            FileEntry fe = null;
            if (_fileManager == null)
            {
                fe = new FileEntry();
            }
            else
            {
                fe = _fileManager.TryGetFileEntry(this, searchName);
            }
            
            if (fe != null)
            {
                fe = this.ValdazaConnector.FilterFileEntry(fe);
            }
            
            return fe;
        }
        
        /// <summary>
        /// Unlike TryGetFileEntry, the connector filter always runs, even on a null entry from the
        /// file manager.
        /// </summary>
        public FileEntry GetFileEntry(String searchName)
        {
            FileEntry fe = null;
            if (_fileManager == null)
            {
                fe = new FileEntry();
            }
            else
            {
                fe = _fileManager.GetFileEntry(this, searchName);
            }
            
            fe = this.ValdazaConnector.FilterFileEntry(fe);
            return fe;
        }
        
        /// <summary>
        /// JavaScript counts as available only when both the connector and the device capabilities
        /// allow it.
        /// </summary>
        public bool HasJSSupport()
        {
            return _req.HasJSSupport && _hasJsSupport;
        }
        
        public bool HasUnicodeSupport()
        {
            return _hasUnicodeSupport;
        }
        
        public bool HasGraphicSupport()
        {
            return _hasGraphicSupport;
        }
        
        public DeviceElement GetDeviceElement(ValdazaElement elm)
        {
            // Lookup is by the element's runtime class simple name, for the current device name.
            return GetDeviceElement(elm.GetType().Name);
        }
        
        public DeviceElement GetDeviceElement(string elmClassName)
        {
            return _renderEngine.GetDeviceElement(_deviceName, elmClassName);
        }
        
        public string GetDefaultPath(
            ValdazaElement elm,
            ValdazaSubSessionContext subCtx,
            bool includeChainedContext)
        {
			return GetDefaultPath(elm, subCtx, includeChainedContext, false, false, false);
		}
		
        /// <summary>
        /// Returns null unless the session supports Ajax, the element enables it, and the session
        /// is not in simplified-URL state. Each comma-separated target becomes one limiter (root
        /// resource, local name). Example: target "popup1.grid,list" on an element not named "list"
        /// adds (popup1, grid) and (index, list).
        /// </summary>
        public ValdazaSubSessionAjaxContext GetAjaxContext(ValdazaSubSessionContext subCtx, ValdazaRenderActionElement rElm)
        {
            // Determine Ajax capabilities
            if (AjaxSupport && rElm.GetAjaxEnabled() && !Session.SimplifyUrlState)
            {
                string ajaxTarget = rElm.GetAjaxTargetOrDefault(_evalContext);
                //It is possible to have multiple targets delimited by a comma without any space. These will be sent 
                //separately to the server and will be sent as ajaxContext limiters
                String[] individualTargets = ajaxTarget.Split(',');
                string elm_root = rElm.ParentRootResource.GetNameOrId( _evalContext );

                // Create the context
                ValdazaSubSessionAjaxContext afs = new ValdazaSubSessionAjaxContext();
                _session.FillAjaxContext(afs);

                foreach (string ajaxTargetPiece in individualTargets)
                {

                    string targetRootresource = null;
                    String local = ajaxTargetPiece;
                    int indiceOfDot = local.IndexOf(".");
                    if (indiceOfDot >= 0)
                    {
                        targetRootresource = local.Substring(0, indiceOfDot);
                        local = local.Substring(indiceOfDot + 1);
                    }
                    else if (local.Equals(rElm.GetNameOrId(EvalContext)))
                    {
                        targetRootresource = elm_root;
                    }
                    else // updating element not in a popup,modal, dropdown and others rootresource
                    {
                        targetRootresource = "index";
                    }
                    afs.AddLimiter(targetRootresource, local);
                }

                // The current form is attached to the Ajax context only when the form has a parent
                // and the action element is neither the form nor one of its ancestors.
                if (_needToSetForm((ValdazaElement)_currentForm, rElm))
                {
                    afs.AddCurrentForm(rElm.GetNameOrId(EvalContext), _currentForm);
                }

                afs.SelfRender = true;
                afs.ChainedContext = subCtx;
                return afs;
            }

            return null;
        }

        /// <summary>
        /// False when no form is open or the form has no parent. Otherwise true unless elm is the
        /// form or an ancestor of it.
        /// </summary>
        private static bool _needToSetForm(ValdazaElement form, ValdazaElement elm)
        {
            if (form == null) 
                return false;

            if (form.Parent == null) 
                return false;

            return ! _isChildFormOfElement(form, elm);
        }

        /// <summary>
        /// Walks up from the form through Parent links and returns true if elm is met on the way,
        /// including the form itself.
        /// </summary>
        private static bool _isChildFormOfElement(ValdazaElement form, ValdazaElement elm)
        {
            while (form != null)
            {
                if (form == elm)
                    return true;
                form = form.Parent;
            }
            return false;
        }

        /// <summary>
        /// The URL is assembled in three parts: an optional Ajax prefix, a base path, and the
        /// context key. Example: with Ajax, classic mode and includeChainedContext, the result is
        /// "javascript:goAjaxAction('&lt;DefaultPath&gt;?__valdaza_contextKey=&lt;handle&gt;',
        /// '');". Without Ajax the same URL is returned without the javascript wrapper.
        /// </summary>
        public string GetDefaultPath(
            ValdazaElement elm,
            ValdazaSubSessionContext subCtx,
            bool includeChainedContext,
            bool mayUseAjax,
            bool useNewActionScheme,
            bool forceNewActionScheme)
        {
            string ret = "";
            ValdazaSubSessionAjaxContext afs = null;
            // The current form is stored into the original chain before subCtx may be replaced by
            // the Ajax context, which then chains to it.
            SetBindingObjInCtx(subCtx);

            if (mayUseAjax && AjaxSupport)
            {
                // When Ajax is allowed, elm must be a ValdazaRenderActionElement, or this cast
                // throws.
                ValdazaRenderActionElement rElm = (ValdazaRenderActionElement) elm;
                afs = GetAjaxContext(subCtx, rElm);
                if (afs != null)
                {
                    ret = "javascript:goAjaxAction('";
                    subCtx = afs;
                }
                else
                {
                    // mayUseAjax is forced false so the closing javascript suffix is only added
                    // when the prefix was written.
                    mayUseAjax = false;
                }
            }
            else
            {
                mayUseAjax = false;
            }
            
            // ------- Default part of the call and code
            if (!VallaraCore.IsDesignMode)
            {
                // The simplified path scheme is used only outside design mode, in new-URL mode or
                // when forced, and with useNewActionScheme. Every other combination yields
                // DefaultPath + "?".
                if (Valdaza.Kernel.Tools.Config.ValdazaEnvironment.NewUrlMode || forceNewActionScheme)
                {
                    String defPath = _req.DefaultPath;
                    // Keeps the directory part of the default path. Example: "/app/default.aspx"
                    // gives "/app", while "/default.aspx" (slash at index 0) gives "".
                    int idx = defPath.LastIndexOf("/");
                    if (idx > 0)
                    {
                        defPath = defPath.Substring(0, idx);
                    }
                    else
                    {
                        defPath = "";
                    }
                    
                    if (useNewActionScheme)
                    {
                        ret += defPath;
                        // Only the first action of the action context is encoded into the path.
                        // The tokenized path ends with ".aspx?", so a context key can follow.
                        ValdazaSubSessionActionContext actionSubContext = (ValdazaSubSessionActionContext)ValdazaSubSessionContext.GetSessionContext(subCtx, typeof(ValdazaSubSessionActionContext));
                        String fullAction = actionSubContext.GetAction(0);
                        ret += ("/" + TokenizeAction(fullAction));
                    }
                    else
                    {
                        ret += (_req.DefaultPath + "?");
                    }
                }
                else
                {
                    ret += (_req.DefaultPath + "?");
                }
            }
            else
            {
                ret += (_req.DefaultPath + "?");
            }
            
            // --------- Session context part
            if (subCtx != null)
            {
                // Registering the context produces the handle sent back as __valdaza_contextKey.
                // Without includeChainedContext no key is appended and the URL ends at "?".
                if (includeChainedContext)
                {
                    string subSessionHandle = _session.RegisterSessionContext(subCtx);
                    _session.FillValdazaSubSessionContext(subCtx, true);
                    ret += ("__valdaza_contextKey=" + subSessionHandle);
                    // Popup mode is carried forward so links rendered inside a popup keep opening
                    // in popup mode.
                    if (_isPopupMode)
                    {
                        ret += "&__valdaza_popup=1";
                    }
                }
            }
            if( mayUseAjax )
            {
                ret += "', '');"; 
            }
            return ret;
        }
        
        /// <summary>
        /// Converts an action call into a path. In the name before '(', '_' becomes '~' and then
        /// '.' becomes '_'. Example: "Order.Show('A1', qty)" gives action "Order_Show" with
        /// parameters "A1_s" and either the evaluated string of qty plus "_s" or the text "qty". A
        /// '(' at position 0 is treated as no parameter list.
        /// </summary>
        protected string TokenizeAction(string fullAction)
        {
            VallaraArrayList params_ = new VallaraArrayList();
            String localAction = fullAction;
            String action = "";
            int ipos = 0;
            
            ipos = localAction.IndexOf('(');
            if (ipos > 0)
            {
                action = localAction.Substring(0, ipos).Replace('_', '~').Replace('.', '_');
                localAction = localAction.Substring(ipos + 1);
            }
            else
            {
                action = fullAction.Replace('_', '~').Replace('.', '_');
                ipos = fullAction.Length;
                localAction = "";
            }
            
            // Set when any parameter is a non-string expression. The parameter is then kept as
            // source text, and the current this key is added to the URL so the server can evaluate
            // it.
            bool needThisMap = false;
            
            using (PrinoraContext ctx = PrinoraContext.FromExpressionContext(_evalContext))
            {
                Valdera.Kernel.Meta.PrinoraQueryContext qc = ctx.QueryContext;
                
                ipos = 0;
                while (ipos < localAction.Length)
                {
                    // Each parameter ends at the next comma. When a quote opens before that comma,
                    // it ends after the closing quote instead. Failing both, it ends at ')' or at
                    // the end of the string. The next scan starts one character past the end,
                    // which skips the comma or the ')'.
                    int iposNext = localAction.IndexOf(",", ipos);
                    int iposQuote = localAction.IndexOf("'", ipos);
                    int iend = -1;
                    if (iposNext >= 0)
                    {
                        if (iposQuote > -1 && iposQuote < iposNext)
                        {
                            // in quote
                            iend = localAction.IndexOf("'", iposQuote + 1);
                            if (iend > -1)
                            {
                                iend++;
                            }
                        }
                        else
                        {
                            iend = iposNext;
                        }
                    }
                    
                    if (iend < 0)
                    {
                        iend = localAction.IndexOf(")", ipos);
                    }
                    
                    if (iend < 0)
                    {
                        iend = localAction.Length;
                    }
                    
                    if (iend > ipos)
                    {
                        String sparam = localAction.Substring(ipos, iend - ipos);
                        // Any literal "_s" inside a parameter becomes "~s" first, so it cannot be
                        // mistaken for the string suffix added next.
                        sparam = sparam.Replace("_s", "~s");
                        if (sparam.StartsWith("'"))
                        {
                            // Strips the surrounding quotes and marks the value as a string.
                            // Example: "'A1'" gives "A1_s". The next branch handles the " 'A1'"
                            // form left after a comma and space.
                            sparam = sparam.Substring(1, sparam.Length - 2) + "_s";
                        }
                        else if (sparam.StartsWith(" '"))
                        {
                            sparam = sparam.Substring(2, sparam.Length - 3) + "_s";
                        }
                        else 
                        {
                            ProgCompileContext cc = CompileContext;
                            // Unquoted parameters are compiled in the current compile context.
                            // Only string-typed expressions are evaluated now, against the current
                            // this object.
                            VallaraExpression exp = cc.Compile(sparam);
                            if (exp.Domain is VallaraString.Domain)
                            {
                                string rep = (string)exp.GetValue(ctx, ThisObj);
                                sparam = rep + "_s";
                            }
                            else
                            {
                                needThisMap = true;
                            }
                        }
                        
                        params_.Add(sparam.Trim());
                    }
                    
                    ipos = iend + 1;
                }
            }
            
            String thisKey = null;
            if (needThisMap)
            {
                thisKey = EvalContext.ThisKey;
            }
            
            // A simplified URL from the server's event handler takes priority over redirectors and
            // the default form.
            string localSimplyfied = ValdazaServer.Server.EventHandler.GetSimplifyUrlFor( action, params_, thisKey );
            if( localSimplyfied != null ){
            	return localSimplyfied;
            }
            
            ValdazaRedirector redirector = _site.GetRedirector(action);
            if (redirector != null)
            {
                action = redirector.SimplifyAction;
                // The redirector may rename the action and rewrite the parameters and this key in
                // place before the default path is built.
                redirector.SimplifyParam(_site, params_, ref thisKey, _simplifyModeByCode);
            }
            
            return MakeSimplifyUrl(action, params_, thisKey);
        }

        /// <summary>
        /// Joins the action and parameters with '/', adds the URL-encoded this key with a "_t"
        /// suffix, and ends with ".aspx?". Example: "Order_Show", ["A1_s","5"], "K1" gives
        /// "Order_Show/A1_s/5/K1_t.aspx?".
        /// </summary>
        public static string MakeSimplifyUrl(
            string action,
            VallaraArrayList paramsTab,
            string thisKey)
        {
            StringBuilder actionBuf = new StringBuilder();
            actionBuf.Append(action);
            foreach(String s in paramsTab) {
                actionBuf.Append("/" + s);
            }
            if (thisKey != null)
            {
                actionBuf.Append("/" + VallaraString.UrlEncode(thisKey) + "_t"); //order must be maintain
            }
            actionBuf.Append(".aspx?");
            return actionBuf.ToString();
        }
        
        //		
        //!!! WARNING !!! if using this method, you must know what you are doing
        // It generates links to the full Action routing with redirectors etc... 
        // So only use it whereever you have full control on the context and 
        // with actions names known statically.
		//
        public static string MakeStandardUrl(
            string sitePart,
            string action, 
            VallaraArrayList paramsTab,
            string thisKey,
            string queryString)
        {
            StringBuilder ret = new StringBuilder();
            ret.Append(sitePart);

            ret.Append("/defaultsgx.asp?");
            if (!string.IsNullOrEmpty(action))
            {
                ret.Append("__valdaza_action=");
                ret.Append(Valdaza.Kernel.Tools.StringHelpers.StringEncoder.EncodeUrlParam(action));
                ret.Append("(");
                
                for (int i = 0; i < paramsTab.Count; i++)
                {
                    ret.Append(Valdaza.Kernel.Tools.StringHelpers.StringEncoder.EncodeUrlParam((string)paramsTab[i]));
                    if (i != paramsTab.Count - 1)
                    {
                        ret.Append(",");
                    }
                }
                ret.Append(")");
            }
            
            if (thisKey != null)
            {
                ret.Append("&__valdaza_this=" + thisKey);
            }
            
            if (!string.IsNullOrEmpty(queryString))
            {
                ret.Append("&" + queryString);
            }
            
            return ret.ToString();
        }
        
        /// <summary>
        /// Forwards to the session, which fills the context and, when asked, its chained contexts.
        /// </summary>
        public void FillValdazaSubSessionContext(ValdazaSubSessionContext subCtx, bool includeChainedContext)
        {
            _session.FillValdazaSubSessionContext(subCtx, includeChainedContext);
        }
        
        /// <summary>
        /// Walks the chain of chained contexts and sets the current form on the first action
        /// context found. It stops early when there is no context or no open form.
        /// </summary>
        public void SetBindingObjInCtx(ValdazaSubSessionContext subCtx)
        {
            if (subCtx == null)
            {
                return;
            }
            if (_currentForm == null)
            {
                return;
            }
            if (subCtx is ValdazaSubSessionActionContext)
            {
                ValdazaSubSessionActionContext actionCtx = (ValdazaSubSessionActionContext)subCtx;
                actionCtx.BindingObj = _currentForm;
                return;
            }
            SetBindingObjInCtx(subCtx.ChainedContext);
        }
        
        /// <summary>
        /// True only when a state is given, the session has an open context or noState is set, and
        /// the session reports it may need a reset.
        /// </summary>
        public bool checkAndResetState(ValdazaState state, bool noState)
        {
            if (state == null)
            {
                return false;
            }
            
            if (_session.HasOpenContext() || noState)
            {
                if (_session.mayNeedResetState())
                {
                    return true;
                }
            }
            
            return false;
        }
        
        public void InitFormInputContext(VallaraExpression exp, string bindingName, bool isReadOnly)
        {
            InitFormInputContext(exp, bindingName, isReadOnly, true);
        }
        
        /// <summary>
        /// Resets the per-input flags, then collects the bound property's constraints into a local
        /// set. The branches are exclusive and checked in order, so each rule sets at most one
        /// flag. Unless the input is read-only, each rule is copied into the form's constraints; a
        /// mandatory rule is skipped when mandatory support is off. With no form container, every
        /// flag stays at its reset value.
        /// </summary>
        public void InitFormInputContext(VallaraExpression exp, string bindingName, bool isReadOnly, bool supportMandatory)
        {
            _isMandatory = false;
            _isUpperCase = false;
            _valType = null;
            _editLength = null;
            _decPart = -1;
            _fixPart = -1;
            VallaraPropertyContainer container = FormContainer;
            if (container == null) return;
            VallaraValidateConstraints validationConstraints = new VallaraValidateConstraints();
            if (exp != null)
            {
                container.AddPropertyConstraints(EvalContext, exp, bindingName, validationConstraints);
            }
            
            for (int v=0;v<validationConstraints.ValidationCount;v++)
            {
                bool addToAspx = true;
                
                // Note that we may have a variable here so we need a runtime evaluation 
                // ==> this is the purpose of this test
                VallaraValidateElement elt = validationConstraints.GetValidateElement(v);
                if (elt.ValidationType == VallaraValidateElement.ValidationTypeEnum.Mandatory)
                {
	                // Support mandatory properties
                    if (supportMandatory) {
                        this._isMandatory = true;
                    }
                    else {
                        // No validation for mandatory into device (delegate it to lower components like the BIGO)
                        addToAspx = false;
                    }
                }
                else if (elt.ValidationType == VallaraValidateElement.ValidationTypeEnum.Length)
                {
                    // A maximum or exact length becomes the edit length. A later length or decimal
                    // rule overwrites an earlier one.
                    if (elt.Operator == VallaraValidateElement.OperatorEnum.LessThan ||
                         elt.Operator == VallaraValidateElement.OperatorEnum.LessOrEqual ||
                           elt.Operator == VallaraValidateElement.OperatorEnum.Equal)
                    {
                        this._editLength = elt.Value;
                    }
                }
                else if (elt.Type == VallaraValidateElement.FieldTypeEnum.Decimal &&
                         elt.ValidationType == VallaraValidateElement.ValidationTypeEnum.Type)
                {
                    this._valType = elt.Type;
                    if (elt.Operator == VallaraValidateElement.OperatorEnum.LessThan ||
                         elt.Operator == VallaraValidateElement.OperatorEnum.LessOrEqual ||
                           elt.Operator == VallaraValidateElement.OperatorEnum.Equal)
                    {
                        string format = elt.Value;
                        // A decimal type rule carries its format, "integerDigits;decimalDigits",
                        // in the rule's value.
                        InitDecimalConstraints(format);
                    }
                }
                else if (elt.ValidationType == VallaraValidateElement.ValidationTypeEnum.Uppercase)
                {
                    _isUpperCase = true;
                }
                else if (elt.Type == VallaraValidateElement.FieldTypeEnum.Integer)
                {
                    _valType = elt.Type;
                }
                if (!isReadOnly)
                {
                    if (addToAspx)
                    {
                        _validateConstraints.AddRawValidation(elt);
                    }
                }
            }
        }
        
        /// <summary>
        /// format is "integerDigits;decimalDigits". Each part is kept only if it is still unset.
        /// The edit length counts a separator for every three integer digits after the first, plus
        /// two characters, plus the decimal digits. Example: "7;2" gives 7 + 6/3 = 9, then 9 + 2 +
        /// 2 = 13. A non-numeric part makes VallaraInteger.Parse decide the outcome.
        /// </summary>
        public void InitDecimalConstraints(string format)
        {
            if (format != null && format.Length > 0)
            {
                // RemoveEmptyEntries shifts parts forward. For example, ";2" yields only "2",
                // which is then taken as the integer-digit count.
                string[] parts = format.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                string strfixPart = parts.Length > 0 ? parts[0] : null;
                string strdecPart = parts.Length > 1 ? parts[1] : null;
                if (strfixPart != null && _fixPart == -1)
                {
                    _fixPart = VallaraInteger.Parse(strfixPart);
                }
                
                if (strdecPart != null && _decPart == -1)
                {
                    _decPart = VallaraInteger.Parse(strdecPart);
                }
                
                if (_fixPart != -1 && _decPart != -1)
                {
                    int fixPart = _fixPart;
                    fixPart += (fixPart - 1) / 3;
                    fixPart += 2 + _decPart;
                    _editLength = fixPart.ToString();
                }
            }
        }

        public bool IsUpperCase
        {
            get
            {
                return _isUpperCase;
            }
        }
        
        public VallaraValidateElement.FieldTypeEnum ValType
        {
            get
            {
                return _valType;
            }
        }
        
        public bool IsMandatory
        {
            get
            {
                return _isMandatory;
            }
        }
        
        public string EditLength
        {
            get
            {
                return _editLength;
            }
        }
        
        public int FixPart
        {
            get { return _fixPart; }
        }
        
        public int DecPart
        {
            get { return _decPart; }
        }
        
        /// <summary>
        /// Mail output gets an empty string. Otherwise the result is "?site=&lt;site name&gt;", and
        /// in design mode a random "&amp;id=&lt;number&gt;" is appended so each generated id string
        /// differs.
        /// </summary>
        public string IdGen
        {
            get
            {
                if (_req != null && _req is ValdazaMailConnector)
                {
                    return "";
                }
                String ids = "";
                ids = ids + "?site=" + _site.SiteName;
                if (_isDesignMode)
                {
                    _idGeneration++;
                    ids = ids + "&id=" + _rgen.Next();
                }
                return ids;
            }
        }
        
        //
        // Disable ValdazaIndex hooks
        //
        public void PushIgnoreIndex()
        {
            if (!_isDesignMode)
                return;
            _ignoreIndexStack.Push(VallaraBoolean.Box(_ignoreIndex));
            _ignoreIndex = true;
        }
        
        public void PopIgnoreIndex()
        {
            if (!_isDesignMode)
                return;
            // A null saved entry is treated as false.
            object obj = _ignoreIndexStack.Pop();
            if (obj == null || !VallaraBoolean.Unbox(obj))
            {
                _ignoreIndex = false;
            }
            else
            {
                _ignoreIndex = true;
            }
        }

        /// <summary>
        /// Each named element gets one "valdaza_N" index per render, and every XML node made for it
        /// shares that index. Elements with no name or id get no hook.
        /// </summary>
        public void AddEditHook(XmlElement elm)
        {
            if (!_isDesignMode)
            {
                return;
            }
            if (_currentValdazaElement == null) return;
            // The candidate index is built before checking the table. The counter advances only
            // when a new name is stored. Example: the first nodes for "btn" all get valdaza_0, and
            // the first node for "grid" gets valdaza_1.
            string index = "valdaza_" + _valdazaIndex;
            string name = _currentValdazaElement.GetNameOrId(EvalContext);
            if (name == null) return ;
            string prevIndex = (string)_valdazaIndexTable[name];
            if (prevIndex == null) 
            {
                elm.SetAttribute("sgxindex", index);
                _valdazaIndexTable[index] = _currentValdazaElement;
                _valdazaIndexTable[name] = index;
                _valdazaIndex++;
            }
            else
            {
                elm.SetAttribute("sgxindex", prevIndex);
            }
        }
        
        /// <summary>
        /// Design-mode only. Maps a "valdaza_N" index back to the element stored by AddEditHook.
        /// </summary>
        public ValdazaElement GetElementForIndex(string index)
        {
            if (!_isDesignMode)
            {
                throw new VallaraException("this method can only call in a edition context");
            }
            return (ValdazaElement)_valdazaIndexTable[index];
        }
        
        public string GetIndexForElement(ValdazaElement elm)
        {
            if (!_isDesignMode)
            {
                throw new VallaraException("this method can only call in a edition context");
            }
            string name = elm.GetNameOrId(EvalContext);
            return GetIndexForElement(name);
        }
        
        /// <summary>
        /// Returns the index recorded for the name in this render, or null when the name is null or
        /// was never hooked.
        /// </summary>
        public string GetIndexForElement(string name)
        {
            if (!_isDesignMode)
            {
                throw new VallaraException("this method can only call in a edition context");
            }
            if (name == null) return null;
            return (string)_valdazaIndexTable[name];
        }
        
        public bool IsDesignMode()
        {
            return _isDesignMode;
        }

        public bool IsOutputEditable()
        {
            return _req.IsOutputEditable;
        }

        /// <summary>
        /// False when no session is attached; otherwise the session's flag.
        /// </summary>
        public bool HiddenFlag
        {
            get
            {
                if (_session == null)
                    return false;

                return _session.HiddenFlag;
            }
        }

        /// <summary>
        /// These three forward to the canvas and do nothing when no canvas is set.
        /// </summary>
        public void SaveContext()
        {
            if (_canvas == null)
                return;

            _canvas.SaveContext();
        }

        public void RestoreContext()
        {
            if (_canvas == null)
                return;

            _canvas.RestoreContext();
        }

        public void UndoSaveContext()
        {
            if (_canvas == null)
                return;

            _canvas.UndoSaveContext();
        }

        /// <summary>
        /// Stores an element together with its href support, resource name and widget name. Only
        /// the element is exposed.
        /// </summary>
        public class IndirectAction
        {
            private XmlElement _element;
            private bool _supportHref;
            private string _resourceName;
            private string _widgetName;
            
            public IndirectAction(XmlElement element, bool supportHRef, string resourceName, string widgetName)
            {
                _element = element;
                _supportHref = supportHRef;
                _resourceName = resourceName;
                _widgetName = widgetName;
            }
            
            public XmlElement XmlElement
            {
                get { return _element; }
            }
        }
        
        /// <summary>
        /// Keyed "resource#widget", for example "main#btnOk". A later registration with the same
        /// pair replaces the earlier one.
        /// </summary>
        public void AddIndirectAction(XmlElement element, bool supportHRef, string resourceName, String widgetName)
        {
            IndirectAction action = new IndirectAction(element, supportHRef, resourceName, widgetName);
            string key = resourceName + "#" + widgetName;
            _indirectActionTable[key] = action;
        }
        
        public IndirectAction GetIndirectAction(string key)
        {
            return (IndirectAction)_indirectActionTable[key];
        }
        
        public ValdazaSubSessionContext OutputContext
        {
            get { return _outputContext; }
            set { _outputContext = value; }
        }
        
        public AsyncMode IsAsync
        {
            get { return _isAsync; }
            set { _isAsync = value; }
        }
        
        public string FocusTo
        {
            get { return _focusTo; }
            set { _focusTo = value; }
        }
        
        public bool EnforceCompactLayout
        {
            get { return _enforceCompactLayout; }
            set { _enforceCompactLayout = value; }
        }
        
        public void AddFavicon(string urlFile)
        {
            _favicon = urlFile;
        }
        
        public string GetFavicon()
        {
            return _favicon;
        }
        
        /// <summary>
        /// The key is lowercased for storage. The first object stored under a key absorbs every
        /// later one through Add, so that first instance is what GetMeta returns.
        /// </summary>
        public void AddMeta(ValdazaMetaInformation metaInf)
        {
            metaInf.VerifyKey();
            string metaKey = metaInf._metaKey;
            string key = metaKey.ToLower();
            
            ValdazaMetaInformation prevMeta = (ValdazaMetaInformation)_metaInformation[key];
            if (prevMeta == null)
            {
                _metaInformation[key] = metaInf;
            }
            else
            {
                prevMeta.Add(metaInf);
            }
        }
        
        public void AddMeta(string metaKey, string metaValue)
        {
            AddMeta(metaKey, null, metaValue);
        }
        
        /// <summary>
        /// A new entry is created with "name" as its key attribute and the lowercased key. Each
        /// call then adds one attribute/value pair, with a null attribute when called through the
        /// two-argument overload.
        /// </summary>
        public void AddMeta(string metaKey, string metaAttribute, string metaValue)
        {
            string key = metaKey.ToLower();
            
            ValdazaMetaInformation prevMeta = (ValdazaMetaInformation)_metaInformation[key];
            if (prevMeta == null)
            {
                prevMeta = new ValdazaMetaInformation();
                prevMeta.MetaKeyAttr = "name";
                prevMeta.MetaKey = key;
                _metaInformation[key] = prevMeta;
            }
            prevMeta.Add(metaAttribute, metaValue);
        }
        
        /// <summary>
        /// Removes by the key exactly as given. Entries are stored under lowercased keys, so
        /// callers must pass the lowercase form.
        /// </summary>
        public void ClearMeta (string key) {
            _metaInformation.Remove(key);
        }
        
        public void ClearAllMeta () {
            _metaInformation.Clear();
        }
        
        /// <summary>
        /// The lookup lowercases the key, matching how AddMeta stores entries.
        /// </summary>
        public ValdazaMetaInformation GetMeta (string key) {
            return (ValdazaMetaInformation)_metaInformation[key.ToLower()];
        }
        
        public IDictionaryEnumerator GetMetaIterator()
        {
            return _metaInformation.GetEnumerator();
        }
        
        //
        // This code makes the parsing of the meta in ValdazaHead. The HTML will be 
        // parsed only if useful
        //
        public void ParseMetaTags(string html)
        {
            try
            {
                // Go through the file
                string lowerHtml = html.ToLower();
                int k = 0;
                while (k < html.Length)
                {
                    bool foundMeta = false;
                    bool foundTitle = false;
                    
                    
                    int p1 = lowerHtml.IndexOf("<meta", k);
                    int p2 = lowerHtml.IndexOf("<title", k);
                    
                    int pfound = -1;
                    
                    if ((p2 < 0 && p1 >= 0) ||
                        (p2 >= 0 && p1 >= 0 && p1 < p2))
                    {
                        foundMeta = true;
                        pfound = p1;
                    }
                    else if ((p1 < 0 && p2 >= 0) ||
                        (p1 >= 0 && p2 >= 0 && p2 < p1))
                    {
                        foundTitle = true;
                        pfound = p2;
                    }
                    
                    // Check if we have a <meta> or <title> tag
                    if (foundMeta)
                    {
                        int clo = html.IndexOf(">", pfound + 1);
                        if (clo < 0)
                            clo = html.Length;
                        
                        // The text after "<meta" up to the next '>' (or to the end) holds the
                        // attributes. If they cannot be parsed, a warning is logged and the partly
                        // filled entry is still added.
                        string content = html.Substring(pfound + 5, clo - pfound - 5);
                        ValdazaMetaInformation info = new ValdazaMetaInformation();
                        try {
                            _parseMetaContent(info, content);
                        } catch (Exception) {
                            VallaraLog.Warning("Can't parse meta", "Can't decode meta information for site " + Site.SiteName + " : " + content);
                        }
                        AddMeta(info);
                        
                        k = clo + 1;
                    }
                    else if (foundTitle)
                    {
                        // Skips seven characters, assuming "<title" is followed directly by '>'.
                        // The title runs to the next '<'. Example: "<title>Home</title>" gives
                        // "Home", and scanning resumes seven characters past that '<'.
                        int clo = html.IndexOf("<", pfound + 7);
                        string content = html.Substring(pfound + 7, clo - pfound - 7);
                        ValdazaMetaInformation info = new ValdazaMetaInformation();
                        info.Add("name", "title");
                        info.Add("content", content);
                        AddMeta(info);
                        
                        k = clo + 7;
                    }
                    else
                    {
                        k = html.Length;
                    }
                }
            }
            catch (Exception)
            {
                VallaraLog.Warning("Can't pase meta", "Can't decode meta information for site " + Site.SiteName);
            }
        }

        /// <summary>
        /// Splits "key=value" pairs. A value is quoted when a '"' comes before the next '='.
        /// Example: ' name="description" content="Shop"' adds name=description and content=Shop. An
        /// unquoted value stops at a space, '&gt;' or '"'.
        /// </summary>
        private static void _parseMetaContent(ValdazaMetaInformation info, string content)
        {
            int k = 0;
            while (k < content.Length)
            {
                // Search the '=' char
                int l = content.IndexOf("=", k);
                if (l < 0)
                {
                    k = content.Length;
                }
                else
                {
                    // Get the content after the '=' char, either it begins after the
                    // next '=' char, or in the '"' part
                    bool needQuote = false;
                    int m = l + 1;
                    int o = content.IndexOf("=", m);
                    int q = content.IndexOf("\"", m);
                    if (q >= 0)
                    {
                        if (q < o || o < 0)
                        {
                            m = q + 1;
                            needQuote = true;
                        }
                    }
                    
                    int n = content.Length;
                    int p = content.IndexOf("\"", m + 1);
                    if (p >= 0 && p < n)
                    {
                        n = p;
                    }
                    
                    if (!needQuote)
                    {
                        p = content.IndexOf(" ", m + 1);
                        if (p >= 0 && p < n)
                        {
                            n = p;
                        }
                        
                        p = content.IndexOf(">", m + 1);
                        if (p >= 0 && p < n)
                        {
                            n = p;
                        }
                    }
                    
                    // The key is everything since the previous pair, trimmed, so separators and
                    // spaces before it are dropped.
                    string key = content.Substring(k, l - k).Trim();
                    string val = content.Substring(m, n - m);
                    info.Add(key, val);
                    k = n + 1;
                }
            }
        }

        /// <summary>
        /// A value not above the current page is ignored, a value one higher advances and calls
        /// StartNewPage, and any bigger jump throws. Example: at page 3, setting 2 or 3 does
        /// nothing, 4 advances, and 5 throws.
        /// </summary>
        public int PageNumber
        {
            get 
            { 
                return _pageNumber; 
            }
            set
            {
                if (value <= _pageNumber)
                {
                    return;
                }
                if (value > _pageNumber + 1)
                {
                    throw new VallaraException("invalid page number");
                }
                _pageNumber = value;
                StartNewPage();
            }
        }
        
        /// <summary>
        /// Advances without the checks of the PageNumber setter, and always calls StartNewPage.
        /// </summary>
        public void IncPageNumber()
        {
            _pageNumber++;
            StartNewPage();
        }
        
        /// <summary>
        /// Empty hook that subclasses override to begin a new output page.
        /// </summary>
        public virtual void StartNewPage()
        {
        }
        
        /// <summary>
        /// Read from the session, which must be set.
        /// </summary>
        public bool AjaxSupport
        {
            get {
                return Session.AjaxSupport;
            }
        }
        
        public bool HasAjaxSupport(ValdazaRenderElement rElm)
        {
            return _session.AjaxSupport && rElm.GetAjaxEnabled();
        }
        
        /// <summary>
        /// These flags live on the session, not on this context, so they survive from one render to
        /// the next within the session.
        /// </summary>
        public void ResetScriptInserted(string scriptName)
        {
            _session.ResetScriptInserted(scriptName);
        }
        
        public void SetScriptInserted(string scriptName)
        {
            _session.SetScriptInserted(scriptName);
        }
        
        public bool GetScriptInserted(string scriptName)
        {
            return _session.GetScriptInserted(scriptName);
        }
        
        /// <summary>
        /// Write-only. TokenizeAction passes it to a redirector's SimplifyParam.
        /// </summary>
        public bool SimplifyModeByCode
        {
            set
            {
                _simplifyModeByCode = value;
            }
        }
    }

	#endregion
}
