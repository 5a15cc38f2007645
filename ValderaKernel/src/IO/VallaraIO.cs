using System;
using System.IO;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Util;

using ICSharpCode.SharpZipLib.Zip;

namespace Valdera.Kernel.IO
{
  /** Utilities to manipulate "Valdera" data, such as VallaraTable's, VallaraDom trees, etc. */
  public static class VallaraIO
  {
    /** Create an output stream to write a zip file */
    public static ZipOutputStream NewZipOutputStream( string fileName )
    {
      try { return new ZipOutputStream( File.Create( fileName ) ); }
      catch ( Exception e ) { throw new VallaraException( e, "Cannot open output file: " + fileName ); }
    }

    /** Extract a zip file into the given directory */
    public static void ExtractZipFile( string filePath, string dstDirName )
    {
      dstDirName = VallaraFile.MakeDirName( dstDirName );
      try {
        ZipFile zf = new ZipFile( filePath );
        try {
          // Because total and pos start at 1, an empty archive reports 100 percent rather than
          // dividing by zero.
          long total = 1; // add one to make sure the case where there are no file do not result in a div by 0
          long pos = 1;
          // ze.Size is -1 when unknown, so Math.Abs adds 1 per such entry. Line 551 adds the
          // matching 1 to pos for files of unknown size.
          foreach ( ZipEntry ze in zf ) { total += Math.Abs(ze.Size); }
          foreach ( ZipEntry ze in zf )
          {
            Stream zipStream = zf.GetInputStream( ze );
            try {
              string entryName = ze.Name;
              if ( ze.IsDirectory ) {
                // Directory entry names end with a slash; dropping it leaves the bare path.
                entryName = entryName.Substring(0, entryName.Length - 1);
                  
                // seems that directories might come after files and we might have a new file in a newly created one!!!!!
                if ( !_isInsideDir( dstDirName, dstDirName + entryName ) )
                  throw new VallaraException( "Zip entry outside of destination directory: " + ze.Name );
                Directory.CreateDirectory(dstDirName + entryName);
                // nothing more to do for a directory
              } else {
                string fileName = dstDirName + entryName.Replace( '/', '\\' );
                if ( !_isInsideDir( dstDirName, fileName ) )
                  throw new VallaraException( "Zip entry outside of destination directory: " + ze.Name );
                string parentDir = Path.GetDirectoryName( fileName );
                if ( !string.IsNullOrEmpty( parentDir ) ) Directory.CreateDirectory( parentDir );
                // An existing read-only file would make File.Create fail, so its attributes are
                // reset before it is deleted.
                if ( File.Exists( fileName ) ) {
                  File.SetAttributes( fileName, FileAttributes.Normal );
                  File.Delete( fileName );
                }
                using ( FileStream fos = File.Create( fileName ) ) { // no counting necessary for zipped dirs
                  byte[] bytes = new byte[32768];
                  int len;
                  while ( (len=zipStream.Read( bytes, 0, bytes.Length )) > 0 ) {
                    fos.Write( bytes, 0, len );
                    if(ze.Size!=-1) // I am only counting real files, so if you have a dir as input, your progress bar will lack "pos" value
                      pos+= len;
                    RefreshProgressWatcher( 100 * (pos / (double)total), entryName );
                }
                }
              }
              if(!ze.IsDirectory&&ze.Size==-1){pos+=1;}//to make sure the progress bar is rights when getting empty files in the zip.
            }
            catch(Exception e1) 
            {
              throw new VallaraException(e1,"fail to decompress file : "+ze.Name);
            }
            finally {
              if ( zipStream != null )     zipStream.Dispose();
            }
          }
        } finally {
          zf.Close();
        }
      } catch ( Exception e ) {
        throw new VallaraException( e, "Cannot decompress file: " + filePath );
      }
    }

    /**
     * Create a "standard" zip file from a .ubicompressed one
     */
    public static void CreateUncompressedStreamFile( string srcName, string dstName )
    {
      ZipFile zf = new ZipFile( srcName );
      try {
        VallaraZipDiff.InputStream istream = new VallaraZipDiff.InputStream( zf );
        try {
          using ( FileStream fos = File.Create( dstName ) ) {
            byte[] bytes = new byte[32768];
            int len;
            while ( (len=istream.Read( bytes, 0, bytes.Length )) > 0 ) {
              fos.Write( bytes, 0, len );
            }
          }
        } finally {
          istream.Dispose();
        }
      } finally {
        zf.Close();
      }
    }
    
    /** Create a zip file */
    public static void CreateZipFile( string dirName, string dstName ) // dirname could be a file....
    {
      FastZip fz = new FastZip();
      fz.CreateZip( dstName, dirName, true, "" );
    }
    
