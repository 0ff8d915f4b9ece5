/*
 * Records user logins and logouts as rows in tbl_historie, building a separate connection from the
 * given connection string for each entry. createEntry turns the entry type into a German message
 * prefix followed by the additional text and hands it to save. save inserts the row and logs any
 * failure instead of throwing.
 */
using System;
using System.Data.SqlClient;

namespace LicenseService
{
    public static class History
    {
        public enum HistoryEntryType
        {
            /// <summary>
            /// The char values are stored as their character codes: LOGIN goes into typ as 82 and
            /// LOGOUT as 83.
            /// </summary>
            LOGIN = 'R',
            LOGOUT = 'S',
        }

        public static void createEntry(HistoryEntryType entryType, int userId, int companyId, int linkId, object additional, string connectionString)
        {
            // additional must be null or a string. Null becomes empty, so the message is just the
            // prefix; any other type throws InvalidCastException at the cast, before anything is
            // saved.
            if (additional == null)
                additional = string.Empty;

            // An entry type without a case here writes nothing.
            switch (entryType)
            {
                case HistoryEntryType.LOGIN:
                    save((int)entryType, userId, companyId, linkId, "Benutzer angemeldet: " + (string)additional, connectionString);
                    break;
                case HistoryEntryType.LOGOUT:
                    save((int)entryType, userId, companyId, linkId, "Benutzer abgemeldet: " + (string)additional, connectionString);
                    break;
            }
        }

        private static bool save(int entryType, int userId, int companyId, int linkId, string text, string connectionString)
        {
            bool res = true;
            SqlConnection firmaConnection = null;

            try
            {
                firmaConnection = new SqlConnection(connectionString);

                SqlCommand insertEntry = new SqlCommand("INSERT INTO tbl_historie (tbl_person_id, typ, text, linkId, tbl_firma_id) VALUES(@p, @t, @text, @l, @c);", firmaConnection);
                insertEntry.Parameters.AddWithValue("@p", userId);
                insertEntry.Parameters.AddWithValue("@t", entryType);
                insertEntry.Parameters.AddWithValue("@text", text);
                insertEntry.Parameters.AddWithValue("@l", linkId);
                insertEntry.Parameters.AddWithValue("@c", companyId);

                firmaConnection.Open();
                insertEntry.ExecuteNonQuery();
                firmaConnection.Close();
            }
            catch (Exception e )
            {
                LicenseService.Logger.writeLine("History save failed" + e.ToString());
            }
            finally
            {
                // Closes the connection when an exception left it open after Open had succeeded.
                if(firmaConnection != null && firmaConnection.State == System.Data.ConnectionState.Open)
                    firmaConnection.Close();
            }
            return res;
        }
    }

}
