using System.IO;

namespace Eai.Shell.Plugins
{
	/// <summary>
	/// DADS-U plug-in: splits a DADS-U declaration file and gives the readers and writers of its format.
	/// </summary>
	public interface IDADSUPlugIn
	{
		/// <summary>Splits the file read by the reader; the caller keeps ownership of the reader.</summary>
		string Eclater(StreamReader reader);

		/// <summary>Reader of a DADS-U file; the caller disposes it.</summary>
		StreamReader CreateReader(string fileName);

		/// <summary>Writer of a DADS-U file; the caller disposes it.</summary>
		StreamWriter CreateWriter(string fileName);
	}
}
