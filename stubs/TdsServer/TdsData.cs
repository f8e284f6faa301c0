// Stand-in for SQL Server, which these machines can't have, done by SQLite: reading and writing
// the bytes of TDS messages, the types of values sent by the client and of result columns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

// Writes a message (little-endian, as TDS tokens are).
sealed class TdsBuf
{
    public readonly MemoryStream M = new MemoryStream();
    public void B(int v) { M.WriteByte((byte)v); }
    public void U16(int v) { B(v); B(v >> 8); }
    public void I32(int v) { U16(v); U16(v >> 16); }
    public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    public void Bytes(byte[] b) { M.Write(b, 0, b.Length); }
    public void Bytes(TdsBuf b) { b.M.WriteTo(M); }
    public void BVar(string s)
    {
        s = s ?? "";
        if (s.Length > 128) s = s.Substring(0, 128);
        B(s.Length);
        Bytes(Encoding.Unicode.GetBytes(s));
    }
    public void UsVar(string s)
    {
        if (s.Length > 4000) s = s.Substring(0, 4000);
        U16(s.Length);
        Bytes(Encoding.Unicode.GetBytes(s));
    }
    // A token with a 2-byte length before its body.
    public void Token(int token, TdsBuf body)
    {
        B(token);
        U16((int)body.M.Length);
        Bytes(body);
    }
    public long Length { get { return M.Length; } }
}

