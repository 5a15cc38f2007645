/*
 * Base class for render elements chained to another resource, a data source and a sub-element.
 * Each of these is held as a raw attribute: a parsed or compiled value, a string, or an element or
 * object set directly. The nested Factory maps XML attributes onto these fields, and the string
 * setters parse incoming text. CompileI compiles the attributes and pushes the declared data
 * source type as the current "this" type. It then compiles children, the resolved resource and the
 * resolved data source inside that scope. At render time the GetResource, GetDataSource and
 * GetSubElement overloads evaluate the attributes, look up named resources and, when asked, swap
 * in the session's current variant.
 */
#region Includes

using System;

using System.ComponentModel;
using System.Xml;

// Kernel VallaraSystem 
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Core;
using Valdera.Kernel.Util;

using Sage.Shared.Core;

// VALDAZA Kernel (core)
using Valdaza.Kernel.Core.CoreStrings;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Core.Operation;


// VALDAZA Kernel Svo Tools
using Valdaza.Kernel.Tools.StringHelpers;


#endregion

namespace Valdaza.Kernel.Core.CoreElements
{
    /// <summary>
    /// Abstract: subclasses supply SubResourceType, which picks the kind of resource that a
    /// resource name is looked up under in GetResource.
    /// </summary>
    public abstract class ValdazaRenderChainedElement : ValdazaRenderContainerElement {


        #region ValdazaRenderChainedElement

        /// <summary>
        /// Shared metadata factory registered with an empty tag name and prefix; its Factory
        /// reports IsAbstract, so no instance can be created through it.
        /// </summary>
        public static ValdazaRenderChainedElement.Factory FACTORY = new ValdazaRenderChainedElement.Factory ("ValdazaRenderChainedElement",
                                                                                   "",
                                                                                   "",
                                                                                   typeof( ValdazaRenderChainedElement ) );

        #region Meta

