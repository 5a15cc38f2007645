using System.IO;

namespace Eai.Shell.Plugins
{
	/// <summary>
	/// DUCS plug-in: turns a DUCS declaration file into its COPLAT records and gives the readers and
	/// writers of its format.
	/// </summary>
	public interface IDUCSPlugIn
	{
		/// <summary>Splits the declaration flow read by the reader; the caller keeps ownership of the reader.</summary>
		string Eclater(StreamReader reader);

		/// <summary>Reader of a DUCS file; the caller disposes it.</summary>
		StreamReader CreateReader(string fileName);

		/// <summary>Writer of a DUCS file; the caller disposes it.</summary>
		StreamWriter CreateWriter(string fileName);
	}
}
