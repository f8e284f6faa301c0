// Stand-in for SQL Server, which these machines can't have, done by SQLite: the console program.
// It listens on 127.0.0.1 (port 1433 unless --port names another), speaks TDS as the client
// library of the program speaks it, and hands the statements to one SQLite database file.
//   --port N        port to listen on (default 1433)
//   --db PATH       the SQLite file (default qualityindicators.db in the current folder)
//   --init PATH     a T-SQL script run statement by statement when the db file does not exist yet
//   --user NAME, --password TEXT   when given, a SQL login must name them
//   --trace         writes each request received to standard error
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

static class Program
{
    // Every use of SQLite, by every client, goes through this lock.
    public static readonly object DbLock = new object();
    public static string DbPath = "qualityindicators.db";
    public static string User, Password;
    public static bool Trace;

    static int Main(string[] args)
    {
        int port = 1433;
        string init = null;
        for (int i = 0; i < args.Length; i += 2)
        {
            if (args[i] == "--trace") { Trace = true; i--; continue; }
            if (i + 1 == args.Length) { Console.Error.WriteLine("setting " + args[i] + " needs a value"); return 2; }
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--db": DbPath = args[i + 1]; break;
                case "--init": init = args[i + 1]; break;
                case "--user": User = args[i + 1]; break;
                case "--password": Password = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown setting " + args[i]); return 2;
            }
        }
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        if (init != null && !File.Exists(DbPath))
        {
            try
            {
                RunInit(init);
            }
            catch (Exception ex)
            {
                // no half-made database is left behind to be taken as made
                SqliteConnection.ClearAllPools();
                File.Delete(DbPath);
                Console.Error.WriteLine("init: " + ex.Message);
                return 1;
            }
        }

        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Thread t = new Thread(() => new TdsSession(client).Run());
            t.IsBackground = true;
            t.Start();
        }
    }

    public static SqliteConnection OpenDb()
    {
        SqliteConnection conn = new SqliteConnection("Data Source=" + DbPath);
        conn.Open();
        TSqlDialect.Register(conn);
        using (SqliteCommand cmd = conn.CreateCommand())
        {
            cmd.CommandText = "PRAGMA synchronous = OFF";
            cmd.ExecuteNonQuery();
        }
        return conn;
    }

    // Creates the database from a T-SQL script; a statement that fails is reported and skipped.
    static void RunInit(string script)
    {
        int done = 0, failed = 0;
        using (SqliteConnection conn = OpenDb())
        using (SqliteTransaction tx = conn.BeginTransaction())
        {
            foreach (string stmt in TSqlDialect.Translate(File.ReadAllText(script)))
            {
                if (stmt.Trim().Length == 0)
                    continue;
                try
                {
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        cmd.Transaction = tx;
                        cmd.CommandText = stmt;
                        cmd.ExecuteNonQuery();
                    }
                    done++;
                }
                catch (SqliteException ex)
                {
                    failed++;
                    string head = stmt.Trim();
                    Console.Error.WriteLine("init: " + ex.Message + " in: " + (head.Length > 120 ? head.Substring(0, 120) : head));
                }
            }
            tx.Commit();
        }
        Console.Error.WriteLine("init: " + done + " statements run, " + failed + " failed");
    }
}