// Reads a message received from the client.
sealed class TdsRead
{
    readonly byte[] d;
    public int Pos;
    public TdsRead(byte[] data, int pos) { d = data; Pos = pos; }
    public bool End { get { return Pos >= d.Length; } }
    public int Peek() { return d[Pos]; }
    public int B() { return d[Pos++]; }
    public int U16() { int v = d[Pos] | d[Pos + 1] << 8; Pos += 2; return v; }
    public int I32() { int v = BitConverter.ToInt32(d, Pos); Pos += 4; return v; }
    public long I64() { long v = BitConverter.ToInt64(d, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { byte[] b = new byte[n]; Array.Copy(d, Pos, b, 0, n); Pos += n; return b; }
    public string Str(int chars) { string s = Encoding.Unicode.GetString(d, Pos, chars * 2); Pos += chars * 2; return s; }
}

// The type of a value as the client describes it (TYPE_INFO).
sealed class TypeInfo
{
    public int Type, MaxLen, Scale;
    public bool Plp;
    public string Name;   // column name, for bulk load metadata

    public static TypeInfo Read(TdsRead r)
    {
        TypeInfo t = new TypeInfo();
        t.Type = r.B();
        switch (t.Type)
        {
            case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3B: case 0x3E:
            case 0x3A: case 0x3D: case 0x3C: case 0x7A: case 0x28:
                break;                                      // fixed length types, DATE
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
                t.MaxLen = r.B();
                break;
            case 0x6A: case 0x6C:                           // DECIMALN, NUMERICN
                t.MaxLen = r.B(); r.B(); t.Scale = r.B();
                break;
            case 0x29: case 0x2A: case 0x2B:                // TIME, DATETIME2, DATETIMEOFFSET
                t.Scale = r.B();
                break;
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:     // NVARCHAR, NCHAR, VARCHAR, CHAR
                t.MaxLen = r.U16(); r.Bytes(5);
                t.Plp = t.MaxLen == 0xFFFF;
                break;
            case 0xA5: case 0xAD:                           // VARBINARY, BINARY
                t.MaxLen = r.U16();
                t.Plp = t.MaxLen == 0xFFFF;
                break;
            case 0x63: case 0x23:                           // NTEXT, TEXT
                t.MaxLen = r.I32(); r.Bytes(5);
                break;
            case 0x22:                                      // IMAGE
                t.MaxLen = r.I32();
                break;
            default:
                // Types not listed here, such as xml, sql_variant, user-defined or table-valued
                // types, throw in this stub, whereas SQL Server accepts them as parameters and in
                // bulk loads.
                throw new NotSupportedException("TDS type 0x" + t.Type.ToString("X2") + " is not supported");
        }
        return t;
    }

    static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

    // Reads one value of this type; the result is what SQLite binds (long, double, string, byte[], DBNull).
    public object ReadValue(TdsRead r, bool inRow)
    {
        int len;
        switch (Type)
        {
            case 0x30: return (long)r.B();
            case 0x32: return (long)r.B();
            case 0x34: return (long)(short)r.U16();
            case 0x38: return (long)r.I32();
            case 0x7F: return r.I64();
            case 0x3B: return (double)BitConverter.ToSingle(r.Bytes(4), 0);
            case 0x3E: return BitConverter.ToDouble(r.Bytes(8), 0);
            case 0x3D: return DateText(DateTime8(r));
            case 0x3A: return DateText(DateTime4(r));
            case 0x3C: return Money8(r);
            case 0x7A: return r.I32() / 10000.0;
            case 0x26: case 0x68:
                len = r.B();
                switch (len)
                {
                    case 0: return DBNull.Value;
                    case 1: return (long)r.B();
                    case 2: return (long)(short)r.U16();
                    case 4: return (long)r.I32();
                    default: return r.I64();
                }
            case 0x6D:
                len = r.B();
                if (len == 0) return DBNull.Value;
                return len == 4 ? (double)BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.ToDouble(r.Bytes(8), 0);
            case 0x6F:
                len = r.B();
                if (len == 0) return DBNull.Value;
                return DateText(len == 4 ? DateTime4(r) : DateTime8(r));
            case 0x6E:
                len = r.B();
                if (len == 0) return DBNull.Value;
                return len == 4 ? r.I32() / 10000.0 : Money8(r);
            case 0x24:
                len = r.B();
                if (len == 0) return DBNull.Value;
                return new Guid(r.Bytes(16)).ToString();
            case 0x6A: case 0x6C:
                {
                    len = r.B();
                    if (len == 0) return DBNull.Value;
                    int sign = r.B();
                    byte[] m = r.Bytes(len - 1);
                    byte[] u = new byte[m.Length + 1];
                    Array.Copy(m, u, m.Length);
                    // The decimal is returned as a double, so digits beyond double precision are
                    // lost here, while SQL Server keeps decimal and numeric values exact.
                    double v = (double)new BigInteger(u) / Math.Pow(10, Scale);
                    return sign == 0 ? -v : v;
                }
            case 0x28:
                len = r.B();
                if (len == 0) return DBNull.Value;
                return DateText(Date3(r));
            case 0x29: case 0x2A: case 0x2B:
                {
                    len = r.B();
                    if (len == 0) return DBNull.Value;
                    int tlen = Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;
                    byte[] tb = r.Bytes(tlen);
                    long units = 0;
                    for (int i = tlen - 1; i >= 0; i--) units = units << 8 | tb[i];
                    long ticks = units * (long)Math.Pow(10, 7 - Scale);
                    if (Type == 0x29) return new TimeSpan(ticks).ToString();
                    DateTime dt = Date3(r).AddTicks(ticks);
                    if (Type == 0x2B) dt = dt.AddMinutes((short)r.U16());
                    return DateText(dt);
                }
        }
        // strings and binaries
        byte[] data;
        if (Plp)
        {
            long total = r.I64();
            if (total == -1) return DBNull.Value;
            MemoryStream ms = new MemoryStream();
            for (int chunk = r.I32(); chunk != 0; chunk = r.I32())
                ms.Write(r.Bytes(chunk), 0, chunk);
            data = ms.ToArray();
        }
        else if (Type == 0x63 || Type == 0x23 || Type == 0x22)
        {
            if (inRow)
            {
                int ptr = r.B();
                if (ptr == 0) return DBNull.Value;
                r.Bytes(ptr + 8);
            }
            len = r.I32();
            if (len == -1) return DBNull.Value;
            data = r.Bytes(len);
        }
        else
        {
            len = r.U16();
            if (len == 0xFFFF) return DBNull.Value;
            data = r.Bytes(len);
        }
        switch (Type)
        {
            case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(data);
            // Varchar, char and text bytes are always decoded as code page 1252 here, and the
            // collation the client sent is skipped, while SQL Server uses the code page of that
            // collation.
            case 0xA7: case 0xAF: case 0x23: return Encoding.GetEncoding(1252).GetString(data);
            default: return data;
        }
    }

    static DateTime DateTime8(TdsRead r)
    {
        int days = r.I32();
        uint ticks = (uint)r.I32();
        return Base1900.AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
    }

    static DateTime DateTime4(TdsRead r)
    {
        int days = r.U16();
        int minutes = r.U16();
        return Base1900.AddDays(days).AddMinutes(minutes);
    }

    static DateTime Date3(TdsRead r)
    {
        int days = r.B() | r.B() << 8 | r.B() << 16;
        return DateTime.MinValue.AddDays(days);
    }

    static double Money8(TdsRead r)
    {
        long hi = (uint)r.I32();
        long lo = (uint)r.I32();
        return (hi << 32 | lo) / 10000.0;
    }

    public static string DateText(DateTime dt)
    {
        return dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
    }
}

// A result column as this server sends it.
sealed class ResultCol
{
    public enum K { Infer, I1, I2, I4, I8, Bit, Flt, Dt, Str, StrMax, Bin }
    public string Name;
    public K Kind;
    public int Len = 4000;    // characters, for Str

    // SQL_Latin1_General_CP1_CI_AS
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

    // The kind for a declared column type ("varchar(50)", "smallint"...); Infer where SQLite
    // gave no declared type (its own names INTEGER, REAL, TEXT, BLOB are then taken from values).
    public static K KindOf(string decl, out int len)
    {
        len = 4000;
        if (decl == null) return K.Infer;
        string d = decl.Trim().ToLowerInvariant();
        int p = d.IndexOf('(');
        if (p >= 0)
        {
            string arg = d.Substring(p + 1).TrimEnd(')', ' ');
            int comma = arg.IndexOf(',');
            if (comma >= 0) arg = arg.Substring(0, comma);
            int n;
            if (arg.Trim() == "max") len = int.MaxValue;
            else if (int.TryParse(arg, out n) && n > 0) len = n;
            d = d.Substring(0, p).Trim();
        }
        switch (d)
        {
            case "integer": case "real": case "text": case "blob": case "": return K.Infer;
            case "tinyint": return K.I1;
            case "smallint": return K.I2;
            case "int": return K.I4;
            case "bigint": return K.I8;
            case "bit": return K.Bit;
            // Decimal, numeric and money columns go back as float in this stub, not as the exact
            // decimal and money types that SQL Server returns.
            case "float": case "double": case "decimal": case "numeric": case "money": case "smallmoney": return K.Flt;
            // Date and datetime2 columns go back as datetime here, rounded to its steps of 1/300
            // second, where SQL Server sends each as its own type.
            case "datetime": case "smalldatetime": case "datetime2": case "date": return K.Dt;
            case "binary": case "varbinary": case "image": return K.Bin;
        }
        if (d.Contains("char") || d.Contains("text") || d == "sysname" || d == "uniqueidentifier")
            return len > 4000 ? K.StrMax : K.Str;
        if (d.Contains("int")) return K.I4;
        return K.Infer;
    }

    // Picks the kind of an untyped column from its values.
    public void Infer(List<object[]> rows, int i)
    {
        bool str = false, dbl = false, lng = false, bin = false, fit = true;
        foreach (object[] row in rows)
        {
            object v = row[i];
            if (v is string) str = true;
            else if (v is double) dbl = true;
            else if (v is byte[]) bin = true;
            else if (v is long)
            {
                lng = true;
                long l = (long)v;
                if (l < int.MinValue || l > int.MaxValue) fit = false;
            }
        }
        if (bin) Kind = str || dbl || lng ? K.Str : K.Bin;
        else if (str) Kind = K.Str;
        else if (dbl) Kind = K.Flt;
        else if (lng) Kind = fit ? K.I4 : K.I8;
        else Kind = K.Str;
    }

    // A text column holding a value longer than 4000 characters goes as nvarchar(max).
    public void Widen(List<object[]> rows, int i)
    {
        if (Kind != K.Str) return;
        if (Len > 4000) { Kind = K.StrMax; return; }
        foreach (object[] row in rows)
        {
            string s = row[i] as string;
            if (s != null && s.Length > 4000) { Kind = K.StrMax; return; }
        }
    }

    public static void WriteMetadata(TdsBuf b, List<ResultCol> cols)
    {
        b.B(0x81);
        b.U16(cols.Count);
        foreach (ResultCol c in cols)
        {
            b.I32(0);
            // Every column is flagged nullable here, whatever its declaration, while SQL Server
            // sets the nullable flag only for columns that allow NULL.
            b.U16(0x0009);   // nullable, updatability unknown
            switch (c.Kind)
            {
                case K.I1: b.B(0x26); b.B(1); break;
                case K.I2: b.B(0x26); b.B(2); break;
                case K.I4: b.B(0x26); b.B(4); break;
                case K.I8: b.B(0x26); b.B(8); break;
                case K.Bit: b.B(0x68); b.B(1); break;
                case K.Flt: b.B(0x6D); b.B(8); break;
                case K.Dt: b.B(0x6F); b.B(8); break;
                case K.Str: b.B(0xE7); b.U16(Math.Min(c.Len, 4000) * 2); b.Bytes(Collation); break;
                case K.StrMax: b.B(0xE7); b.U16(0xFFFF); b.Bytes(Collation); break;
                // Binary columns always go as varbinary(8000), so WriteValue throws on a longer
                // value, where SQL Server would describe a varbinary(max) column as such and send
                // the whole value.
                case K.Bin: b.B(0xA5); b.U16(8000); break;
            }
            b.BVar(c.Name);
        }
    }

    public static void WriteRow(TdsBuf b, List<ResultCol> cols, object[] row)
    {
        b.B(0xD1);
        for (int i = 0; i < cols.Count; i++)
            cols[i].WriteValue(b, row[i]);
    }

    void WriteValue(TdsBuf b, object v)
    {
        CultureInfo inv = CultureInfo.InvariantCulture;
        if (v == null || v is DBNull)
        {
            if (Kind == K.StrMax) b.I64(-1);
            else if (Kind == K.Str || Kind == K.Bin) b.U16(0xFFFF);
            else b.B(0);
            return;
        }
        switch (Kind)
        {
            case K.I1:
                b.B(1); b.B(checked((byte)ToLong(v))); break;
            case K.I2:
                b.B(2); b.U16(checked((short)ToLong(v))); break;
            case K.I4:
                b.B(4); b.I32(checked((int)ToLong(v))); break;
            case K.I8:
                b.B(8); b.I64(ToLong(v)); break;
            case K.Bit:
                b.B(1); b.B(ToBool(v) ? 1 : 0); break;
            case K.Flt:
                b.B(8); b.I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, inv))); break;
            case K.Dt:
                {
                    DateTime dt = v is string ? DateTime.Parse((string)v, inv, DateTimeStyles.AllowWhiteSpaces) : Convert.ToDateTime(v, inv);
                    int days = (dt.Date - Base1900).Days;
                    long ticks = (long)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    b.B(8); b.I32(days); b.I32((int)ticks);
                    break;
                }
            case K.Str:
            case K.StrMax:
                {
                    string s = v is byte[] ? BitConverter.ToString((byte[])v).Replace("-", "")
                        : v is double ? ((double)v).ToString("R", inv) : Convert.ToString(v, inv);
                    byte[] data = Encoding.Unicode.GetBytes(s);
                    if (Kind == K.Str) { b.U16(data.Length); b.Bytes(data); }
                    else
                    {
                        b.I64(data.Length);
                        if (data.Length > 0) { b.I32(data.Length); b.Bytes(data); }
                        b.I32(0);
                    }
                    break;
                }
            case K.Bin:
                {
                    byte[] data = v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, inv));
                    if (data.Length > 8000) throw new InvalidOperationException("binary value longer than 8000 bytes");
                    b.U16(data.Length); b.Bytes(data);
                    break;
                }
        }
    }

    static long ToLong(object v)
    {
        if (v is long) return (long)v;
        if (v is double) return checked((long)(double)v);
        string s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
        long l;
        if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
        double d;
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d == Math.Floor(d)) return checked((long)d);
        throw new FormatException("Conversion failed when converting the value '" + s + "' to an integer type.");
    }

    static bool ToBool(object v)
    {
        string s = v as string;
        if (s != null)
        {
            s = s.Trim().ToLowerInvariant();
            if (s == "true") return true;
            if (s == "false") return false;
        }
        return ToLong(v) != 0;
    }
}
