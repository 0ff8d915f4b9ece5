// Stands in for SQL Server: one client connection (prelogin, TLS, login, then SQL batches, RPCs and
// transaction manager requests, MS-TDS 2.2.6).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves one connection strictly in order: prelogin, optional TLS, login, then one reply per
    /// request. Any message type other than batch, RPC, transaction request or attention closes the
    /// connection, whereas SQL Server also accepts bulk load.
    /// </summary>
    class Session
    {
        readonly TcpClient client;
        readonly int id;
        TdsPackets tds;
        Sql sql;
        string loginDatabase;

        public Session(TcpClient client, int id) { this.client = client; this.id = id; }

        public void Run()
        {
            try
            {
                tds = new TdsPackets(client.GetStream());
                byte type, status;
                byte[] msg = tds.Read(out type, out status);
                if (msg == null || type != 0x12) return;
                if (Prelogin(msg)) StartTls();
                msg = tds.Read(out type, out status);
                if (msg == null || type != 0x10 || !Login(msg)) return;
                while ((msg = tds.Read(out type, out status)) != null)
                {
                    // A pooled connection asks for a reset: back to the login database, no open transaction.
                    if ((status & 0x18) != 0) sql.Reset(loginDatabase);
                    var t = new Tokens();
                    switch (type)
                    {
                        case 0x01: Batch(msg, t); break;
                        case 0x03: Rpc(msg, t); break;
                        case 0x0E: TransactionRequest(msg, t); break;
                        case 0x06: t.Done(0xFD, Tokens.DoneAttn, 0, 0); break;
                        default: Program.Log(id, "unsupported message type " + type); return;
                    }
                    tds.Send(0x04, t.ToArray());
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is AuthenticationException)
            {
                Program.Log(id, "connection ended: " + ex.Message);
            }
            catch (Exception ex)
            {
                Program.Log(id, ex.ToString());
            }
            finally
            {
                if (sql != null) sql.Dispose();
                client.Close();
            }
        }

        /// <summary>Answers PRELOGIN; returns true when the client asked for encryption (then TLS follows).</summary>
        bool Prelogin(byte[] msg)
        {
            byte clientEncrypt = 2;
            for (int i = 0; msg[i] != 0xFF; i += 5)
                if (msg[i] == 1) clientEncrypt = msg[(msg[i + 1] << 8) | msg[i + 2]];
            // ENCRYPT_ON (1) or ENCRYPT_REQ (3): full TLS; ENCRYPT_OFF (0) or NOT_SUP (2): answered NOT_SUP, no TLS at all.
            bool tls = clientEncrypt == 1 || clientEncrypt == 3;
            // The version is fixed and MARS is always answered off. A client sending ENCRYPT_OFF
            // gets NOT_SUP, so its login travels in clear, whereas SQL Server would answer
            // ENCRYPT_OFF and still encrypt the login packet.
            byte[][] options = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { (byte)(tls ? 1 : 2) }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var ms = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                ms.WriteByte((byte)i);
                ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
                ms.WriteByte(0); ms.WriteByte((byte)options[i].Length);
                offset += options[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (byte[] o in options) ms.Write(o, 0, o.Length);
            tds.Send(0x04, ms.ToArray());
            return tls;
        }

        void StartTls()
        {
            var wrapper = new PreloginTlsStream(client.GetStream());
            var ssl = new SslStream(wrapper, false);
            ssl.AuthenticateAsServer(Program.Certificate, false, SslProtocols.Tls12, false);
            wrapper.Handshake = false;
            tds.Net = ssl;
        }

        bool Login(byte[] m)
        {
            int packetSize = BitConverter.ToInt32(m, 8);
            string user = Field(m, 40), appName = Field(m, 48), database = Field(m, 68);
            // The password is sent with each byte's nibbles swapped and XORed with 0xA5.
            int ib = BitConverter.ToUInt16(m, 44), cch = BitConverter.ToUInt16(m, 46);
            byte[] pw = new byte[cch * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = m[ib + i] ^ 0xA5;
                pw[i] = (byte)(((b << 4) | (b >> 4)) & 0xFF);
            }
            string password = Encoding.Unicode.GetString(pw);
            Program.Log(id, "login " + user + " database '" + database + "' app '" + appName + "'");

            var t = new Tokens();
            // Only sa with the configured password gets in, whereas SQL Server also admits other
            // SQL logins and Windows authentication.
            if (!string.Equals(user, "sa", StringComparison.OrdinalIgnoreCase) || password != Program.SaPassword)
            {
                t.Error(new SqlError(18456, 14, 1, "Login failed for user '" + user + "'."));
                t.Done(0xFD, Tokens.DoneError, 0, 0);
                tds.Send(0x04, t.ToArray());
                return false;
            }
            if (database == "") database = "master";
            if (Catalog.DatabaseFile(database) == null)
            {
                t.Error(new SqlError(4060, 11, 1, "Cannot open database \"" + database + "\" requested by the login. The login failed."));
                t.Error(new SqlError(18456, 14, 1, "Login failed for user '" + user + "'."));
                t.Done(0xFD, Tokens.DoneError, 0, 0);
                tds.Send(0x04, t.ToArray());
                return false;
            }
            loginDatabase = Catalog.CanonicalName(database);
            sql = new Sql(id);
            sql.Use(loginDatabase);
            t.EnvChange(1, loginDatabase, "master");
            t.Info(5701, "Changed database context to '" + loginDatabase + "'.", 2);
            t.EnvChangeBytes(7, Tokens.Collation, new byte[0]);
            t.EnvChange(2, "us_english", "");
            t.Info(5703, "Changed language setting to us_english.", 1);
            t.LoginAck();
            t.EnvChange(4, (packetSize == 0 ? 4096 : packetSize).ToString(), "4096");
            t.Done(0xFD, 0, 0, 0);
            tds.Send(0x04, t.ToArray());
            return true;
        }

        static string Field(byte[] m, int at)
        {
            int ib = BitConverter.ToUInt16(m, at), cch = BitConverter.ToUInt16(m, at + 2);
            return Encoding.Unicode.GetString(m, ib, cch * 2);
        }

        void Batch(byte[] msg, Tokens t)
        {
            var r = new TdsReader(msg);
            r.SkipAllHeaders();
            string text = r.Unicode((msg.Length - r.Pos) / 2);
            Program.Log(id, "batch: " + text);
            bool ok = sql.Execute(text, null, t, 0xFD);
            t.Done(0xFD, ok ? (ushort)0 : Tokens.DoneError, 0, 0);
        }

        void Rpc(byte[] msg, Tokens t)
        {
            var r = new TdsReader(msg);
            r.SkipAllHeaders();
            while (r.More)
            {
                string proc;
                int len = r.UShort();
                if (len == 0xFFFF)
                {
                    int procId = r.UShort();
                    proc = procId == 10 ? "sp_executesql" : "procedure id " + procId;
                }
                else proc = r.Unicode(len);
                r.UShort();
                var names = new List<string>();
                var values = new List<object>();
                while (r.More && r.Data[r.Pos] != 0xFF && r.Data[r.Pos] != 0x80)
                {
                    names.Add(r.BVarchar());
                    r.Byte();
                    values.Add(r.Value());
                }
                if (r.More) r.Byte();   // separator before the next RPC of a batch
                bool ok = CallProcedure(proc, names, values, t);
                t.ReturnStatus(ok ? 0 : -6);
                t.Done(0xFE, (ushort)((ok ? 0 : Tokens.DoneError) | (r.More ? Tokens.DoneMore : 0)), 0xE0, 0);
            }
        }

        bool CallProcedure(string proc, List<string> names, List<object> values, Tokens t)
        {
            string name = proc.Replace("[", "").Replace("]", "");
            if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) || name.StartsWith("sys.", StringComparison.OrdinalIgnoreCase)) name = name.Substring(4);
            Program.Log(id, "rpc " + name + ": " + string.Join(", ", values.ConvertAll(v => Convert.ToString(v))));
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // The declaration string in the second parameter is never read, so OUTPUT
                // parameters send nothing back, unlike in SQL Server.
                for (int i = 2; i < values.Count; i++) parameters[names[i]] = values[i];
                return sql.Execute(Convert.ToString(values[0]), parameters, t, 0xFF);
            }
            if (name.Equals("sp_configure", StringComparison.OrdinalIgnoreCase) && values.Count == 2)
                return sql.Run(t, () => Catalog.Configure(Convert.ToString(values[0]), Convert.ToInt32(values[1]), t));
            t.Error(new SqlError(2812, 16, 62, "Could not find stored procedure '" + proc + "'."));
            return false;
        }

        void TransactionRequest(byte[] msg, Tokens t)
        {
            var r = new TdsReader(msg);
            r.SkipAllHeaders();
            int request = r.UShort();
            Program.Log(id, "transaction request " + request);
            bool ok = sql.Run(t, () =>
            {
                // Only begin, commit and rollback are served. The isolation level and name in a
                // begin request are ignored, and save requests fail.
                if (request == 5) t.EnvChangeBytes(8, sql.Begin(), new byte[0]);
                else if (request == 7) t.EnvChangeBytes(9, new byte[0], sql.Commit());
                else if (request == 8) t.EnvChangeBytes(10, new byte[0], sql.Rollback());
                else throw SqlError.Unsupported("transaction manager request " + request);
            });
            t.Done(0xFD, ok ? (ushort)0 : Tokens.DoneError, 0, 0);
        }
    }
}
