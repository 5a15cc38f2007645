/*
 * Turns a request's query string into a call on a program resource and marks the response as plain
 * text. DispatchRequestAction reads the service name, splits it at the first dot into program and
 * method, copies every query parameter into _actionParams and picks the service argument. It then
 * fetches the program resource and sets its DataSource to the call expression. BeginRender only
 * sets the content type, and the other overrides return fixed answers, so this context is never
 * chained and needs no state reset.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Core.Server
{
    public class ValdazaSubSessionJSONContext : ValdazaSubSessionContext
    {
        private String _actionDatasource;
        private String _progName;
        private String _methodName;
        private Dictionary<String, String> _actionParams = new Dictionary<String, String>();
        private ValdazaResource _r;
        private bool _supportOutputGeneration = true;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ValdazaSubSessionJSONContext()
        {
        }

        public String ActionDatasource
        {
            get { return _actionDatasource; }
            set { _actionDatasource = value; }
        }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
            // Reset on every request, before dispatch.
            _supportOutputGeneration = true;
        }

        public override bool MayChained()
        {
            return false;
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
            _actionDatasource = req.QueryStringValues["__valdaza_service"];
            // Without a dot, _progName and _methodName keep their earlier values.
            if (_actionDatasource != null && _actionDatasource.IndexOf(".") >= 0)
            {
                _progName = _actionDatasource.Substring(0, _actionDatasource.IndexOf("."));
                // For "Orders.List", _progName becomes "Orders" and _methodName ".List", which
                // keeps the dot.
                _methodName = _actionDatasource.Substring(_actionDatasource.IndexOf("."));
            }

            // Cleared so that parameters from an earlier request on this context don't carry over.
            _actionParams.Clear();
            String argument = null;
            foreach (String key in req.QueryStringValues.AllKeys)
            {
                _actionParams.Add(key, req.QueryStringValues[key]);
                // The service's argument is the first parameter that isn't one of the engine's own.
                if (argument == null && !key.StartsWith("__valdaza_")) argument = req.QueryStringValues[key];
            }

            _r = session.GetResource(ValdazaResourceStrings.PROG_RESOURCE , _progName);
            // For "Orders.List" with argument 42, this yields "valdaza-prog:Orders.List(" plus the
            // quoted 42 plus ")"; with no argument, an empty string is quoted.
            _r.DataSource = "valdaza-prog:" + _actionDatasource + "(" + VallaraString.Quote(argument ?? "") + ")";
        }

        public override void BeginRender(RenderingContext ctx)
        {
            // When the site is down, the content type is left unchanged.
            if (ctx.Site.IsDown) return;

            ctx.ValdazaConnector.ContentType = "text/plain";
            
            bool isComplete = ctx.Session.IsAsyncActionComplete;
        }

        public override void EndRender(RenderingContext ctx)
        {
        }

        public override void GenerateOutput(RenderingContext ctx)
        {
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
