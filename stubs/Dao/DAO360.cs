// Stand-in for the COM interop of Microsoft DAO 3.6 (dao360.dll, namespace DAO360): the types and
// members that the Access driver (Valdera.Kernel.Sql.Drivers.Access) calls. DAO is a Windows COM library;
// like the real interop on a machine where dao360.dll is not registered, creating DBEngineClass fails.
using System;
using System.Runtime.InteropServices;

namespace DAO360
{
    /// <summary>The DAO engine (COM class DBEngine).</summary>
    public class DBEngineClass
    {
        public DBEngineClass()
        {
            // REGDB_E_CLASSNOTREG, as the runtime reports for an unregistered COM class.
            throw new COMException("Retrieving the COM factory for DAO.DBEngine.36 failed: class not registered.", unchecked((int)0x80040154));
        }

        public virtual Database OpenDatabase(string Name, object Options, object ReadOnly, object Connect)
        {
            throw new COMException("DAO is not available.", unchecked((int)0x80040154));
        }
    }

    public interface Database
    {
        TableDefs TableDefs { get; }
        void Close();
    }

    public interface TableDefs
    {
        TableDef this[object Item] { get; }
    }

    public interface TableDef
    {
        Fields Fields { get; }
    }

    public interface Fields
    {
        Field this[object Item] { get; }
    }

    public interface Field
    {
        bool Required { get; set; }
    }
}