        [GlobalizedObject( "Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase" )]
        public class Factory : ValdazaRenderContainerElement.Factory {
            public readonly VallaraValdazaProperty ResourceProperty;
            public readonly VallaraValdazaProperty DataSourceProperty;
            public readonly VallaraValdazaProperty SubElementProperty;
            public readonly VallaraValdazaProperty DataSourceTypeProperty;
            public readonly VallaraValdazaProperty NumberColunmProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp) {
                // In Maybe mode the text reaches the string setter unchanged. In Must mode, used
                // only for dataSourceType, plain text such as Customer is sent as =Customer, so
                // NeedExpression always sees an expression.
                ResourceProperty = new VallaraValdazaProperty(this, "resource", "resource", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                DataSourceProperty = new VallaraValdazaProperty(this, "dataSource", "datasource", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                SubElementProperty = new VallaraValdazaProperty(this, "subElement", "targetElement", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                DataSourceTypeProperty = new VallaraValdazaProperty(this, "dataSourceType", "datasourcetype", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Must);
                // NumberColunm uses the four-argument constructor, so its mode is None and its
                // value is stored through the base property rather than a string setter.
                NumberColunmProperty = new VallaraValdazaProperty(this, "numberColunm", "numberColunm", VallaraInteger.Int32Domain);
            }



            public override bool IsAbstract {
                get {
                    return true;
                }
            }

            public override bool IsEditEnabled {
                get {
                    return false;
                }
            }

            /// <summary>
            /// Always throws: the factory is abstract, and instances must come from a subclass
            /// factory.
            /// </summary>
            public override VallaraSerializableObject CreateObject(object parent) {
                throw new VallaraException(" class");
            }
        }

        #endregion


        #region Constructors

        public ValdazaRenderChainedElement(Factory factory, Object parent)
            : base(factory, parent) {

        }


        #endregion


        #region Properties

        [Category("Data")]
        public string Resource {
            // The string form round-trips through Format and Parse, so the backing field holds the
            // parsed value rather than the text; GetResource(ProgEvalContext) evaluates that value
            // for a given context.
            get { return Format(_resource); }
            set { _resource = Parse(value); }
        }
        public string GetResource(ProgEvalContext evalCtx) {
            return GetStringValue(_resource, evalCtx);
        }

        [Category("Data")]
        public string DataSource {
            get { return Format(_dataSource); }
            set { _dataSource = Parse(value); }
        }
        public string GetDataSource(ProgEvalContext evalCtx) {
            return GetStringValue(_dataSource, evalCtx);
        }


        [Category("Data")]
        public string SubElement {
            get { return Format(_subElement); }
            set { _subElement = Parse(value); }
        }

        public string GetSubElement(ProgEvalContext evalCtx) {
            return GetStringValue(_subElement, evalCtx);
        }



        [Category("Data")]
        public string DataSourceType {
            get { return Format(_dataSourceType); }
            // The result is cast to VallaraExpression because GetDataSourceType reads its
            // TypeConstant; the Must mode of the factory property makes incoming text start with
            // "=".
            set { _dataSourceType = (VallaraExpression)Parse(value); }
        }
        public string GetDataSourceType(ProgEvalContext evalCtx) {
            return GetStringValue(_dataSourceType, evalCtx);
        }


        [Category("Data")]
        public object NumberColunm {
            get { return _numberColunm; }
            set { _numberColunm = value; }
        }

        /// <summary>
        /// Defaults to 1 when nothing was set: a null field gives 1, and a boxed 3 gives 3.
        /// </summary>
        public int GetNumberColunm() {
            if (_numberColunm == null)
                return 1;
            return VallaraInteger.Unbox(_numberColunm);
        }

        #endregion


        #endregion




        #region Update Protection

        /// <summary>
        /// After the base writes the children, an embedded resource element (but not a resource
        /// name) is also written under the same parent node. It uses the prefixes of the factory
        /// registered for that element's own ResourceType, not the prefixes passed in.
        /// </summary>
        protected override void UpdateXmlChild(ValdazaWorld world, XmlDocument doc, XmlNode parentNode, string subResourceType, string prefix, string classPrefix) {
            base.UpdateXmlChild(world, doc, parentNode, subResourceType, prefix, classPrefix);

            if (_resource is ValdazaElement) {
                ValdazaElement elm = (ValdazaElement)_resource;

                string r2 = elm.ResourceType;
                ValdazaResourceFactory fct = world.GetResourceFactory(r2);
                elm.UpdateXml(world, doc, parentNode, r2, fct.ResourcePrefix, fct.ClassPrefix);
            }
        }

        #endregion




        #region Compilation



        /// <summary>
        /// Compiles the resource, dataSource and subElement attributes in place; each key names the
        /// attribute being compiled. dataSourceType is compiled separately in CompileI, before this
        /// runs.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);

            _resource = Compile("ValdazaRenderChainedElement@resource", _resource, compileContext);
            _dataSource = Compile("ValdazaRenderChainedElement@dataSource", _dataSource, compileContext);
            _subElement = Compile("ValdazaRenderChainedElement@subElement", _subElement, compileContext);
        }




        /// <summary>
        /// Order matters. dataSourceType is compiled and turned into a domain first, because
        /// children and the resolved resource and data source are then compiled with that domain
        /// pushed as the current "this" type. ignoreChild skips only the child elements; the
        /// resource and data source are still compiled.
        /// </summary>
        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild) {
            _dataSourceType = (VallaraExpression)Compile("ValdazaRenderElement@dataSourceType", _dataSourceType, compileContext);

            // Null when no dataSourceType attribute is set, which disables the push and pop below;
            // it throws if the attribute has no type constant.
            object dataSourceType = GetDataSourceType(compileContext);

            // These three attributes are compiled before the type is pushed;
            // CompileExpressionAfterThis, below, is the expression step that runs inside the
            // pushed scope.
            CompileExpression(compileContext);

            //
            // UPDATE_DATASOURCE: Inject dataSourceType in the subcontext
            // 
            if (dataSourceType != null) {
                compileContext.PushThisType(dataSourceType);
            }
            try {

                // UPDATE_DATASOURCE: propagate the modification on children's element 
                CompileExpressionAfterThis(compileContext);
                if (!ignoreChild) {
                    CompileChild(compileContext, false);
                }

                // UPDATE_DATASOURCE: propagate the modification on resource elements
                CompileSubResource(compileContext, GetResource(compileContext, null, false, null), null, false);

                // UPDATE_DATASOURCE: propagate the modification on datasource 
                CompileSubResource(compileContext, GetDataSource(compileContext, null, false, null), null, false);
            } finally {
                // Pops only when something was pushed, so the context stack stays balanced even
                // when compilation throws.
                if (dataSourceType != null) {
                    compileContext.PopThisType();
                }
            }
        }



