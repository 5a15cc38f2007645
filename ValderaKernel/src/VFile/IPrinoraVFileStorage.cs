/*
 * A single storage with a root path and its provider, which reads, writes, deletes and probes
 * files by relative path.
 */
using System.IO;
using System.Text;

using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.VFile
{
	public interface IPrinoraVFileStorage
	{
		string								RootPath { get; }
		IPrinoraVFileProvider					Provider { get; }

		/// <summary>
		/// Turns a relative file path into an absolute one. Every other file member here also takes
		/// a relative path.
		/// </summary>
		string								GetAbsolutePath(string relativeFilePath);

		#region write methods
		void								WriteText(string relativeFilePath, string data, Encoding enc);
		void								WriteText(string relativeFilePath, TextReader reader, Encoding enc);
		void								WriteBytes(string relativeFilePath, byte[] data);
		void								WriteStream(string relativeFilePath, Stream stream);
		#endregion

		#region read methods
		string								ReadText(string relativeFilePath, Encoding enc);
		byte[]								ReadBytes(string relativeFilePath);
		void								CopyTo(string relativeFilePath, Stream stream);
		#endregion

		#region file information
		bool								Delete(string relativeFilePath);		
		bool								Exists(string relativeFilePath);
		/// <summary>
		/// Returns the creation time as a VallaraTimestamp.
		/// </summary>
		VallaraTimestamp 						GetDateTimeCreate(string relativeFilePath);
		#endregion

	}
}
