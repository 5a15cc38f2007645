/*
 * Serves the polling response for an asynchronous action. DispatchRequestAction looks up the wait
 * page by name and keeps it for GenerateOutput, so dispatch must come first. BeginRender writes an
 * XML "doc" element whose "state" child holds whether the session's async action is complete. It
 * then either leaves a "refresh" element open or, when the site is down, writes "parent.location="
 * text. EndRender closes whatever BeginRender opened. Once completion has been seen, the phase
 * moves to End, and InitRequestProcessing then switches output off for every later request.
 */
using System;
using System.Xml;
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
    /// The context for asynchronous session.
    /// </summary>
    public class ValdazaSubSessionAsyncContext : ValdazaSubSessionContext
    {
        private String _asyncWaitPage;
        private ValdazaResource _asyncWaitPageResource = null;

        /// <summary>
        /// Stays at Start until a render sees the async action complete; End then turns off output
        /// on the next request.
        /// </summary>
        private ValdazaSubSessionAsyncContextPhaseEnum _phase = ValdazaSubSessionAsyncContextPhaseEnum.Start;
        private Int32 _pValue;
        private String _pTitle;
        private String _pMessage1;
        private String _pMessage2;
        /// <summary>
        /// Set on each request by InitRequestProcessing and read by BeginRender, EndRender and
        /// SupportOutputGeneration.
        /// </summary>
        private bool _supportOutputGeneration = false;
        
        /// <summary>
        /// Default contructor.
        /// </summary>
        public ValdazaSubSessionAsyncContext()
        {
            Init();
        }

        public void Init()
        {
            _asyncWaitPage = null;
        }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
            // Output is on for every request except those that arrive after the phase has reached
            // End.
            _supportOutputGeneration = true;
            if (_phase == ValdazaSubSessionAsyncContextPhaseEnum.End)
            {
                _supportOutputGeneration = false;
            }
        }

        public ValdazaSubSessionAsyncContextPhaseEnum Phase
        {
            get { return _phase; }
            set { _phase = value; }
        }

        public String AsyncWaitPage
        {
            get { return _asyncWaitPage; }
            set { _asyncWaitPage = value; }
        }

        public override bool MayChained()
        {
            return false;
        }

        public Int32 PValue
        {
            get { return _pValue; }
            set
            {
                // Values are capped only from above: 150 is stored as 100, while negative values
                // are stored unchanged.
                if (value > 100) value = 100;
                _pValue = value;
            }
        }

        public String PTitle
        {
            get { return _pTitle; }
            set
            {
                // Null is stored as null; otherwise ampersands are escaped for XML text, so "R&D"
                // is stored as "R&amp;D".
                if (value == null) _pTitle = value;
                else _pTitle = VallaraString.Replace(value, "&", "&amp;");
            }
        }

        public String PMessage1
        {
            get { return _pMessage1; }
            set { _pMessage1 = value; }
        }

        public String PMessage2
        {
            get { return _pMessage2; }
            set { _pMessage2 = value; }
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
            // An unknown page name ends the request with an exception, so GenerateOutput never
            // runs without a resolved resource.
            _asyncWaitPageResource = session.GetPage(_asyncWaitPage);
            if (_asyncWaitPageResource == null)
                throw new VallaraException("internal error, can't find resource");
        }

        public override void BeginRender(RenderingContext ctx)
        {
            if (_supportOutputGeneration == false) return;

            // The response is declared as XML whatever the wait page contains.
            ctx.ValdazaConnector.ContentType = "text/xml";
            XmlElement elm;
            elm = ctx.CreateNewElement("doc");
            ctx.PushElement(elm);
            elm = ctx.CreateNewElement("state");
            ctx.PushElement(elm);
            // Completion is read once, and that one value drives both the phase change and the
            // text written below.
            bool isComplete = ctx.Session.IsAsyncActionComplete;
            if (isComplete == true)
            {
                _phase = ValdazaSubSessionAsyncContextPhaseEnum.End;
            }
            // Concatenating a bool with "" writes "True" or "False".
            ctx.CreateNewText("" + isComplete);
            ctx.PopElement();
            // When the site is up, "refresh" stays pushed for the rest of the output; when it is
            // down, only text is written and nothing extra stays on the stack.
            if (ctx.Site.IsDown == false)
            {
                elm = ctx.CreateNewElement("refresh");
                ctx.PushElement(elm);
            }
            else
            {
                ctx.CreateNewText("parent.location=");
            }
        }

        public override void EndRender(RenderingContext ctx)
        {
            if (_supportOutputGeneration == false) return;

            // Repeats BeginRender's IsDown test so that the pops match the pushes; the element
            // stack stays balanced only if IsDown reads the same in both calls.
            if (ctx.Site.IsDown == false)
            {
                ctx.PopElement();
            }
            // Closes "doc"; "state" was already popped inside BeginRender.
            ctx.PopElement();
        }

        public override void GenerateOutput(RenderingContext ctx)
        {
            RenderEngine re = ctx.RenderEngine;
            re.Render(ctx, _asyncWaitPageResource);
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
            return _supportOutputGeneration;
        }
		
		public override void InitContextAsMainContextTarget()
        {
    	}
	}
}
