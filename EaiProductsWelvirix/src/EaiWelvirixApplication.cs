/*
 * Starts the desktop product. It sets up file logging, registers the product's capability
 * implementations, and prepares the local cache database before handing control to
 * EaiMainForm.RunApplication. When the configured dialect is SqlServerCompact and an Access .mdb
 * file is still present, its data is moved into a SQL Server Compact .sdf file. If the .sdf
 * already exists, that file is checked and repaired instead. On OS versions below 5.1 the dialect
 * is forced to Access. Registration happens before the database step, which reads the file name
 * and product name from ServiceCapabilities.Instance.
 */
namespace Eai.Products.Welvirix
{
    using System;
    using Eai.Products.Welvirix.Properties;
    using Eai.Services.Archives.Model.Archive;
    using Eai.Services.BankEbics.Model.Bank;
    using Eai.Services.Declarations.Model.Declaration;
    using Eai.Shell.Desktop.Main;
    using Eai.Shell.Model.Services;
    using Valdera.Desktop.Forms;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Sql;
    using Valdera.Kernel.Sql.Drivers;
    using Valdera.Kernel.Util;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Windows.Forms;

    public sealed class EaiWelvirixApplication
    {
        /// <summary>
        /// Private constructor: the class only hosts the static entry point and is never
        /// instantiated.
        /// </summary>
        private EaiWelvirixApplication()
        {
        }

        /// <summary>
        /// Routes VallaraLog to application.log in the common data folder's log subfolder and adds
        /// exceptions.log for the exception logger name. It runs early in Main so that later
        /// startup failures reach the log.
        /// </summary>
        private static void _initLog()
        {
            string applicationDataFolder = VallaraApplicationData.CommonFolder;
            VallaraFileLog fileLog = new VallaraFileLog(applicationDataFolder + "\\log", "application.log");
            VallaraLog.Logger = fileLog;
            VallaraLog.AddLogger(VallaraLog.LoggerNameException, "exceptions.log");
            VallaraLog.Info("APPLICATION_START", "application started");

            if (VallaraApplicationData.GetCommonBooleanSetting("WithSSL3", false))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
            }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                _initLog();
                Application.EnableVisualStyles();
                // Copies the thread culture into the UI culture, so resource lookups follow the
                // regional setting.
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                Application.SetCompatibleTextRenderingDefault(false);

                // Maps each capability interface type to this product's implementation; the
                // archive interface gets EaiWelvirixArchiveCapabilities.
                VallaraCapabilitiesManager.RegisterCapabilities(typeof(EaiServiceCapabilities), new EaiWelvirixServiceCapabilities());
                VallaraCapabilitiesManager.RegisterCapabilities(typeof(EdiDeclarationCapabilities), new EaiWelvirixDeclarationCapabilities());
                VallaraCapabilitiesManager.RegisterCapabilities(typeof(EdiArchiveCapabilities), new EaiWelvirixArchiveCapabilities());
                VallaraCapabilitiesManager.RegisterCapabilities(typeof(BkEBankEbicsCapabilities), new EaiWelvirixBankEbicsCapabilities());

