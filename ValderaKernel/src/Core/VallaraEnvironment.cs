/*
 * Identifies which Windows edition the process runs on and whether it is a server edition. The
 * platform and version numbers from Environment.OSVersion select the family. For NT versions 5 and
 * 6 the native GetVersionEx call supplies the product type needed to tell workstations from
 * servers. The result is computed when Os is first read and kept in _os, so later reads and
 * IsServer reuse it. Anything not recognised comes back as Unknown.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Valdera.Kernel.Core
{
        public static class VallaraEnvironment
        {
            #region Native implementation

            /// <summary>
            /// Managed mirror of the native version structure that is passed by reference to
            /// GetVersionEx; its field order and sizes, including the fixed 128-character service
            /// pack string, must match the native layout or the call fills the wrong fields.
            /// </summary>
            struct OSVERSIONINFOEX
            {
                public int dwOSVersionInfoSize;
                public int dwMajorVersion;
                public int dwMinorVersion;
                public int dwBuildNumber;
                public int dwPlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string szCSDVersion;
                public short wServicePackMajor;
                public short wServicePackMinor;
                public short wSuiteMask;
                public byte wProductType;
                public byte wReserved;
            }
            /// <summary>
            /// Fills the structure in place and returns false on failure; callers set
            /// dwOSVersionInfoSize first so the native side knows which structure it received.
            /// </summary>
            [DllImport("kernel32")]
            private static extern bool GetVersionEx(
                ref OSVERSIONINFOEX osvi);

            #endregion

            /// <summary>
            /// True only for the four server entries of OsEnum; Unknown and every client edition
            /// give false.
            /// </summary>
            public static bool IsServer
            {
                get
                {
                    switch (Os)
                    {
                        case OsEnum.Windows_2000_Server:
                        case OsEnum.Windows_2003_Server:
                        case OsEnum.Windows_2008_Server:
                        case OsEnum.Windows_2008_Server_R2:
                            return true;
                        default:
                            return false;
                    }
                }
            }

            public enum OsEnum
            {
                Unknown,
                Windows_3_1,
                Windows_CE,
                Windows_95,
                Windows_98,
                Windows_Me,
                Windows_NT_3_51,
                Windows_NT_4_0,
                Windows_XP,
                Windows_Vista,
                Windows_7,
                Windows_2000_Server,
                Windows_2003_Server,
                Windows_2008_Server,
                Windows_2008_Server_R2,
            }

            /// <summary>
            /// Cached result of _getOsEnum; stays null until Os is first read.
            /// </summary>
            private static OsEnum? _os = default(OsEnum?);

            public static OsEnum Os
            {
                get
                {
                    if (!_os.HasValue)
                        _os = _getOsEnum();
                    return _os.Value;
                }
            }

            private static OsEnum _getOsEnum()
            {
                OperatingSystem os = Environment.OSVersion;
                // Each platform branch either returns a value or falls through, and every case
                // left unmatched ends at Unknown at the bottom.
                if (os.Platform == PlatformID.Win32S)
                    return OsEnum.Windows_3_1;
                if (os.Platform == PlatformID.WinCE)
                    return OsEnum.Windows_CE;
                if (os.Platform == PlatformID.Win32Windows)
                {
                    // The 9x family is told apart by minor version only: 0, 10 and 90 are the
                    // known releases, and any other minor falls through to Unknown.
                    switch (os.Version.Minor)
                    {
                        case 0:
                            return OsEnum.Windows_95;
                        case 10:
                            return OsEnum.Windows_98;
                        case 90:
                            return OsEnum.Windows_Me;
                    }
                }
                if (os.Platform == PlatformID.Win32NT)
                {
                    switch (os.Version.Major)
                    {
                        // Every major version 3 is reported as NT 3.51, whatever the minor.
                        case 3:
                            return OsEnum.Windows_NT_3_51;
                        case 4:
                            return OsEnum.Windows_NT_4_0;
                        // Minors 0 and 2 of version 5 are shared by client and server editions, so
                        // the product type from the native call tells a workstation (type 1) apart:
                        // the 2000 workstation has no entry and gives Unknown, and 5.2 on a
                        // workstation is the 64-bit XP. If the native query fails, the server stays.
                        case 5:
                            OSVERSIONINFOEX versionInfo = new OSVERSIONINFOEX();
                            versionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                            bool isWorkstation = GetVersionEx(ref versionInfo) && versionInfo.wProductType == 1;
                            switch (os.Version.Minor)
                            {
                                case 0:
                                    return isWorkstation ? OsEnum.Unknown : OsEnum.Windows_2000_Server;
                                case 1:
                                    return OsEnum.Windows_XP;
                                case 2:
                                    return isWorkstation ? OsEnum.Windows_XP : OsEnum.Windows_2003_Server;
                            }
                            // Minors other than 0, 1 and 2 end as Unknown.
                            break;
                        case 6:
                            OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
                            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                            // Unlike version 5, a failed native call here gives Unknown, because
                            // only the product type separates the client from the server edition.
                            if (!GetVersionEx(ref osVersionInfo))
                                return OsEnum.Unknown;
                            // Product type 1 is a workstation and 3 a server; any other product
                            // type, and any minor above 1, gives Unknown.
                            byte productType = osVersionInfo.wProductType;
                            switch (os.Version.Minor)
                            {
                                case 0:
                                    switch (productType)
                                    {
                                        case 1:
                                            return OsEnum.Windows_Vista;
                                        case 3:
                                            return OsEnum.Windows_2008_Server;
                                    }
                                    break;
                                case 1:
                                    switch (productType)
                                    {
                                        case 1:
                                            return OsEnum.Windows_7;
                                        case 3:
                                            return OsEnum.Windows_2008_Server_R2;
                                    }
                                    break;
                            }
                            break;
                    }
                }
                // Reached for major versions above 6, for platforms not tested above, and for
                // every unmatched case in the branches.
                return OsEnum.Unknown;
            }
        }
}
