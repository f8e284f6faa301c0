// Part of the SQL Server stand-in (stubs/TdsServer): rewrites the T-SQL that QUALANIX sends into
// SQLite's dialect, one statement at a time, and registers on each SQLite connection the functions
// and the collation that SQL Server has and SQLite lacks. It covers what the program's own SQL
// uses (TOP, ISNULL, DELETE without FROM, UPDATE/DELETE ... FROM ... JOIN, TRUNCATE, '+' on
// strings, CAST to varchar, sp_helpfile, sp_spaceused, CREATE TABLE); it is no general T-SQL engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

static class TSqlDialect
{
    // Collation given to every character column: case-insensitive and blind to trailing blanks,
    // like SQL Server's default collation with ANSI padding.
    const string Collation = "TSQL_CI";

    enum K { Word, Quoted, Str, Num, Param, Op }

    // Declared column types of the database (table -> column -> type), read on a connection of
    // its own, for the type hints of expression columns.
    static string connectionString;
    static Dictionary<string, Dictionary<string, string>> columnTypes;
    static DateTime typesRead;
    static readonly object typesLock = new object();

    class Tok
    {
        public K Kind;
        public string Text;
        public string Pre;  // whitespace and comments before the token
        public Tok(K kind, string text, string pre) { Kind = kind; Text = text; Pre = pre; }
    }

