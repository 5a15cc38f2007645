/*
 * Carries a Source name for a stateful modification of behavior and derives a base name from it.
 * Every request and rendering hook is empty, the context produces no output, and it refuses
 * chaining.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// The context for stateful modification of behavior.
    /// </summary>
    public class ValdazaSubSessionStateModContext : ValdazaSubSessionContext
    {
        private String _source;
        private String _sourceBase;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ValdazaSubSessionStateModContext()
        {
        }

        public override bool MayChained()
        {
            return false;
        }

        public String Source
        {
            get { return _source; }
            set {
                // Source keeps the value as given, while SourceBase drops the last underscore and
                // everything after it: "grid_2_edit" gives "grid_2", "grid" stays "grid", "_x"
                // gives "", and null leaves both null.
                _source = value;
                _sourceBase = value;
                if (_sourceBase == null) return;
                int i = _sourceBase.LastIndexOf("_");
                if (i >= 0)
                {
                    _sourceBase = _sourceBase.Substring(0, i);
                }
            }
        }

        public String SourceBase
        {
            get { return _sourceBase; }
        }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
        }

        public override bool IgnoreActionTick
        {
            get { return false; }
        }

        public override String ForceSection
        {
            get { return null; }
        }

        public override void BeginRender(RenderingContext ctx)
        {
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

        public override bool SupportOutputGeneration()
        {
            return false;
        }

		public override void InitContextAsMainContextTarget()
        {
    	}
	}
}
