/*
 * Recursive directory utilities built on System.IO: clearing read-only flags, copying or moving a
 * tree with optional tolerance for per-file failures, creating a subfolder on demand, and
 * mirroring one tree onto another. Mirroring walks both trees in parallel and copies files that
 * are missing or whose last write time differs. It can also delete destination entries absent from
 * the source, and it counts its work in one DirectoryMirroringStat passed through the whole
 * recursion.
 */
using System;
using System.IO;
using System.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.IO
{
	public static class VallaraDirectory
	{
		/// <summary>
		/// Clears the read-only flag on every file below the directory, subdirectories first; the
		/// directories' own attributes are left unchanged.
		/// </summary>
		public static void ChangeFileAttributes(DirectoryInfo directory)
		{
			// recusivité dépend des sous-repertoires et des fichiers
			DirectoryInfo[] subDirs = directory.GetDirectories();
			for(int i=0; i< subDirs.Length; i++)
			{
				DirectoryInfo dir = subDirs[i];
				ChangeFileAttributes(dir);
			}
			
			// on applique les changement aux fichiers
			FileInfo[] files = directory.GetFiles();
			for(int i=0; i< files.Length; i++)
			{
				FileInfo file = files[i];
				file.IsReadOnly = false;
			}
		}

		/// <summary>
		/// Copies then deletes the source tree. With tolerance, failed file copies are only logged,
		/// and the source is then kept and false returned, so no file is lost; a failed delete
		/// also returns false instead of throwing.
		/// </summary>
		public static bool Move(string srcName, string dstName, bool toleranceToFailures)
		{
			bool moveSucceed = true;
			
			if (!Copy(srcName, dstName, toleranceToFailures)) return false;
			
			if (toleranceToFailures)
			{
				try
				{
					Directory.Delete(srcName, true);
				}
				catch(Exception delete)
				{
					moveSucceed = false;
					VallaraLog.Info("Delete " + srcName, "Warning : Unable to delete " + srcName + " (" + delete.Message + ")");
				}
			}
			else
			{
				// Without tolerance, a failed delete propagates to the caller after the copy has
				// already been made.
				Directory.Delete(srcName, true);
			}
			return moveSucceed;
		}

		public static bool Move(string srcName, string dstName)
		{
			return Move(srcName, dstName, false);
		}

		/// <summary>
		/// This overload discards the result, since without tolerance any failure throws instead.
		/// </summary>
		public static void Copy(string srcName, string dstName)
		{
			Copy(srcName, dstName, false);
		}
		
		public static bool Copy(string srcName, string dstName, bool toleranceToFailures)
		{
			DirectoryInfo srcDir = new DirectoryInfo (srcName);
			DirectoryInfo dstDir = new DirectoryInfo (dstName);
			return Copy (srcDir, dstDir, toleranceToFailures);
		}
		
		public static void Copy (DirectoryInfo srcDir, DirectoryInfo dstDir)
		{
			Copy (srcDir, dstDir, false);
		}
		
		public static bool Copy (DirectoryInfo srcDir, DirectoryInfo dstDir, bool toleranceToFailures)
		{
			bool copied = true;
			// Create leaves an existing directory in place, so copying into an existing tree
			// merges into it.
			dstDir.Create();
			
			DirectoryInfo[] subDirectories = srcDir.GetDirectories();
			for (int i = 0; i < subDirectories.Length; i++)
			{
				DirectoryInfo subDirectory = subDirectories[i];
				DirectoryInfo dstSubDir = dstDir.CreateSubdirectory(subDirectory.Name);
				// &= keeps one failure anywhere in the tree sticky, while the remaining
				// subdirectories and files are still copied.
				copied &= Copy (subDirectory, dstSubDir, toleranceToFailures);
			}

			FileInfo[] files = srcDir.GetFiles();
			for (int i = 0; i < files.Length; i++)
			{
				FileInfo file = files[i];
				string srcPath = Path.Combine(srcDir.FullName, file.Name);
				string dstPath = Path.Combine(dstDir.FullName, file.Name);
				
				try
				{
					VallaraFile.Copy(srcPath, dstPath, true);
				}
				catch(Exception problem)
				{
					if (toleranceToFailures)
					{
						VallaraLog.Info("Copy " + file.Name, "Error while copying '" + srcPath + "' to '" + dstPath + "' : " + problem.Message);
						copied = false;
					}
					else
					{
						// Without tolerance, the first failed file aborts the whole copy and
						// leaves the files copied so far in the destination.
						throw problem;
					}
				}
			}
			return copied;
		}

		public static string ConbineFolder(string path, string extension)
		{
			string thePath = Path.Combine (path, extension);
			// The combined folder is created when missing, and its path is returned either way.
			if (!Directory.Exists(thePath)) Directory.CreateDirectory (thePath);
			return thePath;
		}

		/// <summary>
		/// Counters filled only by _mirror's recursion and handed back by Mirror.
		/// </summary>
		public class DirectoryMirroringStat
		{
			private int _directoriesProcessed = 0;
			private int _directoriesDeleted = 0;
			private int _filesProcessed = 0;
			private int _filesCopied = 0;
			private int _filesDeleted = 0;

			public int DirectoriesProcessed { get { return _directoriesProcessed; } }
			public int DirectoriesDeleted { get { return _directoriesDeleted; } }
			public int FilesProcessed { get { return _filesProcessed; } }
			public int FilesCopied { get { return _filesCopied; } }
			public int FilesDeleted { get { return _filesDeleted; } }

			internal void IncrementDirectoriesProcessed()
			{
				_directoriesProcessed++;
			}

			internal void IncrementDirectoriesDeleted()
			{
				_directoriesDeleted++;
			}

			internal void IncrementFilesProcessed()
			{
				_filesProcessed++;
			}

			internal void IncrementFilesCopied()
			{
				_filesCopied++;
			}

			internal void IncrementFilesDeleted()
			{
				_filesDeleted++;
			}
		}

		private static void _mirror(DirectoryInfo srcDir, DirectoryInfo dstDir, DirectoryMirroringStat stat, bool deleteMissing, int depth, VallaraProgressMonitor progessMonitor)
		{
			// A missing source directory is skipped silently, with no counters changed.
			if (!srcDir.Exists)
				return;
			stat.IncrementDirectoriesProcessed();

			DirectoryInfo[] srcDirs	= srcDir.GetDirectories();
			// Destination subdirectories are listed before the recursion below creates missing
			// ones, so the deletion pass only sees those that existed beforehand.
			DirectoryInfo[] dstDirs	= dstDir.GetDirectories();

			Hashtable processedDirNames = new Hashtable();
			for (int i=0; i<srcDirs.Length; i++)
			{
				DirectoryInfo childSrcDir = srcDirs[i];
				if (progessMonitor != null) progessMonitor.DoFileOperation ("scan dir : " + childSrcDir.Name);
				processedDirNames[childSrcDir.Name] = childSrcDir;
				// CreateSubdirectory also works when the directory already exists, so the
				// recursion handles new and existing targets alike.
				_mirror(childSrcDir, dstDir.CreateSubdirectory(childSrcDir.Name), stat, deleteMissing, depth+1, progessMonitor);
			}

			for (int i=0; i<dstDirs.Length; i++)
			{
				DirectoryInfo childDstDir = dstDirs[i];
				// An entry whose name differs from the source only in case is kept with deleteMissing
				// where the file system ignores case, since the source then holds it under that name.
				if ((processedDirNames[childDstDir.Name] == null) && !Directory.Exists(srcDir.FullName+"\\"+childDstDir.Name) && deleteMissing)
				{
					stat.IncrementDirectoriesDeleted();
					childDstDir.Delete (true);
				}
			}

			FileInfo[] srcFiles = srcDir.GetFiles();
			FileInfo[] dstFiles = dstDir.GetFiles();
			Hashtable processedFileNames = new Hashtable();
			for (int i=0; i<srcFiles.Length; i++)
			{
				FileInfo srcFile = srcFiles[i];
				stat.IncrementFilesProcessed();
				processedFileNames[srcFile.Name] = srcFile;
				FileInfo dstFile = new FileInfo (dstDir.FullName+"\\"+srcFile.Name);
				// A copy is triggered by a missing target or by any difference in UTC last write
				// time, older or newer; sizes and contents are not compared.
				if (!dstFile.Exists || (dstFile.LastWriteTimeUtc != srcFile.LastWriteTimeUtc))
				{
					stat.IncrementFilesCopied();
					srcFile.CopyTo (dstFile.FullName, true);
					if (progessMonitor != null) progessMonitor.DoFileOperation ("copy file : " + srcFile.Name);
				}
			}

			for (int i=0; i<dstFiles.Length; i++)
			{
				FileInfo dstFile = dstFiles[i];
				// Files follow the same deletion rule as directories, including the extra
				// existence check on the source path.
				if ((processedFileNames[dstFile.Name] == null) && !File.Exists(srcDir.FullName+"\\"+dstFile.Name) && deleteMissing)
				{
					stat.IncrementFilesDeleted();
					dstFile.Delete();
				}
			}
		}
		
		public static DirectoryMirroringStat Mirror (string srcPath, string dstPath, bool deleteMissing, VallaraProgressMonitor progessMonitor)
		{
			DirectoryInfo srcDir = new DirectoryInfo (srcPath);
			DirectoryInfo dstDir = new DirectoryInfo (dstPath);
			// Only the root is created here; _mirror creates every deeper level as it recurses.
			if (!dstDir.Exists)
				dstDir.Create();
			
			DirectoryMirroringStat stat = new DirectoryMirroringStat();
			_mirror (srcDir, dstDir, stat, deleteMissing, 0, progessMonitor);

			return	stat;
		}
	}
}
