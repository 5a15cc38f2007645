// Stand-in for Components.Declaratif.Dsij.SehHelper.IjssMessage of the outside DSIJ component library:
// an IJSS message (the SEH.xml and the files beside it) read from a folder and written as one zip.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Components.Declaratif.Dsij.SehHelper
{
	public class IjssMessage
	{
		private readonly string _dir;
		private readonly List<string> _files = new List<string>();

		private IjssMessage(string dir)
		{
			_dir = dir;
		}

		/// <summary>The message of a folder: its SEH.xml and every other file under it</summary>
		public static IjssMessage CreateFromDir(string dir)
		{
			if (!File.Exists(Path.Combine(dir, "SEH.xml")))
				throw new FileNotFoundException("SEH.xml", Path.Combine(dir, "SEH.xml"));
			IjssMessage msg = new IjssMessage(dir);
			msg._files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
			msg._files.Sort();
			return msg;
		}

		/// <summary>Writes the message's files into a zip, named by their path under the folder</summary>
		public void WriteZip(Stream stream)
		{
			using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
			{
				foreach (string file in _files)
				{
					string name = file.Substring(_dir.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Replace('\\', '/');
					ZipArchiveEntry entry = zip.CreateEntry(name);
					using (Stream output = entry.Open())
					using (Stream input = File.OpenRead(file))
						input.CopyTo(output);
				}
			}
		}
	}
}