    /** Create a zip file with only the given file inside */
    public static void CreateZipFile( string dirName, string fileName, string dstName )
    {
      VallaraCollection v = VallaraString.DefaultDomain.NewCollection();
      v.Add( fileName );
      CreateZipFile( dirName, v.Freeze(), dstName );
    }

    /** Create a zip file from 'dirName' containing the listed files */
    public static void CreateZipFile( string dirName, VallaraCollection files, string dstName )
    {
      try {
        using ( ZipOutputStream zos = NewZipOutputStream( dstName ) )
        {
          // The archive is written without Zip64 extensions.
          zos.UseZip64 = UseZip64.Off;
          byte[] buf = new byte[1024];
          int n;
          long total = 1; // handle the empty directory case
          long pos = 1;
          dirName = VallaraFile.MakeDirName( dirName );
          foreach ( object u in files ) {
            string fileName = (string)u;
            // Sizes are summed before writing, so the percentage grows steadily across all files.
            total += new FileInfo( dirName + fileName ).Length;
          }
          foreach ( object o in files ) {
            string fileName = (string)o;
            string entryName = fileName;
            if (string.IsNullOrEmpty(dirName))
              entryName = Path.GetFileName(fileName);

            using ( FileStream fis = File.OpenRead( dirName + fileName ) )
            {
              ZipEntry entry = new ZipEntry( entryName );
              // Entry names are not flagged as UTF-8.
              entry.IsUnicodeText = false;
              zos.PutNextEntry( entry );
              while ( (n = fis.Read( buf, 0, buf.Length )) > 0 ) {
                zos.Write( buf, 0, n );
                pos += n;
                RefreshProgressWatcher( 100*(pos / (double)total), fileName );
              }
              zos.CloseEntry();
            }
          }
        }
      } catch ( Exception e ) {
        throw new VallaraException( e, "Cannot create zipfile " + dstName );
      }
    }

    public static void Transfer( Stream inStream, Stream os ) {
      byte[] bytes = new byte[32*1024];
      int len;
      while ( (len=inStream.Read(bytes,0,bytes.Length)) > 0 ) os.Write(bytes,0,len);
    }

    /** do ZipBytes with specific entry name */
    public static byte[] ZipBytes(byte[] bytes, string entryName)
    {
      using (MemoryStream dst = new MemoryStream())
      {
        // The zip stream is disposed before ToArray so that the central directory reaches dst.
        // MemoryStream.ToArray still works after the stream is closed.
        using (ZipOutputStream zos = new ZipOutputStream(dst))
        {
          zos.UseZip64 = UseZip64.Off;
          zos.PutNextEntry(new ZipEntry(entryName));
          zos.Write(bytes, 0, bytes.Length);
          zos.CloseEntry();
        }
        return dst.ToArray();
      }
    }
    
    /** return array of bytes containing content "zipped" with a dummy entry "document.xml" inside to make it a sage rim file */
    public static byte[] ZipBytes(byte[] bytes)
    {
      return ZipBytes(bytes, "document.xml");
    }
    
    /** return array of bytes containing content "unzipped" */
    public static byte[] UnzipBytes(byte[] bytes)
    {
      using (MemoryStream src = new MemoryStream(bytes))
      {
        using (ZipInputStream zis = new ZipInputStream(src))
        {
          using (MemoryStream dst = new MemoryStream())
          {
            // Only the first entry is extracted; any further entries are ignored.
            zis.GetNextEntry();
            Transfer(zis, dst);
            return dst.ToArray();
          }
        }
      }
    }

    public static VallaraProgressWatcher ProgressWatcher { get { return _progressWatcher; } set { _progressWatcher = value; } }
    /// <summary>
    /// The watcher is a single static shared by all callers. This does nothing when no watcher is
    /// set.
    /// </summary>
    public static void RefreshProgressWatcher( double percent, string detail ) {
      if ( _progressWatcher != null ) _progressWatcher.Refresh( percent, detail );
    }

    /** Tell whether 'path' resolves to a location within 'dirName' */
    private static bool _isInsideDir( string dirName, string path ) {
      string sep = Path.DirectorySeparatorChar.ToString();
      // Both paths are made absolute and given a trailing separator. This keeps "out" from
      // matching "outside", and lets the directory itself count as inside. The comparison ignores
      // case.
      string baseDir = Path.GetFullPath( string.IsNullOrEmpty( dirName ) ? "." : dirName );
      if ( !baseDir.EndsWith( sep ) ) baseDir += sep;
      string full = Path.GetFullPath( string.IsNullOrEmpty( path ) ? "." : path );
      if ( !full.EndsWith( sep ) ) full += sep;
      return full.StartsWith( baseDir, StringComparison.OrdinalIgnoreCase );
    }

    /// <summary>
    /// This runs once, before any VallaraIO member is first used.
    /// </summary>
    static VallaraIO() { VallaraZipDiff.InitializeEncoding(); }
    
    static VallaraProgressWatcher _progressWatcher;
  }
}
