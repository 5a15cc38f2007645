/*
 * Base for server-side handlers, each bound to an operation factory and a service version.
 * Register stores the handler in a process-wide table keyed by the factory's runtime type name,
 * "/" and the version. LookupHandler rebuilds the same key to read it back. EndRegistration makes
 * the table read-only, so all Register calls belong before it.
 */
namespace Valdera.Kernel.Service
{
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Meta;

	public abstract class VallaraServiceHandler : VallaraObject
	{
		private static VallaraHashtable _handlers = new VallaraHashtable();
		private VallaraServiceOperation.Factory _operationDomain;

		private string _serviceVersion;

		public abstract VallaraBaseObject Process(VallaraServiceOperation op);

		// CONSTRUCTOR
		protected internal VallaraServiceHandler(VallaraServiceOperation.Factory operationDomain, string serviceVersion)
		{
			_operationDomain = operationDomain;
			_serviceVersion = serviceVersion;
		}
    
		/// <summary>
		/// Without an explicit version the handler answers version "1", giving a key such as
		/// "Ns.SomeFactory/1".
		/// </summary>
		protected internal VallaraServiceHandler(VallaraServiceOperation.Factory operationDomain)
			:this(operationDomain, "1")
		{
		}

		// PUBLIC METHODS
		public void Register()
		{
			// The key uses the factory's class, not the instance, so two factory objects of one
			// class share a slot.
			_handlers[_operationDomain.GetType().FullName
				+ '/'
				+ _serviceVersion] = this;

		}

		public static VallaraServiceHandler LookupHandler(VallaraServiceOperation.Factory operationDomain, string serviceVersion)
		{
			return (VallaraServiceHandler) _handlers[operationDomain.GetType().FullName
				+ '/'
				+ serviceVersion];
		}

		public static void EndRegistration()
		{
			_handlers.SetReadOnly();
		}
  }
}
