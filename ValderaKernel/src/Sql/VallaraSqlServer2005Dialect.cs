/*
 * Adjusts the base SQL Server dialect for SQL Server 2005. It sends string parameters as
 * max-sized, declares long text, memo and binary columns with (max) types, and adds an XML type.
 * It checks server logins through sys.server_principals and lifts the session text size limit
 * after the base connection setup.
 */
using System;
using System.Data;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Sql
{
    public class VallaraSqlServer2005Dialect : PrinoraSqlServerDialect
    {
        #region OBJECT LIFE CYCLE
        protected internal VallaraSqlServer2005Dialect(string name, bool isSource)
            : base(name, isSource)
        { 
        }
        #endregion

        #region SINGLETON
        private static VallaraSqlServer2005Dialect _instance;
        public static VallaraSqlServer2005Dialect Instance
        {
            get
            {
                // Built on first access with isSource false and reused afterwards.
                if (_instance == null)
                {
                    _instance = new VallaraSqlServer2005Dialect("Default SqlServer 2005 dialect", false);
                }
                return _instance;
            }
        }
        #endregion

        #region STRING TYPE, LEGACY STRING TYPES
        internal protected override void FillStringParameter(IDbDataParameter parameter, VallaraString.Domain domain)
        {
            parameter.DbType = DbType.String;

            // Strings are now VARCHAR(MAX) in SQL 2005...

            parameter.Size = -1;
        }
        #endregion

        public override string XmlTypeString { get { return "XML"; } }
        public override string TextTypeString { get { return "NVARCHAR(max)"; } }
        public override string MemoTypeString { get { return "NVARCHAR(max)"; } }
        public override string ByteArrayTypeString { get { return "VARBINARY(max)"; } }

        #region ADMIN CONNECTION UTILS
        protected override bool DoesDbUserExist(VallaraSqlConnection adminCnx, string userName)
        {
            VallaraSqlResultSet rs = null;
            try
            {
                // Single quotes are doubled so the name stays one literal; for example a'b becomes
                // a''b.
                string escapedUserName = userName == null ? null : userName.Replace("'", "''");
                rs = adminCnx.ExecuteQuery("SELECT name FROM sys.server_principals where name = '" + escapedUserName + "'");

                // Any matching row means a server login with that name exists.
                if (rs.MoveNext())
                {
                    // the login exists
                    return true;
                }
            }
            finally
            {
                // The result set is closed on both paths, including when the query throws.
                if (rs != null)
                    rs.Close();
            }
            return false;
        }
        #endregion

        /// <summary>Initializes the given connection object.
        /// <para>In general, this can not be done in the connection string.</para></summary>
        public override void InitConnection(VallaraSqlConnection cnx)
        {
            base.InitConnection(cnx);
            // 2147483647 is Int32.MaxValue, the largest text size, so long text values are
            // returned without truncation. The call runs after the base setup.
            cnx.ExecuteSpecial("SET TEXTSIZE 2147483647");
        }
    }
}