                // Version 5.0 fails this test, while 5.1, 5.2 and 6.0 pass it; failing systems get
                // the Access dialect set in the else branch.
                if ((Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1) || Environment.OSVersion.Version.Major > 5)
                {
                    // Equals is case-sensitive, so only the exact value "SqlServerCompact" starts
                    // the migration logic.
                    if (VallaraConfiguration.GetStringValue("Cache.DatabaseDialect").Equals("SqlServerCompact"))
                    {
                        string accessDataBasePath, sqlCompactDataBasePath;
                        // Both files share one base path; for a base "X", the files are "X.mdb"
                        // and "X.sdf" in the common folder.
                        string dataBaseFileName = VallaraApplicationData.CommonFolder + "\\" + ServiceCapabilities.Instance.DataBaseFileName;
                        accessDataBasePath = dataBaseFileName + ".mdb";
                        // With no .mdb present nothing is done, so the migration is keyed on the
                        // Access file still being there.
                        if (File.Exists(accessDataBasePath))
                        {
                            sqlCompactDataBasePath = dataBaseFileName + ".sdf";
                            // A missing .sdf is created from the installation's Empty.sdf template
                            // and filled from the Access file.
                            if (!File.Exists(sqlCompactDataBasePath))
                            {
                                try
                                {
                                    File.Copy(VallaraApplicationData.InstallationFolder + "\\Templates\\Empty.sdf", sqlCompactDataBasePath);
                                    PrinoraSqlConnectionInfo access = null;
                                    PrinoraSqlConnectionInfo sqlCompact = null;
                                    // The static comparison check is switched off only while the
                                    // two connection infos are built. The finally block restores
                                    // the saved value even if a constructor throws.
                                    bool checkStringComparisonCompatibility = PrinoraSqlDialect.CheckStringComparisonCompatibility;
                                    try
                                    {
                                        PrinoraSqlDialect.CheckStringComparisonCompatibility = false;
                                        access = new PrinoraSqlConnectionInfo(PrinoraAccessDialect.Instance, "OleDb:Data Source=" + accessDataBasePath, null, "<ACCESS_DB_PASSWORD>");
                                        sqlCompact = new PrinoraSqlConnectionInfo(PrinoraSqlServerCompactDialect.Instance, "SqlCompact:Data Source=" + sqlCompactDataBasePath, null, "<SQLCE_DB_PASSWORD>");
                                    }
                                    finally
                                    {
                                        PrinoraSqlDialect.CheckStringComparisonCompatibility = checkStringComparisonCompatibility;
                                    }

                                    EaiTranslateDatabase translator = new EaiTranslateDatabase();
                                    // The Access connection is the source and the SQL Compact
                                    // connection is the target.
                                    translator.Translate(access, sqlCompact);
                                }
                                catch (Exception)
                                {
                                    // On any migration failure the user is alerted, and the partly
                                    // filled .sdf is replaced by a fresh copy of the empty
                                    // template. A failure of this cleanup is only written to the
                                    // debug log.
                                    VallaraAlert.Ok(ServiceCapabilities.Instance.ProductName, EaiProductsWelvirixStringsBase.ErrorDataTranslate);
                                    try
                                    {
                                        if (File.Exists(sqlCompactDataBasePath))
                                        {
                                            File.Delete(sqlCompactDataBasePath);
                                        }
                                        File.Copy(VallaraApplicationData.InstallationFolder + "\\Templates\\Empty.sdf", sqlCompactDataBasePath);
                                    }
                                    catch (Exception ex)
                                    {
                                        VallaraLog.Debug(ex);
                                    }
                                }
                            }
                            else
                            {
                                dataBaseFileName = VallaraApplicationData.CommonFolder + "\\" + ServiceCapabilities.Instance.DataBaseFileName;
                                sqlCompactDataBasePath = dataBaseFileName + ".sdf";
                                string dataBaseConnection = "Data Source=" + sqlCompactDataBasePath + ";password = '<SQLCE_DB_PASSWORD>';";
                                // Only a result of 25017 is acted on, with an alert followed by
                                // RepairDataBase on the same connection string; any other result
                                // is ignored.
                                int error = PrinoraSqlDriversManager.Instance.SqlServerCE.CheckConnection(dataBaseConnection);
                                if (error == 25017)
                                {
                                    VallaraAlert.Ok(ServiceCapabilities.Instance.ProductName, EaiProductsWelvirixStringsBase.ErrorDataOpen);
                                    PrinoraSqlDriversManager.Instance.SqlServerCE.RepairDataBase(dataBaseConnection);
                                }
                            }
                            // After either branch the .mdb is renamed to a .sav name, whatever the
                            // migration outcome, so the next start skips this block.
                            bool flag = true;
                            string toname = accessDataBasePath + ".sav";
                            while (flag)
                            {
                                try
                                {
                                    File.Move(accessDataBasePath, toname);
                                    flag = false;
                                }
                                catch (Exception ex)
                                {
                                    // If the move fails while the target name exists, another
                                    // ".sav" is appended and the move is retried, e.g. X.mdb.sav
                                    // becomes X.mdb.sav.sav. If it fails with no such target, the
                                    // error is logged and the loop stops, leaving the .mdb in
                                    // place.
                                    if (!File.Exists(toname))
                                    {
                                        VallaraLog.Debug(ex);
                                        flag = false;
                                    }
                                    else
                                    {
                                        toname = toname + ".sav";
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    VallaraConfiguration.SetStringValue("Cache.DatabaseDialect", "Access");
                }

                // Runs the main window with the command-line arguments; the surrounding catch also
                // covers failures raised from here.
                EaiMainForm.RunApplication(args);

            }
            catch (System.Exception ex)
            {
                // The exception message is shown first, then the full exception is logged.
                MessageBox.Show(ex.Message, Resources.FullApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                VallaraLog.Exception(ex);
            }
            finally
            {
                System.Console.WriteLine("");
            }
        }
    }
}
