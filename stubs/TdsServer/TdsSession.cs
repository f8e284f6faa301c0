// Stand-in for SQL Server, which these machines can't have, done by SQLite: one client
// connection. It answers PRELOGIN and LOGIN7, runs SQL batches, RPCs (sp_executesql and stored
// procedures) and bulk loads against the SQLite file, and answers attention packets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

sealed class TdsSession
{
    const int DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
    const int DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;

    static readonly Regex BulkMeta = new Regex(@"^\s*select\s+@@trancount\s*;\s*SET\s+FMTONLY\s+ON\s+select\s+\*\s+from\s+(.+?)\s+SET\s+FMTONLY\s+OFF\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    static readonly Regex InsertBulk = new Regex(@"^\s*insert\s+bulk\s+(.+?)\s*\(", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    static readonly Regex SetOption = new Regex(@"\bSET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\s*;?", RegexOptions.IgnoreCase);
    static readonly Regex ParamName = new Regex(@"(?<![@\w])@[A-Za-z_#][\w@$#]*");
    static readonly Regex NamePart = new Regex(@"\[((?:[^\]]|\]\])*)\]|""((?:[^""]|"""")*)""|([^.\s\[""]+)");

    readonly TcpClient client;
    NetworkStream net;
    int packetSize = 4096;
    byte packetId;
    SqliteConnection db;
    string bulkTable;

    public TdsSession(TcpClient client) { this.client = client; }

    public void Run()
    {
        try
        {
            net = client.GetStream();
            int type;
            byte[] msg;
            while ((msg = ReadMessage(out type)) != null)
            {
                if (Program.Trace && type != 0x01 && type != 0x03) Console.Error.WriteLine("request type 0x" + type.ToString("X2") + ", " + msg.Length + " bytes");
                if (type == 0x12) Prelogin();
                else if (type == 0x10) { if (!Login(msg)) break; }
                else if (db == null) break;
                else if (type == 0x01) Batch(msg);
                else if (type == 0x03) Rpc(msg);
                else if (type == 0x07) BulkLoad(msg);
                else if (type == 0x06)
                {
                    // The request before it has been answered in full; this acknowledges the attention.
                    bulkTable = null;
                    TdsBuf o = new TdsBuf();
                    Done(o, DONE, DONE_ATTN, 0, 0);
                    Send(o);
                }
                else
                {
                    TdsBuf o = new TdsBuf();
                    Error(o, "request type 0x" + type.ToString("X2") + " is not supported", 50000, 16);
                    Done(o, DONE, DONE_ERROR, 0, 0);
                    Send(o);
                }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (Exception ex) { Console.Error.WriteLine("session: " + ex); }
        finally
        {
            client.Close();
            if (db != null)
                lock (Program.DbLock) db.Dispose();
        }
    }

    // ---- packets

    bool ReadFull(byte[] buf, int off, int n)
    {
        while (n > 0)
        {
            int got = net.Read(buf, off, n);
            if (got <= 0) return false;
            off += got;
            n -= got;
        }
        return true;
    }

    // One message: the payloads of its packets up to the one marked end of message.
    byte[] ReadMessage(out int type)
    {
        MemoryStream ms = new MemoryStream();
        byte[] hdr = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadFull(hdr, 0, 8)) return null;
            type = hdr[0];
            int len = hdr[2] << 8 | hdr[3];
            byte[] body = new byte[len - 8];
            if (!ReadFull(body, 0, body.Length)) return null;
            ms.Write(body, 0, body.Length);
            if ((hdr[1] & 0x01) != 0) return ms.ToArray();
        }
    }

    void Send(TdsBuf o) { Send(0x04, o.M.ToArray()); }

    void Send(int type, byte[] data)
    {
        int max = packetSize - 8, off = 0;
        MemoryStream ms = new MemoryStream();
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            ms.WriteByte((byte)type);
            ms.WriteByte((byte)(last ? 1 : 0));
            ms.WriteByte((byte)((n + 8) >> 8));
            ms.WriteByte((byte)(n + 8));
            ms.WriteByte(0); ms.WriteByte(0);
            ms.WriteByte(++packetId);
            ms.WriteByte(0);
            ms.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        ms.WriteTo(net);
    }

    // ---- tokens

    static void Done(TdsBuf o, int token, int status, int curCmd, long count)
    {
        o.B(token);
        o.U16(status);
        o.U16(curCmd);
        o.I64(count);
    }

    static void Error(TdsBuf o, string message, int number, int cls)
    {
        TdsBuf b = new TdsBuf();
        b.I32(number);
        b.B(1);
        b.B(cls);
        b.UsVar(message);
        b.BVar("qualityindicators-sqlite");
        b.BVar("");
        b.I32(1);
        o.Token(0xAA, b);
    }

    static void EnvChange(TdsBuf o, int type, string now, string was)
    {
        TdsBuf b = new TdsBuf();
        b.B(type);
        b.BVar(now);
        b.BVar(was);
        o.Token(0xE3, b);
    }

    // ---- login

    void Prelogin()
    {
        // options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off)
        byte[][] data = {
            new byte[] { 11, 0, 0x08, 0x34, 0, 0 },
            new byte[] { 0x02 },
            new byte[] { 0x00 },
            new byte[] { 0, 0, 0, 0 },
            new byte[] { 0x00 },
        };
        MemoryStream ms = new MemoryStream();
        int off = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            ms.WriteByte((byte)i);
            ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off);
            ms.WriteByte(0); ms.WriteByte((byte)data[i].Length);
            off += data[i].Length;
        }
        ms.WriteByte(0xFF);
        foreach (byte[] d in data)
            ms.Write(d, 0, d.Length);
        Send(0x04, ms.ToArray());
    }

    static string LoginString(byte[] msg, int at)
    {
        int off = msg[at] | msg[at + 1] << 8, n = msg[at + 2] | msg[at + 3] << 8;
        return Encoding.Unicode.GetString(msg, off, n * 2);
    }

    bool Login(byte[] msg)
    {
        TdsBuf o = new TdsBuf();
        int size = BitConverter.ToInt32(msg, 8);
        bool integrated = (msg[25] & 0x80) != 0;
        string user = LoginString(msg, 40);
        byte[] pw = Encoding.Unicode.GetBytes(LoginString(msg, 44));
        for (int i = 0; i < pw.Length; i++)
        {
            int b = pw[i] ^ 0xA5;
            pw[i] = (byte)((b >> 4) | (b << 4));
        }
        string password = Encoding.Unicode.GetString(pw);
        string database = LoginString(msg, 68);

        // When Program.User or Program.Password is null, any user name or password is accepted,
        // unlike SQL Server, which checks every SQL login.
        string fail = null;
        if (integrated)
            fail = "Login failed. Integrated Security (SSPI) is not supported by this server; use a SQL login.";
        else if ((Program.User != null && user != Program.User) || (Program.Password != null && password != Program.Password))
            fail = "Login failed for user '" + user + "'.";
        else if (database.Length > 0 && !database.Equals("qualityindicators", StringComparison.OrdinalIgnoreCase))
            fail = "Cannot open database \"" + database + "\" requested by the login. The login failed.";
        if (fail != null)
        {
            Error(o, fail, 18456, 14);
            Done(o, DONE, DONE_ERROR, 0, 0);
            Send(o);
            return false;
        }

        lock (Program.DbLock)
            db = Program.OpenDb();
        if (size < 512 || size > 32767) size = 4096;

        EnvChange(o, 1, "qualityindicators", "master");
        TdsBuf coll = new TdsBuf();
        coll.B(7);
        coll.B(5);
        coll.Bytes(ResultCol.Collation);
        coll.B(0);
        o.Token(0xE3, coll);
        TdsBuf ack = new TdsBuf();
        ack.B(1);
        ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.BVar("Microsoft SQL Server");
        ack.Bytes(new byte[] { 11, 0, 0x08, 0x34 });
        o.Token(0xAD, ack);
        EnvChange(o, 4, size.ToString(), "4096");
        Done(o, DONE, 0, 0, 0);
        Send(o);
        packetSize = size;
        return true;
    }

    // ---- SQL batches and RPCs

    void Batch(byte[] msg)
    {
        int headers = BitConverter.ToInt32(msg, 0);
        string text = Encoding.Unicode.GetString(msg, headers, msg.Length - headers);
        if (Program.Trace) Console.Error.WriteLine("batch: " + text);
        TdsBuf o = new TdsBuf();
        Match m;
        if ((m = BulkMeta.Match(text)).Success)
            BulkMetadata(o, LastPart(m.Groups[1].Value));
        else if ((m = InsertBulk.Match(text)).Success)
        {
            // Only the table name is taken from insert bulk; options such as CHECK_CONSTRAINTS or
            // FIRE_TRIGGERS and the column types it lists are not read, while SQL Server applies
            // them.
            bulkTable = LastPart(m.Groups[1].Value);
            Done(o, DONE, 0, 0, 0);
        }
        else
            Execute(o, text, null, false);
        Send(o);
    }

    void Rpc(byte[] msg)
    {
        TdsBuf o = new TdsBuf();
        List<KeyValuePair<string, object>> pars = new List<KeyValuePair<string, object>>();
        string text;
        try
        {
            TdsRead r = new TdsRead(msg, BitConverter.ToInt32(msg, 0));
            int nameLen = r.U16();
            int procId = 0;
            string proc = null;
            if (nameLen == 0xFFFF) procId = r.U16();
            else proc = r.Str(nameLen);
            r.U16();
            while (!r.End && r.Peek() != 0xFF && r.Peek() != 0xFE && r.Peek() != 0x80)
            {
                string name = r.Str(r.B());
                // The parameter status flags are skipped, so a parameter marked for output never
                // gets its value back, unlike SQL Server, which returns output parameters after
                // the procedure.
                r.B();
                TypeInfo t = TypeInfo.Read(r);
                pars.Add(new KeyValuePair<string, object>(name, t.ReadValue(r, false)));
            }
            // Apart from the one number accepted here, any procedure called by number throws,
            // whereas SQL Server runs all of its numbered system procedures.
            if (procId == 10 || (proc != null && proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase)))
            {
                text = (string)pars[0].Value;
                pars.RemoveRange(0, Math.Min(2, pars.Count));
            }
            else if (proc != null)
            {
                StringBuilder sb = new StringBuilder("EXEC " + proc);
                for (int i = 0; i < pars.Count; i++)
                    sb.Append(i == 0 ? " " : ", ").Append(pars[i].Key);
                text = sb.ToString();
            }
            else
                throw new NotSupportedException("procedure id " + procId + " is not supported");
            if (Program.Trace)
            {
                StringBuilder sb = new StringBuilder("rpc " + (proc ?? procId.ToString()) + ": " + text);
                foreach (KeyValuePair<string, object> p in pars)
                    sb.Append(" ").Append(p.Key).Append("=").Append(p.Value is DBNull ? "NULL" : p.Value);
                Console.Error.WriteLine(sb);
            }
        }
        catch (Exception ex)
        {
            Error(o, ex.Message, 50000, 16);
            Done(o, DONEPROC, DONE_ERROR, 0, 0);
            Send(o);
            return;
        }
        Execute(o, text, pars, true);
        Send(o);
    }

    // Runs each statement of a batch in turn; the first error ends the batch.
    void Execute(TdsBuf o, string text, List<KeyValuePair<string, object>> pars, bool rpc)
    {
        bool fmtOnly = false;
        text = SetOption.Replace(text, m =>
        {
            if (m.Groups[1].Value.ToUpperInvariant() == "FMTONLY" && m.Groups[2].Value.ToUpperInvariant() == "ON")
                fmtOnly = true;
            return " ";
        });
        int status = 0;
        try
        {
            using (new System.Threading.Timer(_ => Watch(), null, 1000, 1000))
            foreach (string stmt in TSqlDialect.Translate(text))
            {
                if (stmt.Trim().Length == 0)
                    continue;
                long start = o.Length;
                try
                {
                    lock (Program.DbLock)
                        RunStatement(o, stmt, pars, fmtOnly, rpc);
                }
                catch (Exception)
                {
                    o.M.SetLength(start);
                    throw;
                }
            }
        }
        catch (Exception ex)
        {
            // Every failing statement is reported as error 50000 with class 16 and the SQLite
            // message, instead of the specific error number and severity SQL Server would give.
            Error(o, ex.Message, 50000, 16);
            status = DONE_ERROR;
        }
        if (rpc)
        {
            // The return status is always 0 and no output parameter tokens follow, whereas SQL
            // Server returns the procedure's own status and its output values.
            o.B(0x79);
            o.I32(0);
            Done(o, DONEPROC, status, 0, 0);
        }
        else
            Done(o, DONE, status, 0, 0);
    }

    // Stops the running statement when the client has gone (Mono's client closes the connection
    // when a command times out; it sends its attention only after the answer has come).
    void Watch()
    {
        try
        {
            Socket so = client.Client;
            if (so.Poll(0, SelectMode.SelectRead) && so.Available == 0)
                SQLitePCL.raw.sqlite3_interrupt(db.Handle);
        }
        catch (Exception) { }
    }

    void RunStatement(TdsBuf o, string stmt, List<KeyValuePair<string, object>> pars, bool fmtOnly, bool rpc)
    {
        using (SqliteCommand cmd = db.CreateCommand())
        {
            cmd.CommandText = stmt;
            if (pars != null)
            {
                foreach (Match m in ParamName.Matches(stmt))
                {
                    if (cmd.Parameters.Contains(m.Value))
                        continue;
                    foreach (KeyValuePair<string, object> p in pars)
                        if (p.Key.Equals(m.Value, StringComparison.OrdinalIgnoreCase))
                        {
                            cmd.Parameters.AddWithValue(m.Value, p.Value);
                            break;
                        }
                }
            }
            using (SqliteDataReader rd = cmd.ExecuteReader())
            {
                bool results = false;
                do
                {
                    if (rd.FieldCount > 0)
                    {
                        results = true;
                        WriteResult(o, rd, fmtOnly, rpc);
                    }
                } while (rd.NextResult());
                if (!results)
                {
                    int curCmd = CurCmd(stmt);
                    if (curCmd != 0)
                        Done(o, rpc ? DONEINPROC : DONE, DONE_MORE | DONE_COUNT, curCmd, Math.Max(0, rd.RecordsAffected));
                    else
                        Done(o, rpc ? DONEINPROC : DONE, DONE_MORE, 0, 0);
                }
            }
        }
    }

    // The DONE token's command code: rows affected are counted for INSERT, UPDATE and DELETE.
    static int CurCmd(string stmt)
    {
        Match m = Regex.Match(stmt, @"^\s*(\w+)");
        switch (m.Groups[1].Value.ToLowerInvariant())
        {
            case "insert": case "replace": return 0xC3;
            case "delete": return 0xC4;
            case "update": case "with": return 0xC5;
            default: return 0;
        }
    }

    static void WriteResult(TdsBuf o, SqliteDataReader rd, bool fmtOnly, bool rpc)
    {
        List<ResultCol> cols = new List<ResultCol>();
        for (int i = 0; i < rd.FieldCount; i++)
        {
            string decl = null;
            try { decl = rd.GetDataTypeName(i); } catch (Exception) { }
            ResultCol c = new ResultCol { Name = rd.GetName(i) };
            // An expression has no declared type; the translation may name one as "alias::type".
            int hint = c.Name.LastIndexOf("::", StringComparison.Ordinal);
            if (hint >= 0)
            {
                decl = c.Name.Substring(hint + 2);
                c.Name = c.Name.Substring(0, hint);
            }
            c.Kind = ResultCol.KindOf(decl, out c.Len);
            cols.Add(c);
        }
        // All rows are read before anything is sent, so column types can be chosen from the
        // values, while SQL Server streams rows as it produces them.
        List<object[]> rows = new List<object[]>();
        while (rd.Read())
        {
            object[] v = new object[rd.FieldCount];
            rd.GetValues(v);
            rows.Add(v);
        }
        for (int i = 0; i < cols.Count; i++)
        {
            if (cols[i].Kind == ResultCol.K.Infer)
                cols[i].Infer(rows, i);
            cols[i].Widen(rows, i);
        }
        ResultCol.WriteMetadata(o, cols);
        if (!fmtOnly)
            foreach (object[] row in rows)
                ResultCol.WriteRow(o, cols, row);
        Done(o, rpc ? DONEINPROC : DONE, DONE_MORE | DONE_COUNT, 0xC1, fmtOnly ? 0 : rows.Count);
    }

    // ---- bulk load

    // The last part of a multi-part name such as [qualityindicators].[dbo].[table].
    static string LastPart(string name)
    {
        string last = name.Trim();
        foreach (Match m in NamePart.Matches(name))
            last = m.Groups[1].Success ? m.Groups[1].Value.Replace("]]", "]")
                : m.Groups[2].Success ? m.Groups[2].Value.Replace("\"\"", "\"") : m.Groups[3].Value;
        return last;
    }

    static string Quote(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

    // Answers the metadata queries that a bulk copy sends first: @@trancount, the columns of the
    // table (no rows) and one collation row per column.
    void BulkMetadata(TdsBuf o, string table)
    {
        List<string[]> cols = new List<string[]>();
        lock (Program.DbLock)
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.CommandText = "PRAGMA table_info(" + Quote(table) + ")";
                using (SqliteDataReader rd = cmd.ExecuteReader())
                    while (rd.Read())
                        cols.Add(new string[] { rd.GetString(1), rd.IsDBNull(2) ? "" : rd.GetString(2) });
            }
        if (cols.Count == 0)
        {
            Error(o, "Invalid object name '" + table + "'.", 208, 16);
            Done(o, DONE, DONE_ERROR, 0, 0);
            return;
        }
        List<ResultCol> one = new List<ResultCol> { new ResultCol { Name = "", Kind = ResultCol.K.I4 } };
        ResultCol.WriteMetadata(o, one);
        // @@trancount is always answered as 0 here, whatever the session has open, while SQL
        // Server reports the actual count of open transactions.
        ResultCol.WriteRow(o, one, new object[] { 0L });
        Done(o, DONE, DONE_MORE | DONE_COUNT, 0xC1, 1);

        List<ResultCol> meta = new List<ResultCol>();
        foreach (string[] c in cols)
        {
            ResultCol rc = new ResultCol { Name = c[0] };
            rc.Kind = ResultCol.KindOf(c[1], out rc.Len);
            if (rc.Kind == ResultCol.K.Infer)
            {
                string t = c[1].ToLowerInvariant();
                rc.Kind = t.Contains("int") ? ResultCol.K.I4 : t == "real" ? ResultCol.K.Flt : t == "blob" ? ResultCol.K.Bin : ResultCol.K.Str;
            }
            meta.Add(rc);
        }
        ResultCol.WriteMetadata(o, meta);
        Done(o, DONE, DONE_MORE | DONE_COUNT, 0xC1, 0);

        List<ResultCol> coll = new List<ResultCol> {
            new ResultCol { Name = "colid", Kind = ResultCol.K.I4 },
            new ResultCol { Name = "name", Kind = ResultCol.K.Str, Len = 128 },
            new ResultCol { Name = "tds_collation_100", Kind = ResultCol.K.Bin },
            new ResultCol { Name = "collation_name", Kind = ResultCol.K.Str, Len = 128 },
        };
        ResultCol.WriteMetadata(o, coll);
        for (int i = 0; i < meta.Count; i++)
        {
            bool text = meta[i].Kind == ResultCol.K.Str || meta[i].Kind == ResultCol.K.StrMax;
            ResultCol.WriteRow(o, coll, new object[] { (long)(i + 1), meta[i].Name,
                text ? (object)ResultCol.Collation : DBNull.Value, text ? (object)"SQL_Latin1_General_CP1_CI_AS" : DBNull.Value });
        }
        Done(o, DONEINPROC, DONE_MORE | DONE_COUNT, 0xC1, meta.Count);
        o.B(0x79);
        o.I32(0);
        Done(o, DONEPROC, DONE_MORE, 0, 0);
        Done(o, DONE, 0, 0, 0);
    }

    // A BulkLoad message: COLMETADATA, ROWs and DONE; the rows go into the table named by the
    // "insert bulk" statement before it.
    void BulkLoad(byte[] msg)
    {
        TdsBuf o = new TdsBuf();
        int count = 0;
        try
        {
            if (bulkTable == null)
                throw new InvalidOperationException("bulk load without insert bulk");
            TdsRead r = new TdsRead(msg, 0);
            if (r.B() != 0x81)
                throw new InvalidOperationException("bulk load without column metadata");
            int n = r.U16();
            List<TypeInfo> cols = new List<TypeInfo>();
            for (int i = 0; i < n; i++)
            {
                r.I32();
                r.U16();
                TypeInfo t = TypeInfo.Read(r);
                if (t.Type == 0x63 || t.Type == 0x23 || t.Type == 0x22)
                    for (int parts = r.B(); parts > 0; parts--)
                        r.Str(r.U16());
                t.Name = r.Str(r.B());
                cols.Add(t);
            }
            List<object[]> rows = new List<object[]>();
            while (!r.End)
            {
                int token = r.B();
                if (token == 0xFD) break;
                if (token != 0xD1)
                    throw new InvalidOperationException("unexpected token 0x" + token.ToString("X2") + " in bulk load");
                object[] row = new object[n];
                for (int i = 0; i < n; i++)
                    row[i] = cols[i].ReadValue(r, true);
                rows.Add(row);
            }
            StringBuilder sql = new StringBuilder("INSERT INTO " + Quote(bulkTable) + " (");
            for (int i = 0; i < n; i++)
                sql.Append(i == 0 ? "" : ", ").Append(Quote(cols[i].Name));
            sql.Append(") VALUES (");
            lock (Program.DbLock)
            {
                // As SqlBulkCopy does without KeepNulls, a NULL takes the column's default.
                Dictionary<string, string> defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                using (SqliteCommand cmd = db.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA table_info(" + Quote(bulkTable) + ")";
                    using (SqliteDataReader rd = cmd.ExecuteReader())
                        while (rd.Read())
                            if (!rd.IsDBNull(4))
                                defaults[rd.GetString(1)] = rd.GetString(4);
                }
                for (int i = 0; i < n; i++)
                {
                    string dflt;
                    sql.Append(i == 0 ? "" : ", ");
                    if (defaults.TryGetValue(cols[i].Name, out dflt))
                        sql.Append("COALESCE(@p" + i + ", " + dflt + ")");
                    else
                        sql.Append("@p" + i);
                }
                sql.Append(")");
                using (SqliteTransaction tx = db.BeginTransaction())
                using (SqliteCommand cmd = db.CreateCommand())
                {
                    cmd.Transaction = tx;
                    cmd.CommandText = sql.ToString();
                    for (int i = 0; i < n; i++)
                        cmd.Parameters.Add(new SqliteParameter("@p" + i, DBNull.Value));
                    foreach (object[] row in rows)
                    {
                        for (int i = 0; i < n; i++)
                            cmd.Parameters[i].Value = row[i];
                        cmd.ExecuteNonQuery();
                    }
                    tx.Commit();
                }
            }
            count = rows.Count;
            if (Program.Trace) Console.Error.WriteLine("bulk load: " + count + " rows into " + bulkTable);
            Done(o, DONE, DONE_COUNT, 0, count);
        }
        catch (Exception ex)
        {
            // Any failure of the load, including a SQLite constraint or conversion error, is
            // reported as error 4815, where SQL Server sends the number of the actual error.
            Error(o, ex.Message, 4815, 16);
            Done(o, DONE, DONE_ERROR, 0, 0);
        }
        bulkTable = null;
        Send(o);
    }
}
