// Stands in for SQL Server: the master catalog (databases and their files, server configuration),
// CREATE DATABASE, BACKUP DATABASE and RESTORE. master.mdf in the data folder is a SQLite file
// holding the tables sys_databases, sys_master_files and sys_configurations, which the statements'
// sys.* names are read from.
//
// A backup file is a text file: comment lines naming the database and its logical files, then
// SQLite statements (CREATE TABLE ...; INSERT INTO ...;) that rebuild the database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Catalog
    {
        public static string DataDir;
        static string MasterFile { get { return Path.Combine(DataDir, "master.mdf"); } }
        static readonly object masterLock = new object();

        public static void Init(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            if (File.Exists(MasterFile)) return;
            using (var c = Open(MasterFile))
            {
                Exec(c, "CREATE TABLE sys_databases (database_id int PRIMARY KEY, name nvarchar(128));" +
                        "CREATE TABLE sys_master_files (database_id int, file_id int, type tinyint, name nvarchar(128), physical_name nvarchar(260));" +
                        "CREATE TABLE sys_configurations (configuration_id int, name nvarchar(35), value int, minimum int, maximum int, value_in_use int, description nvarchar(255), is_dynamic bit, is_advanced bit);" +
                        "INSERT INTO sys_databases VALUES (1, 'master');" +
                        "INSERT INTO sys_configurations VALUES (518, 'show advanced options', 0, 0, 1, 0, 'show advanced options', 1, 0);" +
                        "INSERT INTO sys_configurations VALUES (1562, 'clr enabled', 0, 0, 1, 0, 'CLR user code execution enabled in the server', 1, 1);" +
                        "INSERT INTO sys_configurations VALUES (1579, 'backup compression default', 0, 0, 1, 0, 'Enable compression of backups by default', 1, 0);");
                Exec(c, "INSERT INTO sys_master_files VALUES (1, 1, 0, 'master', @p1), (1, 2, 1, 'mastlog', @p2);",
                     Path.Combine(DataDir, "master.mdf"), Path.Combine(DataDir, "mastlog.ldf"));
            }
        }

        public static SqliteConnection Open(string file)
        {
            var c = new SqliteConnection("Data Source=" + file + ";Pooling=False");
            c.Open();
            return c;
        }

        static int Exec(SqliteConnection c, string sql, params object[] values)
        {
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + (i + 1), values[i] ?? DBNull.Value);
                return cmd.ExecuteNonQuery();
            }
        }

        static object Scalar(string sql, params object[] values)
        {
            lock (masterLock)
                using (var c = Open(MasterFile))
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + (i + 1), values[i]);
                    return cmd.ExecuteScalar();
                }
        }

        /// <summary>The SQLite file of a database, or null when there is no such database.</summary>
        public static string DatabaseFile(string name)
        {
            if (name.Equals("master", StringComparison.OrdinalIgnoreCase)) return MasterFile;
            return Scalar("SELECT f.physical_name FROM sys_databases d JOIN sys_master_files f ON f.database_id = d.database_id AND f.file_id = 1 WHERE d.name = @p1 COLLATE NOCASE", name) as string;
        }

        public static string CanonicalName(string name)
        {
            return (string)Scalar("SELECT name FROM sys_databases WHERE name = @p1 COLLATE NOCASE", name);
        }

        public static string MasterPath { get { return MasterFile; } }

        /// <summary>A Windows path as the client wrote it, read with backslashes as separators.</summary>
        public static string ToPath(string p)
        {
            return Path.GetFullPath(p.Replace('\\', '/'));
        }

        /// <summary>Records a database and its files (logical name, path) in the catalog, replacing an earlier entry of that name.</summary>
        static void Register(string name, List<string[]> files)
        {
            lock (masterLock)
                using (var c = Open(MasterFile))
                {
                    object id;
                    using (var cmd = c.CreateCommand())
                    {
                        cmd.CommandText = "SELECT database_id FROM sys_databases WHERE name = @n COLLATE NOCASE";
                        cmd.Parameters.AddWithValue("@n", name);
                        id = cmd.ExecuteScalar();
                    }
                    if (id == null)
                    {
                        using (var cmd = c.CreateCommand())
                        {
                            cmd.CommandText = "SELECT MAX(database_id) + 1 FROM sys_databases";
                            id = Math.Max(5L, (long)cmd.ExecuteScalar());
                        }
                        Exec(c, "INSERT INTO sys_databases VALUES (@p1, @p2)", id, name);
                    }
                    Exec(c, "DELETE FROM sys_master_files WHERE database_id = @p1", id);
                    for (int i = 0; i < files.Count; i++)
                        Exec(c, "INSERT INTO sys_master_files VALUES (@p1, @p2, @p3, @p4, @p5)", id, i + 1, i == 0 ? 0 : 1, files[i][0], files[i][1]);
                }
        }

        static List<string[]> Files(string database)
        {
            var list = new List<string[]>();
            lock (masterLock)
                using (var c = Open(MasterFile))
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "SELECT f.name, f.physical_name FROM sys_databases d JOIN sys_master_files f ON f.database_id = d.database_id WHERE d.name = @n COLLATE NOCASE ORDER BY f.file_id";
                    cmd.Parameters.AddWithValue("@n", database);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read()) list.Add(new[] { r.GetString(0), r.GetString(1) });
                }
            return list;
        }

        /// <summary>CREATE DATABASE: files are (logical name, path) pairs, data file first.</summary>
        public static void CreateDatabase(string name, List<string[]> files)
        {
            if (DatabaseFile(name) != null)
                throw new SqlError(1801, 16, 3, "Database '" + name + "' already exists. Choose a different database name.");
            // With no file list, only a data file is recorded here, while SQL Server's CREATE
            // DATABASE without file specifications also creates a log file.
            if (files.Count == 0)
                files.Add(new[] { name, Path.Combine(DataDir, name + ".mdf") });
            foreach (string[] f in files)
            {
                f[1] = ToPath(f[1]);
                if (!Directory.Exists(Path.GetDirectoryName(f[1])))
                    throw new SqlError(5123, 16, 1, "CREATE FILE encountered operating system error 3(The system cannot find the path specified.) while attempting to open or create the physical file '" + f[1] + "'.");
                if (File.Exists(f[1]))
                    throw new SqlError(5170, 16, 1, "Cannot create file '" + f[1] + "' because it already exists. Change the file path or the file name, and retry the operation.");
            }
            // Only the first, data file is created on disk. Any further files in the list are
            // recorded in the catalog but never created, unlike SQL Server, which creates every
            // listed file.
            using (var c = Open(files[0][1])) Exec(c, "PRAGMA user_version = 1");
            Register(name, files);
        }

        public static void Configure(string name, int value, Tokens t)
        {
            lock (masterLock)
                using (var c = Open(MasterFile))
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "SELECT value, is_advanced, (SELECT value_in_use FROM sys_configurations WHERE configuration_id = 518) FROM sys_configurations WHERE name = @n COLLATE NOCASE";
                    cmd.Parameters.AddWithValue("@n", name);
                    using (var r = cmd.ExecuteReader())
                    {
                        if (!r.Read() || (r.GetInt64(1) == 1 && r.GetInt64(2) == 0))
                            throw new SqlError(15123, 16, 1, "The configuration option '" + name + "' does not exist, or it may be an advanced option.");
                        t.Info(15457, "Configuration option '" + name + "' changed from " + r.GetInt64(0) + " to " + value + ". Run the RECONFIGURE statement to install.");
                    }
                    // The value is stored without being checked against minimum and maximum,
                    // whereas SQL Server rejects a value outside the option's range.
                    Exec(c, "UPDATE sys_configurations SET value = @p1 WHERE name = @p2 COLLATE NOCASE", value, name);
                }
        }

        public static void Reconfigure()
        {
            lock (masterLock)
                using (var c = Open(MasterFile)) Exec(c, "UPDATE sys_configurations SET value_in_use = value");
        }

        static void Progress(Tokens t, int stats, string action, string database, List<string[]> files, long bytes)
        {
            // All percent messages are sent after the work is done, while SQL Server sends them as
            // it goes.
            if (stats > 0)
                for (int p = stats; p <= 100; p += stats) t.Info(3211, p + " percent processed.");
            long pages = Math.Max(1, (bytes + 8191) / 8192);
            t.Info(4035, "Processed " + pages + " pages for database '" + database + "', file '" + files[0][0] + "' on file 1.");
            // The time is fixed at 0.010 seconds rather than measured as in SQL Server, and pages
            // come from the text length. For 81920 bytes this gives 10 pages and 8.192 MB/sec.
            t.Info(3014, action + " successfully processed " + pages + " pages in 0.010 seconds (" + (bytes / 10000.0).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " MB/sec).");
        }

        /// <summary>BACKUP DATABASE: writes the stand-in's backup form of the database to the file.</summary>
        public static void Backup(string database, string file, int stats, Tokens t)
        {
            string source = DatabaseFile(database);
            if (source == null)
                throw new SqlError(911, 16, 1, "Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
            database = CanonicalName(database) ?? "master";
            List<string[]> files = Files(database);
            var sb = new StringBuilder();
            sb.Append("-- SQL Server stand-in backup: SQLite statements that rebuild the database\n");
            sb.Append("-- database: " + database + "\n");
            foreach (string[] f in files) sb.Append("-- file: " + f[0] + "\n");
            using (var c = Open(source))
            {
                var tables = new List<string>();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "SELECT type, name, sql FROM sqlite_master WHERE sql IS NOT NULL AND name NOT LIKE 'sqlite_%' ORDER BY type = 'table' DESC, rowid";
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            sb.Append(r.GetString(2)).Append(";\n");
                            if (r.GetString(0) == "table") tables.Add(r.GetString(1));
                        }
                }
                foreach (string table in tables)
                    using (var cmd = c.CreateCommand())
                    {
                        cmd.CommandText = "SELECT * FROM \"" + table.Replace("\"", "\"\"") + "\"";
                        using (var r = cmd.ExecuteReader())
                            while (r.Read())
                            {
                                var values = new List<string>();
                                for (int i = 0; i < r.FieldCount; i++) values.Add(Literal(r.GetValue(i)));
                                sb.Append("INSERT INTO \"" + table.Replace("\"", "\"\"") + "\" VALUES (" + string.Join(", ", values) + ");\n");
                            }
                    }
            }
            try
            {
                File.WriteAllText(ToPath(file), sb.ToString());
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new SqlError(3201, 16, 1, "Cannot open backup device '" + file + "'. Operating system error 3(The system cannot find the path specified.).");
            }
            Progress(t, stats, "BACKUP DATABASE", database, files, sb.Length);
        }

        static string Literal(object v)
        {
            if (v is DBNull) return "NULL";
            if (v is long) return v.ToString();
            if (v is double) return ((double)v).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            if (v is byte[]) return "X'" + Convert.ToHexString((byte[])v) + "'";
            return "'" + Convert.ToString(v).Replace("'", "''") + "'";
        }

        /// <summary>Reads a backup file: its database name, logical file names and script.</summary>
        static string ReadBackup(string file, out string database, out List<string> logicalNames)
        {
            database = null;
            logicalNames = new List<string>();
            string path = ToPath(file);
            if (!File.Exists(path))
                throw new SqlError(3201, 16, 2, "Cannot open backup device '" + file + "'. Operating system error 2(The system cannot find the file specified.).");
            string text = File.ReadAllText(path);
            foreach (string line in text.Split('\n'))
            {
                if (line.StartsWith("-- database: ")) database = line.Substring(13).Trim();
                else if (line.StartsWith("-- file: ")) logicalNames.Add(line.Substring(9).Trim());
            }
            if (database == null || logicalNames.Count == 0)
                throw new SqlError(3241, 16, 0, "The media family on device '" + file + "' is incorrectly formed. SQL Server cannot process this media family.");
            return text;
        }

        /// <summary>RESTORE VERIFYONLY: the backup must rebuild a database without error.</summary>
        public static void Verify(string file, Tokens t)
        {
            string database;
            List<string> names;
            string script = ReadBackup(file, out database, out names);
            try
            {
                using (var c = Open(":memory:")) Exec(c, script);
            }
            catch (SqliteException)
            {
                throw new SqlError(3241, 16, 0, "The media family on device '" + file + "' is incorrectly formed. SQL Server cannot process this media family.");
            }
            t.Info(3262, "The backup set on file 1 is valid.");
        }

        /// <summary>RESTORE DATABASE ... FROM DISK ... WITH MOVE logical TO path, REPLACE, STATS.</summary>
        public static void Restore(string database, string file, Dictionary<string, string> moves, bool replace, int stats, Tokens t)
        {
            string backupOf;
            List<string> names;
            string script = ReadBackup(file, out backupOf, out names);
            foreach (string logical in moves.Keys)
                if (!names.Exists(n => n.Equals(logical, StringComparison.OrdinalIgnoreCase)))
                    throw new SqlError(3234, 16, 2, "Logical file '" + logical + "' is not part of database '" + database + "'. Use RESTORE FILELISTONLY to list the logical file names.");
            string existing = DatabaseFile(database);
            if (existing != null && !replace && !backupOf.Equals(database, StringComparison.OrdinalIgnoreCase))
                throw new SqlError(3154, 16, 4, "The backup set holds a backup of a database other than the existing '" + database + "' database.");
            var files = new List<string[]>();
            foreach (string logical in names)
            {
                string path;
                if (!moves.TryGetValue(logical, out path))
                    path = files.Count == 0 && existing != null ? existing : Path.Combine(DataDir, logical + (files.Count == 0 ? ".mdf" : ".ldf"));
                files.Add(new[] { logical, ToPath(path) });
            }
            string target = files[0][1];
            if (!Directory.Exists(Path.GetDirectoryName(target)))
                throw new SqlError(5133, 16, 1, "Directory lookup for the file \"" + target + "\" failed with the operating system error 3(The system cannot find the path specified.).");
            string temp = target + ".restoring";
            File.Delete(temp);
            // Only the data file is rebuilt, through a temporary file moved over it. The other
            // files are registered but not created, unlike SQL Server.
            using (var c = Open(temp)) Exec(c, script);
            File.Move(temp, target, true);
            Register(CanonicalName(database) ?? database, files);
            Progress(t, stats, "RESTORE DATABASE", database, files, script.Length);
        }
    }
}