        /// <summary>
        /// Values that are not elements, such as unresolved names or null, are skipped. A
        /// ValdazaResource is compiled together with the resources chained after it through
        /// NextNode; with ignoreNexted only the first one is compiled. Any other element is
        /// compiled on its own. A non-null dataSourceType is pushed as the "this" type for the
        /// duration and popped in finally.
        /// </summary>
        public static void CompileSubResource(ProgCompileContext compileContext, object obj, object dataSourceType, bool ignoreNexted) {
            if (! (obj is ValdazaElement))
                return;

            // UPDATE_DATASOURCE: Inject dataSourceType in the subcontext
            if (dataSourceType != null) {
                compileContext.PushThisType(dataSourceType);
            }
            try {
                if (obj is ValdazaResource) {
                    ValdazaResource workCont = (ValdazaResource)obj;
                    while (workCont != null) {
                        workCont.Compile(compileContext, false);

                        if (ignoreNexted)
                            workCont = null;
                        else
                            workCont = (ValdazaResource)workCont.NextNode;
                    }
                } else if (obj is ValdazaElement) {
                    ValdazaElement elm = (ValdazaElement)obj;
                    elm.Compile(compileContext, false);
                }
            } finally {
                if (dataSourceType != null) {
                    compileContext.PopThisType();
                }
            }
        }
        #endregion


        #region Propagate Operation
        /// <summary>
        /// Passes the operation to the base, then to the resolved resource and to every resource
        /// chained after it. Because ok is combined with &amp;&amp;, once any step returns false
        /// the remaining resources are not called. ignoreCompile is true, so resolving the resource
        /// here triggers no compilation.
        /// </summary>
        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter) {
            bool ok = base.PropagateOperation(operation, parameter);
            // This assumes every operation passed in is an ValdazaBaseOperation; any other type throws
            // InvalidCastException.
            ProgCompileContext compileContext = ((ValdazaBaseOperation)operation).ProgCompileContext;

            object resource = GetResource(compileContext, null, false, null, true);
            if (resource is ValdazaResource) {
                for (ValdazaResource workCont = (ValdazaResource)resource; workCont != null; workCont = (ValdazaResource)workCont.NextNode) {
                    ok = ok && workCont.PropagateOperation(operation, parameter);
                }
            } else if (resource is ValdazaElement) {
                ValdazaElement elm = (ValdazaElement)resource;
                ok = ok && elm.PropagateOperation(operation, parameter);
            }

            return ok;
        }


        #endregion

        #region ProgModel


        /// <summary>
        /// The raw stored attribute, neither evaluated nor looked up.
        /// </summary>
        public object ResourceObj {
            get { return _resource; }
        }


        /// <summary>
        /// An element stored here is returned as-is by GetResource without any lookup, and Clone
        /// and UpdateXmlChild treat it as an embedded child.
        /// </summary>
        public void SetResource(ValdazaElement resource) {
            _resource = resource;
        }


        /// <summary>
        /// The inline flag makes GetDataSource return a string value as the data itself instead of
        /// resolving it as a resource name. The flag is private, and nothing in this class clears
        /// it.
        /// </summary>
        public void SetDataSource(Object dataSource) {
            _dataSource = dataSource;
            _isInlineDatasource = true;
        }


