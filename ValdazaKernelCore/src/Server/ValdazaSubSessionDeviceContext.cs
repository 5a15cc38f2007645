/*
 * Holds a session's device description (name, format, orientation and zoom factor) as plain
 * settable properties. The request and rendering hooks are all empty, and the context reports no
 * output generation. Unlike the async and state-modification contexts, it allows chaining.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// The context for device session.
    /// </summary>
    public class ValdazaSubSessionDeviceContext : ValdazaSubSessionContext
    {
        private String _device = null;
        private String _deviceFormat = null;
        /// <summary>
        /// Nullable and starts as Portrait, so callers can clear it to null to mean no orientation.
        /// </summary>
        private ValdazaOrientationEnum? _deviceOrientation = ValdazaOrientationEnum.Portrait;
        /// <summary>
        /// Starts at 1.0; the setter does no checking, so zero or negative factors are stored as
        /// given.
        /// </summary>
        private double _zoomFactor = 1.0d;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ValdazaSubSessionDeviceContext()
        {
        }

        public String Device
        {
            get { return _device; }
            set { _device = value; }
        }

        public String DeviceFormat
        {
            get { return _deviceFormat; }
            set { _deviceFormat = value; }
        }

        public ValdazaOrientationEnum? DeviceOrientation
        {
            get { return _deviceOrientation; }
            set { _deviceOrientation = value; }
        }

        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set { _zoomFactor = value; }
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

        public override bool MayChained()
        {
            return true;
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
            // Returns false, in line with the empty GenerateOutput above.
            return false;
        }

	    public override void InitContextAsMainContextTarget()
        {
        }
    }
}
