/*
 * Abstract base for operations carried in a service request, with an isolation-level enum and a
 * factory base whose products stand for values.
 */
namespace Valdera.Kernel.Service
{
	using System;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;

	// ABSTRACT
	public abstract class VallaraServiceOperation
		: VallaraBaseObject
	{
		[Serializable]
		public enum IsolationEnum
		{
			Low  = 1,
			Medium = 2,
			High = 3
		}

		[Serializable]
		public abstract class Factory : VallaraBaseObject.Factory
		{
			protected internal Factory(string name, Type type) : base(name, type)
			{}

			protected internal override bool StandsForValue
			{
				get
				{
					return true;
				}
			}
	  }

		static VallaraServiceOperation()
		{
			// Reading these static fields forces the exception and success value types to
			// initialize before any operation is used.
			VallaraDomain domain = VallaraExceptionValue.DefaultFactory;
			domain = VallaraSuccessValue.DefaultFactory;
		}

	  protected internal VallaraServiceOperation(VallaraBaseObject.Factory factory) : base(factory)
	  {}
	}
}
