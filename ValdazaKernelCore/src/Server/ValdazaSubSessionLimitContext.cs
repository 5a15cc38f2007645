/*
 * Limits rendering to a list of named elements inside named page resources. Callers add
 * descriptors by resource id and element id. DispatchRequestAction resolves each one to a render
 * element through the session's page lookup, and GenerateOutput then renders them in the order
 * they were added. Each render is wrapped in the virtual BeginRenderElement and EndRenderElement
 * hooks, which subclasses can override. Output generation is reported only when SelfRender is set.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// The context for restrict an update DHTML content
    /// </summary>
    public class ValdazaSubSessionLimitContext : ValdazaSubSessionContext
    {
        /// <summary>
        /// Ordered list of LimitersDesc entries, visible to subclasses; Init replaces it with an
        /// empty list.
        /// </summary>
        protected VallaraArrayList _limiters;
        private bool _selfRender = false;
        /// <summary>
        /// Starts true and is not reset by Init; nothing in this class reads it.
        /// </summary>
        private bool _isActive = true;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ValdazaSubSessionLimitContext()
        {
            Init();
        }

        public void Init()
        {
            _limiters = new VallaraArrayList();
            // Calling Init again drops every limiter added so far and clears SelfRender.
            _selfRender = false;
        }

        public void AddLimiter(String limitResourceId, String limitElementId)
        {
            // Duplicates are not checked, so adding the same pair twice renders that element
            // twice.
            _limiters.Add(new LimitersDesc(limitResourceId, limitElementId));
        }

        public void AddLimiter(LimitersDesc desc)
        {
            _limiters.Add(desc);
        }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
        }

        public override bool MayChained()
        {
            return true;
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
            // The first descriptor that fails to resolve throws, which leaves the descriptors
            // after it unresolved.
            foreach (LimitersDesc c in _limiters)
            {
                c.Resolve(session, req);
            }
        }

        public override void BeginRender(RenderingContext ctx)
        {
        }

        public override void EndRender(RenderingContext ctx)
        {
        }

        public virtual void BeginRenderElement(RenderingContext ctx, ValdazaElement elm)
        {
        }

        public virtual void EndRenderElement(RenderingContext ctx, ValdazaElement elm)
        {
        }

        public override void GenerateOutput(RenderingContext ctx)
        {
            RenderEngine re = ctx.RenderEngine;
            ValdazaRenderElement limitElm;
            // Relies on DispatchRequestAction having run first; an unresolved descriptor's
            // LimitElement is still null.
            foreach (LimitersDesc desc in _limiters)
            {
                limitElm = desc.LimitElement;
                BeginRenderElement(ctx, limitElm);
                re.Render(ctx, limitElm);
                EndRenderElement(ctx, limitElm);
            }
        }

        public override bool MayNeedResetState()
        {
            return false;
        }

        public void Clean()
        {
        }

        public override String ForceSection
        {
            get { return null; }
        }

        public override bool IgnoreActionTick
        {
            get { return false; }
        }

        public override bool SupportOutputGeneration()
        {
            return _selfRender;
        }

        public bool SelfRender
        {
            get { return _selfRender; }
            set { _selfRender = value; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        public override void InitContextAsMainContextTarget()
        {
        }

        public bool ContainsElement(String elmName)
        {
            foreach (LimitersDesc c in _limiters)
            {
                // Matches only on element id, ignoring the resource id, and uses String.Equals, so
                // the match is case-sensitive.
                if (c.LimitElementId.Equals(elmName))
                    return true;
            }
            return false;
        }

        public int ResourceCount
        {
            get { return _limiters.Count; }
        }

        public String GetResourceSt(int index)
        {
            // Index follows insertion order, from 0 to ResourceCount - 1.
            LimitersDesc c = (LimitersDesc)_limiters[index];
            return c.LimitResourceId;
        }

        /// <summary>
        /// Pairs a resource id with an element id and caches the render element found by Resolve.
        /// </summary>
        public class LimitersDesc
        {
            private String _limitResourceId;
            private String _limitElementId;
            private ValdazaRenderElement _limitElement;

            public LimitersDesc(String limitResourceId, String limitElementId)
            {
                _limitResourceId = limitResourceId;
                _limitElementId = limitElementId;
            }

            public String LimitResourceId
            {
                get { return _limitResourceId; }
                set { _limitResourceId = value; }
            }

            public String LimitElementId
            {
                get { return _limitElementId; }
                set { _limitElementId = value; }
            }

            public void Resolve(ValdazaSession session, ValdazaConnector req)
            {
                ValdazaElement resource = session.GetPage(_limitResourceId);
                // A page that is not found stops resolution with an exception.
                if (resource == null)
                    throw new VallaraException("internal error, can't find resource");
                // The element is searched by name inside the page, using the session's compile and
                // evaluation contexts.
                ValdazaElement tmp = resource.SearchElementByName(session.CompileContext, session.EvalContext, _limitElementId);
                // A null search result also fails this test, so a missing element is reported as a
                // bad element type.
                if (tmp is ValdazaRenderElement == false)
                    throw new VallaraException("internal error, bad element type");
                // Cached until Resolve is called again; changing the ids does not clear it.
                _limitElement = (ValdazaRenderElement)tmp;
            }

            public ValdazaRenderElement LimitElement
            {
                get { return _limitElement; }
            }
        }
    }
}
