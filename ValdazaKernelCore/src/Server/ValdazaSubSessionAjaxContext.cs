/*
 * A sub-session context that renders only its limited elements as HTML fragments. Forms are
 * registered by element name. During GenerateOutput each limited element gets its form set on the
 * rendering context, then renders inside its own XML node. This node is pushed by
 * BeginRenderElement and popped by EndRenderElement.
 */
namespace Valdaza.Kernel.Core.Server {
	using Valdera.Kernel.Collections;
	
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Connector;
    using Valdaza.Kernel.Core.Binding;
    using Valdera.Kernel.Core;
    using System.Xml;

	/// <summary>
    /// Session context managing POST requests
	/// </summary>
	public class ValdazaSubSessionAjaxContext : ValdazaSubSessionLimitContext
    {
        /// <summary>
        /// This table is created on the first AddCurrentForm; until then every lookup returns null.
        /// </summary>
        private VallaraHashtable _currentForm = null;

		public ValdazaSubSessionAjaxContext()
		{
        }

        /// <summary>
        /// Always false, so this context never reports that it can be chained.
        /// </summary>
        public override bool MayChained()
        {
            return false;
		}

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
            // When the session needs a datasource reload, self-rendering and activity are switched
            // off before the base processing runs.
            if (session.NeedReloadDatasource)
            {
                SelfRender = false;
                IsActive = false;
            }
            base.InitRequestProcessing(session, req);
           
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
		{
            base.DispatchRequestAction(session, req);
        }

        public override void BeginRender(RenderingContext ctx)
		{
            
            if (!SupportOutputGeneration())
            {
                return;
            }
            // The content type is set only when output generation is supported.
            ctx.ValdazaConnector.ContentType = "text/html";
		}

        public override void EndRender(RenderingContext ctx)
		{
            if (!SupportOutputGeneration())
			{
				return;
			}
		}

        public override void GenerateOutput(RenderingContext ctx)
        {
            RenderEngine eng = ctx.RenderEngine;
            foreach (LimitersDesc desc in _limiters)
            {
                ValdazaRenderElement elm = desc.LimitElement;
                // The form is looked up by the limiter's element id, so it is null unless
                // AddCurrentForm was called with that same name.
                ctx.Form = GetCurrentForm(desc.LimitElementId);
                // Begin and End must pair, because they push and pop the node that the element
                // renders into.
                BeginRenderElement(ctx, elm);
                eng.Render(ctx, elm);
                EndRenderElement(ctx, elm);
            }
        }


        public ValdazaBindingContainerObject CurrentForm
        {
            get
            {
                if (_currentForm == null)
                    return null;
                else
                {
                    System.Collections.IDictionaryEnumerator enumerator = _currentForm.GetEnumerator();
                    // This returns whichever entry the enumerator yields first, so with several
                    // forms registered it is not tied to a particular name.
                    if (enumerator.MoveNext())
                        return (ValdazaBindingContainerObject)enumerator.Value;
                    else
                        return null;
                }
            }
        }

        public void AddCurrentForm(string elementName, ValdazaBindingContainerObject form)
        {
            if (_currentForm == null)
                _currentForm = new VallaraHashtable();
            // Registering the same element name again replaces the earlier form.
            _currentForm[elementName] = form;
        }

        public ValdazaBindingContainerObject GetCurrentForm(string elementName)
        {
            if (_currentForm == null)
                return null;
            return (ValdazaBindingContainerObject)_currentForm[elementName];
        }

        public override void BeginRenderElement(RenderingContext ctx, ValdazaElement elm)
        {
            XmlElement newNode = ctx.CreateNewElement(elm.GetNameOrId(ctx.EvalContext));
            ctx.PushElement(newNode);
        }

        public override void EndRenderElement(RenderingContext ctx, ValdazaElement elm)
        {
            ctx.PopElement();
        }
    }
}
