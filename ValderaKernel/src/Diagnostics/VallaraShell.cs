/*
 * Opens URLs and files through the programs the operating system associates with them, and turns a
 * Windows version description string into a readable Windows name. TranslateOSVersion picks a
 * platform from the string's prefix and collects its digits and dots into a Version. It hands both
 * to _translateOSVersion, which maps the platform and the major and minor numbers to a name.
 */
using System;
using System.Diagnostics;

namespace Valdera.Kernel.Diagnostics
{
    public static class VallaraShell
    {
        /// <summary>
        /// Ouvre une URL dans le logiciel associé à HTTP.
        /// </summary>
        /// <param name="url"></param>
        public static void OpenWebBrowser(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// Ouvre un fichier dans le logiciel associé.
        /// </summary>
        /// <param name="fileName"></param>
        public static void OpenFile(string fileName)
        {
            Process.Start(fileName);
        }

        /// <summary>
        /// Ouvre un fichier PDF dans le logiciel associé en passant par ShellExecute.
        /// </summary>
        /// <param name="fileName"></param>
        public static void OpenPdf(string fileName)
        {
            _shellExecute(fileName);
        }

        /// <summary>
        /// UseShellExecute is set explicitly so that the file is opened by its associated program;
        /// the Process object is neither kept nor waited on.
        /// </summary>
        private static void _shellExecute(string fileName)
        {
            Process p = new Process();
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.FileName = fileName;
            p.Start();
        }

        public static string TranslateOSVersion(string osVersionString)
        {
            PlatformID platformId;
            // Null or empty input returns an empty string without any parsing.
            if (string.IsNullOrEmpty(osVersionString))
                return "";
            // Any prefix other than the Windows 98 one leaves the NT platform in place.
            platformId = PlatformID.Win32NT;
            if (osVersionString.StartsWith("Microsoft Windows NT"))
            {
                platformId = PlatformID.Win32NT;
            }
            else if (osVersionString.StartsWith("Microsoft Windows 98"))
            {
                platformId = PlatformID.Win32Windows;
            }
            //Microsoft Windows NT 5.1.2600 Service Pack 3
            //Microsoft Windows 98 4.10.2222 A
            string str2 = "";
            // Every run of digits and dots is appended with no separator. "Microsoft Windows NT
            // 5.1.2600 Service Pack 3" gives "5.1.26003", which is major 5, minor 1. "Microsoft
            // Windows 98 4.10.2222 A" gives "984.10.2222", which is major 984, minor 10.
            for (int i = 0; i < osVersionString.Length; i++)
            {
                if (char.IsDigit(osVersionString[i]) || (osVersionString[i] == '.'))
                {
                    // The inner loop consumes a whole run; the for loop's increment then steps
                    // past the non-matching character that ended it.
                    while ((i < osVersionString.Length) && (char.IsDigit(osVersionString[i]) || (osVersionString[i] == '.')))
                    {
                        str2 = str2 + osVersionString[i];
                        i++;
                    }
                }
            }
            // If no digits were found or the text is not a valid version, the Version constructor
            // throws and the method falls through to return an empty string.
            try
            {
                System.Version osVersion = new Version(str2);
                return _translateOSVersion(platformId, osVersion);
            }
            catch (Exception)
            {
                
            }
            return "";
        }

        /// <summary>
        /// Returns null when no case matches, for example an NT major version of 10 or a
        /// Win32Windows minor of 20.
        /// </summary>
        private static string _translateOSVersion(PlatformID plateformId, System.Version osVersion)
        {
            string str = null;
            if ((plateformId == PlatformID.Win32Windows) && (osVersion.Major >= 4))
            {
                switch (osVersion.Minor)
                {
                    case 0:
                        str = "Windows 95";
                        break;

                    case 10:
                        str = "Windows 98";
                        break;

                    case 90:
                        str = "Windows ME";
                        break;
                }
            }
            else if (plateformId == PlatformID.Win32NT)
            {
                if (osVersion.Major == 3)
                {
                    str = "Windows NT 3.51";
                }
                else if (osVersion.Major == 4)
                {
                    str = "Windows NT 4";
                }
                else if (osVersion.Major == 5)
                {
                    switch (osVersion.Minor)
                    {
                        case 0:
                            str = "Windows 2000";
                            break;

                        case 1:
                            str = "Windows XP";
                            break;

                        case 2:
                            str = "Windows Server 2003";
                            break;
                    }
                }
                else if (osVersion.Major == 6)
                {
                    // Under major 6, minor 1 is reported as Windows Seven; any other minor keeps
                    // the Vista / 2008 name.
                    str = "Windows Vista / Win2008Server";
                    if (osVersion.Minor == 1)
                        str = "Windows Seven";
                }
                else if (osVersion.Major == 7)
                {
                    str = "Windows Seven";
                }
            }
            // This check stands apart from the chain above and matches only when the platform
            // passed in is WinCE.
            if (plateformId == PlatformID.WinCE)
            {
                str = "Windows CE";
            }
            return str;
        }
    }
}
