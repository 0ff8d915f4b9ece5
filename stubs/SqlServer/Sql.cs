// Stands in for SQL Server: runs the T-SQL statements this suite sends for one session. Server
// statements (USE, SET, RECONFIGURE, ALTER DATABASE, CREATE DATABASE, BACKUP, RESTORE) are handled
// here; SELECT, INSERT, UPDATE, DELETE and CREATE/ALTER/DROP TABLE are translated to SQLite and run
// on the database's SQLite file. Anything else is answered with an error.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Holds one session's SQLite connection, open transaction and SET flags, and routes each
    /// statement of a batch either to a server-command branch or, after translation, to SQLite.
    /// SQLite failures are mapped to SQL Server error numbers. Unlike SQL Server, it recognises
    /// statements by regular expressions, so only the matched forms are accepted.
    /// </summary>
    class Sql : IDisposable
    {
        readonly int session;
        string database;
        SqliteConnection conn;
        SqliteTransaction tx;
        long txId;
        bool fmtOnly, browse, noCount;

        // a name, a string literal or a parameter
        const string Tok = @"(\[[^\]]+\]|N?'(?:[^']|'')*'|@\w+|[\w.]+)";

        public Sql(int session) { this.session = session; }

        public void Dispose()
        {
            if (conn != null) conn.Dispose();
        }

        public static string FormatDate(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); }

        public void Use(string name)
        {
            string file = Catalog.DatabaseFile(name);
            if (file == null)
                throw new SqlError(911, 16, 1, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            if (tx != null) throw new SqlError(3902, 16, 1, "USE is not allowed inside a transaction by the SQL Server stand-in.");
            if (conn != null) conn.Dispose();
            database = Catalog.CanonicalName(name) ?? "master";
            conn = Catalog.Open(file);
            conn.CreateFunction("IS_SRVROLEMEMBER", (string role) => role != null && role.Equals("sysadmin", StringComparison.OrdinalIgnoreCase) ? 1 : 0);
            // GETDATE here returns local time as text with milliseconds, whereas SQL Server's
            // GETDATE returns a datetime value.
            conn.CreateFunction("GETDATE", () => FormatDate(DateTime.Now));
            conn.CreateFunction("CHARINDEX", (string find, string text) => find == null || text == null ? (long?)null : text.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1);
            if (database != "master")
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "ATTACH DATABASE @f AS mastercat";
                    cmd.Parameters.AddWithValue("@f", Catalog.MasterPath);
                    cmd.ExecuteNonQuery();
                }
        }

        public void Reset(string loginDatabase)
        {
            // Both reset flags, RESETCONNECTION (0x08) and RESETCONNECTIONSKIPTRAN (0x10), roll
            // back here, whereas SQL Server keeps the open transaction for the skip-transaction
            // reset. Of the session options, only FMTONLY, NO_BROWSETABLE and NOCOUNT go back to
            // off.
            if (tx != null) { tx.Rollback(); tx = null; }
            fmtOnly = browse = noCount = false;
            if (database != loginDatabase) Use(loginDatabase);
        }

        public byte[] Begin()
        {
            // SQL Server instead allows nested BEGIN TRANSACTION, counting it in @@TRANCOUNT and
            // committing only at the outermost COMMIT.
            if (tx != null) throw new SqlError(50000, 16, 1, "The SQL Server stand-in does not nest transactions.");
            // deferred: no lock on the file until the transaction reads or writes
            tx = conn.BeginTransaction(true);
            return BitConverter.GetBytes(++txId);
        }

        public byte[] Commit()
        {
            if (tx == null) throw new SqlError(3902, 16, 1, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            tx.Commit(); tx = null;
            return BitConverter.GetBytes(txId);
        }

        public byte[] Rollback()
        {
            if (tx == null) throw new SqlError(3903, 16, 1, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            tx.Rollback(); tx = null;
            return BitConverter.GetBytes(txId);
        }

        /// <summary>Runs an action, turning its failure into an ERROR token; false when it failed.</summary>
        public bool Run(Tokens t, Action action)
        {
            SqlError error;
            try
            {
                action();
                return true;
            }
            catch (SqlError e) { error = e; }
            catch (SqliteException e) { error = Map(e); }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { error = new SqlError(245, 16, 1, "Conversion failed: " + e.Message); }
            t.Error(error);
            Program.Log(session, "error " + error.Number + ": " + error.Message);
            return false;
        }

        static SqlError Map(SqliteException e)
        {
            // the SQLite message without the provider's "SQLite Error 1: '...'." around it
            string m = Regex.Replace(e.Message, @"^SQLite Error \d+: '(.*)'\.$", "$1", RegexOptions.Singleline);
            Match x;
            if ((x = Regex.Match(m, "no such table: (?:\\w+\\.)?([\\w.]+)")).Success) return new SqlError(208, 16, 1, "Invalid object name '" + x.Groups[1].Value + "'.");
            if ((x = Regex.Match(m, "no such column: ([\\w.]+)")).Success) return new SqlError(207, 16, 1, "Invalid column name '" + x.Groups[1].Value + "'.");
            if ((x = Regex.Match(m, "near \"([^\"]*)\": syntax error")).Success) return new SqlError(102, 15, 1, "Incorrect syntax near '" + x.Groups[1].Value + "'.");
            if ((x = Regex.Match(m, "table \"?([^\" ]+)\"? already exists")).Success) return new SqlError(2714, 16, 6, "There is already an object named '" + x.Groups[1].Value + "' in the database.");
            if ((x = Regex.Match(m, "NOT NULL constraint failed: (\\w+)\\.(\\w+)")).Success) return new SqlError(515, 16, 2, "Cannot insert the value NULL into column '" + x.Groups[2].Value + "', table '" + x.Groups[1].Value + "'; column does not allow nulls. INSERT fails.");
            // Every UNIQUE failure is reported as primary key violation 2627, though SQL Server
            // gives 2601 for a unique index and names the constraint and table.
            if (m.Contains("UNIQUE constraint failed")) return new SqlError(2627, 14, 1, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key (" + m + ").");
            return new SqlError(50000, 16, 1, m);
        }

        /// <summary>Runs a batch (or sp_executesql's statement); stops at the first error.</summary>
        public bool Execute(string text, Dictionary<string, object> parameters, Tokens t, byte doneToken)
        {
            return Run(t, () =>
            {
                if (Smo.Answer(text, database, t, doneToken)) return;
                foreach (string s in Split(text)) Statement(s, parameters ?? new Dictionary<string, object>(), t, doneToken);
            });
        }

        static readonly HashSet<string> starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "USE", "ALTER", "RESTORE", "BACKUP", "CREATE", "DROP", "RECONFIGURE", "DECLARE", "EXEC", "EXECUTE", "INSERT", "DELETE", "UPDATE", "SET", "SELECT" };

        /// <summary>Splits a batch into statements at semicolons and at the words that begin a statement.</summary>
        public static List<string> Split(string text)
        {
            var list = new List<string>();
            var cur = new StringBuilder();
            string first = null, prev = null;
            int depth = 0;
            Action flush = () => { if (cur.ToString().Trim() != "") list.Add(cur.ToString().Trim()); cur.Clear(); first = null; prev = null; };
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'' || c == '[' || c == '"')
                {
                    char end = c == '[' ? ']' : c;
                    int j = i + 1;
                    while (j < text.Length && !(text[j] == end && !(j + 1 < text.Length && text[j + 1] == end))) j += text[j] == end ? 2 : 1;
                    cur.Append(text, i, Math.Min(j + 1, text.Length) - i);
                    i = j;
                }
                else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                {
                    while (i < text.Length && text[i] != '\n') i++;
                    cur.Append(' ');
                }
                else if (c == ';' && depth == 0) flush();
                else if (char.IsLetter(c) && (i == 0 || !(char.IsLetterOrDigit(text[i - 1]) || text[i - 1] == '_' || text[i - 1] == '@' || text[i - 1] == '.')))
                {
                    int j = i;
                    while (j < text.Length && (char.IsLetterOrDigit(text[j]) || text[j] == '_')) j++;
                    string word = text.Substring(i, j - i).ToUpperInvariant();
                    bool starts = depth == 0 && first != null && starters.Contains(word);
                    if (word == "SET" && (first == "UPDATE" || first == "ALTER")) starts = false;
                    if (word == "SELECT" && (first == "INSERT" || first == "CREATE" || prev == "UNION" || prev == "ALL")) starts = false;
                    if (starts) flush();
                    if (first == null) first = word;
                    prev = word;
                    cur.Append(text, i, j - i);
                    i = j - 1;
                }
                else
                {
                    if (c == '(') depth++;
                    if (c == ')') depth--;
                    cur.Append(c);
                }
            }
            flush();
            return list;
        }

        static string Unquote(string token, Dictionary<string, object> p)
        {
            if (token.StartsWith("@"))
            {
                object v;
                if (!p.TryGetValue(token, out v)) throw new SqlError(137, 15, 2, "Must declare the scalar variable \"" + token + "\".");
                return Convert.ToString(v);
            }
            if (token.StartsWith("[")) return token.Substring(1, token.Length - 2).Replace("]]", "]");
            if (token.StartsWith("N'")) token = token.Substring(1);
            if (token.StartsWith("'")) return token.Substring(1, token.Length - 2).Replace("''", "'");
            return token;
        }

        static int Stats(string options)
        {
            Match m = Regex.Match(options ?? "", @"\bSTATS\s*(?:=\s*(\d+))?", RegexOptions.IgnoreCase);
            return !m.Success ? 0 : m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 10;
        }

        void Statement(string s, Dictionary<string, object> p, Tokens t, byte doneToken)
        {
            const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            Match m;
            string word = Regex.Match(s, @"^\w+").Value.ToUpperInvariant();
            if (tx != null && Regex.IsMatch(s, @"^(BACKUP|RESTORE)\b", I))
                throw new SqlError(3021, 16, 0, "Cannot perform a backup or restore operation within a transaction.");
            if (tx != null && (m = Regex.Match(s, @"^(CREATE|ALTER)\s+DATABASE\b", I)).Success)
                throw new SqlError(226, 16, 6, m.Groups[1].Value.ToUpperInvariant() + " DATABASE statement not allowed within multi-statement transaction.");
            if ((m = Regex.Match(s, @"^USE\s+" + Tok + @"\s*$", I)).Success)
            {
                string old = database;
                Use(Unquote(m.Groups[1].Value, p));
                t.EnvChange(1, database, old);
                t.Info(5701, "Changed database context to '" + database + "'.");
            }
            else if (word == "SET")
                SetOption(s);
            else if (Regex.IsMatch(s, @"^RECONFIGURE(\s+WITH\s+OVERRIDE)?$", I))
                Catalog.Reconfigure();
            else if ((m = Regex.Match(s, @"^ALTER\s+DATABASE\s+" + Tok + @"\s+SET\s+(SINGLE_USER|MULTI_USER)(\s+WITH\s+ROLLBACK\s+IMMEDIATE)?$", I)).Success)
            {
                // Only the database's existence is checked. The access mode is not changed and no
                // other session is disconnected, whereas SQL Server switches the database to
                // single-user and, with ROLLBACK IMMEDIATE, rolls back other connections.
                string name = Unquote(m.Groups[1].Value, p);
                if (Catalog.DatabaseFile(name) == null)
                    throw new SqlError(5011, 14, 7, "User does not have permission to alter database '" + name + "', the database does not exist, or the database is not in a state that allows access checks.");
            }
            else if ((m = Regex.Match(s, @"^CREATE\s+DATABASE\s+" + Tok + @"(.*)$", I)).Success)
            {
                var files = new List<string[]>();
                foreach (Match f in Regex.Matches(m.Groups[2].Value, @"\(\s*NAME\s*=\s*" + Tok + @"\s*,\s*FILENAME\s*=\s*" + Tok, I))
                    files.Add(new[] { Unquote(f.Groups[1].Value, p), Unquote(f.Groups[2].Value, p) });
                Catalog.CreateDatabase(Unquote(m.Groups[1].Value, p), files);
            }
            else if ((m = Regex.Match(s, @"^BACKUP\s+DATABASE\s+" + Tok + @"\s+TO\s+DISK\s*=\s*" + Tok + @"(\s+WITH\s+.*)?$", I)).Success)
                Catalog.Backup(Unquote(m.Groups[1].Value, p), Unquote(m.Groups[2].Value, p), Stats(m.Groups[3].Value), t);
            else if ((m = Regex.Match(s, @"^RESTORE\s+VERIFYONLY\s+FROM\s+DISK\s*=\s*" + Tok + @"(\s+WITH\s+.*)?$", I)).Success)
                Catalog.Verify(Unquote(m.Groups[1].Value, p), t);
            else if ((m = Regex.Match(s, @"^RESTORE\s+DATABASE\s+" + Tok + @"\s+FROM\s+DISK\s*=\s*" + Tok + @"(\s+WITH\s+.*)?$", I)).Success)
            {
                var moves = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (Match mv in Regex.Matches(m.Groups[3].Value, @"\bMOVE\s+" + Tok + @"\s+TO\s+" + Tok, I))
                    moves[Unquote(mv.Groups[1].Value, p)] = Unquote(mv.Groups[2].Value, p);
                Catalog.Restore(Unquote(m.Groups[1].Value, p), Unquote(m.Groups[2].Value, p), moves,
                    Regex.IsMatch(m.Groups[3].Value, @"\bREPLACE\b", I), Stats(m.Groups[3].Value), t);
            }
            else if (Regex.IsMatch(s, @"^(SELECT|INSERT|UPDATE|DELETE|(CREATE|ALTER|DROP)\s+TABLE|CREATE\s+(UNIQUE\s+)?INDEX)\b", I))
            {
                RunSqlite(s, p, t, doneToken);
                return;
            }
            else
                throw SqlError.Unsupported(s.Length > 200 ? s.Substring(0, 200) + "..." : s);
            t.Done(doneToken, Tokens.DoneMore, 0, 0);
        }

        void SetOption(string s)
        {
            // Apart from the three tracked flags, only the accepted list below passes, and
            // everything else throws. Among the accepted options, ROWCOUNT, XACT_ABORT and
            // IMPLICIT_TRANSACTIONS have no effect here, unlike SQL Server, where they limit rows,
            // roll back on error and open transactions implicitly.
            Match m = Regex.Match(s, @"^SET\s+(\w+)\s+(ON|OFF)$", RegexOptions.IgnoreCase);
            string option = m.Groups[1].Value.ToUpperInvariant();
            bool on = m.Groups[2].Value.ToUpperInvariant() == "ON";
            if (option == "FMTONLY") fmtOnly = on;
            else if (option == "NO_BROWSETABLE") browse = on;
            else if (option == "NOCOUNT") noCount = on;
            // session options that change nothing here
            else if (Regex.IsMatch(s, @"^SET\s+(ANSI_\w+|QUOTED_IDENTIFIER|ARITHABORT|CONCAT_NULL_YIELDS_NULL|NUMERIC_ROUNDABORT|IMPLICIT_TRANSACTIONS|CURSOR_CLOSE_ON_COMMIT|XACT_ABORT)\s+(ON|OFF)$|^SET\s+(TEXTSIZE|LOCK_TIMEOUT|ROWCOUNT)\s+-?\d+$|^SET\s+(DATEFORMAT\s+\w+|LANGUAGE\s+.+|DATEFIRST\s+\d+|TRANSACTION\s+ISOLATION\s+LEVEL\s+.+|DEADLOCK_PRIORITY\s+\w+)$", RegexOptions.IgnoreCase))
                return;
            else throw SqlError.Unsupported(s);
        }

        /// <summary>T-SQL to SQLite for what the suite writes: [names], N'..', dbo., sys.*, TOP, SCOPE_IDENTITY(), ISNULL, LEN, OPTION, IDENTITY.</summary>
        public string Translate(string s)
        {
            var sb = new StringBuilder();
            var code = new StringBuilder();
            Func<string, string> codeRules = c =>
            {
                const RegexOptions I = RegexOptions.IgnoreCase;
                c = Regex.Replace(c, @"\b(?:master\.)?(?:dbo\.)?sys\.(\w+)", (database == "master" ? "" : "mastercat.") + "sys_$1", I);
                c = Regex.Replace(c, @"(?<![\w.])(?:dbo|""dbo"")\.", "", I);
                c = Regex.Replace(c, @"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()", I);
                c = Regex.Replace(c, @"\bISNULL\s*\(", "ifnull(", I);
                // SQL Server's LEN ignores trailing spaces while SQLite's length counts them, so
                // 'ab ' gives 3 here and 2 there.
                c = Regex.Replace(c, @"\bLEN\s*\(", "length(", I);
                c = Regex.Replace(c, @"\bOPTION\s*\(\s*MAXDOP\s+\d+\s*\)", "", I);
                // NOLOCK hints are dropped, so reads take SQLite's normal locks instead of reading
                // uncommitted rows.
                c = Regex.Replace(c, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", I);
                c = Regex.Replace(c, @"\(\s*max\s*\)", "(-1)", I);
                // The seed and increment are dropped, so AUTOINCREMENT numbers an empty table from
                // 1 in steps of 1, whatever IDENTITY(seed, step) said.
                c = Regex.Replace(c, @"\b(?:int|bigint)\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?(\s+PRIMARY\s+KEY(\s+CLUSTERED)?)?", "INTEGER PRIMARY KEY AUTOINCREMENT", I);
                return c;
            };
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                bool nString = (c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\'' && (i == 0 || !char.IsLetterOrDigit(s[i - 1]));
                if (c == '\'' || c == '[' || nString)
                {
                    if (nString) i++;
                    char end = s[i] == '[' ? ']' : '\'';
                    int j = i + 1;
                    var lit = new StringBuilder();
                    while (j < s.Length && !(s[j] == end && !(j + 1 < s.Length && s[j + 1] == end)))
                    {
                        lit.Append(s[j]);
                        j += s[j] == end ? 2 : 1;
                    }
                    sb.Append(codeRules(code.ToString()));
                    code.Clear();
                    // [name] becomes "name"; 'text' keeps its quotes
                    sb.Append(end == ']' ? "\"" + lit.ToString().Replace("\"", "\"\"") + "\""
                                         : "'" + lit.ToString().Replace("'", "''") + "'");
                    i = j;
                }
                else code.Append(c);
            }
            sb.Append(codeRules(code.ToString()));
            string r = sb.ToString().Trim();
            Match top = Regex.Match(r, @"^SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s", RegexOptions.IgnoreCase);
            if (top.Success) r = "SELECT " + r.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            if (Regex.IsMatch(r, @"INTEGER PRIMARY KEY AUTOINCREMENT"))
                r = Regex.Replace(r, @",\s*CONSTRAINT\s+\S+\s+PRIMARY\s+KEY(\s+CLUSTERED)?\s*\([^)]*\)", "", RegexOptions.IgnoreCase);
            return r;
        }

        void RunSqlite(string statement, Dictionary<string, object> p, Tokens t, byte doneToken)
        {
            string q = Translate(statement);
            if (q != statement) Program.Log(session, "sqlite: " + q);
            bool select = q.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase);
            if (!select && fmtOnly) { t.Done(doneToken, Tokens.DoneMore, 0, 0); return; }
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = q;
                cmd.Transaction = tx;
                foreach (var kv in p)
                    if (q.IndexOf(kv.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                        cmd.Parameters.AddWithValue(kv.Key, kv.Value ?? DBNull.Value);
                ushort count = noCount ? (ushort)0 : Tokens.DoneCount;
                if (!select)
                {
                    int n = cmd.ExecuteNonQuery();
                    string verb = q.Substring(0, 6).ToUpperInvariant();
                    ushort cur = verb == "INSERT" ? (ushort)0xC3 : verb == "UPDATE" ? (ushort)0xC5 : verb == "DELETE" ? (ushort)0xC4 : (ushort)0;
                    t.Done(doneToken, (ushort)(Tokens.DoneMore | (cur != 0 ? count : 0)), cur, Math.Max(n, 0));
                    return;
                }
                using (var reader = cmd.ExecuteReader())
                {
                    List<Column> cols = Columns(reader);
                    var rows = new List<object[]>();
                    while (!fmtOnly && reader.Read())
                    {
                        var v = new object[reader.FieldCount];
                        reader.GetValues(v);
                        rows.Add(v);
                    }
                    for (int i = 0; i < cols.Count; i++)
                        if (cols[i].Type == null) Infer(cols[i], rows, i);
                    t.ColMetadata(cols);
                    if (browse) t.BrowseInfo(cols);
                    foreach (object[] row in rows) t.Row(cols, row);
                    t.Done(doneToken, (ushort)(Tokens.DoneMore | count), 0xC1, rows.Count);
                }
            }
        }

        /// <summary>Result columns with the SQL Server type declared in the base table (Type null: infer from the values).</summary>
        List<Column> Columns(SqliteDataReader reader)
        {
            var cols = new List<Column>();
            DataTable schema = reader.GetSchemaTable();
            foreach (DataRow r in schema.Rows)
            {
                var c = new Column((string)r["ColumnName"], null);
                string table = r["BaseTableName"] as string, column = r["BaseColumnName"] as string, db = r["BaseSchemaName"] as string;
                if (!string.IsNullOrEmpty(table) && !string.IsNullOrEmpty(column))
                {
                    c.BaseTable = table;
                    c.BaseColumn = column;
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "PRAGMA \"" + (db ?? "main") + "\".table_info(\"" + table.Replace("\"", "\"\"") + "\")";
                        cmd.Transaction = tx;
                        int keys = 0;
                        string decl = null;
                        bool notNull = false, pk = false;
                        using (var ti = cmd.ExecuteReader())
                            while (ti.Read())
                            {
                                if (ti.GetInt64(5) > 0) keys++;
                                if (ti.GetString(1).Equals(column, StringComparison.OrdinalIgnoreCase))
                                {
                                    decl = ti.GetString(2); notNull = ti.GetInt64(3) == 1; pk = ti.GetInt64(5) > 0;
                                }
                            }
                        if (decl != null) SetType(c, decl);
                        c.Key = pk;
                        c.Identity = pk && keys == 1 && decl.Equals("INTEGER", StringComparison.OrdinalIgnoreCase);
                        c.Nullable = !notNull && !pk;
                    }
                }
                cols.Add(c);
            }
            return cols;
        }

        static void SetType(Column c, string decl)
        {
            decl = decl.ToLowerInvariant();
            Match m = Regex.Match(decl, @"\(\s*(-?\d+)");
            int size = m.Success ? int.Parse(m.Groups[1].Value) : 4000;
            string name = Regex.Match(decl, @"^\w*").Value;
            switch (name)
            {
                case "int": case "integer": c.Type = "int"; break;
                case "bigint": case "smallint": case "tinyint": case "bit": c.Type = name; break;
                // Exact types decimal, numeric and money reach the client as float, and on the
                // next line datetime2, date and smalldatetime as datetime, whereas SQL Server
                // keeps each declared type.
                case "float": case "real": case "double": case "decimal": case "numeric": case "money": c.Type = "float"; break;
                case "datetime": case "datetime2": case "date": case "smalldatetime": c.Type = "datetime"; break;
                case "varbinary": case "binary": case "image": case "blob": c.Type = "varbinary"; c.Size = m.Success && size > 0 && size <= 8000 ? size : -1; break;
                default: c.Type = "nvarchar"; c.Size = name == "ntext" || name == "text" || size < 0 || size > 4000 ? -1 : size; break;
            }
        }

        static void Infer(Column c, List<object[]> rows, int i)
        {
            c.Type = "int";
            foreach (object[] row in rows)
            {
                object v = row[i];
                if (v is long && ((long)v > int.MaxValue || (long)v < int.MinValue)) c.Type = "bigint";
                else if (v is double) c.Type = "float";
                else if (v is byte[]) { c.Type = "varbinary"; c.Size = -1; }
                else if (v is string) { c.Type = "nvarchar"; c.Size = ((string)v).Length > 4000 ? -1 : 4000; }
            }
        }
    }
}
