/*
 * Wraps FtpWebRequest for three jobs against a server given by host name and credentials: deleting
 * a file, checking that the root can be listed, and uploading a local file. Delete and upload
 * retry up to MAX_RETRY times and sleep one minute after every failed attempt. Once the attempts
 * are used up they throw VallaraException. The connection check does not retry; it reports failure
 * through its return value and message. Each request sets Proxy to null, so no proxy is used.
 */
namespace Valdera.Kernel.Net
{

using System;
using System.IO;
using System.Net;
using System.Text;
using Valdera.Kernel.Core;


public static class VallaraFtpHelper 
{
/// <summary>
/// MAX_RETRY is public and writable. At 0 or below the loops never run and both methods throw at
/// once, and the upload then throws with no inner exception.
/// </summary>
public static int MAX_RETRY=3;


        public static void DeleteFile(string  filePath, string  ftpServer, string  login, string  password)
    {
        int tryNb=0;
        // With the default of 3, a server that never answers costs three attempts and three
        // one-minute sleeps, about three minutes, before the throw. Each exception is discarded,
        // so the thrown error carries no cause.
        while( tryNb<MAX_RETRY)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + ftpServer + @"//" + filePath);
                request.Credentials = new NetworkCredential(login, password);
                request.Method = WebRequestMethods.Ftp.DeleteFile;
                request.Proxy=null;
                request.GetResponse();
                return;
            }
            catch(Exception)
            {
            }
            VallaraCore.Sleep(60000);//1min se to get a chance for prod to be up and accessible 
            tryNb++;
        }
        
        throw new VallaraException("FTP file delete fail for ftpServer : "+ftpServer+" file: "+filePath) ;
    }

    public static bool CheckFtpConnextion(string ftpServer, string login, string password, ref string message)
    {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + ftpServer );
                request.Credentials = new NetworkCredential(login, password);
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.Proxy=null;
                request.GetResponse();
                return true ;
            }
            catch(Exception ex)
            {
                // The message is written only on failure and is left unchanged on success.
                message=ex.Message;
                VallaraLog.Exception(ex);
                return false ;
            }


    }
    
    
    //remote path is directory structure on the ftp server from root directory under which file will be placed.
    public static void UploadFile(string filePath,string ftpServer, string login, string password,bool useBinary ,string remotePath, bool usePasive)
    {
        int tryNb=0;
        Exception exception=null;

        while( tryNb<MAX_RETRY)
        {
            try
            {
                FileInfo file = new FileInfo(filePath) ;
                
                // rebuild the destination path: /remotePath/fileName
                string destPath=(remotePath==null) ? file.Name : remotePath+@"//"+file.Name;
                
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + ftpServer + @"//" + destPath);
                request.Credentials = new NetworkCredential(login, password);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.UsePassive=usePasive;
                request.Proxy=null;
                request.UseBinary=useBinary;
                using (Stream outStream = request.GetRequestStream())
                using (FileStream inStream = File.Open(filePath, FileMode.Open))
                {
                    byte[] bytes = new byte[1025] ;
                    int read;
                    while ((read = inStream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        outStream.Write(bytes, 0, read);
                    }
                }
                // Reading the response after the upload stream is closed turns a failed transfer
                // into an exception, which the retry loop catches.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse()) { }
                return;
            }
            catch(Exception ex)
            {
                // Only the last failure is kept, and it becomes the inner exception of the final
                // throw.
                exception=ex;
            }
            VallaraCore.Sleep(60000);//1min to get a chance for prod to be up and accessible 
            tryNb++;
        }
        
        StringBuilder buf=new StringBuilder();
        buf.Append("ERROR : FTP file upload failed");
        buf.Append("\r\n");
        buf.Append("File to upload : ");
        buf.Append(filePath);
        buf.Append("\r\n");
        buf.Append("FTP Server : ");
        buf.Append(ftpServer);
        buf.Append("\r\n");    
        buf.Append("Login : ");
        buf.Append(login);
        buf.Append("\r\n");
        // The message names the file, server, login and remote path, but prints asterisks in place
        // of the password.
        buf.Append("Password : ");
        buf.Append("*****");
        buf.Append("\r\n");    
        buf.Append("RemotePath : ");
        buf.Append(remotePath);
        
        throw new VallaraException(exception,buf.ToString()) ;
        
    }
}
}
