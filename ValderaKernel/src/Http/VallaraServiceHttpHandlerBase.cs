/*
 * Turns one XML service request into one XML response. The request's root must be a ServiceRequest
 * element; its locale and time zone are set on VallaraCurrentThread and the subclass authenticates
 * it before any operation runs. Each child element is built into a VallaraServiceOperation through
 * its registered factory, then dispatched to the handler for that operation and the request's
 * version. Each result is appended under a ServiceResponse root in request order. Subclasses
 * supply authentication and record the outcome through the two state methods.
 */
using System;
using System.Xml;

using Valdera.Kernel.Core;
using Valdera.Kernel.Globalization;
using Valdera.Kernel.Service;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Security;

namespace Valdera.Kernel.Http
{
	public abstract class VallaraServiceHttpHandlerBase : VallaraServlet.Handler
	{
		/// <summary>
		/// Outcome recorded through the state methods; Process itself only ever passes ResultOk or
		/// ResultError.
		/// </summary>
		public enum ServiceKeyState
		{
			Unknow = 0,
			InProgress = 1,
			ResultOk = 2,
			ResultError = 3
		}
		
		protected abstract void Authenticate(XmlElement reqDocElt);

		protected abstract void SetAuthenticateState(XmlElement reqDocElt, ServiceKeyState state);

		protected abstract void TrySetAuthenticateState(XmlElement reqDocElt, ServiceKeyState state);

		public VallaraServiceHttpHandlerBase(VallaraServlet servlet) : base (servlet, "service") 
		{}

		static private void _setLocale(XmlElement elt)
		{
			string locale = elt.GetAttribute("locale");
			// Parse receives VallaraLocale.DefaultLocale as its fallback value for the locale
			// attribute.
			VallaraLocale l = VallaraLocale.Parse(locale, VallaraLocale.DefaultLocale);
			VallaraCurrentThread.Locale = l;
			string timeZone = elt.GetAttribute("timeZone");
			// The time zone only changes when the attribute is non-empty, so a request without one
			// keeps whatever zone VallaraCurrentThread already holds.
			if (!string.IsNullOrEmpty(timeZone))
			{
				DateTime.VallaraTimeZone tz = DateTime.VallaraTimeZone.GetTimeZone(timeZone);
				VallaraCurrentThread.TimeZone = tz;
			}
		}

		public override void Process(VallaraHttpContext httpContext)
		{
			XmlDocument httpResp = new XmlDocument();
			XmlElement ServiceResponseElt = httpResp.CreateElement("ServiceResponse");
			httpResp.AppendChild(ServiceResponseElt);
			
			XmlDocument httpReqDoc=null;
			XmlElement ServiceRequestElt = null;
			
			try
			{
				httpReqDoc = httpContext.ReadXmlDocument();
				ServiceRequestElt = httpReqDoc.DocumentElement;
				// The comparison ignores case, so a root named servicerequest is accepted too.
				if (!ServiceRequestElt.Name.Equals ("ServiceRequest", StringComparison.InvariantCultureIgnoreCase))
					throw new VallaraException ("invalid request tag: " + ServiceRequestElt.Name);
				_setLocale(ServiceRequestElt);
				
				Authenticate (ServiceRequestElt);
				
				string svcVer = ServiceRequestElt.GetAttribute ("version");
				// Requests without a version attribute are dispatched as version "1".
				if (string.IsNullOrEmpty(svcVer)) svcVer = "1";

				XmlNodeList ServiceRequestItems = ServiceRequestElt.ChildNodes;
				// Children are processed in document order, and each result is appended before the
				// next runs, so a later failure leaves earlier results in the response.
				for (int i=0; i<ServiceRequestItems.Count; i++)
				{
					XmlElement itemElt = (XmlElement)ServiceRequestItems.Item(i);
					VallaraBaseObject.Factory factory = VallaraBaseObject.LookupLocalFactory(itemElt.Name);
					if (factory == null)
						throw new VallaraException("cannot process <" + itemElt.Name + " ...> : request not registered");

					VallaraServiceOperation operation = factory.CreateFromXmlElement(null, null, itemElt) as VallaraServiceOperation;
					if (operation == null)
						throw new VallaraException("request value does not extend VallaraServiceOperation ");

					// The handler is chosen by the operation's factory together with the version;
					// an item sent with version "2" needs a handler registered for that exact
					// pair.
					VallaraServiceHandler svc = VallaraServiceHandler.LookupHandler((VallaraServiceOperation.Factory)operation.GetFactory(), svcVer);
					if (svc == null)
						throw new VallaraException("no service handler for " + itemElt.Name + "/" + svcVer);

					VallaraBaseObject svcResponse = svc.Process(operation);
					XmlElement svcResponseElt = svcResponse.ToXmlElement(httpResp);
					ServiceResponseElt.AppendChild(svcResponseElt);
				}
				
				// Reached only when every item was processed without an exception.
				TrySetAuthenticateState (ServiceRequestElt, ServiceKeyState.ResultOk);
			}
			catch (Exception e)
			{
				// Any failure stops the remaining items; the Exception element follows any
				// responses already appended, and its traceback attribute is always empty.
				VallaraLog.Exception (e);
				
				XmlElement exceptionElt = httpResp.CreateElement("Exception");
				exceptionElt.SetAttribute("message", VallaraException.GetMessage(e) ?? "");
				exceptionElt.SetAttribute("traceback", "");
				ServiceResponseElt.AppendChild(exceptionElt);

				// ServiceRequestElt is still null when reading or parsing the body failed, so no
				// state is recorded in that case.
				if (ServiceRequestElt != null)
					SetAuthenticateState (ServiceRequestElt, ServiceKeyState.ResultError);
			}

			try
			{
				// Written in its own try so an Exception element is still sent back; a failure
				// while writing is only logged.
				httpContext.WriteXmlDocument(httpResp);
			}
			catch (Exception e)
			{
				VallaraLog.Exception (e);
			}
		}
	}
}
