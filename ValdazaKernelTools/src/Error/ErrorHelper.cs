using System;
using System.Xml;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tools.Error
{
	/// <summary>
	/// Builds the page engine's exceptions.
	/// </summary>
	public static class ErrorHelper
	{
		public static VallaraException GetValdazaError(Exception inner, string message)
		{
			return GetValdazaError(inner, message, (ValdazaFilePosition)null);
		}

		/// <summary>
		/// The position is the one recorded for the page node the error is about.
		/// </summary>
		public static VallaraException GetValdazaError(Exception inner, string message, XmlNode node)
		{
			ValdazaFilePosition position = null;
			if (node != null)
			{
				position = new ValdazaFilePosition();
				position.InitFromNode(node);
			}
			return GetValdazaError(inner, message, position);
		}

		/// <summary>
		/// Wraps inner (may be null) with the message; the file position, when known, is
		/// given as the exception's location.
		/// </summary>
		public static VallaraException GetValdazaError(Exception inner, string message, ValdazaFilePosition position)
		{
			VallaraException ex = new VallaraException(inner, message);
			if (position != null)
				ex.SetExtendedLocation(position.Source, position.Sourcestring, position.LineNumber, position.CharNumber);
			return ex;
		}
	}
}
