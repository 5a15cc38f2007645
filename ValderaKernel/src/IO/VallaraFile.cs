using System.IO.Compression;
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security;
using System.Diagnostics;

using Valdera.Kernel.Core;
using Valdera.Kernel.Cryptography;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Xml;

namespace Valdera.Kernel.IO
{
	public static class VallaraFile
	{
		#region API

		[System.Runtime.InteropServices.DllImport("kernel32", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		static extern int GetDiskFreeSpaceEx (string dirPath,
				long[] freeBytesAvailableToCaller,
				long[] totalNumberOfBytes,
				long[] totalNumberOfFreeBytes);

		const int MAX_PATH = 260;

        [System.Runtime.InteropServices.DllImport ("KERNEL32")]
		private static extern int GetTempPath(
			int  sizeofbuffer,
			System.Text.StringBuilder buffer
		);

		public static string TempPath 
		{
			get 
			{
				System.Text.StringBuilder buf = new System.Text.StringBuilder(MAX_PATH);
				GetTempPath(buf.Capacity, buf);
				return buf.ToString();
			}
		}

		public static string GetTempPath(string prefix)
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder(MAX_PATH);
			GetTempPath(buf.Capacity, buf);
			buf.Append(@"\");
			// The folder name is the prefix followed by a random number from 0 to 999998. Nothing
			// checks whether that folder already exists.
			buf.Append(prefix+_random.Next(999999));
			return new DirectoryInfo(buf.ToString()).FullName;
		}

		public static string GetTempFileName(string prefix)
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder(MAX_PATH);
			// Only a bare name is returned, with no folder. It is resolved against the current
			// directory unless the caller combines it with a path.
			buf.Append(prefix+_random.Next(999999));
			return buf.ToString();
		}

	const string HANDLE_EXE_PATH = @"c:\Tools\Handle\handle.exe";
		#endregion

		#region Public methods
		///<summary> 
		///Return how many bytes are available on the requested disk. 0 means OK on NT if freeBytesAvailableToCaller is not null 
		///you will have the information there. 
		///</summary> 
		/// <param name="dirPath">absolute path name</param>
		/// <param name="freeBytesAvailableToCaller"></param>
		/// <param name="totalNumberOfBytes"></param>
		/// <param name="totalNumberOfFreeBytes"></param>
		/// <returns></returns>
        public static int GetDiskFreeSpace(string dirPath, 
			long[] freeBytesAvailableToCaller , 
			long[] totalNumberOfBytes,
			long[] totalNumberOfFreeBytes) 
		{
			// Returns the native result, which is nonzero on success. Each array receives its
			// value in element 0.
			return GetDiskFreeSpaceEx(dirPath, 
				freeBytesAvailableToCaller, 
				totalNumberOfBytes, 
				totalNumberOfFreeBytes);
		}

		/// <summary>
		/// get relative path from a root directory
		/// e.g  it will return "..\result\output.txt" for
		/// absoluteRoot = "D:\work\data\1"
		/// absolutePath = "D:\work\result\output.txt"
		/// if absoluteRoot and absolutePath doesn't have common path, 
		/// the method will return the absolute path
		/// D:\work\result\output.txt
		/// </summary>
		/// <param name="absoluteRoot"></param>
		/// <param name="absolutePath"></param>
		/// <returns></returns>
		public static string GetRelativePath(string absoluteRoot, string absolutePath)
		{
			// A target that is already relative is returned as it is, before the root is checked.
			if (!Path.IsPathRooted(absolutePath))
				return absolutePath;

			if (!Path.IsPathRooted(absoluteRoot))
				throw new VallaraException("The root must be an absolute path, root = \"" + absoluteRoot + "\"");

			//the relative path
			string relative = "";

			DirectoryInfo p = new DirectoryInfo(absolutePath);
			DirectoryInfo r = new DirectoryInfo(absoluteRoot);
			string root = p.FullName;

			if (!Path.IsPathRooted(r.FullName))
				throw new VallaraException("The root must be an absolute path, root = \"" + r.FullName + "\"");

			// Paths on different drives or shares have no relative form, so the full target path
			// is returned. Comparing the path roots first also means the upward walk always
			// reaches a prefix before it runs out of parents.
			if (!Path.GetPathRoot(root).Equals(Path.GetPathRoot(r.FullName), StringComparison.InvariantCultureIgnoreCase))
				return root;

			string path = "";						 
			while (true)
			{
				// Each pass climbs the root one level and adds one "..\" until the root is a
				// prefix of the target. Example: root "D:\work\data\1" and target
				// "D:\work\result\output.txt" take two passes and give "..\..\result\output.txt".
				// The match is a prefix test that ignores case and must end on a folder boundary.
				if (root.StartsWith(r.FullName, StringComparison.InvariantCultureIgnoreCase)
					&& (root.Length == r.FullName.Length
						|| r.FullName.EndsWith(Path.DirectorySeparatorChar + "")
						|| root[r.FullName.Length] == Path.DirectorySeparatorChar))
				{
					relative = p.FullName.Remove(0, r.FullName.Length);
					// When the walk has added "..\" segments and the remainder still starts with a
					// separator, one separator is dropped so the two parts join with a single
					// backslash.
					if (relative.StartsWith(Path.DirectorySeparatorChar +"") && path.EndsWith(Path.DirectorySeparatorChar +""))
					relative = relative.Remove(0, 1);
					relative = path + relative;
					break;
				}
				path += ".." + Path.DirectorySeparatorChar;
				r = r.Parent;
			}

			// When the target lies inside the root, the remainder starts with the separator that
			// followed the root, and it is removed here. Example: root "D:\work" and target
			// "D:\work\a.txt" give "a.txt".
			if (relative.StartsWith(Path.DirectorySeparatorChar +""))
				relative = relative.Remove(0, 1);
			return relative;
		}

		/// <summary>
		/// get absolute path from a root directory
		/// e.g  it will return "D:\work\result.txt" for
		/// absoluteRoot = "D:\work\data\1"
		/// relativePath = "..\..\result.txt"
		/// but as usual first argument has priority over second, 
		/// i.e. GetAbsoulutePath(relative, absolute) != 
		/// GetAbsoulutePath(absolute, relative)
		/// </summary>
		/// <param name="absoluteRoot"></param>
		/// <param name="relativePath"></param>
		/// <returns></returns>
		public static string GetAbsolutePath(string absoluteRoot, string relativePath)
		{
			// The root is checked even when relativePath is already absolute and would be returned
			// unchanged.
			if (!Path.IsPathRooted(absoluteRoot))
				throw new VallaraException("The root must be an absolute path, root = \"" + absoluteRoot + "\"");

			if (relativePath == null)
				return absoluteRoot;
			// An absolute second argument wins over the root.
			if (Path.IsPathRooted(relativePath))
				return relativePath;

			return new FileInfo(Path.Combine(absoluteRoot, relativePath)).FullName;
		}

		/// <summary>
		/// Copy file from file to file
		/// </summary>
		/// <param name="srcName"></param>
		/// <param name="dstName"></param>
		/// <param name="overwrite"></param>
		public static void Copy(string srcName,string dstName,bool overwrite)
		{
			File.Copy(srcName,dstName,overwrite);
		}

		public static void Move(string srcName,string dstName)
		{
			File.Copy(srcName,dstName,true);
			File.Delete(srcName);
		}

		public static bool DirectoryContainsFile(DirectoryInfo dir, string patternExtension)
		{
			return _dirContains(dir, patternExtension);
		}
		
		static private bool _dirContains(DirectoryInfo dir, string patternExtension)
		{
			// Subfolders are searched depth-first before the files of this folder. The first match
			// ends the search.
			foreach(DirectoryInfo d in dir.GetDirectories())
			{
				if (_dirContains(d, patternExtension))
					return true;
			}
			foreach(FileInfo fInfo in dir.GetFiles())
			{
				if 
					(
					string.IsNullOrEmpty(patternExtension) 
					|| fInfo.Name.EndsWith(patternExtension)
					)
					return true;
			}
			return false;
		}

		public static void AddHeader(string srcName,string dstName,string header)
		{
			string text = LoadText(srcName);
			// The header is added only once, so repeated calls on the same file do not stack
			// copies of it.
			if (!text.StartsWith(header))
				text = header + "\r\n" + text;
			SaveText(dstName, text);
		}

		public static string GetPath(string fileName)
		{
			FileInfo info = new FileInfo(fileName);
			// Returns null rather than throwing when the file does not exist.
			return info.Exists ? info.FullName : null;
		}

		/// <summary>
		/// Turns forward slashes into backslashes and ensures a trailing backslash. An empty string
		/// stays empty.
		/// </summary>
		public static string MakeDirName(string s)
		{
			s = s.Replace('/', '\\');
			if (s.Length > 0 && ! s.EndsWith("\\"))
				s += "\\";
			return s;
		}

		public static bool IsReadOnly(FileSystemInfo sysInfo)
		{
			return ((sysInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
		}

		public static void SaveText(string fileName, string text)
		{

			SaveText(fileName, text, System.Text.Encoding.UTF8);
		}

		public static string SaveText(string path, string fileName, string text, Encoding encoding)
		{
			string name = Path.Combine(path, fileName);
			using (TextWriter writer = new StreamWriter(name, false, encoding))
			{
				writer.Write(text);
			}
			return name;
		}

		public static void SaveText(string fileName, string text, Encoding encoding)
		{
			using (TextWriter writer = new StreamWriter(fileName, false, encoding))
			{
				writer.Write(text);
			}
		}

		public static string LoadText(string fileName)
		{
			return LoadText(fileName, System.Text.Encoding.UTF8);
		}

		public static string LoadText(string fileName, Encoding encoding)
		{
			using (TextReader reader = new StreamReader(fileName, encoding))
			{
				return reader.ReadToEnd();
			}
		}

		public static void SaveXmlDocument(string fileName, XmlDocument doc)
		{
			SaveXmlDocument(fileName, doc, 1);
		}

		public static void SaveXmlDocument(string fileName, XmlDocument doc, int indent)
		{
			SaveXmlDocument(fileName, doc, indent, System.Text.Encoding.UTF8);
			try
			{
				using(var writer = File.CreateText(fileName))
				using(var xmlWriter = new XmlTextWriter(writer))
				{
					xmlWriter.Formatting = Formatting.Indented;
					xmlWriter.Indentation = indent;
					doc.Save(xmlWriter);
				}
			}
			catch (Exception x)
			{
				// Any failure is wrapped with the file name, so callers only need to catch
				// VallaraException.
				throw new VallaraException(x, "Cannot save " + fileName);
			}
		}

		public static void SaveXmlDocument(string fileName, XmlDocument doc, Encoding typeEncoding)
		{
			SaveXmlDocument(fileName, doc, 1, typeEncoding);
		}

		public static void SaveXmlDocument(string fileName, XmlDocument doc, int indent, Encoding typeEncoding)
		{
			try
			{
				// File.Create truncates any existing file. The XML declaration follows the
				// encoding passed to the writer.
				using (var writer = File.Create(fileName))
				using (var xmlWriter = new XmlTextWriter(writer, typeEncoding))
				{
					xmlWriter.Formatting = Formatting.Indented;
					xmlWriter.Indentation = indent;
					doc.Save(xmlWriter);
				}
			}
			catch (Exception x)
			{
				throw new VallaraException(x, "Cannot save " + fileName);
			}
		}

		public static XmlDocument LoadXmlDocument(string fileName)
		{
			return LoadXmlDocument(fileName, null);
		}

		/// <summary>
		/// Use NameTable to speed up the load.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="table"></param>
		/// <returns></returns>
		public static XmlDocument LoadXmlDocument(string fileName, XmlNameTable table)
		{
			try
			{
				XmlDocument doc = null;
				// A shared name table reuses atomized names across documents loaded with the same
				// table.
				if (table != null)
				{
					doc = new XmlDocument(table);
				}
				else
				{
					doc = new XmlDocument();
				}
				using (XmlTextReader reader = new XmlTextReader(fileName))
				{
					reader.Namespaces = true;
					// A null resolver keeps the reader from fetching external DTDs or entities
					// while loading.
					reader.XmlResolver = null;
					doc.Load(reader);
					reader.Close();
				}
				return doc;
				}
			catch (Exception x)
			{
				// Parse and I/O errors are both wrapped with the file name.
				throw new VallaraException(x, "Cannot load " + fileName);
			}
		}

		public static void SaveStream(string fileName, System.IO.Stream inputStream, bool append)
		{
			// Append mode adds to the end of an existing file; otherwise the file is created or
			// truncated. The input stream is read from its current position to its end and is left
			// open.
			using (System.IO.Stream outputStream = new FileStream(fileName, append ? FileMode.Append : FileMode.Create))
			{
				// Transfer bytes from the input file to the archive
				byte[] buffer = new byte[32000];
				int size;
				while ((size = inputStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					outputStream.Write(buffer, 0, size);
				}
			}
		}

		/// <summary>
		/// Read file content
		/// </summary>
		/// <param name="fileName">Path to read</param>
		/// <param name="share">FileShare mode allowed (can provide '|' combined lags)</param>
		/// <returns>Content of read file</returns>
		public static byte[] LoadBinary(string fileName, FileShare share)
		{
			// The share flags control what other openers may do while this read holds the file.
			// The overload below passes None.
			using (FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, share))
			{
				// The file length is cast to int, so the whole file must fit in one array.
				byte[] buffer = new byte[(int)fs.Length];
				fs.Read(buffer, 0, buffer.Length);
				return buffer;
			}
		}

		/// <summary>
		/// Read file content, for no file sharing
		/// </summary>
		/// <param name="fileName">Path to read</param>
		/// <returns>Content of read file</returns>
		public static byte[] LoadBinary(string fileName)
		{
			return LoadBinary(fileName, FileShare.None);
		}

		/// <summary>
		/// Write binary data to file. It does not open file as shared, so it throws exception, if tryiong to open same
		/// file for writing while it is opened already
		/// </summary>
		/// <param name="fileName">Path to write</param>
		/// <param name="bytes">Data to write to the file</param>
		public static void SaveBinary(string fileName, byte[] bytes)
		{
			using (FileStream fs = File.Create(fileName))
			{
				fs.Write(bytes, 0, bytes.Length);
			}
		}

		/// <summary>
		/// The magic number is the first eight bytes of every encrypted file. The loader rejects
		/// any file whose first eight bytes differ.
		/// </summary>
		const long EncryptedMagic = 0xEC007ABC;

		/// <summary>
		/// Read file content (fully read, expecting it is already decoded from UTF8), located in given file.
		/// </summary>
		/// <param name="fileName">File to load</param>
		/// <param name="key">Secure key to use to decode the file content</param>
		/// <returns>xml document from file decrypted with given key</returns>
		public static byte[] LoadEncryptedBinary(string fileName, string key)
		{
			using (BinaryReader input = new BinaryReader(File.OpenRead(fileName)))
			{
				long magic = input.ReadInt64();

				if (magic != EncryptedMagic)
					throw new VallaraException("bad file format: magic number mismatch");

				int seedLength = input.ReadInt32();
				byte[] seed = input.ReadBytes(seedLength);

				int payloadLength = input.ReadInt32();
				byte[] payload = input.ReadBytes(payloadLength);

				VallaraRijndael encryptor = new VallaraRijndael(seed, key);
				byte[] bytes = encryptor.Decrypt(payload);

				return bytes;
			}
		}

		/// <summary>
		/// Write xml document content to given file. Sets expected encoding UTF-8, saves in text format, using
		/// ModifiedBase64 for characted conversion. Used if migrating non-binary files to binary format
		/// </summary>
		/// <param name="fileName">Target file name</param>
		/// <param name="key">Secure key to use to encode the file content</param>
		/// <param name="bytes">Text to save to the file</param>
		public static void SaveEncryptedBinary(string fileName, byte[] bytes, string key)
		{
			// A null seed lets the encryptor create its own seed. That seed is stored in the file
			// so that the loader can rebuild the same encryptor from the seed and the key.
			VallaraRijndael encryptor = new VallaraRijndael(null, key);

			byte[] seed = encryptor.Seed;
			byte[] payload = encryptor.Encrypt(bytes);

			// The write order mirrors the read order in LoadEncryptedBinary. Changing either
			// method alone makes existing files unreadable.
			using (BinaryWriter output = new BinaryWriter(File.Create(fileName)))
			{
				output.Write(EncryptedMagic);

				output.Write(seed.Length);
				output.Write(seed);

				output.Write(payload.Length);
				output.Write(payload);
			}
		}
		/// <summary>
		/// Read file content (fully read, expecting it is already decoded from UTF8), located in given file.
		/// </summary>
		/// <param name="fileName">File to load</param>
		/// <returns>xml document from file decrypted with given key</returns>
		public static byte[] LoadEncryptedBinary(string fileName)
		{
			return LoadEncryptedBinary(fileName, null);
		}

		/// <summary>
		/// Write xml document content to given file. Sets expected encoding UTF-8, saves in text format, using
		/// ModifiedBase64 for characted conversion. Used if migrating non-binary files to binary format
		/// </summary>
		/// <param name="fileName">Target file name</param>
		/// <param name="bytes">Text to save to the file</param>
		public static void SaveEncryptedBinary(string fileName, byte[] bytes)
		{
			SaveEncryptedBinary(fileName, bytes, null);
		}

		/// <summary>
		/// Read text.
		/// </summary>
		/// <param name="fileName">File to load</param>
		/// <param name="key">Secure key to use to decrypt the file content</param>
		/// <returns>text from file encrypted with key above</returns>
		public static string LoadEncryptedText(string fileName, string key)
		{
			// The text is unzipped after decryption because SaveEncryptedText zips it before
			// encryption. Both methods use UTF-8.
			byte[] bytes = VallaraIO.UnzipBytes(LoadEncryptedBinary(fileName, key));
			return System.Text.Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Write given text content to given file. Sets expected encoding UTF-8, saves in text format, using
		/// ModifiedBase64 for characted conversion
		/// </summary>
		/// <param name="fileName">Target file name</param>
		/// <param name="text">Text to save to the file</param>
		/// <param name="key">Secure key to use to encrypt the file content</param>
		public static void SaveEncryptedText(string fileName, string text, string key)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
			byte[] zipbytes = VallaraIO.ZipBytes (bytes);
			SaveEncryptedBinary(fileName, zipbytes, key);
		}
				/// <summary>
		/// Read text.
		/// </summary>
		/// <param name="fileName">File to load</param>
		/// <returns>text from file encrypted with key above</returns>
		public static string LoadEncryptedText(string fileName)
		{
			return LoadEncryptedText(fileName, null);
		}

		/// <summary>
		/// Write given text content to given file. Sets expected encoding UTF-8, saves in text format, using
		/// ModifiedBase64 for characted conversion
		/// </summary>
		/// <param name="fileName">Target file name</param>
		/// <param name="text">Text to save to the file</param>
		public static void SaveEncryptedText(string fileName, string text)
		{
			SaveEncryptedText(fileName, text, null);
		}

		/// <summary>
		/// Read file content (fully read, expecting it is already decoded from UTF8), located in given file.
		/// </summary>
		/// <param name="fileName">File to load</param>
		/// <param name="key">Secure key to use to decrypt the file content</param>
		/// <returns>xml document from file decrypted with given key</returns>
		public static XmlDocument LoadEncryptedXml(string fileName, string key)
		{
			return VallaraXml.ParseXml(LoadEncryptedText(fileName, key));
		}

		/// <summary>
		/// Write xml document content to given file. Sets expected encoding UTF-8, saves in text format, using
		/// ModifiedBase64 for characted conversion. Used if migrating non-binary files to binary format
		/// </summary>
		/// <param name="fileName">Target file name</param>
		/// <param name="doc">Xml document to save to file</param>
		/// <param name="key">Private key</param>
		public static void SaveEncryptedXml(string fileName, XmlDocument doc, string key)
		{
			SaveEncryptedText(fileName, doc.OuterXml, key);
		}
		/// <summary>
		/// Read file content (fully read, expecting it is already decoded from UTF8), located in given file.
		/// </summary>
		/// <param name="fileName">File to load</param>
		/// <returns>xml document from file decrypted with given key</returns>
		public static XmlDocument LoadEncryptedXml(string fileName)
		{
			return LoadEncryptedXml(fileName, null);
		}

		/// <summary>
		/// Write xml document content to given file. Sets expected encoding UTF-8, saves in text format, using
		/// ModifiedBase64 for characted conversion. Used if migrating non-binary files to binary format
		/// </summary>
		/// <param name="fileName">Target file name</param>
		/// <param name="doc">Xml document to save to file</param>
		public static void SaveEncryptedXml(string fileName, XmlDocument doc)
		{
			SaveEncryptedXml(fileName, doc, null);
		}

		/// <summary>
		/// Calculates crc for a given stream
		/// </summary>
		/// <param name="inStream">Stream for crc calculation</param>
		/// <returns>Stream crc value</returns>
		public static int GetCrc(Stream inStream)
		{
			byte[] data = new byte[32000];
			int size;
			VallaraCrc32 crc = new VallaraCrc32();
			// Reads to the end of the stream from its current position, so the caller decides
			// where hashing starts.
			while ((size = inStream.Read(data, 0, data.Length)) > 0)
			{
				crc.Update(data, 0, size);
			}
			// The unsigned CRC value is cast to int, so values of 0x80000000 and above come back
			// negative.
			return (int)crc.Value;
		}
		
		/// <summary>
		/// Calculates crc for a given file
		/// </summary>
		/// <param name="filePath">File path for crc calculation</param>
		/// <returns>File crc value</returns>
		public static int GetCrc(string filePath)
		{
			// A missing file yields 0 rather than an exception. Callers cannot tell this apart
			// from a file whose checksum is 0.
			if (! File.Exists (filePath))
				return 0;
			using (FileStream fs = File.OpenRead (filePath))
			{
				return GetCrc (fs);
			}
		}
		
		/// <summary>
		/// Calculates crc for a part of the file specified
		/// </summary>
		/// <param name="filePath">File path for crc calculation</param>
		/// <param name="endOffset">Number of bytes to include into crc calculation from the file start</param>
		/// <returns>File crc value</returns>
		public static int GetCrc(string filePath, long endOffset)
		{
			if (! File.Exists (filePath))
				return 0;
			using (FileStream fs = File.OpenRead (filePath))
			{
				VallaraCrc32 crc = new VallaraCrc32 ();
				int reminder = 0;

				// Work on full data blocks if necessary
				byte[] data = new byte[32000];
				int size = data.Length;
				// Whole 32000-byte blocks come first, then the remainder. Example: an endOffset of
				// 70000 gives two full blocks and 6000 remaining bytes.
				for (int i = 0; i < endOffset/size; i++)
				{
					fs.Read (data, 0, data.Length);
					crc.Update (data, 0, size);
				}

				// Work on rest data of file if necessary
				reminder = (int) (endOffset - (endOffset/size) * size);
				if (reminder > 0)
				{
					fs.Read(data, 0, data.Length);
					crc.Update(data, 0, reminder);
				}
				return (int)crc.Value;
			}
		}
		
		/// <summary>
		/// is this folder a link ?
		/// </summary>
		/// <param name="localPath">pat hof the folder</param>
		/// <returns>true / false</returns>
		public static bool IsLink(string localPath)
		{
            // Reports false for files and for missing paths. Only directories carrying the
            // reparse-point attribute count as links.
            if (!Directory.Exists(localPath)) 
                return false;

			var attributes = File.GetAttributes(localPath);

			return ((attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint);
		}
		#endregion
		private static Random _random = new Random();
		/// <summary>
		/// Kill all the windows process that hold a handle to a file or a directory (don't use it on IPC pipe )
		/// </summary>
		/// <param name="handlePath">the file or the directory.</param>
		/// <returns>the number of handle killed</returns>
		public static int KillHandle(string handlePath)
		{
			Valdera.Kernel.Collections.VallaraArrayList killHandleList = new VallaraArrayList();
			Process p = new Process();
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.FileName = HANDLE_EXE_PATH;
			p.StartInfo.CreateNoWindow = true;
			p.Start();

			VallaraLog.Debug("=============================================================");
			VallaraLog.Debug("Request for : " + handlePath);
			VallaraLog.Debug("=============================================================");
			StreamReader sr = p.StandardOutput;
			string line = "";
			string pId = "";
			int nbHandle = 0;
			while ((line = sr.ReadLine()) != null)
			{
				VallaraLog.Debug("line from handle:" + line);
				// Lines holding "pid:" name the process that owns the handle lines below them. The
				// process id is read from five characters past the start of "pid:" up to the next
				// space, and it is kept in pId for the lines that follow.
				int pIdIndex = line.IndexOf("pid:");
				if (pIdIndex > 0)
				{
					int nextSpace = line.IndexOf(" ", pIdIndex + 5);
					pId = line.Substring(pIdIndex + 5, nextSpace - pIdIndex - 5);
				}
				else if (line.IndexOf(handlePath, StringComparison.InvariantCultureIgnoreCase) > 0)
				{
					// the hexadecidecimal value is between the first char and the first ':' char
					int firstvirgule = line.IndexOf(":");
					string handle = line.Substring(1, firstvirgule - 1);
					killHandleList.Add(new string[] {pId, handle});
					VallaraLog.Debug("find process, add handle to kill:  handle:" + handle + "  pid:" + pId);
					nbHandle++;
				}
			}

			// When there are no matches, the path is only logged and no second process is started.
			if (nbHandle == 0)
			{
				VallaraLog.Debug("warning : can't find handle for :" + handlePath);
			}
			else
			{
				for (int i = 0; i < killHandleList.Count; i++)
				{
					string[] _2Strings = (string[]) killHandleList[i];
					string pid = _2Strings[0];
					string handle = _2Strings[1];
					VallaraFile.KillHandle(pid, handle);
				}
			}

			return nbHandle;
		}

		/// <summary>
		/// Kill a specified handle for a specified process. 
		/// </summary>
		/// <param name="pid">The process id.</param>
		/// <param name="handle">The handle to close</param>
		public static void KillHandle(string pid, string handle)
		{
			VallaraLog.Debug("Try to kill:  handle:" + handle + "  pid:" + pid);
			// Only a decimal pid and a hexadecimal handle are accepted. This keeps anything else
			// from reaching the command line built below, and an invalid pair is logged and
			// skipped without starting a process.
			if (!IsHandleArgument(pid, false) || !IsHandleArgument(handle, true))
			{
				VallaraLog.Debug("invalid handle or pid:  handle:" + handle + "  pid:" + pid);
				return;
			}
			Process p = new Process();
			p.StartInfo.FileName = HANDLE_EXE_PATH;
			// "-c" names the handle to close, "-p" names the owning process, and "-y" answers the
			// confirmation prompt. A process started without a window cannot answer that prompt
			// itself.
			p.StartInfo.Arguments = "-c " + handle.Trim() + " -y -p " + pid.Trim();
			p.StartInfo.CreateNoWindow = true;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.UseShellExecute = false;

			p.Start();
			StreamReader a = p.StandardOutput;
			string line = "";
			while ((line = a.ReadLine()) != null)
				VallaraLog.Debug("result:" + line);
		}

		/// <summary>
		/// The value passes only if it is non-empty after trimming and every character is a digit.
		/// When hexadecimal is true, 0-9 and a-f or A-F are allowed; otherwise only decimal digits.
		/// Null and blank input return false.
		/// </summary>
		static bool IsHandleArgument(string value, bool hexadecimal)
		{
			if (value == null)
				return false;
			string trimmed = value.Trim();
			if (trimmed.Length == 0)
				return false;
			foreach (char ch in trimmed)
			{
				if (hexadecimal ? !Uri.IsHexDigit(ch) : !char.IsDigit(ch))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Leaves a request file holding the path in the configured request folder. A random number
		/// in the file name keeps requests for the same path from overwriting each other.
		/// </summary>
		public static void KillHandleRequest(string handlePath)
		{
			// The configured path is joined to the name by plain concatenation, so it has to end
			// with a separator.
			string pidFile = PrinoraIOConfigContainer.KillHandleRequestPath + "req_" + _random.Next() + ".txt";
			using(StreamWriter writer = new StreamWriter(pidFile, false))
			{
				writer.Write(handlePath);
			}
		}

		#region Compression / Decompression

		/// <summary>
		/// this will compress the given file and remove / keep the original file depending on the value of the second parameter
		/// </summary>
		/// <param name="file">the FileInfo object of the file to compress</param>
		/// <param name="removeOriginal">if its true the original file will be removed and only the compressed will remain</param>
		/// <returns>the FileInfo object of the compressed file</returns>
		public static FileInfo Compress(FileInfo file, bool removeOriginal )
		{
			FileInfo compressed = new FileInfo(CompressFileName(file.FullName));

			// Do not recompress file, if the compressed copy is up to date
			if (compressed.LastWriteTimeUtc >= file.LastWriteTimeUtc)
				return compressed;

			using (Stream inputStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
			{
				// The file stream is passed with leaveOpen false, so closing the deflate stream
				// flushes the final compressed block and also closes the file.
				using (Stream outputStream = new DeflateStream(new FileStream(compressed.FullName, FileMode.Create, FileAccess.ReadWrite),CompressionMode.Compress,false))
				{
					// Transfer bytes from the input file to the archive
					int buffersize = PrinoraIOConfigContainer.CompressBufferSize * 1024;
					int size = 0;
					byte[] buffer = new byte[buffersize];
					while ((size = inputStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						outputStream.Write(buffer, 0, size);
					}

					outputStream.Close();
				}
				inputStream.Close();
			}
			// The original is deleted only after both streams are closed, so the compressed file
			// is complete when the source goes away.
			if (removeOriginal)
				file.Delete();
			
			return compressed;

		}
		/// <summary>
		/// this will decompress, using Deflate algorithm, the given file and remove / keep the compressed file depending on the value of the second parameter
		/// </summary>
		/// <param name="cFile">the FileInfo object of the compressed file</param>
		/// <param name="removeOriginal">if its true the compressed file will be removed and only the original will remain</param>
		public static FileInfo Decompress(FileInfo cFile, bool removeOriginal)
		{
			FileInfo file = new FileInfo(UnCompressFileName(cFile.FullName));

			using (Stream inputStream = new DeflateStream(new FileStream(cFile.FullName, FileMode.Open, FileAccess.Read),CompressionMode.Decompress,false))
			{
				using (Stream outputStream = new FileStream(file.FullName, FileMode.Create, FileAccess.ReadWrite))
				{
					// Transfer bytes from the archive to the output file
					int buffersize = PrinoraIOConfigContainer.CompressBufferSize * 1024;
					int size = 0;
					byte[] buffer = new byte[buffersize];
					while ((size = inputStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						outputStream.Write(buffer, 0, size);
					}

					outputStream.Close();
				}
				inputStream.Close();
			}
			// The compressed file is deleted only after the output stream is closed.
			if (removeOriginal)
				cFile.Delete();
				
			return file;
		}

		/// <summary>
		/// Appends ".z" to the name. Example: "log.txt" becomes "log.txt.z".
		/// </summary>
		public static string CompressFileName (string fileName)
		{
			return fileName + ".z";
		}
		/// <summary>
		/// Cuts the name at the last ".z". Example: "log.txt.z" becomes "log.txt". A name without
		/// ".z", or one that starts with it, is returned unchanged.
		/// </summary>
		public static string UnCompressFileName(string fileName)
		{
			int index = fileName.LastIndexOf (".z");
			if (index > 0)
				return fileName.Substring(0, index);
			return fileName;
		}
		#endregion
	}
}
