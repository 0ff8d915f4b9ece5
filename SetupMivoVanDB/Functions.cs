using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;

namespace SetupMivoVanDB
{
    /// <summary>
    /// Static helpers used by setup. Each public database method opens its own connection and
    /// closes it in finally, and reports failure through its return value rather than by throwing.
    /// </summary>
    public static class Functions
    {
        public static string SQLServerIP = "127.0.0.1";
        public static string SQLServerInstance = "SQLEXPRESS";
        public static string saPWD = "<sa-password>";

        /// <summary>
        /// Checks if the connection is OK.
        /// </summary>
        /// <param name="connStr">The connection string.</param>
        /// <param name="exception">The exception thrown.</param>
        /// <returns>
        ///   <c>true</c> if connection is OK; otherwise, <c>false</c>.
        /// </returns>
        public static bool ConnectionOK(string connStr, out Exception exception)
        {
            // The out parameter is always assigned, and it stays null when the connection test
            // succeeds.
            exception = null;
            var functionReturnValue = false;

            SqlConnection SQLCon = null;

            try
            {
                SQLCon = new SqlConnection(connStr);
                SQLCon.Open();
                SQLCon.Close();
                functionReturnValue = true;   //good connection
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // Closes the connection when Open succeeded but a later step threw.
                if (SQLCon != null && SQLCon.State == System.Data.ConnectionState.Open)
                {
                    SQLCon.Close();
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Gets SqlExpress Installation (Database) path.
        /// </summary>
        /// <param name="ConnectionString">The connection string.</param>
        /// <returns>Sql Express Installation (Database) Path.</returns>
        public static string GetSqlExpressDataPath(string ConnectionString)
        {
            string ret = string.Empty;

            SqlConnection SQLCon = null;
            SqlCommand SQLCom = null;

            try
            {
                SQLCon = new SqlConnection(ConnectionString);
                // Takes the text of master's primary file path up to "master.mdf", so the result
                // keeps its trailing backslash and can be joined with a file name; for example
                // "C:\Data\master.mdf" gives "C:\Data\". LOWER makes the match ignore case.
                SQLCom = new SqlCommand("SELECT SUBSTRING(physical_name, 1, CHARINDEX(N'master.mdf', LOWER(physical_name)) - 1) FROM master.sys.master_files WHERE database_id = 1 AND file_id = 1", SQLCon);
                SQLCon.Open();
                // Any failure is swallowed and the method returns an empty string, so callers must
                // treat empty as "path unknown".
                ret = Convert.ToString(SQLCom.ExecuteScalar());
                SQLCon.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (SQLCon != null && SQLCon.State == System.Data.ConnectionState.Open) SQLCon.Close();
            }

            return ret;
        }

        /// <summary>
        /// Enables the CLR configuration.
        /// </summary>
        /// <param name="ConnectionString">The connection string.</param>
        /// <returns>True if successful.</returns>
        public static bool EnableCLR(string ConnectionString)
        {
            bool ret = false;

            SqlConnection SQLCon = null;

            try
            {
                SQLCon = new SqlConnection(ConnectionString);
                SQLCon.Open();
                // "clr enabled" is an advanced option, so sp_configure must first expose advanced
                // options and RECONFIGURE must apply that before the next call can set it.
                execute_SP_CONFIGURE(ref SQLCon, "show advanced options", 1);
                RECONFIGURE(ref SQLCon);

                execute_SP_CONFIGURE(ref SQLCon, "clr enabled", 1);
                RECONFIGURE(ref SQLCon);

                // Reads value_in_use, not value, so the result reflects what RECONFIGURE actually
                // applied, not only what was requested.
                ret = IsClrEnabled(ref SQLCon);

                SQLCon.Close();
            }
            catch (Exception)
            {
                ret = false;
            }
            finally
            {
                if (SQLCon != null && SQLCon.State == System.Data.ConnectionState.Open) SQLCon.Close();
            }

            return ret;
        }

        /// <summary>
        /// Determines whether the configuration of CLR is enabled.
        /// </summary>
        /// <param name="con">Connection to Sql Server.</param>
        /// <returns>
        /// Sql CLR enabled flag.
        /// </returns>
        private static bool IsClrEnabled(ref SqlConnection con)
        {
            SqlCommand Cmd = new SqlCommand("SELECT value_in_use FROM sys.configurations WHERE name = 'clr enabled';", con);
            var RtVal = System.Convert.ToInt32(Cmd.ExecuteScalar());

            // Any value other than 1, including a null result converted to 0, counts as disabled.
            return RtVal == 1 ? true : false;
        }

        /// <summary>
        /// Calls the SP_CONFIGURE stored procedure.
        /// </summary>
        /// <param name="con">Connection to Sql Server.</param>
        /// <param name="configname">The configuration name to be set.</param>
        /// <param name="value">The value of the configuration.</param>
        private static void execute_SP_CONFIGURE(ref SqlConnection con, string configname, int value)
        {
            // Passed as a stored procedure call, so the option name and value go in as parameters
            // rather than being spliced into the text.
            SqlCommand SPcmd = new SqlCommand("SP_CONFIGURE", con);
            SPcmd.CommandType = System.Data.CommandType.StoredProcedure;
            {
                SqlParameter configNameParameter = SPcmd.Parameters.Add("@configname", System.Data.SqlDbType.VarChar);
                configNameParameter.Direction = System.Data.ParameterDirection.Input;
                configNameParameter.Value = configname;
                SqlParameter configValueParameter = SPcmd.Parameters.Add("@configvalue", System.Data.SqlDbType.Int);
                configValueParameter.Direction = System.Data.ParameterDirection.Input;
                configValueParameter.Value = value;
            }
            SPcmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Executes the RECONFIGURE statement.
        /// </summary>
        /// <param name="con">Connection to Sql Server.</param>
        private static void RECONFIGURE(ref SqlConnection con)
        {
            SqlCommand SPcmd = new SqlCommand("RECONFIGURE;", con);

            SPcmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Escapes a value for use inside a bracketed Sql identifier.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            // Doubling "]" lets a name containing it stay inside the [ ] delimiters; for example
            // "a]b" becomes "a]]b".
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Escapes a value for use inside a quoted Sql string literal.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // Doubling "'" keeps a value inside N'...' literals; for example "O'Neil" becomes
            // "O''Neil".
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Creates the database.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <param name="dataPath">The physical path of the database file. (.MDF)</param>
        /// <param name="logFilePath">The physical path of the log file. (.LDF)</param>
        /// <param name="ConnectionString">Connection string to Sql Server.</param>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful.</returns>
        public static bool CreateDB(string dbName, string dataPath, string logFilePath, string ConnectionString, out string error)
        {
            error = null;
            bool ret = false;

            SqlConnection SQLCon = null;
            SqlCommand SQLCom = null;

            try
            {
                SQLCon = new SqlConnection(ConnectionString);
                // dataPath and logFilePath are joined to the file name directly, so each must end
                // with a separator; CorrectPath provides that.
                string cmd = "CREATE DATABASE [" + EscapeIdentifier(dbName) + "] ON " +
                             " PRIMARY ( NAME = N'" + EscapeLiteral(dbName) + "', " +
                             " FILENAME = N'" + EscapeLiteral(dataPath) + EscapeLiteral(dbName) + ".mdf' , " +
                             " SIZE = 5120KB , FILEGROWTH = 1024KB ) LOG ON ( NAME = N'mneodb_log', " +
                             " FILENAME = N'" + EscapeLiteral(logFilePath) + EscapeLiteral(dbName) + "_log.ldf' , " +
                             " SIZE = 1024KB , FILEGROWTH = 10%)";

                SQLCom = new SqlCommand(cmd, SQLCon);
                SQLCon.Open();
                SQLCom.ExecuteNonQuery();
                SQLCon.Close();
                ret = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                ret = false;
            }
            finally
            {
                if (SQLCon != null && SQLCon.State == System.Data.ConnectionState.Open)
                {
                    SQLCon.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Restores the database dump.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <param name="dataPath">The data path.</param>
        /// <param name="logFilePath">The log file path.</param>
        /// <param name="ConnectionString">The connection string.</param>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful.</returns>
        public static bool RestoreDBDump(string dbName, string dataPath, string logFilePath, string ConnectionString, out string error)
        {
            error = null;
            bool ret = false;

            SqlConnection SQLCon = null;
            SqlCommand SQLCom = null;

            try
            {
                SQLCon = new SqlConnection(ConnectionString);

                // SINGLE_USER WITH ROLLBACK IMMEDIATE drops other sessions so RESTORE can take
                // exclusive access, and the final statement returns the database to MULTI_USER. If
                // any statement fails, the batch stops with an exception, so the database can be
                // left in SINGLE_USER.
                var script = "USE [master] ALTER DATABASE [" + EscapeIdentifier(dbName) + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE RESTORE DATABASE [" +
                    EscapeIdentifier(dbName) + "] FROM  DISK = N'" + EscapeLiteral(Path.Combine(Application.StartupPath, dbName + ".BAK")) + "' WITH  FILE = 1,  MOVE N'" + EscapeLiteral(dbName) +
                    "' TO N'" + EscapeLiteral(dataPath) + EscapeLiteral(dbName) + ".mdf',  MOVE N'" + EscapeLiteral(dbName) + "_log' TO N'" + EscapeLiteral(logFilePath) + EscapeLiteral(dbName) + "_log.ldf',  NOUNLOAD,  REPLACE,  STATS = 5 ALTER DATABASE [" +
                    EscapeIdentifier(dbName) + "] SET MULTI_USER";

                SQLCom = new SqlCommand(script, SQLCon);
                // A restore can take longer than the default 30 second command timeout, so this
                // allows up to 600 seconds.
                SQLCom.CommandTimeout = 600;
                SQLCon.Open();
                SQLCom.ExecuteNonQuery();
                SQLCon.Close();
                ret = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                ret = false;
            }
            finally
            {
                if (SQLCon != null && SQLCon.State == System.Data.ConnectionState.Open)
                {
                    SQLCon.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Corrects the path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Corrected path.</returns>
        internal static string CorrectPath(string path)
        {
            // Adds a trailing backslash so a file name can be appended directly. Null or empty
            // input is returned unchanged.
            if (!string.IsNullOrEmpty(path) && !path.EndsWith("\\"))
            {
                return path + "\\";
            }

            return path;
        }

        /// <summary>
        /// Opens the firewall ports.
        /// </summary>
        /// <param name="error">The error message.</param>
        /// <returns>True if successful</returns>
        internal static bool OpenFirewallPorts(out string error)
        {
            error = string.Empty;
            bool ret = false;
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = System.IO.Path.Combine(Application.StartupPath,"openfirewallports.bat");
                // The "runas" verb asks Windows to run the batch file elevated, which can bring up
                // a consent prompt.
                p.StartInfo.Verb = "runas";
                p.Start();
                // Success means only that the process started. The method does not wait for it,
                // and the batch file's exit code is never checked.
                ret = true;
            }
            catch(Exception ex)
            {
                // A declined elevation prompt or a missing batch file ends up here, and ret stays
                // false.
                error = ex.Message;
            }
            return ret;
        }
    }
}
