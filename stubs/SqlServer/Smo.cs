// Stands in for SQL Server: answers to the catalog queries that SMO (MsSqlBackup's Backup and
// Restore.SqlVerify) sends before its BACKUP and RESTORE statements. Each query is recognised by
// its text and answered with the values a SQL Server 2022 Express on Linux would give.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    static class Smo
    {
        /// <summary>Sends one result set; types are "name:type" pairs as in Column.</summary>
        static void Result(Tokens t, byte done, string columns, params object[][] rows)
        {
            var cols = new List<Column>();
            foreach (string c in columns.Split(','))
            {
                string[] p = c.Split(':');
                cols.Add(new Column(p[0], p[1]));
            }
            t.ColMetadata(cols);
            foreach (object[] r in rows) t.Row(cols, r);
            t.Done(done, Tokens.DoneMore | Tokens.DoneCount, 0xC1, rows.Length);
        }

        public static bool Answer(string text, string database, Tokens t, byte done)
        {
            if (text.Contains("SERVERPROPERTY(N'EDITION')") && text.Contains("host_platform"))
            {
                Result(t, done, "DatabaseEngineType:int,Edition:nvarchar,EditionID:bigint,DatabaseEngineEdition:int,ProductVersion:nvarchar,MicrosoftVersion:int,IsFabricServer:int,Collation:nvarchar",
                    new object[] { 1, "Express Edition (64-bit)", -1592396055L, 4, "16.0.1000.6", (16 << 24) | 1000, 0, "SQL_Latin1_General_CP1_CI_AS" });
                Result(t, done, "host_platform:nvarchar", new object[] { "Linux" });
                Result(t, done, "ConnectionProtocol:nvarchar", new object[] { "TCP" });
                return true;
            }
            return false;
        }
    }
}