    static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "TRUNCATE", "EXEC", "EXECUTE", "CREATE", "DROP", "ALTER" };
    static readonly HashSet<string> CharTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "char", "varchar", "nchar", "nvarchar", "text", "ntext", "sysname" };
    static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "replicate", "ltrim", "rtrim", "upper", "lower", "substring", "substr", "replace", "left", "right", "space", "char" };
    // Words that end a table reference in a FROM clause (so they are no alias).
    static readonly HashSet<string> FromKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "ON", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "OUTER", "CROSS", "WHERE", "GROUP", "ORDER",
          "HAVING", "WITH", "UNION", "NATURAL", "USING", "SET", "LIMIT" };

    // Splits a T-SQL batch into statements and rewrites each into SQLite's dialect (parameters stay as @name, which SQLite binds natively).
    public static List<string> Translate(string batch)
    {
        var result = new List<string>();
        foreach (List<Tok> s in Split(Tokenize(batch ?? "")))
            result.AddRange(Rewrite(s));
        return result;
    }

    // Registers on a newly opened connection the functions and collations SQLite lacks.
    public static void Register(SqliteConnection conn)
    {
        lock (typesLock)
            if (conn.DataSource != "" && conn.DataSource != ":memory:" && conn.ConnectionString != connectionString)
            {
                connectionString = conn.ConnectionString;
                columnTypes = null;
                typesRead = DateTime.MinValue;
            }
        conn.CreateCollation(Collation, (a, b) =>
            string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
        conn.CreateFunction("square", (double? x) => x * x);
        // LEN leaves out trailing blanks
        conn.CreateFunction("len", (string s) => s == null ? (long?)null : s.TrimEnd(' ').Length);
        conn.CreateFunction("replicate", (string s, long? n) =>
            s == null || n == null || n < 0 ? null : string.Concat(Enumerable.Repeat(s, (int)n.Value)));
        conn.CreateFunction("spaceused", (string table, string what) => SpaceUsed(conn, table, what));
    }

    // One column of sp_spaceused for a table: its row count, or the bytes its rows (data) and its
    // indexes (index_size) hold, in SQL Server's "N KB" form.
    static string SpaceUsed(SqliteConnection conn, string table, string what)
    {
        Func<string, object> scalar = sql =>
        {
            using (var cmd = conn.CreateCommand()) { cmd.CommandText = sql; return cmd.ExecuteScalar(); }
        };
        string t = "[" + table.Replace("]", "]]") + "]";
        long rows = Convert.ToInt64(scalar("SELECT count(*) FROM " + t));
        if (what == "rows")
            return rows.ToString();
        Func<IEnumerable<string>, long> bytes = cols => !cols.Any() ? 0 : Convert.ToInt64(scalar("SELECT total(" +
            string.Join(" + ", cols.Select(c => "ifnull(length(CAST([" + c.Replace("]", "]]") + "] AS BLOB)), 0)")) +
            ") FROM " + t)) + 8 * rows;
        Func<string, List<string>> names = sql =>
        {
            var list = new List<string>();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@t", table);
                using (var r = cmd.ExecuteReader()) while (r.Read()) list.Add(r.GetString(0));
            }
            return list;
        };
        long data = bytes(names("SELECT name FROM pragma_table_info(@t)"));
        long index = names("SELECT name FROM pragma_index_list(@t)")
            .Sum(ix => bytes(names("SELECT name FROM pragma_index_info('" + ix.Replace("'", "''") + "') WHERE name IS NOT NULL")));
        long kb = what == "data" ? data : what == "index_size" ? index : what == "reserved" ? data + index : 0;
        return (kb + 1023) / 1024 + " KB";
    }

    // ------------------------------------------------------------------ tokens

    static List<Tok> Tokenize(string sql)
    {
        var toks = new List<Tok>();
        int i = 0, n = sql.Length;
        while (i < n)
        {
            int start = i;
            // whitespace and comments go with the next token
            while (i < n)
            {
                if (char.IsWhiteSpace(sql[i])) i++;
                else if (i + 1 < n && sql[i] == '-' && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; }
                else if (i + 1 < n && sql[i] == '/' && sql[i + 1] == '*')
                {
                    int e = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? n : e + 2;
                }
                else break;
            }
            string pre = sql.Substring(start, i - start);
            if (i >= n)
            {
                if (toks.Count > 0) toks.Add(new Tok(K.Op, "", pre));
                break;
            }
            char c = sql[i];
            int b = i;
            K kind;
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\''))
            {
                if (c != '\'') { i++; b = i; }     // N'..' is a plain literal in SQLite
                i++;
                while (i < n && !(sql[i] == '\'' && (i + 1 >= n || sql[i + 1] != '\''))) i += sql[i] == '\'' ? 2 : 1;
                i++;
                kind = K.Str;
            }
            else if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"';
                i++;
                while (i < n && !(sql[i] == close && (i + 1 >= n || sql[i + 1] != close))) i += sql[i] == close ? 2 : 1;
                i++;
                kind = K.Quoted;
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
            {
                while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.' ||
                    ((sql[i] == '+' || sql[i] == '-') && (sql[i - 1] == 'e' || sql[i - 1] == 'E')))) i++;
                kind = K.Num;
            }
            else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
            {
                i++;
                while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$' || sql[i] == '#' || sql[i] == '@')) i++;
                kind = c == '@' ? K.Param : K.Word;
            }
            else
            {
                string two = i + 1 < n ? sql.Substring(i, 2) : "";
                i += two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "||" || two == "!<" || two == "!>" ? 2 : 1;
                kind = K.Op;
            }
            if (i > n) i = n;
            toks.Add(new Tok(kind, sql.Substring(b, i - b), pre));
        }
        return toks;
    }

    static bool Is(Tok t, string word) => t != null && t.Kind == K.Word && string.Equals(t.Text, word, StringComparison.OrdinalIgnoreCase);
    static bool IsOp(Tok t, string op) => t != null && t.Kind == K.Op && t.Text == op;
    static bool IsName(Tok t) => t != null && (t.Kind == K.Word || t.Kind == K.Quoted);
    static Tok At(List<Tok> s, int i) => i >= 0 && i < s.Count ? s[i] : null;

    // An identifier without its [ ] or " " quotes.
    static string Name(Tok t) => t.Kind == K.Quoted ? t.Text.Substring(1, t.Text.Length - 2) : t.Text;

    // Index of the parenthesis matching the one at i (either direction).
    static int Match(List<Tok> s, int i)
    {
        int step = IsOp(s[i], "(") ? 1 : -1, depth = 0;
        for (int j = i; j >= 0 && j < s.Count; j += step)
        {
            if (IsOp(s[j], "(")) depth += step;
            else if (IsOp(s[j], ")")) depth -= step;
            if (depth == 0) return j;
        }
        return step > 0 ? s.Count - 1 : 0;
    }

    static string Text(List<Tok> s, int from, int to)
    {
        var sb = new StringBuilder();
        for (int i = from; i < to && i < s.Count; i++) sb.Append(i == from ? " " : s[i].Pre).Append(s[i].Text);
        return sb.ToString();
    }

    static void Remove(List<Tok> s, int i, int count)
    {
        if (i + count < s.Count) s[i + count].Pre = s[i].Pre + s[i + count].Pre;
        s.RemoveRange(i, count);
    }

    // Indexes of the tokens at parenthesis depth 0 that are the given word, from 'from' on.
    static int TopLevel(List<Tok> s, string word, int from)
    {
        int depth = 0;
        for (int i = from; i < s.Count; i++)
        {
            if (IsOp(s[i], "(")) depth++;
            else if (IsOp(s[i], ")")) depth--;
            else if (depth == 0 && Is(s[i], word)) return i;
        }
        return -1;
    }

    // ------------------------------------------------------------------ statements

    // Statements end at ';', at a GO line, and where a statement keyword starts a new statement at
    // the top level (T-SQL needs no separator between statements).
    static List<List<Tok>> Split(List<Tok> toks)
    {
        var all = new List<List<Tok>>();
        var cur = new List<Tok>();
        int depth = 0;
        bool sawQuery = false;  // current statement has a top-level SELECT or VALUES
        for (int i = 0; i < toks.Count; i++)
        {
            Tok t = toks[i];
            bool flush = false, skip = false;
            if (depth == 0)
            {
                if (IsOp(t, ";") || t.Text == "") flush = skip = true;
                else if (Is(t, "GO") && (cur.Count == 0 || t.Pre.Contains('\n')) &&
                    (i + 1 == toks.Count || toks[i + 1].Pre.Contains('\n') || toks[i + 1].Text == ""))
                    flush = skip = true;
                else if (cur.Count > 0 && t.Kind == K.Word && StatementStarts.Contains(t.Text))
                {
                    Tok prev = cur[cur.Count - 1];
                    flush = !Is(prev, "ON") && !Is(cur[0], "ALTER");
                    if (Is(t, "SELECT") && (Is(prev, "UNION") || Is(prev, "ALL") || Is(prev, "EXCEPT") || Is(prev, "INTERSECT") ||
                        Is(prev, "AS") || ((Is(cur[0], "INSERT") || Is(cur[0], "WITH")) && !sawQuery)))
                        flush = false;
                }
            }
            if (flush)
            {
                if (cur.Count > 0) all.Add(cur);
                cur = new List<Tok>();
                sawQuery = false;
            }
            if (skip) continue;
            if (depth == 0 && (Is(t, "SELECT") || Is(t, "VALUES"))) sawQuery = true;
            if (IsOp(t, "(")) depth++;
            else if (IsOp(t, ")")) depth--;
            cur.Add(t);
        }
        if (cur.Count > 0) all.Add(cur);
        return all;
    }

    static IEnumerable<string> Rewrite(List<Tok> s)
    {
        if (Is(s[0], "SET") || Is(s[0], "USE"))
            return new string[0];   // session options and database choice: nothing to do in SQLite
        Common(s);
        if (Is(s[0], "TRUNCATE") && Is(At(s, 1), "TABLE"))
            return new[] { "DELETE FROM" + Text(s, 2, s.Count) };
        if (Is(s[0], "DELETE"))
            return new[] { RewriteDelete(s) };
        if (Is(s[0], "UPDATE"))
            return new[] { RewriteUpdate(s) };
        if (Is(s[0], "EXEC") || Is(s[0], "EXECUTE") || (s[0].Kind == K.Word && s[0].Text.StartsWith("sp_", StringComparison.OrdinalIgnoreCase)))
            return new[] { RewriteExec(s) };
        if (Is(s[0], "CREATE"))
            return RewriteCreate(s);
        if (Is(s[0], "SELECT"))
            TypeHints(s);
        return new[] { Text(s, 0, s.Count).Trim() };
    }

    // Rewrites that apply anywhere in a statement.
    static void Common(List<Tok> s)
    {
        for (int i = 0; i < s.Count; i++)
        {
            // dbo.table -> table
            if (IsName(s[i]) && Name(s[i]).Equals("dbo", StringComparison.OrdinalIgnoreCase) && IsOp(At(s, i + 1), ".") && IsName(At(s, i + 2)))
                Remove(s, i, 2);
            if (Is(s[i], "ISNULL") && IsOp(At(s, i + 1), "("))
                s[i].Text = "IFNULL";
            // CAST(x AS varchar(n)) -> CAST(x AS TEXT)
            if (Is(s[i], "CAST") && IsOp(At(s, i + 1), "("))
            {
                int a = CastType(s, i);
                if (a > 0 && CharTypes.Contains(Name(s[a])))
                {
                    s[a] = new Tok(K.Word, "TEXT", s[a].Pre);
                    if (IsOp(At(s, a + 1), "(")) s.RemoveRange(a + 1, Match(s, a + 1) - a);
                }
            }
        }
        ConcatStrings(s);
        // SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n at the end of that SELECT
        for (int i = 0; i < s.Count; i++)
        {
            if (!Is(s[i], "SELECT")) continue;
            int j = i + 1;
            if (Is(At(s, j), "DISTINCT") || Is(At(s, j), "ALL")) j++;
            if (!Is(At(s, j), "TOP") || At(s, j + 1) == null) continue;
            int nEnd = IsOp(s[j + 1], "(") ? Match(s, j + 1) : j + 1;
            string limit = Text(s, j + 1, nEnd + 1);
            Remove(s, j, nEnd + 1 - j);
            int depth = 0, k = j;
            for (; k < s.Count; k++)
            {
                if (IsOp(s[k], "(")) depth++;
                else if (IsOp(s[k], ")") && --depth < 0) break;
            }
            s.Insert(k, new Tok(K.Word, "LIMIT" + limit, " "));
        }
    }

    // Index of the type name in CAST(x AS type), or -1.
    static int CastType(List<Tok> s, int cast)
    {
        int end = Match(s, cast + 1), depth = 0;
        for (int k = cast + 2; k < end; k++)
        {
            if (IsOp(s[k], "(")) depth++;
            else if (IsOp(s[k], ")")) depth--;
            else if (depth == 0 && Is(s[k], "AS") && IsName(At(s, k + 1))) return k + 1;
        }
        return -1;
    }

    // '+' between strings -> '||': a chain of '+' (a + b + c) is concatenation when one of its
    // operands is a string literal, a CAST to a character type or a string function.
    static void ConcatStrings(List<Tok> s)
    {
        for (int i = 0; i < s.Count; i++)
        {
            if (!IsOp(s[i], "+")) continue;
            var ops = new List<int> { i };
            bool isString = false;
            int a = OperandStart(s, i - 1);
            if (a >= 0) isString |= IsStringOperand(s, a);
            int k = i;
            while (true)
            {
                int e = OperandEnd(s, k + 1);
                if (e < 0) break;
                isString |= IsStringOperand(s, k + 1);
                if (!IsOp(At(s, e + 1), "+")) break;
                k = e + 1;
                ops.Add(k);
            }
            if (isString)
                foreach (int o in ops) s[o].Text = "||";
            i = k;
        }
    }

    static int OperandStart(List<Tok> s, int end)
    {
        Tok t = At(s, end);
        if (t == null) return -1;
        if (IsOp(t, ")"))
        {
            int o = Match(s, end);
            return At(s, o - 1) != null && s[o - 1].Kind == K.Word && !FromKeywords.Contains(s[o - 1].Text) ? o - 1 : o;
        }
        if (t.Kind == K.Op) return -1;
        int k = end;
        while (IsOp(At(s, k - 1), ".") && IsName(At(s, k - 2))) k -= 2;
        return k;
    }

    static int OperandEnd(List<Tok> s, int start)
    {
        Tok t = At(s, start);
        if (t == null) return -1;
        if (IsOp(t, "(")) return Match(s, start);
        if (t.Kind == K.Word && IsOp(At(s, start + 1), "(")) return Match(s, start + 1);
        if (t.Kind == K.Op) return -1;
        int k = start;
        while (IsOp(At(s, k + 1), ".") && IsName(At(s, k + 2))) k += 2;
        return k;
    }

    static bool IsStringOperand(List<Tok> s, int start)
    {
        Tok t = s[start];
        if (t.Kind == K.Str) return true;
        if (t.Kind != K.Word || !IsOp(At(s, start + 1), "(")) return false;
        if (Is(t, "CAST"))
        {
            int a = CastType(s, start);
            return a > 0 && (Is(s[a], "TEXT") || CharTypes.Contains(Name(s[a])));
        }
        return StringFunctions.Contains(t.Text);
    }

    // An expression column has no declared type in SQLite; where SQL Server's type of it is known
    // (ISNULL and COALESCE of columns take the column's type, CAST its target type) the column
    // name carries it as "name::type", which the server puts in the result's metadata and drops
    // from the name. ISNULL(bit_column, 0) so stays bit, COALESCE(smallint, smallint) smallint.
    static void TypeHints(List<Tok> s)
    {
        int from = TopLevel(s, "FROM", 1), listEnd = from < 0 ? s.Count : from;
        // a column alias can be named again only in ORDER BY (a table alias "dm" is no reference to "DM")
        int order = TopLevel(s, "ORDER", listEnd);
        List<FromItem> items = null;
        int a = Is(At(s, 1), "DISTINCT") || Is(At(s, 1), "ALL") ? 2 : 1;
        while (a < listEnd)
        {
            int b = a, depth = 0;
            for (; b < listEnd && !(depth == 0 && IsOp(s[b], ",")); b++)
                depth += IsOp(s[b], "(") ? 1 : IsOp(s[b], ")") ? -1 : 0;
            int exprEnd = b, alias = -1;
            if (b - a >= 3 && Is(s[b - 2], "AS") && IsName(s[b - 1])) { alias = b - 1; exprEnd = b - 2; }
            else if (b - a >= 2 && IsName(s[b - 1]) && IsOp(s[b - 2], ")")) { alias = b - 1; exprEnd = b - 1; }
            string type = null;
            if ((Is(s[a], "IFNULL") || Is(s[a], "COALESCE") || Is(s[a], "CAST")) && IsOp(At(s, a + 1), "(") && Match(s, a + 1) == exprEnd - 1)
            {
                if (Is(s[a], "CAST"))
                {
                    int t = CastType(s, a);
                    if (t > 0 && !Is(s[t], "TEXT")) type = Text(s, t, exprEnd - 1).Trim();
                }
                else
                {
                    if (items == null)
                    {
                        int end = s.Count;
                        foreach (string w in new[] { "WHERE", "GROUP", "ORDER", "HAVING", "LIMIT", "UNION" })
                        {
                            int k = from < 0 ? -1 : TopLevel(s, w, from + 1);
                            if (k >= 0 && k < end) end = k;
                        }
                        items = from < 0 ? new List<FromItem>() : FromItems(s.GetRange(from + 1, end - from - 1));
                    }
                    // every argument a column of the same type (ISNULL: the first one decides)
                    for (int x = a + 2, n = 0; x < exprEnd - 1; n++)
                    {
                        int y = x;
                        while (y < exprEnd - 1 && !IsOp(s[y], ",")) y++;
                        string t = y - x == 1 && IsName(s[x]) ? ColumnType(items, null, Name(s[x]))
                            : y - x == 3 && IsName(s[x]) && IsOp(s[x + 1], ".") && IsName(s[x + 2]) ? ColumnType(items, Name(s[x]), Name(s[x + 2])) : null;
                        if (n == 0) type = t;
                        else if (Is(s[a], "COALESCE") && t != type) type = null;
                        if (type == null || Is(s[a], "IFNULL")) break;
                        x = y + 1;
                    }
                }
            }
            if (type != null && !type.Contains("]"))
            {
                if (alias < 0)
                    s.Insert(exprEnd, new Tok(K.Quoted, "AS [::" + type + "]", " "));
                else if (order < 0 || !Enumerable.Range(order, s.Count - order).Any(k => IsName(s[k]) && !IsOp(s[k - 1], ".") && !IsOp(At(s, k + 1), ".") &&
                    Name(s[k]).Equals(Name(s[alias]), StringComparison.OrdinalIgnoreCase)))
                    s[alias] = new Tok(K.Quoted, "[" + Name(s[alias]) + "::" + type + "]", s[alias].Pre);
                if (alias < 0) { b++; listEnd++; if (from >= 0) from++; if (order >= 0) order++; }
            }
            a = b + 1;
        }
    }

    // Declared type of a column named in a SELECT: [qualifier.]column, looked up in its FROM tables.
    static string ColumnType(List<FromItem> items, string qualifier, string column)
    {
        foreach (FromItem it in items)
        {
            if (qualifier != null && !qualifier.Equals(it.HasAlias ? Unquote(it.Alias) : it.TableLast, StringComparison.OrdinalIgnoreCase))
                continue;
            string t = ColumnType(it.TableLast, column);
            if (t != null || qualifier != null) return t;
        }
        return null;
    }

    static string ColumnType(string table, string column)
    {
        lock (typesLock)
        {
            Dictionary<string, string> cols;
            if ((columnTypes == null || !columnTypes.ContainsKey(table)) && connectionString != null && DateTime.Now - typesRead > TimeSpan.FromSeconds(2))
            {
                // (re)read when a table is not known yet
                typesRead = DateTime.Now;
                var types = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                try
                {
                    using (var conn = new SqliteConnection(connectionString))
                    using (var cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "SELECT m.name, p.name, p.type FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type = 'table'";
                        using (var r = cmd.ExecuteReader())
                            while (r.Read())
                            {
                                if (!types.TryGetValue(r.GetString(0), out cols))
                                    types[r.GetString(0)] = cols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                                cols[r.GetString(1)] = r.GetString(2);
                            }
                    }
                    columnTypes = types;
                }
                catch (SqliteException) { }
            }
            string type;
            return columnTypes != null && columnTypes.TryGetValue(table, out cols) && cols.TryGetValue(column, out type) && type != "" ? type : null;
        }
    }

    class FromItem { public int Start, End; public bool HasAlias; public string Alias, Table, TableLast; }

    // The table references of a FROM clause (tokens f, without the FROM keyword).
    static List<FromItem> FromItems(List<Tok> f)
    {
        var items = new List<FromItem>();
        bool expect = true;
        for (int i = 0; i < f.Count;)
        {
            if (expect && (IsOp(f[i], "(") || (IsName(f[i]) && !FromKeywords.Contains(f[i].Text))))
            {
                var it = new FromItem { Start = i };
                if (IsOp(f[i], "(")) i = Match(f, i) + 1;
                else
                {
                    int k = i;
                    while (IsOp(At(f, k + 1), ".") && IsName(At(f, k + 2))) k += 2;
                    it.Table = Text(f, i, k + 1).Trim();
                    it.TableLast = Name(f[k]);
                    i = k + 1;
                }
                if (Is(At(f, i), "AS")) i++;
                if (At(f, i) != null && (f[i].Kind == K.Quoted || (f[i].Kind == K.Word && !FromKeywords.Contains(f[i].Text))))
                {
                    it.HasAlias = true;
                    it.Alias = f[i].Text;
                    i++;
                }
                it.End = i;
                if (it.Table != null) items.Add(it);
                expect = false;
                continue;
            }
            if (IsOp(f[i], "(")) { i = Match(f, i) + 1; continue; }
            if (Is(f[i], "JOIN") || IsOp(f[i], ",")) expect = true;
            i++;
        }
        return items;
    }

    // The FROM item that a T-SQL UPDATE/DELETE target names: by alias, else by table name.
    static FromItem FindTarget(List<FromItem> items, string target)
    {
        Func<string, string, bool> eq = (x, y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        return items.FirstOrDefault(it => it.HasAlias && eq(Unquote(it.Alias), target))
            ?? items.FirstOrDefault(it => !it.HasAlias && eq(it.TableLast, target))
            ?? items.FirstOrDefault(it => eq(it.TableLast, target));
    }

    static string Unquote(string ident) =>
        ident.Length > 1 && (ident[0] == '[' || ident[0] == '"') ? ident.Substring(1, ident.Length - 2) : ident;

    // End (exclusive) of a possibly qualified name starting at i.
    static int NameEnd(List<Tok> s, int i)
    {
        while (IsOp(At(s, i + 1), ".") && IsName(At(s, i + 2))) i += 2;
        return i + 1;
    }

    // DELETE t [WHERE ...] -> DELETE FROM t [WHERE ...];
    // DELETE t FROM t alias JOIN ... [WHERE ...] -> DELETE FROM t WHERE rowid IN (SELECT alias.rowid FROM ...)
    static string RewriteDelete(List<Tok> s)
    {
        int p = Is(At(s, 1), "FROM") ? 2 : 1;
        if (!IsName(At(s, p))) return Text(s, 0, s.Count).Trim();
        int e = NameEnd(s, p);
        string target = Name(s[e - 1]);
        if (Is(At(s, e), "FROM"))
        {
            int w = TopLevel(s, "WHERE", e + 1);
            var from = s.GetRange(e + 1, (w < 0 ? s.Count : w) - e - 1);
            FromItem it = FindTarget(FromItems(from), target);
            if (it != null)
                return "DELETE FROM " + it.Table + " WHERE rowid IN (SELECT " + (it.HasAlias ? it.Alias : it.Table) +
                    ".rowid FROM" + Text(s, e + 1, s.Count) + ")";
        }
        return "DELETE FROM" + Text(s, p, s.Count);
    }

    // UPDATE t SET c = e, ... FROM t [alias] JOIN ... [WHERE ...] ->
    // UPDATE t AS __u SET c = __s.__c1, ... FROM (SELECT alias.rowid AS __rid, e AS __c1, ... FROM t [alias] JOIN ... [WHERE ...]) AS __s
    // WHERE __u.rowid = __s.__rid. The joins are read as they were before the update, as in SQL Server.
    static string RewriteUpdate(List<Tok> s)
    {
        if (!IsName(At(s, 1))) return Text(s, 0, s.Count).Trim();
        int e = NameEnd(s, 1);
        string target = Name(s[e - 1]);
        int set = TopLevel(s, "SET", e);
        if (set < 0) return Text(s, 0, s.Count).Trim();
        int from = TopLevel(s, "FROM", set + 1);
        int where = TopLevel(s, "WHERE", from < 0 ? set + 1 : from + 1);
        int setEnd = from >= 0 ? from : where >= 0 ? where : s.Count;

        // assignments: column = expression
        var cols = new List<string>();
        var exprs = new List<string>();
        int depth = 0, startAssign = set + 1;
        for (int i = set + 1; i <= setEnd; i++)
        {
            if (i < setEnd && IsOp(s[i], "(")) depth++;
            else if (i < setEnd && IsOp(s[i], ")")) depth--;
            else if (i == setEnd || (depth == 0 && IsOp(s[i], ",")))
            {
                int eq = startAssign;
                while (eq < i && !IsOp(s[eq], "=")) eq++;
                cols.Add(s[eq - 1].Text);
                exprs.Add(Text(s, eq + 1, i));
                startAssign = i + 1;
            }
        }

        FromItem it = null;
        if (from >= 0)
            it = FindTarget(FromItems(s.GetRange(from + 1, (where < 0 ? s.Count : where) - from - 1)), target);
        var sb = new StringBuilder("UPDATE");
        if (it == null)
        {
            // no FROM, or a FROM that does not hold the target: SQLite reads it the same way
            sb.Append(Text(s, 1, e)).Append(" SET ");
            sb.Append(string.Join(",", cols.Select((c, n) => " " + c + " =" + exprs[n])).Trim());
            sb.Append(Text(s, setEnd, s.Count));
            return sb.ToString();
        }
        sb.Append(" ").Append(it.Table).Append(" AS __u SET ");
        sb.Append(string.Join(", ", cols.Select((c, n) => c + " = __s.__c" + n)));
        sb.Append(" FROM (SELECT ").Append(it.HasAlias ? it.Alias : it.Table).Append(".rowid AS __rid");
        for (int n = 0; n < exprs.Count; n++) sb.Append(",").Append(exprs[n]).Append(" AS __c").Append(n);
        sb.Append(" FROM").Append(Text(s, from + 1, s.Count)).Append(") AS __s WHERE __u.rowid = __s.__rid");
        return sb.ToString();
    }

    // The two system procedures the program calls, answered from SQLite's own pragmas.
    static string RewriteExec(List<Tok> s)
    {
        int p = Is(s[0], "EXEC") || Is(s[0], "EXECUTE") ? 1 : 0;
        string proc = At(s, p) == null ? "" : Name(s[p]);
        if (proc.Equals("sp_helpfile", StringComparison.OrdinalIgnoreCase))
            return "SELECT name, seq + 1 AS fileid, file AS filename, 'PRIMARY' AS filegroup, " +
                "(((SELECT page_count FROM pragma_page_count()) * (SELECT page_size FROM pragma_page_size()) + 1023) / 1024) || ' KB' AS size, " +
                "'Unlimited' AS maxsize, '10%' AS growth, 'data only' AS usage FROM pragma_database_list WHERE name = 'main'";
        if (proc.Equals("sp_spaceused", StringComparison.OrdinalIgnoreCase))
        {
            // argument: none (RPC with @objname bound), @objname, @objname = x, or x
            int a = p + 1;
            if (At(s, a + 1) != null && IsOp(s[a + 1], "=")) a += 2;
            string arg = At(s, a) == null ? "@objname" : Text(s, a, s.Count).Trim();
            return "SELECT " + arg + " AS name, spaceused(" + arg + ", 'rows') AS rows, spaceused(" + arg + ", 'reserved') AS reserved, " +
                "spaceused(" + arg + ", 'data') AS data, spaceused(" + arg + ", 'index_size') AS index_size, spaceused(" + arg + ", 'unused') AS unused";
        }
        return Text(s, 0, s.Count).Trim();
    }

    // CREATE TABLE / CREATE INDEX from a SQL Server script: storage options dropped, every
    // character column given the case-insensitive collation, IDENTITY filled by a trigger (the
    // declared types stay as written).
    static IEnumerable<string> RewriteCreate(List<Tok> s)
    {
        for (int i = 0; i < s.Count; i++)
        {
            if (Is(s[i], "CLUSTERED") || Is(s[i], "NONCLUSTERED")) { Remove(s, i--, 1); continue; }
            if ((Is(s[i], "WITH") || Is(s[i], "INCLUDE")) && IsOp(At(s, i + 1), "(")) { Remove(s, i, Match(s, i + 1) - i + 1); i--; continue; }
            if ((Is(s[i], "ON") || Is(s[i], "TEXTIMAGE_ON")) && IsName(At(s, i + 1)) && Name(s[i + 1]).Equals("PRIMARY", StringComparison.OrdinalIgnoreCase) && !Is(At(s, i + 2), "KEY"))
            { Remove(s, i--, 2); continue; }
        }
        var extra = new List<string>();
        int open = -1;
        if (Is(At(s, 1), "TABLE") && IsName(At(s, 2)))
            open = NameEnd(s, 2);
        if (open > 0 && IsOp(At(s, open), "("))
        {
            string table = Text(s, 2, open).Trim();
            int close = Match(s, open);
            for (int c = open + 1; c < close;)
            {
                // one column definition or table constraint, up to the next comma at depth 1
                int end = c, depth = 0;
                while (end < close && !(depth == 0 && IsOp(s[end], ",")))
                {
                    if (IsOp(s[end], "(")) depth++;
                    else if (IsOp(s[end], ")")) depth--;
                    end++;
                }
                bool constraint = Is(s[c], "CONSTRAINT") || Is(s[c], "PRIMARY") || Is(s[c], "UNIQUE") || Is(s[c], "FOREIGN") || Is(s[c], "CHECK") || Is(s[c], "INDEX");
                if (!constraint && IsName(At(s, c + 1)) && c + 1 < end)
                {
                    int ty = c + 1;
                    if (s[ty].Kind == K.Quoted) s[ty] = new Tok(K.Word, Name(s[ty]), s[ty].Pre);
                    int after = ty + 1;
                    if (IsOp(At(s, after), "("))
                    {
                        if (Is(At(s, after + 1), "MAX")) s[after + 1].Text = "2147483647";  // SQLite takes no (max)
                        after = Match(s, after) + 1;
                    }
                    bool identity = false;
                    for (int k = after; k < end; k++)
                    {
                        if (Is(s[k], "IDENTITY"))
                        {
                            int len = IsOp(At(s, k + 1), "(") ? Match(s, k + 1) - k + 1 : 1;
                            Remove(s, k--, len); end -= len; close -= len;
                            identity = true;
                        }
                        else if (Is(s[k], "COLLATE") && IsName(At(s, k + 1)))
                            s[k + 1] = new Tok(K.Word, s[k + 1].Text.IndexOf("_CS", StringComparison.OrdinalIgnoreCase) >= 0 ? "BINARY" : Collation, s[k + 1].Pre);
                    }
                    if (identity)
                    {
                        // the trigger fills the column after the insert, so it may not be NOT NULL
                        for (int k = after; k < end - 1; k++)
                            if (Is(s[k], "NOT") && Is(s[k + 1], "NULL")) { Remove(s, k, 2); end -= 2; close -= 2; break; }
                        string col = s[c].Text;
                        extra.Add("CREATE TRIGGER [" + Unquote(table) + "_" + Unquote(col) + "_identity] AFTER INSERT ON " + table +
                            " FOR EACH ROW WHEN NEW." + col + " IS NULL BEGIN UPDATE " + table + " SET " + col +
                            " = NEW.rowid WHERE rowid = NEW.rowid; END");
                    }
                    if (CharTypes.Contains(s[ty].Text) && TopLevel(s.GetRange(after, end - after), "COLLATE", 0) < 0)
                    {
                        s.Insert(after, new Tok(K.Word, "COLLATE " + Collation, " "));
                        end++; close++;
                    }
                }
                c = end + 1;
            }
        }
        var result = new List<string> { Text(s, 0, s.Count).Trim() };
        result.AddRange(extra);
        return result;
    }
}
