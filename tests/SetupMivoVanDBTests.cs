/*
 * Runs the database setup program's Functions against the SQL Server instance from the
 * SqlServerStandIn fixture: the login check, the data-path lookup, enabling CLR, creating a
 * database once and restoring the shipped backups. It then runs inserts, updates and deletes on
 * the restored database in the form the application issues them. The form test drives Form1
 * through FormDriver and asserts on the dialog texts FormDriver records in m_shown and on whether
 * the form is still visible after each Close.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using SetupMivoVanDB;
using Xunit;

namespace Backend.Tests
{
    /// <summary>SetupMivoVanDB's database steps (Functions) against the SQL Server stand-in.</summary>
    public class SetupMivoVanDBTests : IClassFixture<SqlServerStandIn>
    {
        [Fact]
        public void ConnectionCheckAcceptsSaAndRefusesAWrongPassword()
        {
            Exception ex;
            // On success ex comes back null; on failure it holds the exception, which the next
            // lines cast to SqlException.
            Assert.True(Functions.ConnectionOK(SqlServerStandIn.Master, out ex));
            Assert.Null(ex);
            // Only the password in the connection string changes, so the failure can come only
            // from the login.
            Assert.False(Functions.ConnectionOK(SqlServerStandIn.Master.Replace("Password=<sa-password>", "Password=wrong"), out ex));
            // 18456 is SQL Server's error number for a failed login, which matches the message
            // checked next.
            Assert.Equal(18456, ((SqlException)ex).Number);
            Assert.Contains("Login failed for user 'sa'.", ex.Message);
        }

        [Fact]
        public void DataPathIsTheFolderOfMaster()
        {
            string path = Functions.GetSqlExpressDataPath(SqlServerStandIn.Master);
            // The folder ends with a slash, so file names are appended directly, as dir + name +
            // ".mdf" does below.
            Assert.EndsWith("/", path);
            Assert.True(File.Exists(path + "master.mdf"));
        }

        [Fact]
        public void EnableClr()
        {
            Assert.True(Functions.EnableCLR(SqlServerStandIn.Master));
        }

        [Fact]
        public void CreateDatabaseOnceOnly()
        {
            // A fresh name lets reruns create a new database, and the leading letter keeps the
            // name from starting with a digit. The same dir is passed as both data and log folder.
            string dir = SqlServerStandIn.TempFolder(), name = "t" + Guid.NewGuid().ToString("N");
            string error;
            // error is also the assertion message, so a failure shows the server's text.
            Assert.True(Functions.CreateDB(name, dir, dir, SqlServerStandIn.Master, out error), error);
            Assert.True(File.Exists(dir + name + ".mdf"));
            // Creating the same name a second time reports the problem through false and error,
            // not through an exception.
            Assert.False(Functions.CreateDB(name, dir, dir, SqlServerStandIn.Master, out error));
            Assert.Contains("already exists", error);
            // no name.BAK beside the program
            Assert.False(Functions.RestoreDBDump(name, dir, dir, SqlServerStandIn.Master, out error));
            Assert.Contains("Cannot open backup device", error);
        }

        [Fact]
        public void RestoreInitialisesMNeoDBAndGeo()
        {
            string dir = SqlServerStandIn.TempFolder(), error;
            foreach (string db in new[] { "mneodb", "geo" })
            {
                // RestoreDBDump reads <db>.BAK from the program's folder, which under the test host is the host's
                string shipped = Path.Combine(Application.StartupPath, db + ".BAK");
                // Overwrites any copy left by an earlier run. The finally deletes it again,
                // because the form test relies on there being no mneodb.BAK beside the test host.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, db + ".BAK"), shipped, true);
                try
                {
                    // CreateDB fails when an earlier run made the database; the restore replaces it
                    Functions.CreateDB(db, dir, dir, SqlServerStandIn.Master, out error);
                    Assert.True(Functions.RestoreDBDump(db, dir, dir, SqlServerStandIn.Master, out error), error);
                    Assert.True(File.Exists(dir + db + ".mdf"));
                }
                finally
                {
                    File.Delete(shipped);
                }
            }

            using (var con = new SqlConnection(SqlServerStandIn.Database("mneodb")))
            {
                con.Open();
                // History's insert
                var insert = new SqlCommand("INSERT INTO tbl_historie (tbl_person_id, typ, text, linkId, tbl_firma_id) VALUES(@p, @t, @text, @l, @c);", con);
                insert.Parameters.AddWithValue("@p", 7);
                // typ receives the character code of 'R', not the letter.
                insert.Parameters.AddWithValue("@t", (int)'R');
                insert.Parameters.AddWithValue("@text", "Benutzer angemeldet: test");
                insert.Parameters.AddWithValue("@l", 0);
                insert.Parameters.AddWithValue("@c", 1);
                Assert.Equal(1, insert.ExecuteNonQuery());

                // SqlCommandBuilder's insert (with SCOPE_IDENTITY, as DLHelpers adds it), update and delete in a transaction
                SqlTransaction tx = con.BeginTransaction();
                var adapter = new SqlDataAdapter(new SqlCommand("SELECT id, typ, vorname, nachname, geoX, sichtbar FROM tbl_adresse WHERE 1=0;", con, tx));
                var builder = new SqlCommandBuilder(adapter);
                var table = new DataTable("tbl_adresse");
                // With WHERE 1=0, FillSchema loads column and key information but no rows; the
                // AutoIncrement check shows that id is an identity column.
                adapter.FillSchema(table, SchemaType.Source);
                Assert.True(table.Columns["id"].AutoIncrement);
                // A negative seed and step give new rows temporary ids -1, -2 and so on, which
                // cannot clash with positive server ids before the real identity replaces them.
                table.Columns["id"].AutoIncrementSeed = -1;
                table.Columns["id"].AutoIncrementStep = -1;
                // Passing null for id lets AutoIncrement assign -1; the apostrophe in the surname
                // has to survive as a parameter value.
                DataRow row = table.Rows.Add(null, 1, "Anna", "O'Neil", 8.5, true);
                // Cloning keeps the builder's own insert command unchanged when the text is
                // appended.
                var insertCmd = (SqlCommand)((ICloneable)builder.GetInsertCommand()).Clone();
                insertCmd.CommandText += " OPTION (MAXDOP 1);;SELECT SCOPE_IDENTITY() as id";
                // FirstReturnedRecord copies the id column of the SCOPE_IDENTITY row back into the
                // DataRow, replacing -1 with the server's value.
                insertCmd.UpdatedRowSource = UpdateRowSource.FirstReturnedRecord;
                // SqlCommand refuses to execute on a connection with a pending local transaction
                // unless its Transaction is set, so each generated command gets tx.
                insertCmd.Transaction = tx;
                adapter.InsertCommand = insertCmd;
                adapter.Update(table);
                Assert.True((int)row["id"] > 0);
                row["vorname"] = "Anne";
                adapter.UpdateCommand = builder.GetUpdateCommand();
                adapter.UpdateCommand.Transaction = tx;
                adapter.Update(table);
                row.Delete();
                adapter.DeleteCommand = builder.GetDeleteCommand();
                adapter.DeleteCommand.Transaction = tx;
                adapter.Update(table);
                tx.Rollback();

                var count = new SqlCommand("SELECT COUNT(*) FROM tbl_historie WHERE tbl_person_id = @p", con);
                count.Parameters.AddWithValue("@p", 7);
                // Exactly one row, because the restore at the top replaced the database and this
                // insert ran outside the rolled-back transaction.
                Assert.Equal(1, (int)count.ExecuteScalar());
            }
        }
    }

    /// <summary>
    /// SetupMivoVanDB's window: the connection check fills the four folders; closing asks first and
    /// is refused while a restore runs. Its dialogs are answered like the server manager's, so not
    /// beside those tests.
    /// </summary>
    [Collection("registry")]
    public class SetupMivoVanDBFormTests : FormDriver, IClassFixture<SqlServerStandIn>
    {
        [Fact]
        public void ConnectionCheckFillsTheFoldersAndClosingAsksAndWaitsForTheRestore()
        {
            string[] folders = null;
            // openAfterYes starts true, so its assertion passes only if the last Close really hid
            // the form.
            bool openWhileRestoring = false, openAfterNo = false, openAfterYes = true;
            // The answers map to the dialogs in order: Close for the wait message, Close for the
            // restore error, Close for the first confirmation (form stays), and Yes for the second
            // (form closes).
            Run(() =>
            {
                var form = new Form1();
                form.Show();
                // Call invokes the private handler by name; the connection check is what fills the
                // four folder boxes read next.
                Call(form, "btn_testSQLConnection_Click");
                folders = new[] { "tb_mneoDbMdfPath", "tb_mneoDbLdfPath", "tb_geoDbMdfPath", "tb_geoDbLdfPath" }.Select(n => Field<TextBox>(form, n).Text).ToArray();

                // no mneodb.BAK beside the test host: the restore runs, then fails with its message
                Call(form, "btn_initializeMneoDb_Click");
                // Closing while the worker is busy shows the wait message and keeps the form open.
                form.Close();
                openWhileRestoring = form.Visible;
                // Pumps messages until the worker finishes, so its completion can show the error
                // dialog.
                while (Field<BackgroundWorker>(form, "m_restoreMNeoDbWorker").IsBusy)
                    Application.DoEvents();
                // A further pass handles messages still queued when IsBusy turned false.
                Application.DoEvents();
                form.Close();
                openAfterNo = form.Visible;
                form.Close();
                openAfterYes = form.Visible;
            }, Close, Close, Close, Yes);

            // All four boxes hold master's data folder.
            Assert.Equal(Enumerable.Repeat(Functions.GetSqlExpressDataPath(SqlServerStandIn.Master), 4), folders);
            Assert.True(openWhileRestoring);
            Assert.True(openAfterNo);
            Assert.False(openAfterYes);
            Assert.Equal(4, m_shown.Count);
            Assert.StartsWith("MivoVan Datenbank-Setup: Bitte warten", m_shown[0]);
            Assert.StartsWith("Fehler beim Befüllen der Datenbank.: ", m_shown[1]);
            Assert.StartsWith("MivoVan Datenbank-Setup: Sind Sie sicher", m_shown[2]);
            // Both confirmations show the same text; only the answer differs.
            Assert.Equal(m_shown[2], m_shown[3]);
        }
    }
}
