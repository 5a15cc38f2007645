/*
 * A serializable fatal exception that passes its constructors to VallaraException and lets one
 * static switch decide whether its message is sent to a remote client.
 */
using System;
using System.Runtime.Serialization;


namespace Valdera.Kernel.Core
{
	#region Fatal Exceptions

	[Serializable]
	public class PrinoraFatalException : VallaraException
	{
		/// <summary>
		/// Static, so it is shared by every instance; false by default.
		/// </summary>
		public static bool SerializeFullMessage = false;

		public PrinoraFatalException( Exception inner, string message ) : base( inner, message )
		{
		}

		internal PrinoraFatalException( Exception inner, VallaraError.ExtendedMessage message ) : base( inner, message )
		{
		}

		public PrinoraFatalException( SerializationInfo info, StreamingContext context ) : base( info, context )
		{
		}

		protected override bool SendMessageToRemoteClient
		{
			get { return SerializeFullMessage; }
		}
	}
	#endregion
}