        /// <summary>
        /// The instance overloads fill in the stored attribute and SubResourceType; this overload
        /// also derives the data source type from the dataSourceType attribute.
        /// </summary>
        public ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, bool isoleBest) {
            return GetResource(cCtx, pEvalCtx, _resource, SubResourceType, isoleBest, GetDataSourceType(cCtx));
        }


        public ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, bool isoleBest, object dataSourceType) {
            return GetResource(cCtx, pEvalCtx, _resource, SubResourceType, isoleBest, dataSourceType);
        }
        public ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, bool isoleBest, object dataSourceType, bool ignoreCompile) {
            return GetResource(cCtx, pEvalCtx, _resource, SubResourceType, isoleBest, dataSourceType, ignoreCompile);
        }

        public static ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, object resourceAtb, string subType, bool isoleBest, object dataSourceType) {
            return GetResource(cCtx, pEvalCtx, resourceAtb, subType, isoleBest, dataSourceType, false);
        }

        /// <summary>
        /// An embedded element is returned directly, with no variant selection and no compile.
        /// Otherwise the attribute is evaluated to a name, and a null or empty name gives null. The
        /// name is looked up under subType. With isoleBest, the session's current variant replaces
        /// the result, which needs a non-null pEvalCtx. Unless ignoreCompile is set, the found
        /// resource alone is compiled under dataSourceType. Any exception is rethrown wrapped as a
        /// datasource resolution error.
        /// </summary>
        public static ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, object resourceAtb, string subType, bool isoleBest, object dataSourceType, bool ignoreCompile) {
            if (resourceAtb is ValdazaElement) {
                return (ValdazaElement)resourceAtb;
            }


            try {
                string s = GetStringValue(resourceAtb, pEvalCtx);
                if (string.IsNullOrEmpty(s)) {
                    return null;
                }
                ValdazaResource r = cCtx.GetResource(subType, s);
                ValdazaResource varRes = r;
                if (isoleBest)
                    varRes = (ValdazaResource)ValdazaSession.GetCurrentVariant(pEvalCtx.Session, r);
                if (varRes != null && !ignoreCompile) {
                    // UPDATE_DATASOURCE: Ensure that dataSource type is injected in the subcontext      
                    CompileSubResource(cCtx, varRes, dataSourceType, true);
                }
                return varRes;
            } catch (Exception e) {
                throw new VallaraException(e, "error while resolving a datasource");
            }
        }

        /// <summary>
        /// Rendering passes isoleBest true, so a named resource resolves to the session's current
        /// variant.
        /// </summary>
        public ValdazaElement GetResource(RenderingContext ctx) {
            return GetResource(ctx.CompileContext, ctx.EvalContext, true);
        }

        public ValdazaElement GetResource(ValdazaSession session) {
            return GetResource(session.CompileContext, session.EvalContext, true);
        }


        /// <summary>
        /// An expression is evaluated first, and evaluation failures are wrapped. A string result,
        /// including one produced by an expression, is a resource name unless the data source was
        /// set inline. An empty name gives null. The name is looked up among data source resources,
        /// then among publication resources if not found. The variant is chosen when isoleBest is
        /// set, and the first resource is compiled under dataSourceType. Non-string results, and
        /// every value of an inline data source, are returned unchanged.
        /// </summary>
        public object GetDataSource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, bool isoleBest, object dataSourceType) {
            object res = _dataSource;
            if (res is VallaraExpression) {
                try {
                    res = GetValue(_dataSource, pEvalCtx);
                } catch (Exception e) {
                    throw new VallaraException(e, "error while resolving a datasource");
                }
            }
            // ALL : use the valdaza:datasource attribute
            if (res is string && !_isInlineDatasource) {
                if (res == null || res.Equals(""))
                    return null;

                ValdazaResource r = cCtx.GetResource(ValdazaResourceStrings.DATASOURCE_RESOURCE, (string)res);
                if (r == null) {
                    r = cCtx.GetResource(ValdazaResourceStrings.PUBLICATIONS_RESOURCE, (string)res);
                }
                ValdazaResource varRes = r;
                if (isoleBest)
                    varRes = (ValdazaResource)ValdazaSession.GetCurrentVariant(pEvalCtx.Session, r);
                if (varRes != null) {
                    // UPDATE_DATASOURCE: Ensure that dataSource type is injected in the subcontext       
                    CompileSubResource(cCtx, varRes, dataSourceType, true);
                }
                return varRes;
            } else {
                return res;
            }
        }

        /// <summary>
        /// Writes back only when the data source is an expression whose parsed form is assignable.
        /// The write goes through a context built from pEvalCtx and disposed afterwards; literal,
        /// element or inline data sources are left as they are, with no error.
        /// </summary>
        public void AssignDataSource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, object val) {
            if (_dataSource is VallaraExpression) {
                using (PrinoraContext prinoraCtx = PrinoraContext.FromExpressionContext(pEvalCtx)) {
                    VallaraExpression e = GetExpression(_dataSource);
                    if (e != null && e.IsAssignable) {
                        e.SetValue(prinoraCtx, null, val);
                    }
                }
            }
        }

        public void AssignDataSource(RenderingContext ctx, object obj) {
            AssignDataSource(ctx.CompileContext, ctx.EvalContext, obj);
        }

        public object GetDataSource(RenderingContext ctx) {
            return GetDataSource(ctx.CompileContext, ctx.EvalContext, true, GetDataSourceType(ctx.CompileContext));
        }

        public object GetDataSource(ValdazaSession session) {
            return GetDataSource(session.CompileContext, session.EvalContext, true, GetDataSourceType(session.CompileContext));
        }

        public virtual bool DirectRefresh() {
            return false;
        }


        /// <summary>
        /// Return true if dataSource is set, false if not
        /// </summary>
        public Boolean IsDatabound {
            // Tests the stored attribute rather than an evaluated value, so no evaluation context
            // is needed.
            get {
                return (GetInitialValue(_dataSource) != null);
            }
        }


        public Object DataSourceObject {
            get { return _dataSource; }
        }



        public Object SubElementObject {
            get { return _subElement; }
            set { _subElement = value; }
        }

        /// <summary>
        /// Returns the VallaraDomain that the dataSourceType expression carries as its type
        /// constant; cCtx is not used here. A set attribute with no type constant throws, and the
        /// message includes the attribute's initial value.
        /// </summary>
        public virtual object GetDataSourceType(ProgCompileContext cCtx) {
            if (_dataSourceType == null) {
                return null;
            }
            VallaraDomain domain = _dataSourceType.TypeConstant;
            if (domain == null) {
                throw new VallaraException("bad domain: " + GetInitialValue(_dataSourceType));
            }
            return domain;
        }


        public ValdazaElement GetSubElement(RenderingContext ctx) {
            return GetSubElement(ctx.CompileContext, ctx.EvalContext, true);
        }

        /// <summary>
        /// Keeps only the element in slot 0; the suffix in slot 1 is dropped.
        /// </summary>
        public ValdazaElement GetSubElement(ProgCompileContext compileContext, ProgEvalContext pEvalCtx, bool isoleBest) {
            Object[] ar = GetSubElement(compileContext, pEvalCtx, _subElement, this, isoleBest);
            return (ValdazaElement)ar[0];
        }

        /// <summary>
        /// Splits the reference into page name, element name and an optional suffix, and returns
        /// them as [element, suffix]. A "[" is tried first, with "]" ending the name. Without it,
        /// dots split the text: for "Home.Grid.Tab" idx is 4 and idx2 is 9, and the suffix starts
        /// at 10. For "Home.Grid", idx2 becomes the length, so there is no suffix. Next, "~"
        /// separates page and name. Text with no separator is an element name in the base element's
        /// parent resource. A null string gives two null slots.
        /// </summary>
        public static Object[] GetSubElement(ProgCompileContext compileContext, ProgEvalContext evalCtx, object atb, ValdazaElement baseElm, bool isoleBest) {
            object[] ret = new object[2];

            string pageName = null;
            string name = null;
            string suffix = null;
            ValdazaResource resource = null;

            string s = GetStringValue(atb, evalCtx);
            if (s == null) {
                return ret;
            }

            int idx = -1;
            int idx2 = -1;

            idx = s.IndexOf("[");
            idx2 = s.IndexOf("]");

            if (idx < 0) {
                idx = s.IndexOf(".");
                idx2 = s.IndexOf(".", idx + 1);
                if (idx2 < 0)
                    idx2 = s.Length;
            }

            if (idx < 0) {
                idx = s.IndexOf("~");
                idx2 = s.Length;
            }


            if (idx >= 0) {
                pageName = VallaraString.SubString(s, 0, idx);
                name = VallaraString.SubString(s, idx + 1, idx2);
                if (idx2 < s.Length) {
                    suffix = VallaraString.SubString(s, idx2 + 1);
                }

                // The page is looked up through the evaluation context's compile context, not the
                // compileContext argument, so evalCtx must be non-null for page references.
                ValdazaResource r = evalCtx.CompileContext.GetResource(ValdazaResourceStrings.PAGE_RESOURCE, pageName);
                ValdazaResource varRes = r;
                if (isoleBest)
                    varRes = (ValdazaResource)ValdazaSession.GetCurrentVariant(evalCtx.Session, r);

                resource = varRes;
            } else {
                pageName = null;
                name = s;
                suffix = null;

                resource = baseElm.ParentResource;
            }

            if (name != null) {
                if (resource == null) {
                    // A page name that cannot be resolved is an internal error; a name that cannot
                    // be found is a user-facing VALDAZA error.
                    throw VallaraCore.InternalError("can't resolve resource name : " + pageName + " and val " + s);
                }
                // The element is searched by name in the page or parent resource; a name that
                // cannot be found throws rather than leaving slot 0 null.
                ret[0] = resource.SearchElementByName(compileContext, evalCtx, name);
                if (ret[0] == null) {
                    throw ErrorHelper.GetValdazaError(null, "can't resolve : " + s);
                }
            }
            ret[1] = suffix;

            return ret;
        }


        /// <summary>
        /// Searches the element's own children through the base first. If nothing is found and
        /// isIgnoreSearch is false, it searches the resource resolved without variant selection,
        /// checking each resource chained through NextNode in order and returning the first match.
        /// Resolving a resource by name also compiles it as a side effect.
        /// </summary>
        public override ValdazaElement SearchElementByName(ProgCompileContext compileContext, ProgEvalContext evalContext, string elmName) {
            ValdazaElement elm = base.SearchElementByName(compileContext, evalContext, elmName);
            if (elm != null)
                return elm;

            ValdazaElement workElm = GetResource(compileContext, evalContext, false);
            if (workElm != null && !isIgnoreSearch()) {
                if (workElm is ValdazaResource) {
                    for (ValdazaResource workCont = (ValdazaResource)workElm;
                        workCont != null; workCont = (ValdazaResource)workCont.NextNode) {
                        ValdazaElement childElm = workCont.SearchElementByName(compileContext, evalContext, elmName);
                        if (childElm != null) {
                            return childElm;
                        }
                    }
                    return null;
                } else {
                    return workElm.SearchElementByName(compileContext, evalContext, elmName);
                }
            }
            return null;
        }


        /// <summary>
        /// GetOutputControl and GetSourceControl perform the same variant-aware lookup and return
        /// only the element.
        /// </summary>
        public static ValdazaElement GetOutputControl(ProgCompileContext compileContext, ProgEvalContext evalCtx, object outputControl, ValdazaElement elm) {
            Object[] ar = GetSubElement(compileContext, evalCtx, outputControl, elm, true);
            return (ValdazaElement)ar[0];
        }

        /// <summary>
        /// The reference suffix becomes both the out and in popup subcontext of a found render
        /// element; GetPopupInControl sets only the in subcontext. Elements that are not render
        /// elements are returned without changes.
        /// </summary>
        public static ValdazaElement GetPopupOutControl(ProgCompileContext compileContext, ProgEvalContext evalCtx, object popupControl, ValdazaElement elm) {
            Object[] ar = GetSubElement(compileContext, evalCtx, popupControl, elm, true);
            ValdazaElement elm2 = (ValdazaElement)ar[0];
            if (elm2 is ValdazaRenderElement) {
                ((ValdazaRenderElement)elm2).PopupMode = true;
                ((ValdazaRenderElement)elm2).PopupOutSubContext = (string)ar[1];
                ((ValdazaRenderElement)elm2).PopupInSubContext = (string)ar[1];
            }
            return elm2;
        }


        public static ValdazaElement GetPopupInControl(ProgCompileContext compileContext, ProgEvalContext evalCtx, object popupControl, ValdazaElement elm) {
            Object[] ar = GetSubElement(compileContext, evalCtx, popupControl, elm, true);
            ValdazaElement elm2 = (ValdazaElement)ar[0];
            if (elm2 is ValdazaRenderElement) {
                ((ValdazaRenderElement)elm2).PopupMode = true;
                ((ValdazaRenderElement)elm2).PopupInSubContext = (string)ar[1];
            }
            return elm2;
        }


        public static ValdazaElement GetSourceControl(ProgCompileContext compileContext, ProgEvalContext evalCtx, object sourceControl, ValdazaElement elm) {
            Object[] ar = GetSubElement(compileContext, evalCtx, sourceControl, elm, true);
            return (ValdazaElement)ar[0];
        }

        #endregion



        #region Xml


        /// <summary>
        /// An embedded resource element is cloned with the new object as its parent and attached to
        /// the copy; a name or expression attribute is left as the base clone produced it.
        /// </summary>
        public override object Clone(ValdazaElement parentElement) {
            ValdazaRenderChainedElement newobj = (ValdazaRenderChainedElement)base.Clone(parentElement);

            if (_resource is ValdazaElement) {
                ValdazaElement elm = (ValdazaElement)_resource;
                ValdazaElement newelm = (ValdazaElement)elm.Clone(newobj);
                newobj.SetResource(newelm);
            }
            return newobj;
        }
        #endregion


        #region Abstract Methods
        /// <summary>
        /// Evaluate the raw attributes to strings, with no resource lookup, variant selection or
        /// compilation.
        /// </summary>
        public String GetResourceSt(ProgEvalContext ctx) {
            return GetStringValue(_resource, ctx);
        }
        public String GetDatasourceSt(ProgEvalContext ctx) {
            return GetStringValue(_dataSource, ctx);
        }
        // [SUBCLASS]
        [Browsable(false)]
        public virtual String SubResourceType {
            get {
                return null;
            }
        }
        // [SUBCLASS]
        public virtual bool isIgnoreChildAtDesignTime() {
            return true;
        }

        /// <summary>
        /// A subclass returns true to stop SearchElementByName from looking inside the chained
        /// resource.
        /// </summary>
        public virtual bool isIgnoreSearch() {
            return false;
        }
        #endregion




        #region Members
        /// <summary>
        /// Set only by SetDataSource; when true, a string data source is the data itself.
        /// </summary>
        private bool _isInlineDatasource = false;
        #endregion

        #region Atb

        /// <summary>
        /// Each attribute holds the parsed value, or after CompileExpression the value returned by
        /// Compile; _resource and _dataSource can also hold an element or object set directly.
        /// </summary>
        private object _resource;
        private object _dataSource;
        private object _subElement;

        /// <summary>
        /// Stays null until DataSourceType is set, and null means no type scope is pushed during
        /// compilation.
        /// </summary>
        private VallaraExpression _dataSourceType;
        private object _numberColunm;

        #endregion

        /// <summary>
        /// Applies the operation to the expression form of all four attributes after the base; the
        /// first false result skips the attributes that follow.
        /// </summary>
        public override bool PropagateOperationToExpression(VallaraOperation operation, VallaraOperationParameter parameter) {
            bool ok = true;
            ok = ok && base.PropagateOperationToExpression(operation, parameter);
            ok = ok && operation.ApplyTo(GetExpression(_resource), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_dataSource), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_subElement), parameter);
            ok = ok && operation.ApplyTo(GetExpression(_dataSourceType), parameter);
            return ok;
        }
    }

}
