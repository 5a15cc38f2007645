/*
 * Abstract base for page elements that can be drawn. It stores a fixed set of layout, style and
 * behaviour settings and passes render and refresh calls on to a device element. The nested
 * Factory registers one metadata property per setting, pairing the property name with the
 * attribute name written out. Each string setting is stored through Parse in its setter and shown
 * through Format in its getter. CompileExpression replaces the stored value with its compiled
 * form, and each Get method evaluates that form against a ProgEvalContext. The drawWidget,
 * highlightMode, ajaxEnabled and ajaxContainer settings hold plain values instead, and are read
 * without an evaluation context.
 */
using System;

using System.ComponentModel;
using System.Drawing.Design;
using Sage.Shared.Core;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreEnums;

namespace Valdaza.Kernel.Core.CoreElements
{
    /// <summary>
    /// Instances come only from subclasses, because this type's Factory reports IsAbstract and
    /// throws from CreateObject.
    /// </summary>
    public abstract class ValdazaRenderElement : ValdazaConditionalElement
    {
        /// <summary>
        /// Subclass factories derive from this one, so each concrete element's metadata includes
        /// every property declared here.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase")]
        public new class Factory : ValdazaConditionalElement.Factory
        {
            // Metadata
            public readonly VallaraValdazaProperty LeftProperty;
            public readonly VallaraValdazaProperty TopProperty;
            public readonly VallaraValdazaProperty ZIndexProperty;
            public readonly VallaraValdazaProperty PositionProperty;
            public readonly VallaraValdazaProperty WidthProperty;
            public readonly VallaraValdazaProperty HeightProperty;
            public readonly VallaraValdazaProperty StyleProperty;
            public readonly VallaraValdazaProperty ClassProperty;
            public readonly VallaraValdazaProperty CssStyleProperty;
            public readonly VallaraValdazaProperty CssClassProperty;
            public readonly VallaraValdazaProperty AlignProperty;
            public readonly VallaraValdazaProperty VAlignProperty;
            public readonly VallaraValdazaProperty TabIndexProperty;
            public readonly VallaraValdazaProperty DisabledProperty;
            public readonly VallaraValdazaProperty BgColorProperty;
            public readonly VallaraValdazaProperty VisibleProperty;
            public readonly VallaraValdazaProperty ToolTipProperty;
            public readonly VallaraValdazaProperty IdProperty;
            public readonly VallaraValdazaProperty ContentEditableProperty;

            public readonly VallaraValdazaProperty DefaultEnterKeyProperty;
            public readonly VallaraValdazaProperty DrawWidgetProperty;

            public readonly VallaraValdazaProperty HighlightModeProperty;

            public readonly VallaraValdazaProperty AjaxEnabledProperty;
            public readonly VallaraValdazaProperty AjaxContainerProperty;

            /// <summary>
            /// Each property is built with this factory as its owner. The fields are readonly, so
            /// the set of properties is fixed once the constructor returns.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // The first name is the property name, and the second is the attribute name
                // written out. Some differ: "zIndex" becomes "z-index", "vAlign" becomes "valign",
                // and "visible" becomes "visibility". These settings may hold an expression.
                LeftProperty = new VallaraValdazaProperty(this, "left", "left", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                TopProperty = new VallaraValdazaProperty(this, "top", "top", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                ZIndexProperty = new VallaraValdazaProperty(this, "zIndex", "z-index", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                PositionProperty = new VallaraValdazaProperty(this, "position", "position", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                WidthProperty = new VallaraValdazaProperty(this, "width", "width", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                HeightProperty = new VallaraValdazaProperty(this, "height", "height", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                StyleProperty = new VallaraValdazaProperty(this, "style", "style", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                ClassProperty = new VallaraValdazaProperty(this, "class", "class", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                CssStyleProperty = new VallaraValdazaProperty(this, "cssStyle", "cssStyle", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                CssClassProperty = new VallaraValdazaProperty(this, "cssClass", "cssClass", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                AlignProperty = new VallaraValdazaProperty(this, "align", "align", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                VAlignProperty = new VallaraValdazaProperty(this, "vAlign", "valign", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                TabIndexProperty = new VallaraValdazaProperty(this, "tabIndex", "tabindex", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                DisabledProperty = new VallaraValdazaProperty(this, "disabled", "disabled", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                BgColorProperty = new VallaraValdazaProperty(this, "bgColor", "bgcolor", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                VisibleProperty = new VallaraValdazaProperty(this, "visible", "visibility", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                ToolTipProperty = new VallaraValdazaProperty(this, "toolTip", "tooltip", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                IdProperty = new VallaraValdazaProperty(this, "id", "id", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                ContentEditableProperty = new VallaraValdazaProperty(this, "contentEditable", "contentEditable", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);

                DefaultEnterKeyProperty = new VallaraValdazaProperty(this, "defaultEnterKey", "defaultEnterKey", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                // Unlike the text settings above, drawWidget uses the boolean domain and passes no
                // expression mode. This matches the element field, which holds a plain object read
                // with VallaraBoolean.Unbox and is never compiled.
                DrawWidgetProperty = new VallaraValdazaProperty(this, "drawWidget", "drawWidget", VallaraBoolean.DefaultDomain);

                // The domain is built from the ValdazaHighlightMode enum, matching the nullable
                // enum field on the element rather than a text field.
                HighlightModeProperty = new VallaraValdazaProperty(this, "highlightMode", "highlightMode", VallaraCSharpEnum.Domain.MakeDomain(typeof(ValdazaHighlightMode), true));

                // Both ajax settings use the boolean domain and no expression mode, like
                // drawWidget, and are read on the element without an evaluation context.
                AjaxEnabledProperty = new VallaraValdazaProperty(this, "ajaxEnabled", "ajaxEnabled", VallaraBoolean.DefaultDomain);
                AjaxContainerProperty = new VallaraValdazaProperty(this, "ajaxContainer", "ajaxContainer", VallaraBoolean.DefaultDomain);
            }

            /// <summary>
            /// Marks the base type as abstract in the metadata; subclass factories override this
            /// for concrete elements.
            /// </summary>
            public override bool IsAbstract
            {
                get { return true; }
            }

            /// <summary>
            /// Returns false for this base type; the getter is virtual, so subclass factories can
            /// report otherwise.
            /// </summary>
            public override bool IsEditEnabled
            {
                get { return false; }
            }

            /// <summary>
            /// Always throws, so no instance of the base type is created; a concrete subclass
            /// factory overrides this to build its own element.
            /// </summary>
            public override VallaraSerializableObject CreateObject(object parent)
            {
                throw new VallaraException(" class");
            }
        }

        /// <summary>
        /// Built once when the class loads, with empty strings for the tag name and prefix.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaRenderElement", "", "", typeof(ValdazaRenderElement));

        /// <summary>
        /// Each text setting field holds what Parse returned for the text set through its property,
        /// and after CompileExpression, what Compile returned. A null field counts as unset in
        /// HasAbsolutePosition and GetDefaultEnterKey.
        /// </summary>
        private object _left;
        private object _top;
        private object _zIndex;
        private object _position;
        private object _width;
        private object _height;
        private object _style;
        private object _class;
        private object _cssStyle;
        private object _cssClass;
        private object _align;
        private object _vAlign;
        private object _tabIndex;
        private object _disabled;
        private object _bgColor;
        private object _visible;
        private object _toolTip;
        private object _id;
        private object _contentEditable;
        private object _defaultEnterKey;
        /// <summary>
        /// Holds exactly the object assigned through DrawWidget; it never goes through Parse,
        /// Format or Compile.
        /// </summary>
        private object _drawWidget;
        /// <summary>
        /// The only display setting typed as a real enum instead of an expression. Null means "not
        /// set", and GetHighlightMode turns that into None.
        /// </summary>
        private ValdazaHighlightMode? _highlightMode = null;
        /// <summary>
        /// This field and _ajaxContainer hold raw objects in the same way as _drawWidget, and are
        /// read through VallaraBoolean.Unbox.
        /// </summary>
        private object _ajaxEnabled;
        private object _ajaxContainer;

        /// <summary>
        /// Sets no fields, so every setting starts null and the highlight mode starts unset.
        /// </summary>
        public ValdazaRenderElement(Factory factory, object parent)
            : base(factory, parent)
        {
        }

        #region Properties

        /// <summary>
        /// The setter stores what Parse returns, and the getter rebuilds text with Format. The
        /// stored form can therefore be an expression rather than the literal text. The same pair
        /// is repeated for every text setting below.
        /// </summary>
        [Category("Position")]
        public string Left
        {
            get { return Format(_left); }
            set { _left = Parse(value); }
        }

        /// <summary>
        /// Evaluates the stored left value in the given context and returns text. GetLeftI reads
        /// the same field as a number.
        /// </summary>
        public string GetLeft(ProgEvalContext evalCtx)
        {
            return GetStringValue(_left, evalCtx);
        }

        [Category("Position")]
        public string Top
        {
            get { return Format(_top); }
            set { _top = Parse(value); }
        }

        /// <summary>
        /// Evaluates the stored top value as text; GetTopI reads the same field as a number.
        /// </summary>
        public string GetTop(ProgEvalContext evalCtx)
        {
            return GetStringValue(_top, evalCtx);
        }

        [Category("Position")]
        public string ZIndex
        {
            get { return Format(_zIndex); }
            set { _zIndex = Parse(value); }
        }

        public string GetZIndex(ProgEvalContext evalCtx)
        {
            return GetStringValue(_zIndex, evalCtx);
        }

        [Category("Position")]
        public string Position
        {
            get { return Format(_position); }
            set { _position = Parse(value); }
        }

        public string GetPosition(ProgEvalContext evalCtx)
        {
            return GetStringValue(_position, evalCtx);
        }

        [Category("Position")]
        public string Width
        {
            get { return Format(_width); }
            set { _width = Parse(value); }
        }

        /// <summary>
        /// Returns the evaluated width as text, for example to write out unchanged. GetWidthI reads
        /// the same field as an integer with a default.
        /// </summary>
        public string GetWidth(ProgEvalContext evalCtx)
        {
            return GetStringValue(_width, evalCtx);
        }

        [Category("Position")]
        public string Height
        {
            get { return Format(_height); }
            set { _height = Parse(value); }
        }

        public string GetHeight(ProgEvalContext evalCtx)
        {
            return GetStringValue(_height, evalCtx);
        }

        [Category("Style")]
        public string Style
        {
            get { return Format(_style); }
            set { _style = Parse(value); }
        }

        public string GetStyle(ProgEvalContext evalCtx)
        {
            return GetStringValue(_style, evalCtx);
        }

        /// <summary>
        /// The editor and converter attributes show a drop-down in the property grid that still
        /// accepts typed text.
        /// </summary>
        [Category("Style")]
        [Editor(typeof(VallaraDropDownEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(VallaraEditableDropDownConverter))]
        public string Class
        {
            get { return Format(_class); }
            set { _class = Parse(value); }
        }

        /// <summary>
        /// GetStyleClass returns the same result, because it calls this method.
        /// </summary>
        public string GetClass(ProgEvalContext evalCtx)
        {
            return GetStringValue(_class, evalCtx);
        }

        [Category("Style")]
        public string CssStyle
        {
            get { return Format(_cssStyle); }
            set { _cssStyle = Parse(value); }
        }

        public string GetCssStyle(ProgEvalContext evalCtx)
        {
            return GetStringValue(_cssStyle, evalCtx);
        }

        [Category("Style")]
        public string CssClass
        {
            get { return Format(_cssClass); }
            set { _cssClass = Parse(value); }
        }

        public string GetCssClass(ProgEvalContext evalCtx)
        {
            return GetStringValue(_cssClass, evalCtx);
        }

        /// <summary>
        /// The null-enum converter lets the grid offer the enum members while the value is still
        /// stored as text that may be an expression.
        /// </summary>
        [Category("Format")]
        [TypeConverter(typeof(VallaraNullEnumConverter))]
        public string Align
        {
            get { return Format(_align); }
            set { _align = Parse(value); }
        }

        /// <summary>
        /// Evaluates the setting to a raw value and asks the enum domain for the matching
        /// ValdazaAlignEnum member. The cast to the nullable enum lets a null result pass through
        /// as no alignment.
        /// </summary>
        public ValdazaAlignEnum? GetAlign(ProgEvalContext evalCtx)
        {
            return (ValdazaAlignEnum?)VallaraCSharpEnum.Domain.GetMember(typeof(ValdazaAlignEnum?), GetValue(_align, evalCtx));
        }

        [Category("Format")]
        [TypeConverter(typeof(VallaraNullEnumConverter))]
        public string VAlign
        {
            get { return Format(_vAlign); }
            set { _vAlign = Parse(value); }
        }

        public ValdazaVAlignEnum? GetVAlign(ProgEvalContext evalCtx)
        {
            // Same lookup as GetAlign, but against ValdazaVAlignEnum.
            return (ValdazaVAlignEnum?)VallaraCSharpEnum.Domain.GetMember(typeof(ValdazaVAlignEnum?), GetValue(_vAlign, evalCtx));
        }

        [Category("BaseParameter")]
        public string TabIndex
        {
            get { return Format(_tabIndex); }
            set { _tabIndex = Parse(value); }
        }

        public string GetTabIndex(ProgEvalContext evalCtx)
        {
            return GetStringValue(_tabIndex, evalCtx);
        }

        [Category("BaseParameter")]
        public string Disabled
        {
            get { return Format(_disabled); }
            set { _disabled = Parse(value); }
        }

        public string GetDisabled(ProgEvalContext evalCtx)
        {
            return GetStringValue(_disabled, evalCtx);
        }

        [Editor(typeof(VallaraColorEditor), typeof(UITypeEditor))]
        [Category("Format")]
        public string BgColor
        {
            get { return Format(_bgColor); }
            set { _bgColor = Parse(value); }
        }

        public string GetBgColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_bgColor, evalCtx);
        }

        /// <summary>
        /// Written out under the attribute name "visibility", but read back here as evaluated text,
        /// not as a boolean.
        /// </summary>
        [TypeConverter(typeof(VallaraBooleanConverter))]
        [Category("BaseParameter")]
        public string Visible
        {
            get { return Format(_visible); }
            set { _visible = Parse(value); }
        }

        public string GetVisible(ProgEvalContext evalCtx)
        {
            return GetStringValue(_visible, evalCtx);
        }

        [Category("BaseParameter")]
        public string ToolTip
        {
            get { return Format(_toolTip); }
            set { _toolTip = Parse(value); }
        }

        public string GetToolTip(ProgEvalContext evalCtx)
        {
            return GetStringValue(_toolTip, evalCtx);
        }

        [Category("Style")]
        public string Id
        {
            get { return Format(_id); }
            set { _id = Parse(value); }
        }

        public string GetId(ProgEvalContext evalCtx)
        {
            return GetStringValue(_id, evalCtx);
        }

        [TypeConverter(typeof(VallaraBooleanConverter))]
        [Category("BaseParameter")]
        public string ContentEditable
        {
            get { return Format(_contentEditable); }
            set { _contentEditable = Parse(value); }
        }

        public string GetContentEditable(ProgEvalContext evalCtx)
        {
            return GetStringValue(_contentEditable, evalCtx);
        }

        [TypeConverter(typeof(VallaraBooleanConverter))]
        [Category("BaseParameter")]
        public string DefaultEnterKey
        {
            get { return Format(_defaultEnterKey); }
            set { _defaultEnterKey = Parse(value); }
        }

        /// <summary>
        /// An unset value gives false without evaluating anything. Otherwise the value is evaluated
        /// as a boolean, unlike the other text settings, which come back as strings.
        /// </summary>
        public bool GetDefaultEnterKey(ProgEvalContext evalCtx)
        {
            if (_defaultEnterKey == null)
                return false;

            return GetBooleanValue(_defaultEnterKey, evalCtx);
        }

        /// <summary>
        /// Hidden from the property grid and exposed as the raw object, with no Parse or Format
        /// step.
        /// </summary>
        [Category("BaseParameter")]
        [TypeConverter(typeof(VallaraBooleanConverter))]
        [Browsable(false)]
        public object DrawWidget
        {
            get { return _drawWidget; }
            set { _drawWidget = value; }
        }
        /// <summary>
        /// Null gives false; any other value is unboxed directly. No context is needed because this
        /// field is never compiled.
        /// </summary>
        public bool GetDrawWidget()
        {
            if (_drawWidget == null)
                return false;

            return VallaraBoolean.Unbox(_drawWidget);
        }

        /// <summary>
        /// Hidden from the property grid. The setter accepts null, which GetHighlightMode reads as
        /// None.
        /// </summary>
        [Browsable(false)]
        [TypeConverter(typeof(VallaraNullEnumConverter))]
        public ValdazaHighlightMode? HighlightMode
        {
            get { return _highlightMode; }
            set { _highlightMode = value; }
        }

        public ValdazaHighlightMode? GetHighlightMode()
        {
            // An unset highlight mode falls back to None, so callers of this getter never see
            // null even though the property can be null.
            return _highlightMode == null? ValdazaHighlightMode.None: _highlightMode;
        }

        [Category("Ajax")]
        [TypeConverter(typeof(VallaraBooleanConverter))]
        [Browsable(false)]
        public object AjaxEnabled
        {
            get { return _ajaxEnabled; }
            set { _ajaxEnabled = value; }
        }
        /// <summary>
        /// Same rule as GetDrawWidget: null gives false, and anything else is unboxed as a boolean.
        /// </summary>
        public bool GetAjaxEnabled()
        {
            if (_ajaxEnabled == null)
                return false;

            return VallaraBoolean.Unbox(_ajaxEnabled);
        }

        [TypeConverter(typeof(VallaraBooleanConverter))]
        [Browsable(false)]
        public object AjaxContainer
        {
            get { return _ajaxContainer; }
            set { _ajaxContainer = value; }
        }
        /// <summary>
        /// Unset gives false; otherwise the stored object is unboxed as a boolean.
        /// </summary>
        public bool GetAjaxContainer()
        {
            if (_ajaxContainer == null)
                return false;

            return VallaraBoolean.Unbox(_ajaxContainer);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Popup state is set from outside through the properties below. This class only stores it
        /// and never reads it in its own logic.
        /// </summary>
        private bool _popupMode;
        private string _popupInSubContext;
        private string _popupOutSubContext;

        /// <summary>
        /// Calls the base first, then replaces each text setting with the result of Compile,
        /// labelled "ValdazaRenderElement@" plus the setting name. Fields holding plain values are
        /// left out of this list. A new expression setting has to be added here and to
        /// PropagateOperationToExpression; otherwise it is neither compiled nor visited.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);

            _left = Compile("ValdazaRenderElement@left", _left, compileContext);
            _top = Compile("ValdazaRenderElement@top", _top, compileContext);
            _zIndex = Compile("ValdazaRenderElement@zIndex", _zIndex, compileContext);
            _position = Compile("ValdazaRenderElement@position", _position, compileContext);
            _width = Compile("ValdazaRenderElement@width", _width, compileContext);
            _height = Compile("ValdazaRenderElement@height", _height, compileContext);
            _style = Compile("ValdazaRenderElement@style", _style, compileContext);
            _class = Compile("ValdazaRenderElement@class", _class, compileContext);
            _cssStyle = Compile("ValdazaRenderElement@cssStyle", _cssStyle, compileContext);
            _cssClass = Compile("ValdazaRenderElement@cssClass", _cssClass, compileContext);
            _align = Compile("ValdazaRenderElement@align", _align, compileContext);
            _vAlign = Compile("ValdazaRenderElement@vAlign", _vAlign, compileContext);
            _tabIndex = Compile("ValdazaRenderElement@tabIndex", _tabIndex, compileContext);
            _disabled = Compile("ValdazaRenderElement@disabled", _disabled, compileContext);
            _bgColor = Compile("ValdazaRenderElement@bgColor", _bgColor, compileContext);
            _visible = Compile("ValdazaRenderElement@visible", _visible, compileContext);
            _toolTip = Compile("ValdazaRenderElement@toolTip", _toolTip, compileContext);
            _id = Compile("ValdazaRenderElement@id", _id, compileContext);
            _contentEditable = Compile("ValdazaRenderElement@contentEditable", _contentEditable, compileContext);
            _defaultEnterKey = Compile("ValdazaRenderElement@defaultEnterKey", _defaultEnterKey, compileContext);

        }

        /// <summary>
        /// Visits the base expressions, then each setting's expression in the same order as
        /// CompileExpression. The &amp;&amp; chain stops at the first false result. For example, if
        /// the operation fails on _width, the fields from _height to _defaultEnterKey are not
        /// visited and false is returned.
        /// </summary>
        public override bool PropagateOperationToExpression(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            bool result = true;

            result = result && base.PropagateOperationToExpression(operation, parameter);

            result = result && operation.ApplyTo(GetExpression(_left), parameter);
            result = result && operation.ApplyTo(GetExpression(_top), parameter);
            result = result && operation.ApplyTo(GetExpression(_zIndex), parameter);
            result = result && operation.ApplyTo(GetExpression(_position), parameter);
            result = result && operation.ApplyTo(GetExpression(_width), parameter);
            result = result && operation.ApplyTo(GetExpression(_height), parameter);
            result = result && operation.ApplyTo(GetExpression(_style), parameter);
            result = result && operation.ApplyTo(GetExpression(_class), parameter);
            result = result && operation.ApplyTo(GetExpression(_cssStyle), parameter);
            result = result && operation.ApplyTo(GetExpression(_cssClass), parameter);
            result = result && operation.ApplyTo(GetExpression(_align), parameter);
            result = result && operation.ApplyTo(GetExpression(_vAlign), parameter);
            result = result && operation.ApplyTo(GetExpression(_tabIndex), parameter);
            result = result && operation.ApplyTo(GetExpression(_disabled), parameter);
            result = result && operation.ApplyTo(GetExpression(_bgColor), parameter);
            result = result && operation.ApplyTo(GetExpression(_visible), parameter);
            result = result && operation.ApplyTo(GetExpression(_toolTip), parameter);
            result = result && operation.ApplyTo(GetExpression(_id), parameter);
            result = result && operation.ApplyTo(GetExpression(_contentEditable), parameter);
            result = result && operation.ApplyTo(GetExpression(_defaultEnterKey), parameter);

            return result;
        }

        /// <summary>
        /// Passes the call, with this element, to the device element, which produces the result.
        /// With no device element nothing is drawn and Ok is returned. Subclasses override this to
        /// add their own steps around the call.
        /// </summary>
        public virtual ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
        {
            if (elm != null)
                return elm.BeginRender(ctx, this, hostControl, parentHostContainer, contextChange);
            else
                return ValdazaRenderResult.Ok;
        }

        /// <summary>
        /// Same delegation as BeginRender, but for a child. It has no contextChange flag, and it
        /// returns Ok when there is no device element.
        /// </summary>
        public virtual ValdazaRenderResult RenderChild(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer)
        {
            if (elm != null)
                return elm.RenderChild(ctx, this, hostControl, parentHostContainer);
            else
                return ValdazaRenderResult.Ok;
        }

        /// <summary>
        /// Closes what BeginRender opened. It passes the same arguments to the device element and
        /// returns Ok when there is none.
        /// </summary>
        public virtual ValdazaRenderResult EndRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer)
        {
            if (elm != null)
                return elm.EndRender(ctx, this, hostControl, parentHostContainer);
            else
                return ValdazaRenderResult.Ok;
        }

        /// <summary>
        /// The device call needs both a device element and a host control; EndRefresh needs only
        /// the device element. This element is returned, and an override may return a different
        /// element, as the return type allows.
        /// </summary>
        public virtual ValdazaRenderElement BeginRefresh(RenderingContext ctx, DeviceElement deviceElement, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh)
        {
            if (deviceElement != null && hostControl != null)
                deviceElement.BeginRefresh(ctx, this, hostControl, parentHostContainer, firstRefresh);
            return this;
        }

        /// <summary>
        /// Runs the device element's refresh end even when hostControl is null, unlike
        /// BeginRefresh.
        /// </summary>
        public virtual ValdazaRenderElement EndRefresh(RenderingContext ctx, DeviceElement deviceElement, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh)
        {
            if (deviceElement != null)
                deviceElement.EndRefresh(ctx, this, hostControl, parentHostContainer, firstRefresh);
            return this;
        }

        #endregion

        /// <summary>
        /// Every render element reports the page resource type, and the property is hidden from the
        /// grid.
        /// </summary>
        [Browsable(false)]
        public override string ResourceType
        {
            get { return ValdazaResourceStrings.PAGE_RESOURCE; }
        }

        [Browsable(false)]
        public bool PopupMode
        {
            get { return _popupMode; }
            set { _popupMode = value; }
        }

        [Browsable(false)]
        public string PopupOutSubContext
        {
            get { return _popupOutSubContext; }
            set { _popupOutSubContext = value; }
        }

        [Browsable(false)]
        public string PopupInSubContext
        {
            get { return _popupInSubContext; }
            set { _popupInSubContext = value; }
        }

        /// <summary>
        /// Evaluates only the class setting; cssClass and style are not consulted.
        /// </summary>
        public string GetStyleClass(ProgEvalContext ctx)
        {
            return this.GetClass(ctx);
        }

        /// <summary>
        /// Returns the same fixed text for every element, whatever its settings.
        /// </summary>
        public string StyleType
        {
            get
            {
                return "unknow";
            }
        }

        /// <summary>
        /// True by default. Subclasses can override it to return false.
        /// </summary>
        public virtual bool ShouldSetVisibility { get { return true; } }

        /// <summary>
        /// Checks the stored values without evaluating them, so a left or top that was set at all
        /// counts, whatever it evaluates to. The position setting is not consulted.
        /// </summary>
        public bool HasAbsolutePosition()
        {
            if (_left != null || _top != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Calls GetIntValue without a default value, unlike the width and height readers, which
        /// pass one.
        /// </summary>
        public int GetLeftI(ProgEvalContext evalCtx)
        {
            return GetIntValue(_left, evalCtx);
        }

        public int GetTopI(ProgEvalContext evalCtx)
        {
            return GetIntValue(_top, evalCtx);
        }

        /// <summary>
        /// Passes 0 as the default value to GetIntValue; the overload below lets the caller choose
        /// a different default.
        /// </summary>
        public int GetWidthI(ProgEvalContext evalCtx)
        {
            return GetIntValue(_width, evalCtx, 0);
        }

        public int GetHeightI(ProgEvalContext evalCtx)
        {
            return GetIntValue(_height, evalCtx, 0);
        }

        /// <summary>
        /// For example, a caller that wants 100 as the fallback width passes defValue 100 instead
        /// of relying on the 0 used by the one-argument form.
        /// </summary>
        public int GetWidthI(ProgEvalContext evalCtx, int defValue)
        {
            return GetIntValue(_width, evalCtx, defValue);
        }

        public int GetHeightI(ProgEvalContext evalCtx, int defValue)
        {
            return GetIntValue(_height, evalCtx, defValue);
        }

        /// <summary>
        /// The plain id comes from evaluating the id setting in the given context.
        /// </summary>
        public override string GetIdOnly(ProgEvalContext evalCtx)
        {
            return GetId(evalCtx);
        }
    }
}
