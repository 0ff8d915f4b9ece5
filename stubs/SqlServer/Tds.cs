// Stands in for SQL Server: the TDS packet layer and the tokens the server sends (MS-TDS 2.2.3, 2.2.7).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Reads and writes TDS messages (one or more packets up to the one marked end-of-message).</summary>
    class TdsPackets
    {
        public Stream Net;
        byte packetId;

        public TdsPackets(Stream net) { Net = net; }

        public static byte[] ReadExact(Stream s, int n)
        {
            byte[] b = new byte[n];
            int got = 0;
            while (got < n)
            {
                int k = s.Read(b, got, n - got);
                if (k <= 0) return null;
                got += k;
            }
            return b;
        }

        /// <summary>Returns the message type, the status of its first packet and its payload; null when the client closed.</summary>
        public byte[] Read(out byte type, out byte status)
        {
            type = 0; status = 0;
            var ms = new MemoryStream();
            bool first = true;
            while (true)
            {
                byte[] h = ReadExact(Net, 8);
                if (h == null) return null;
                if (first) { type = h[0]; status = h[1]; first = false; }
                int len = (h[2] << 8) | h[3];
                byte[] body = ReadExact(Net, len - 8);
                if (body == null) return null;
                ms.Write(body, 0, body.Length);
                if ((h[1] & 1) != 0) return ms.ToArray();
            }
        }

        public void Send(byte type, byte[] data)
        {
            // Messages are always cut into packets of at most 4096 bytes here, whereas SQL Server
            // uses the packet size negotiated at login.
            const int max = 4096 - 8;
            int pos = 0;
            do
            {
                int n = Math.Min(max, data.Length - pos);
                bool last = pos + n >= data.Length;
                byte[] p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(last ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                // Header bytes 4 and 5 (the SPID) stay zero in this stub, while SQL Server puts
                // the session's process id there.
                p[6] = ++packetId;
                Array.Copy(data, pos, p, 8, n);
                Net.Write(p, 0, p.Length);
                pos += n;
            } while (pos < data.Length);
            Net.Flush();
        }
    }

    /// <summary>
    /// The stream under the server's SslStream: during the handshake each TLS record travels inside
    /// TDS PRELOGIN packets; once the handshake is done, TLS runs directly on the socket.
    /// </summary>
    class PreloginTlsStream : Stream
    {
        readonly Stream inner;
        public bool Handshake = true;
        byte[] buf = new byte[0];
        int pos;

        public PreloginTlsStream(Stream inner) { this.inner = inner; }

        public override int Read(byte[] b, int o, int c)
        {
            if (!Handshake) return inner.Read(b, o, c);
            if (pos == buf.Length)
            {
                byte[] h = TdsPackets.ReadExact(inner, 8);
                if (h == null) return 0;
                buf = TdsPackets.ReadExact(inner, ((h[2] << 8) | h[3]) - 8) ?? new byte[0];
                pos = 0;
            }
            int k = Math.Min(c, buf.Length - pos);
            Array.Copy(buf, pos, b, o, k);
            pos += k;
            return k;
        }

        public override void Write(byte[] b, int o, int c)
        {
            if (!Handshake) { inner.Write(b, o, c); return; }
            byte[] p = new byte[c + 8];
            p[0] = 0x12; p[1] = 1; p[2] = (byte)((c + 8) >> 8); p[3] = (byte)(c + 8);
            Array.Copy(b, o, p, 8, c);
            inner.Write(p, 0, p.Length);
        }

        public override void Flush() { inner.Flush(); }
        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }

    /// <summary>A result column: its SQL Server type and, for browse mode, where it comes from.</summary>
    class Column
    {
        public string Name;
        public string Type = "nvarchar";   // int, bigint, smallint, tinyint, bit, float, datetime, nvarchar, varbinary
        public int Size = 4000;            // characters for nvarchar, -1 for (max)
        public bool Nullable = true, Identity, Key;
        public string BaseTable, BaseColumn;

        public Column(string name, string type, int size = 4000) { Name = name; Type = type; Size = size; }
    }

    /// <summary>Builds the token stream of one server response.</summary>
    class Tokens
    {
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        public const string ServerName = "SQLEXPRESS";
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };  // Latin1_General_CI_AS

        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;

        public Tokens() { w = new BinaryWriter(ms, Encoding.Unicode); }

        public byte[] ToArray() { return ms.ToArray(); }

        public static byte[] BVarchar(string s)
        {
            s = s ?? "";
            byte[] b = Encoding.Unicode.GetBytes(s);
            byte[] r = new byte[b.Length + 1];
            r[0] = (byte)s.Length;
            Array.Copy(b, 0, r, 1, b.Length);
            return r;
        }

        void UsVarchar(BinaryWriter x, string s) { x.Write((ushort)s.Length); x.Write(Encoding.Unicode.GetBytes(s)); }

        void WithLength(byte token, Action<BinaryWriter> body)
        {
            var m = new MemoryStream();
            body(new BinaryWriter(m));
            w.Write(token);
            w.Write((ushort)m.Length);
            w.Write(m.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            WithLength(0xE3, x => { x.Write(type); x.Write(BVarchar(newValue)); x.Write(BVarchar(oldValue)); });
        }

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            WithLength(0xE3, x => { x.Write(type); x.Write((byte)newValue.Length); x.Write(newValue); x.Write((byte)oldValue.Length); x.Write(oldValue); });
        }

        public void Info(int number, string text, byte state = 1) { Message(0xAB, number, state, 0, text); }

        public void Error(SqlError e) { Message(0xAA, e.Number, e.State, e.Class, e.Message); }

        void Message(byte token, int number, byte state, byte cls, string text)
        {
            WithLength(token, x =>
            {
                x.Write(number); x.Write(state); x.Write(cls);
                UsVarchar(x, text);
                x.Write(BVarchar(ServerName));
                x.Write(BVarchar(""));
                // The line number is always 1 and the procedure name always empty in this stub,
                // whereas SQL Server reports the procedure and the line of the batch where the
                // message arose.
                x.Write(1);
            });
        }

        public void LoginAck()
        {
            WithLength(0xAD, x =>
            {
                x.Write((byte)1);
                // This stub always acknowledges TDS 7.4 and server version 16.0.1000, whatever the
                // client's LOGIN7 asked for; SQL Server answers with the TDS version it agrees on
                // with the client and with its own build number.
                x.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });   // TDS 7.4
                x.Write(BVarchar("Microsoft SQL Server"));
                x.Write(new byte[] { 16, 0, 0x03, 0xE8 });         // 16.0.1000
            });
        }

        public void Done(byte token, ushort status, ushort curCmd, long count)
        {
            w.Write(token); w.Write(status); w.Write(curCmd); w.Write(count);
        }

        public void ReturnStatus(int value) { w.Write((byte)0x79); w.Write(value); }

        public void ColMetadata(List<Column> cols)
        {
            w.Write((byte)0x81);
            w.Write((ushort)cols.Count);
            foreach (Column c in cols)
            {
                w.Write(0u);
                int flags = (c.Nullable ? 1 : 0) | (c.Identity ? 0x10 : 0x08);   // updatable unless identity
                w.Write((ushort)flags);
                switch (c.Type)
                {
                    case "int": w.Write((byte)0x26); w.Write((byte)4); break;
                    case "bigint": w.Write((byte)0x26); w.Write((byte)8); break;
                    case "smallint": w.Write((byte)0x26); w.Write((byte)2); break;
                    case "tinyint": w.Write((byte)0x26); w.Write((byte)1); break;
                    case "bit": w.Write((byte)0x68); w.Write((byte)1); break;
                    case "float": w.Write((byte)0x6D); w.Write((byte)8); break;
                    case "datetime": w.Write((byte)0x6F); w.Write((byte)8); break;
                    case "varbinary": w.Write((byte)0xA5); w.Write((ushort)(c.Size < 0 ? 0xFFFF : c.Size)); break;
                    // Every character column gets the one fixed collation from Collation here,
                    // while SQL Server sends the column's own collation.
                    default: w.Write((byte)0xE7); w.Write((ushort)(c.Size < 0 ? 0xFFFF : c.Size * 2)); w.Write(Collation); break;
                }
                w.Write(BVarchar(c.Name));
            }
        }

        /// <summary>Browse-mode metadata (TABNAME and COLINFO) that gives SqlCommandBuilder the base table and the key.</summary>
        public void BrowseInfo(List<Column> cols)
        {
            var tables = new List<string>();
            foreach (Column c in cols)
                if (c.BaseTable != null && !tables.Contains(c.BaseTable)) tables.Add(c.BaseTable);
            WithLength(0xA4, x =>
            {
                foreach (string t in tables) { x.Write((byte)1); UsVarchar(x, t); }
            });
            WithLength(0xA5, x =>
            {
                for (int i = 0; i < cols.Count; i++)
                {
                    Column c = cols[i];
                    bool different = c.BaseColumn != null && c.BaseColumn != c.Name;
                    byte status = (byte)((c.BaseTable == null ? 0x04 : 0) | (c.Key ? 0x08 : 0) | (different ? 0x20 : 0));
                    x.Write((byte)(i + 1));
                    x.Write((byte)(c.BaseTable == null ? 0 : tables.IndexOf(c.BaseTable) + 1));
                    x.Write(status);
                    if (different) x.Write(BVarchar(c.BaseColumn));
                }
            });
        }

        public void Row(List<Column> cols, object[] values)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++)
            {
                object v = values[i];
                bool isNull = v == null || v is DBNull;
                Column c = cols[i];
                switch (c.Type)
                {
                    case "int": case "bigint": case "smallint": case "tinyint":
                        int n = c.Type == "int" ? 4 : c.Type == "bigint" ? 8 : c.Type == "smallint" ? 2 : 1;
                        if (isNull) { w.Write((byte)0); break; }
                        long l = Convert.ToInt64(v);
                        w.Write((byte)n);
                        if (n == 8) w.Write(l); else if (n == 4) w.Write((int)l); else if (n == 2) w.Write((short)l); else w.Write((byte)l);
                        break;
                    case "bit":
                        if (isNull) w.Write((byte)0); else { w.Write((byte)1); w.Write((byte)(Convert.ToInt64(v) != 0 ? 1 : 0)); }
                        break;
                    case "float":
                        if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(v)); }
                        break;
                    case "datetime":
                        if (isNull) { w.Write((byte)0); break; }
                        DateTime d = v is DateTime ? (DateTime)v : DateTime.Parse(Convert.ToString(v), System.Globalization.CultureInfo.InvariantCulture);
                        w.Write((byte)8);
                        w.Write((int)(d.Date - new DateTime(1900, 1, 1)).TotalDays);
                        w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    default:
                        byte[] b = isNull ? null : v is byte[] ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                        if (c.Size < 0)
                        {
                            // PLP: total length, one chunk, terminator
                            if (b == null) { w.Write(ulong.MaxValue); break; }
                            w.Write((ulong)b.Length);
                            if (b.Length > 0) { w.Write((uint)b.Length); w.Write(b); }
                            w.Write(0u);
                        }
                        else if (b == null) w.Write((ushort)0xFFFF);
                        else { w.Write((ushort)b.Length); w.Write(b); }
                        break;
                }
            }
        }
    }

    /// <summary>A SQL Server error as the server reports it (number, state, class, text).</summary>
    class SqlError : Exception
    {
        public int Number;
        public byte State, Class;

        public SqlError(int number, byte cls, byte state, string message) : base(message)
        {
            Number = number; Class = cls; State = state;
        }

        public static SqlError Unsupported(string what)
        {
            return new SqlError(40000, 16, 1, "The SQL Server stand-in does not support this statement: " + what);
        }
    }

    /// <summary>Reads the little-endian fields of a client message.</summary>
    class TdsReader
    {
        public readonly byte[] Data;
        public int Pos;

        public TdsReader(byte[] data, int pos = 0) { Data = data; Pos = pos; }

        public bool More { get { return Pos < Data.Length; } }
        public byte Byte() { return Data[Pos++]; }
        public ushort UShort() { ushort v = BitConverter.ToUInt16(Data, Pos); Pos += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(Data, Pos); Pos += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(Data, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { byte[] b = new byte[n]; Array.Copy(Data, Pos, b, 0, n); Pos += n; return b; }
        public string Unicode(int chars) { string s = Encoding.Unicode.GetString(Data, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarchar() { return Unicode(Byte()); }

        /// <summary>Skips ALL_HEADERS (TDS 7.2 and later).</summary>
        public void SkipAllHeaders() { Pos += BitConverter.ToInt32(Data, Pos); }

        /// <summary>Reads one RPC parameter value after its TYPE_INFO; returns a value SQLite can bind.</summary>
        public object Value()
        {
            byte t = Byte();
            switch (t)
            {
                case 0x30: return (long)Byte();
                case 0x34: return (long)BitConverter.ToInt16(Bytes(2), 0);
                case 0x38: return (long)Int();
                case 0x7F: return Long();
                case 0x32: return (long)Byte();
                case 0x3E: return BitConverter.ToDouble(Bytes(8), 0);
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        Byte();
                        int n = Byte();
                        if (n == 0) return DBNull.Value;
                        byte[] b = Bytes(n);
                        if (t == 0x26) return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b, 0) : n == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                        if (t == 0x68) return (long)b[0];
                        if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        if (t == 0x6E) return n == 4 ? BitConverter.ToInt32(b, 0) / 10000.0 : ((long)BitConverter.ToInt32(b, 0) << 32 | BitConverter.ToUInt32(b, 4)) / 10000.0;
                        if (t == 0x24) return new Guid(b).ToString();
                        DateTime d = n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                            : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                        return Sql.FormatDate(d);
                    }
                case 0x6A: case 0x6C:
                    {
                        Byte(); Byte(); byte scale = Byte();
                        int n = Byte();
                        if (n == 0) return DBNull.Value;
                        bool positive = Byte() == 1;
                        byte[] b = Bytes(n - 1);
                        decimal m = 0;
                        for (int i = b.Length - 1; i >= 0; i--) m = m * 256 + b[i];
                        for (int i = 0; i < scale; i++) m /= 10;
                        return (double)(positive ? m : -m);
                    }
                case 0x28:
                    {
                        int n = Byte();
                        if (n == 0) return DBNull.Value;
                        byte[] b = Bytes(3);
                        return Sql.FormatDate(new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16));
                    }
                case 0x2A:
                    {
                        int scale = Byte();
                        int n = Byte();
                        if (n == 0) return DBNull.Value;
                        byte[] b = Bytes(n);
                        long ticks = 0;
                        for (int i = n - 4; i >= 0; i--) ticks = ticks * 256 + b[i];
                        for (int i = scale; i < 7; i++) ticks *= 10;
                        int days = b[n - 3] | b[n - 2] << 8 | b[n - 1] << 16;
                        return Sql.FormatDate(new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks));
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        bool text = t != 0xA5 && t != 0xAD;
                        ushort max = UShort();
                        if (text) Bytes(5);
                        byte[] b;
                        if (max == 0xFFFF)
                        {
                            ulong total = (ulong)Long();
                            if (total == ulong.MaxValue) return DBNull.Value;
                            var m = new MemoryStream();
                            int chunk;
                            while ((chunk = Int()) != 0) m.Write(Bytes(chunk), 0, chunk);
                            b = m.ToArray();
                        }
                        else
                        {
                            ushort n = UShort();
                            if (n == 0xFFFF) return DBNull.Value;
                            b = Bytes(n);
                        }
                        if (!text) return b;
                        return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                    }
                default:
                    throw SqlError.Unsupported("parameter type 0x" + t.ToString("X2"));
            }
        }
    }
}
