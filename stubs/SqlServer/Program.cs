// Stands in for SQL Server (Express, instance SQLEXPRESS) for this suite: a TDS 7.4 server on
// 127.0.0.1:1433 and the SQL Browser answer on UDP 1434. Each database is a SQLite file at the path
// CREATE DATABASE names; it handles only the statements the suite sends and answers anything else
// with an error.
//
// Settings (environment):
//   MSSQL_SA_PASSWORD  the sa password (default "<sa-password>", SetupMivoVanDB's default)
//   MSSQL_DATA_DIR     the server's data folder, where master.mdf (the master catalog) lives
//                      (default /var/opt/mssql/data)
//   MSSQL_TLS_CERT, MSSQL_TLS_KEY  PEM certificate and key for TLS (made by stubs/sqlserver.sh)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        public static string SaPassword;
        public static X509Certificate2 Certificate;
        static readonly object logLock = new object();

        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        static void Main()
        {
            SaPassword = Setting("MSSQL_SA_PASSWORD", "<sa-password>");
            Catalog.Init(Setting("MSSQL_DATA_DIR", "/var/opt/mssql/data"));
            string cert = Setting("MSSQL_TLS_CERT", "/var/opt/mssql/tls/sqlserver.crt");
            string key = Setting("MSSQL_TLS_KEY", "/var/opt/mssql/tls/sqlserver.key");
            if (File.Exists(cert) && File.Exists(key))
                Certificate = X509Certificate2.CreateFromPemFile(cert, key);
            else
                Log(0, "no TLS certificate at " + cert + ": clients that require encryption will fail");

            new Thread(Browser) { IsBackground = true }.Start();

            var listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            Log(0, "listening on 127.0.0.1:1433, data folder " + Catalog.DataDir);
            int next = 50;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new Session(client, Interlocked.Increment(ref next));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        /// <summary>SQL Server Browser (MC-SQLR): answers instance queries with the TCP port.</summary>
        static void Browser()
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
            while (true)
            {
                IPEndPoint from = null;
                byte[] req = udp.Receive(ref from);
                if (req.Length == 0 || req[0] < 2 || req[0] > 4) continue;
                string text = "ServerName;" + Dns.GetHostName() + ";InstanceName;SQLEXPRESS;IsClustered;No;Version;16.0.1000.6;tcp;1433;;";
                byte[] body = Encoding.ASCII.GetBytes(text);
                byte[] resp = new byte[body.Length + 3];
                resp[0] = 0x05;
                resp[1] = (byte)body.Length; resp[2] = (byte)(body.Length >> 8);
                Array.Copy(body, 0, resp, 3, body.Length);
                udp.Send(resp, resp.Length, from);
            }
        }

        public static void Log(int session, string text)
        {
            lock (logLock)
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [" + session + "] " + text);
        }
    }
}
