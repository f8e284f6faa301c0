using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using QUALANIX;
using Xunit;

namespace QUALANIX.Tests
{
    /// <summary>
    /// Starts the database stand-in (stubs/TdsServer) on a free loopback port with a new database
    /// made from the shipped script, and points the program's connection string at it with a SQL
    /// login, as the Program Options dialog does. The program's session log is created too.
    /// </summary>
    public class Database : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly int Port;
        public readonly string ConnectionString;
        private readonly Process server;
        private readonly string folder;

        public Database()
        {
            folder = Path.Combine(Path.GetTempPath(), "qualanix-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            server = Process.Start(new ProcessStartInfo("dotnet",
                "\"" + Path.Combine(Root, "stubs/TdsServer/bin/Debug/net10.0/TdsServer.dll") + "\" --port " + Port +
                " --db \"" + Path.Combine(folder, "qualityindicators.db") + "\" --init \"" + Path.Combine(Root, "src/Database/qualityindicators.sql") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string line = server.StandardOutput.ReadLine();
            while (line != null && !line.StartsWith("listening"))
                line = server.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("listening"))
                throw new InvalidOperationException("database stand-in did not start: " + server.StandardError.ReadToEnd());

            // The connection that the Program Options dialog saves: server, database, SQL login.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(global.REGISTRY_KEY);
            key.SetValue(global.SERVER_KEY, "127.0.0.1," + Port);
            key.SetValue(global.DATABASE_KEY, "qualityindicators");
            key.SetValue(global.AUTHTYPE_KEY, "1");
            key.SetValue(global.USERNAME_KEY, "qi");
            key.SetValue(global.PASSWORD_KEY, "qi");
            key.Close();
            WProgramOptions.GetDsnFromRegistry();
            ConnectionString = global.ExtractStringFromSS(global.dbSecureConnString);
            if (global.Logger == null)
                global.Logger = new LogWindow();
            // The coefficient files are built beside the program; the test host is elsewhere, so
            // the folder is set as the registry value COMMONAPPDATA_DIR would set it.
            global.CommonAppDataFiles = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        /// <summary>Runs SQL on the test database and returns the first value it reads.</summary>
        public object Sql(string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                return new SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        /// <summary>
        /// The twelve discharges as a load leaves them, their hospital table, then the flag step's own run
        /// (flag rules, risk adjustment, tallies).
        /// </summary>
        public void LoadAndFlag()
        {
            Sql(File.ReadAllText(Path.Combine(Root, "tests/data/discharges.sql")));
            Sql(File.ReadAllText(Path.Combine(Root, "tests/data/hospitals.sql")));
            if (global.Logger.IsDisposed)
                global.Logger = new LogWindow();
            using (RunIndicators flagStep = new RunIndicators())
                typeof(RunIndicators).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(flagStep, null);
        }

        /// <summary>The text of the program's session log.</summary>
        public static string LogText
        {
            get { return global.Logger.Controls.OfType<RichTextBox>().First().Text; }
        }

        /// <summary>
        /// A drag of a control onto another, with the events Mono's drag and drop raises in this
        /// program: the pointer is first over the control's own panel, which takes drops too, then it
        /// enters the target and drops. The dragged control's window has to last through the first
        /// enter, or the drag ends there and nothing is dropped.
        /// </summary>
        public static void Drag(Control dragged, Control onto)
        {
            DataObject data = new DataObject(dragged.GetType().FullName, dragged);
            IntPtr window = dragged.Handle;
            Raise(dragged.Parent, "OnDragEnter", data);
            Assert.Equal(window, dragged.Handle);
            Raise(onto, "OnDragEnter", data);
            Raise(onto, "OnDragDrop", data);
        }

        private static void Raise(Control c, string handler, IDataObject data)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c,
                new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill();
            server.WaitForExit();
            Directory.Delete(folder, true);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "QUALANIX.slnx")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<Database> { }
}
