using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Eai.Sage.Wrapper
{
    namespace Command
    {
        /// <summary>
        /// Finds the class of a ProgID without the COM registry (Mono has no unmanaged activation):
        /// the class of the install folder (the folder of this assembly) whose ProgId attribute,
        /// or else full name (the ProgID COM gives a class without one), is the ProgID. Only the
        /// assemblies whose name begins the ProgID are looked at. Like Type.GetTypeFromProgID,
        /// an unknown ProgID gives null.
        /// </summary>
        internal static class ProgIdTypes
        {
            internal static Type GetTypeFromProgID(string progID)
            {
                string folder = Path.GetDirectoryName(typeof(ProgIdTypes).Assembly.Location);
                foreach (string path in Directory.GetFiles(folder))
                {
                    string ext = Path.GetExtension(path).ToLowerInvariant();
                    if ((ext != ".dll" && ext != ".exe") || !progID.StartsWith(Path.GetFileNameWithoutExtension(path) + ".", StringComparison.Ordinal))
                        continue;
                    Assembly assembly = Assembly.LoadFrom(path);
                    foreach (Type t in assembly.GetExportedTypes())
                    {
                        ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
                        if (progId != null ? progId.Value == progID : t.FullName == progID)
                            return t;
                    }
                }
                return null;
            }
        }
    }
}
