/*
 * Moves DataSets to and from a compact byte form, and writes the pending changes of a DataTable
 * back to SQL Server. The bytes are a BinaryFormatter stream wrapped in GZip. Reading goes through
 * DataSetBinder, which binds mscorlib and System.Data types as usual and turns every other type
 * into a plain DataSet. SaveTable works inside the caller's transaction and connection. It points
 * the adapter's select at the target table with a query that returns no rows and lets the command
 * builder derive commands from that schema. It then sends added, modified and deleted rows in that
 * order, and inserts read back the new identity through GetInsertCommandReturnID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.IO.Compression;

namespace LicenseService.DataLayer
{
    public static class DLHelpers
    {
        #region Conversion

        /// <summary>
        /// Reverses GetBytesFromDataSet: it gunzips the bytes and deserializes them. The object
        /// comes back as the type DataSetBinder chose, and the cast to T throws
        /// InvalidCastException if that object is not a T.
        /// </summary>
        public static T GetDataSetFromBytes<T>(byte[] bytes) where T: DataSet
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                using (GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress, true))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new DataSetBinder();
                    return (T)bf.Deserialize(gzipStream);
                }
            }
        }

        public static byte[] GetBytesFromDataSet(DataSet ds)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The GZip stream must be disposed before ToArray, because only then does it write
                // its final compressed block; leaveOpen keeps the MemoryStream readable for that
                // call.
                using (GZipStream gzipStream = new GZipStream(stream, CompressionMode.Compress, true))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(gzipStream, ds);
                }
                return stream.ToArray();
            }
        }

        #endregion

        #region DataBase Stuff

        /// <summary>
        /// Builds an insert command that also returns the identity generated for the new row. It
        /// clones the builder's command so that the builder's own cached insert command stays
        /// unchanged.
        /// </summary>
        public static SqlCommand GetInsertCommandReturnID(this SqlCommandBuilder cb)
        {
            SqlCommand result = (cb.GetInsertCommand() as ICloneable).Clone() as SqlCommand;

            // 1. add OPTION (MAXDOP 1) to query
            if (result.CommandText.Trim().EndsWith(";"))
                result.CommandText = result.CommandText.Trim().Substring(0, result.CommandText.Trim().Length - 1) + " OPTION (MAXDOP 1);";
            else
                result.CommandText += " OPTION (MAXDOP 1);";

            // 2. add new command to query: (this will be returned by ExecuteScalar() in SqlDataAdapter.Update)
            result.CommandText += ";SELECT SCOPE_IDENTITY() as id";

            // With this setting the adapter copies the first returned row into the same-named
            // columns of the DataRow, so the value from SCOPE_IDENTITY lands in the row's id
            // column. Example: INSERT INTO t (a) VALUES (@p1); becomes INSERT INTO t (a) VALUES
            // (@p1) OPTION (MAXDOP 1);;SELECT SCOPE_IDENTITY() as id.
            result.UpdatedRowSource = UpdateRowSource.FirstReturnedRecord;

            return result;
        }

        /// <summary>
        /// Writes the table's pending changes through the adapter within the given transaction;
        /// insert, update and delete each switch on one kind of row. realTableNameOrNull names the
        /// database table when it differs from the DataTable; null or empty falls back to
        /// table.TableName.
        /// </summary>
        public static void SaveTable(SqlDataAdapter adapter, DataTable table, SqlCommandBuilder builder, SqlTransaction transaction, bool insert, bool update, bool delete, string realTableNameOrNull = null)
        {
            try
            {
                SqlConnection conn = adapter.SelectCommand.Connection;
                // WHERE 1=0 returns no rows but still yields the column schema that the command
                // builder needs to generate its insert, update and delete statements.
                if (String.IsNullOrEmpty(realTableNameOrNull))
                    adapter.SelectCommand.CommandText = "SELECT * FROM " + table.TableName + " WHERE 1=0;";
                else
                    adapter.SelectCommand.CommandText = "SELECT * FROM " + realTableNameOrNull + " WHERE 1=0;";

                // restrict the address table to the columns the table actually holds
                if (adapter.SelectCommand.CommandText == "SELECT * FROM tbl_adresse WHERE 1=0;")
                {
                    // nachname4, nachname5 and firma are the columns checked here; each joins the
                    // select list only when the DataTable has it, and the rest are listed
                    // unconditionally.
                    bool hasLastName4 = table.Columns.Contains("nachname4");
                    bool hasLastName5 = table.Columns.Contains("nachname5");
                    bool hasCompany = table.Columns.Contains("firma");
                    adapter.SelectCommand.CommandText = "SELECT id, typ, vorname, nachname, strasse, plz, postfach, ort, email, website, telefon1, telefon2, telefon3, telefon4, telefon5, fax1, fax2, fax3, fax4, fax5, tbl_land_id, titel, tbl_anrede_id, nachname2, nachname3, "
                        + (hasLastName4 ? " nachname4, " : string.Empty) + " "
                        + (hasLastName5 ? " nachname5, " : string.Empty)
                        + (hasCompany ? " firma, " : string.Empty)
                        + " stadtteil, geoX, geoY, locId, sichtbar, geo_manuell FROM tbl_adresse WHERE 1=0;";
                }

                // RefreshSchema runs at most once, before the first command is generated, so the
                // builder reads the select text set above and not a schema cached from an earlier
                // call.
                bool refreshed = false;
                adapter.SelectCommand.Transaction = transaction;
                adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                if (insert)
                {
                    // Selecting by row state sends only added rows in this pass. After a
                    // successful Update these rows become Unchanged, so the update and delete
                    // passes below do not see them again.
                    DataRow[] rows = table.Select(null, null, DataViewRowState.Added);
                    if (rows.Length > 0)
                    {
                        if (!refreshed)
                        {
                            builder.RefreshSchema();
                            refreshed = true;
                        }
                        adapter.InsertCommand = GetInsertCommandReturnID(builder);
                        adapter.InsertCommand.Transaction = transaction;
                        adapter.InsertCommand.Connection = conn;
                            adapter.Update(rows);
                    }
                }
                if (update)
                {
                    DataRow[] rows = table.Select(null, null, DataViewRowState.ModifiedCurrent);
                    if (rows.Length > 0)
                    {
                        if (!refreshed)
                        {
                            builder.RefreshSchema();
                            refreshed = true;
                        }
                        adapter.UpdateCommand = builder.GetUpdateCommand();
                        adapter.UpdateCommand.Transaction = transaction;
                        adapter.UpdateCommand.Connection = conn;
                        adapter.Update(rows);
                    }
                }
                if (delete)
                {
                    DataRow[] rows = table.Select(null, null, DataViewRowState.Deleted);
                    if (rows.Length > 0)
                    {
                        if (!refreshed)
                        {
                            builder.RefreshSchema();
                            refreshed = true;
                        }

                        // The batch size is set to 25 only for the delete pass and restored
                        // afterwards, so inserts and updates run with the caller's setting.
                        int tempBatchupdatesize = adapter.UpdateBatchSize; // fix deletion of files
                        adapter.UpdateBatchSize = 25; // see comments on link at bottom
                        adapter.DeleteCommand = builder.GetDeleteCommand();
                        adapter.DeleteCommand.Transaction = transaction;
                        adapter.DeleteCommand.Connection = conn;
                        // Deletes return nothing to map back into the rows.
                        adapter.DeleteCommand.UpdatedRowSource = UpdateRowSource.None;
                        adapter.Update(rows);
                        // see: http://stackoverflow.com/questions/2217244/sqldataadapter-update-issue-when-deleting-multiple-rows
                        adapter.UpdateBatchSize = tempBatchupdatesize;
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, throw; passes the original exception and stack trace on to the
                // caller.
                LicenseService.Logger.writeLine(ex.ToString());
                throw; // Turn on first chance execptions to see more details in Exception.Source
            }
        }
        #endregion
    }
}
