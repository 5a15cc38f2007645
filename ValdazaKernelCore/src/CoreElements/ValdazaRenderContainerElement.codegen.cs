using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Util;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;
using System.ComponentModel;
using System.Xml.Serialization;
using Valdera.Desktop.Design;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tools;

namespace Valdaza.Kernel.Core.CoreElements
    {
    /// <summary>
    /// Élément Render de base qui gère les parametres de style(layout et tools) ainsi que les parametres d'export de document
    /// </summary>
    abstract public class ValdazaRenderContainerElement : ValdazaRenderActionElement
        {
        /// <summary>
        /// Factory
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase")]
        public new class Factory : ValdazaRenderActionElement.Factory
            {
            /// <summary>
            /// Constructeur
            /// </summary>
            public Factory(String name, String valdazaTagName, String valdazaTagPrefix, Type tp)
            : base(name, valdazaTagName, valdazaTagPrefix, tp)
                {
                // Layout is the only property here declared in expression mode; it is compiled in
                // CompileExpression and evaluated per context.
                LayoutProperty = new VallaraValdazaProperty(
                /* class           */this,
                /* local property tag */ "layout",
                /* property  valdaza   */ "layout",
                /* domain          */ VallaraString.DefaultDomain,
                /* expression mode */ ValdazaExpressionModeEnum.Must);
                ExportToExcelProperty = new VallaraValdazaProperty(
                /* class           */this,
                /* local property tag */ "exportToExcel",
                /* property  valdaza   */ "exportToExcel",
                /* domain          */ VallaraBoolean.DefaultDomain);
                ExportToPdfProperty = new VallaraValdazaProperty(
                /* class           */this,
                /* local property tag */ "exportToPdf",
                /* property  valdaza   */ "exportToPdf",
                /* domain          */ VallaraBoolean.DefaultDomain);
                ExportOpenNewWindowProperty = new VallaraValdazaProperty(
                /* class           */this,
                /* local property tag */ "exportOpenNewWindow",
                /* property  valdaza   */ "exportOpenNewWindow",
                /* domain          */ VallaraBoolean.DefaultDomain);
                ExportFormatProperty = new VallaraValdazaProperty(
                /* class           */this,
                /* local property tag */ "exportFormat",
                /* property  valdaza   */ "exportFormat",
                /* domain          */ VallaraString.DefaultDomain);
                ExportOrientationProperty = new VallaraValdazaProperty(
                /* class           */this,
                /* local property tag */ "exportOrientation",
                /* property  valdaza   */ "exportOrientation",
                /* domain          */ VallaraCSharpEnum.Domain.MakeDomain(typeof(ValdazaOrientationEnum), true));
                ExportZoomProperty = new VallaraValdazaProperty(
                /* class           */this,
                /* local property tag */ "exportZoom",
                /* property  valdaza   */ "exportZoom",
                /* domain          */ VallaraString.DefaultDomain);
                AjaxAlwaysRefreshProperty = new VallaraValdazaProperty(
                /* class           */this,
                /* local property tag */ "ajaxAlwaysRefresh",
                /* property  valdaza   */ "ajaxAlwaysRefresh",
                /* domain          */ VallaraBoolean.DefaultDomain);
                }
            /// <summary>
            /// Indique que l'éléments est abstrait et qu'on ne doit pas l'instancier
            /// </summary>
            public override bool IsAbstract
                {
                get
                    {
                    // This factory describes an abstract element; only derived factories produce
                    // instances.
                    return true;
                    }
                }
            /// <summary>
            /// Autorise l'utilisateur à éditer l'élément
            /// </summary>
            public override bool IsEditEnabled
                {
                get
                    {
                    // Editing is turned off for this base type; derived factories may allow it.
                    return false;
                    }
                }

            /// <summary>
            /// Création d'un élément de ce type
            /// </summary>
            /// <param name="parent">parent de l'element à creer</param>
            public override VallaraSerializableObject CreateObject(object parent)
                {
            	// Creation always throws because the class is abstract; concrete elements must
            	// override this.
            	throw new VallaraException(" class");
                }
            /// <summary>
            /// Définition de la propriété de layout [layout]
            /// </summary>
            public readonly VallaraValdazaProperty LayoutProperty;
            /// <summary>
            /// Définition de la propriété d'export excel [exportToExcel]
            /// </summary>
            public readonly VallaraValdazaProperty ExportToExcelProperty;
            /// <summary>
            /// Définition de la propriété d'export PDF [exportToPdf]
            /// </summary>
            public readonly VallaraValdazaProperty ExportToPdfProperty;
            /// <summary>
            /// Définition de la propriété d'export dans une nouvelle fenêtre [exportOpenNewWindow]
            /// </summary>
            public readonly VallaraValdazaProperty ExportOpenNewWindowProperty;
            /// <summary>
            /// Définition de la propriété d'export avec un format particulier [exportFormat]
            /// </summary>
            public readonly VallaraValdazaProperty ExportFormatProperty;
            /// <summary>
            /// Définition de la propriété d'export avec une orientation d'impression particulière [exportOrientation]
            /// </summary>
            public readonly VallaraValdazaProperty ExportOrientationProperty;
            /// <summary>
            /// Définition de la propriété d'export au format pdf avec des options de zoom particulière à la page[exportZoom]
            /// </summary>
            public readonly VallaraValdazaProperty ExportZoomProperty;
            /// <summary>
            /// Définition de la propriété d'Ajax always refresh [ajaxAlwaysRefresh]
            /// </summary>
            public readonly VallaraValdazaProperty AjaxAlwaysRefreshProperty;
            }

        /// <summary>
        /// Instance de Factory
        /// </summary>
        public new static ValdazaRenderContainerElement.Factory FACTORY = new ValdazaRenderContainerElement.Factory("ValdazaRenderContainerElement", "", "", typeof(ValdazaRenderContainerElement));

        /// <summary>
        /// Constructeur
        /// </summary>
        public ValdazaRenderContainerElement(ValdazaRenderContainerElement.Factory factory, Object parent) : base(factory, parent)
            {		    
	        }

        #region "Layout" 
        /// <summary>
        /// Propriété de layout
        /// </summary>
        [Category("Layout")]
        public String Layout
            {
            get
                    {
                    // The stored value may be an expression or compiled value; Format turns it
                    // back into editable text.
                    return Format(_layout);
                    }
            set
                    {
                    // Parse keeps the text in the form that CompileExpression later compiles.
                    _layout = Parse(value);
                    }
            }

        /// <summary>
        /// Valeur de Layout en tant que Chaine de caractère
        /// </summary>
        /// <param name="evalCtx">Contexte d'execution d'un programme créé par le compilateur permettant l'exécution du programme</param>
        /// <returns></returns>
        public String GetLayout(ProgEvalContext evalCtx)
            {
            // The layout is evaluated in the given context, so the result can differ from one
            // execution to another.
            return ValdazaElement.GetStringValue(_layout, evalCtx);
            }
        #endregion

        #region "ExportToExcel" 
        /// <summary>
        ///Gestion de l'export vers excel
        /// </summary>
        [Category("BaseParameter")]
        [TypeConverter(typeof(VallaraBooleanConverter))]	
        public Object ExportToExcel
            {
            get
                    {
                    return _exportToExcel;
                    }
            set
                    {
                    _exportToExcel = value;
                    }
            }

        /// <summary>
        /// Renvoie la valeur de ExportToExcel
        /// </summary>
        /// <returns></returns>
        public bool GetExportToExcel()
            {
            // An unset flag counts as false, so the export stays off unless it is set explicitly.
            if (_exportToExcel == null)
                {
                return false;
                }
            // The stored object must be something VallaraBoolean.Unbox accepts.
            return VallaraBoolean.Unbox(_exportToExcel);
            }
        #endregion

        #region "ExportToPdf" 

        /// <summary>
        ///Gestion de l'export vers PDF
        /// </summary>
        [TypeConverter(typeof(VallaraBooleanConverter))]
        [Category("BaseParameter")]
        public Object ExportToPdf
            {
            get
                    {
                    return _exportToPdf;
                    }
            set
                    {
                    _exportToPdf = value;
                    }
            }

        /// <summary>
        /// Renvoie la valeur de ExportToPdf
        /// </summary>
        /// <returns></returns>
        public bool GetExportToPdf()
            {
            // Unset means no PDF export.
            if (_exportToPdf == null)
                {
                return false;
                }
            return VallaraBoolean.Unbox(_exportToPdf);
            }
        #endregion

        #region "ExportOpenNewWindow" 
        /// <summary>
        ///Gestion de ouverture de l'export dans une nouvelle fenêtre
        /// </summary>
        [TypeConverter(typeof(VallaraBooleanConverter))]
        [Category("BaseParameter")]
        public Object ExportOpenNewWindow
            {
            get
                {
                return _exportOpenNewWindow;
                }
            set
                {
                _exportOpenNewWindow = value;
                }
            }

        /// <summary>
        /// Renvoie la valeur de ExportOpenNewWindow
        /// </summary>
        /// <returns></returns>
        public bool GetExportOpenNewWindow()
            {
            // Unset means the export opens in the same window.
            if (_exportOpenNewWindow == null)
                {
                return false;
                }
            return VallaraBoolean.Unbox(_exportOpenNewWindow);
            }
        #endregion

        #region "ExportFormat" 
        /// <summary>
        ///Gestion de format d'export
        /// </summary>
        [Category("BaseParameter")]
        [Browsable(false)]
        public String ExportFormat
            {
            get
                {
                return _exportFormat;
                }
            set
                {
                _exportFormat = value;
                }
            }

        /// <summary>
        /// Renvoie la valeur de ExportFormat
        /// </summary>
        /// <returns></returns>
        public string GetExportFormat()
            {
            // Returned as stored, with no evaluation; it may be null.
            return _exportFormat;
            }
        #endregion

        #region "ExportOrientation" 
        /// <summary>
        ///Gestion de l'orientation de l'export
        /// </summary>
        [Browsable(false)]
        [Category("BaseParameter")]
        [TypeConverter(typeof(VallaraNullEnumConverter))]
        public ValdazaOrientationEnum? ExportOrientation
            {
            get
                {
                return _exportOrientation;
                }
            set
                {
                _exportOrientation = value;
                }
            }

        /// <summary>
        /// Renvoie la valeur de ExportOrientation
        /// </summary>
        /// <returns></returns>
        public ValdazaOrientationEnum? GetExportOrientation()
            {
            // Null means no orientation has been chosen.
            return _exportOrientation;
            }
        #endregion

        #region "ExportZoom" 
        /// <summary>
        ///Gestion du zoom de l'export
        /// </summary>
        [Browsable(false)]
        [Category("BaseParameter")]
        public String ExportZoom
            {
            get
                {
                return _exportZoom;
                }
            set
                {
                _exportZoom = value;
                }
            }

        /// <summary>
        /// Renvoie la valeur de ExportZoom
        /// </summary>
        /// <returns></returns>
        public string GetExportZoom()
            {
            // Returned as stored, with no evaluation; it may be null.
            return _exportZoom;
            }
        #endregion

        #region "AjaxAlwaysRefresh" 
        /// <summary>
        /// Propriété de ajaxAlwaysRefresh
        /// </summary>
        [Browsable(false)]
        public Object AjaxAlwaysRefresh
            {
            get
                    {
                    return _ajaxAlwaysRefresh;
                    }
            set
                    {
                    _ajaxAlwaysRefresh = value;
                    }
            }

        /// <summary>
        /// Valeur de AjaxAlwaysRefresh en tant que booléen, faux si nul
        /// </summary>
        /// <returns></returns>
        public bool GetAjaxAlwaysRefresh()
            {
            // Unset means the container is not added to the always-refresh list.
            if (_ajaxAlwaysRefresh == null)
                {
                return false;
                }
            return VallaraBoolean.Unbox(_ajaxAlwaysRefresh);
            }
        #endregion

        #region "attributes"
        /// <summary>
        /// Holds either the parsed text or, after compilation, the compiled expression or an
        /// element.
        /// </summary>
        object _layout;
        /// <summary>
        /// The boolean flags are stored as objects so that they can stay unset (null) as well as
        /// true or false.
        /// </summary>
        object _exportToExcel;
        object _exportToPdf;
        object _exportOpenNewWindow;
        String _exportFormat;
        /// <summary>
        /// Null means the orientation is not set.
        /// </summary>
        ValdazaOrientationEnum? _exportOrientation = null;
        String _exportZoom;
        object _ajaxAlwaysRefresh;
        #endregion

        #region " methods" 

        /// <summary>
        /// Compile l'expression des attributs de l'élément
        /// </summary>
        /// <param name="compileContext"></param>
        protected override void CompileExpression(ProgCompileContext compileContext)
            {
            // The base attributes are compiled first; the layout is then replaced by its compiled
            // form, which is why _layout is typed as object.
            base.CompileExpression(compileContext);
            // The label names the owning class and attribute, so compile messages can point to the
            // layout property.
            _layout = ValdazaElement.Compile("ValdazaRenderContainerElement@layout", _layout, compileContext);
            }
        /// <summary>
        /// Propagation d'une opération sur les expressions interne de l'élément
        /// </summary>
        /// <param name="operation">opération</param>
        /// <param name="parameter">parametre d'opération</param>
        /// <returns></returns>
        public override bool PropagateOperationToExpression(VallaraOperation operation, VallaraOperationParameter parameter)
            {
            // The operation stops at the first false result: the layout expression is skipped when
            // the base propagation fails.
            Boolean ret = true;
            ret = ret && base.PropagateOperationToExpression(operation, parameter);
            // The layout expression is extracted from the compiled value, so the operation reaches
            // it whether it is plain or compiled.
            ret = ret && operation.ApplyTo(ValdazaElement.GetExpression(_layout), parameter);
            return ret;
            }

        /// <summary>
        ///  Renvoie la Resource du layout du container
        /// </summary>
        /// <param name="pEvalCtx">Contexte d'exécution du programme de calcul de l'élement</param>
        /// <param name="isoleBest">si true, récupère la resource du customer ou de la langue actif sinon renvoie le corps ou corps + anonyme suivant le parametres customer</param>
        /// <returns></returns>
        public ValdazaElement GetLayoutResource(ProgEvalContext pEvalCtx, bool isoleBest)
            {
            // When the layout already holds an element, it is returned as is, so the evaluation
            // context and the variant flag are not used and a null context is allowed.
            if (_layout is ValdazaElement)
                {
                return (ValdazaElement)_layout;
                }

            // Past this point the layout must be evaluated to a name, which needs a context;
            // without one, null is returned rather than failing.
            if (pEvalCtx == null)
                {
                return null;
                }

            // The evaluated string is used as the resource name inside the layout resource
            // category; an unknown name gives a null result from the lookup.
            string layoutName = ValdazaElement.GetStringValue(_layout, pEvalCtx);
            ValdazaResource result = pEvalCtx.CompileContext.GetResource(ValdazaResourceStrings.LAYOUT_RESOURCE, layoutName);
            ValdazaResource layoutResult = result;
            // The current variant is looked up only when isoleBest is set and a resource was
            // found, so a missing layout stays null instead of being passed to the session.
            if (isoleBest)
				if (result != null)
					layoutResult = (ValdazaResource)ValdazaSession.GetCurrentVariant(pEvalCtx.Session, result);
            // Returns the base resource when isoleBest is false, or the session's current variant
            // of it otherwise.
            return layoutResult;
            }

        /// <summary>
        /// Renvoie la Resource du layout du container
        /// </summary>
        /// <param name="ctx">Contexte de rendu, contient le contexte d'exécution du programme de calcul de l'élement </param>
        /// <returns></returns>
        public ValdazaElement GetLayoutResource(RenderingContext ctx)
            {
            // Rendering always asks for the variant of the active session, so the layout follows
            // the current customer or language settings.
            return GetLayoutResource(ctx.EvalContext, true);
            }

        /// <summary>
        /// Renvoie la Resource du layout du container
        /// </summary>
        /// <param name="session">Session force le contexte de rendu dont le contexte d'exécution du programme de calcul de l'élement</param>
        /// <returns></returns>
        public ValdazaElement GetLayoutResource(ValdazaSession session)
            {
            // Same lookup as the rendering overload, using the evaluation context held by the
            // session.
            return GetLayoutResource(session.EvalContext, true);
            }

        /// <summary>
        /// Renvoie la valeur de Layout en tant que Chaine de caractère
        /// </summary>
        /// <param name="evalCtx">Contexte d'execution d'un programme créé par le compilateur permettant l'exécution du programme</param>
        /// <returns></returns>
        public string GetLayoutSt(ProgEvalContext evalCtx)
            {
            return ValdazaElement.GetStringValue(_layout, evalCtx);
            }

        #region " Render" 
        /// <summary>
        /// Début de rendu d'un élément
        /// Enregistre le rafraîchissement Ajax systématique si demandé
        /// </summary>
        /// <param name="ctx">Contexte de rendu</param>
        /// <param name="elm">élément web qui va porter les attributs du contrôle</param>
        /// <param name="hostControl">contrôle Host utilisé</param>
        /// <param name="parentHostContainer">container Host eventuel dans lequel le nouveau contrôle sera possé</param>
        /// <param name="contextChange">renvoie vrai si le contexte a changé</param>
        /// <returns>Renvoie le résultat du rendu de base</returns>
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
            {
            // Registration happens only when the context supports Ajax and the flag is set, so a
            // null flag never registers the container.
            if (ctx.AjaxSupport && GetAjaxAlwaysRefresh())
                {
                // The container is recorded under its parent resource name and its evaluated name
                // or id, so it is refreshed on every partial update of that page.
                ctx.Session.AddAjaxAlwaysRefresh(ParentResource.Name, GetNameOrId(ctx.EvalContext));
                }
            // Registration is done before the base render, so it still occurs even if the base
            // render changes the output.
            return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
            }
	#endregion
	#endregion
    }
}
