// Stand-in for Microsoft SQL Server for this blog: a small TDS server that keeps
// the data in SQLite (Mono.Data.Sqlite), NOT SQL Server. It speaks only as much TDS
// as Mono's System.Data.SqlClient needs for the SQL this code sends, and translates
// only the few T-SQL bits this code uses (top N, identity, getdate(), backup).
// Run: mono sqlserver.exe [--port N] [--data FILE]   (env SQLSERVER_PORT, SQLSERVER_DATA)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

class SqlServerStub
{
    static SqliteConnection db;                 // one connection, used under dbLock
    static readonly object dbLock = new object();
    // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, flags 0xD0, sort id 52 (code page 1252)
    internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    internal static readonly Encoding Ansi = Encoding.GetEncoding(1252);
    static int spids = 50;

    static void Main(string[] args)
    {
        string p = Environment.GetEnvironmentVariable("SQLSERVER_PORT");
        int port = string.IsNullOrEmpty(p) ? 1433 : int.Parse(p);
        string data = Environment.GetEnvironmentVariable("SQLSERVER_DATA");
        if (string.IsNullOrEmpty(data)) data = "/tmp/quametro-sqlserver.db";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") data = args[i + 1];
            else { Console.Error.WriteLine("usage: sqlserver.exe [--port N] [--data FILE]"); Environment.Exit(2); }
        }
        db = new SqliteConnection("Data Source=" + data);
        db.Open();
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("sqlserver listening on 127.0.0.1:" + port);
        Console.Out.Flush();
        while (true)
        {
            TcpClient c = listener.AcceptTcpClient();
            var s = new Session(c, Interlocked.Increment(ref spids));
            new Thread(s.Run) { IsBackground = true }.Start();
        }
    }

    // ---------- SQL: split, translate, run ----------

    // 引号、方括号、注释内的字符换成占位符，便于扫描关键字
    static string Mask(string s)
    {
        char[] m = s.ToCharArray();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            if (c == '\'' || c == '"' || c == '[')
            {
                char close = c == '[' ? ']' : c;
                int j = i + 1;
                while (j < s.Length)
                {
                    if (s[j] == close)
                    {
                        if (j + 1 < s.Length && s[j + 1] == close) { m[j] = m[j + 1] = 'x'; j += 2; continue; }
                        break;
                    }
                    m[j++] = 'x';
                }
                i = j + 1;
            }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
            {
                while (i < s.Length && s[i] != '\n') m[i++] = ' ';
            }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
            {
                int j = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                int end = j < 0 ? s.Length : j + 2;
                for (; i < end; i++) m[i] = ' ';
            }
            else i++;
        }
        return new string(m);
    }

    static List<string> Split(string sql)
    {
        var list = new List<string>();
        string m = Mask(sql);
        int start = 0;
        for (int i = 0; i <= m.Length; i++)
        {
            if (i < m.Length && m[i] != ';') continue;
            string st = sql.Substring(start, i - start);
            if (m.Substring(start, i - start).Trim().Length > 0) list.Add(st);
            start = i + 1;
        }
        return list;
    }

    const RegexOptions RX = RegexOptions.IgnoreCase | RegexOptions.Singleline;

    // T-SQL -> SQLite, only what this blog uses
    internal static string Translate(string st)
    {
        string m = Mask(st);
        var edits = new List<KeyValuePair<int, KeyValuePair<int, string>>>(); // pos -> (removed length, new text)
        foreach (Match x in Regex.Matches(m, @"\bselect\s+top\s+(\d+)\s+", RX))
        {
            int from = x.Index + 6;
            edits.Add(Edit(from, x.Index + x.Length - from, " "));
            int depth = 0, end = m.Length;
            for (int k = x.Index + x.Length; k < m.Length; k++)
            {
                if (m[k] == '(') depth++;
                else if (m[k] == ')' && depth-- == 0) { end = k; break; }
            }
            edits.Add(Edit(end, 0, " limit " + x.Groups[1].Value));
        }
        foreach (Match x in Regex.Matches(m, @"\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)", RX))
            edits.Add(Edit(x.Index, x.Length, "integer"));
        foreach (Match x in Regex.Matches(m, @"\bgetdate\s*\(\s*\)", RX))
            edits.Add(Edit(x.Index, x.Length, "(datetime('now','localtime'))"));
        Match b = Regex.Match(m, @"^\s*backup\s+database\s+.+?\s+to\s+disk\s*=\s*", RX);
        if (b.Success) edits.Add(Edit(b.Index, b.Length, "vacuum into "));
        edits.Sort((a, c) => c.Key.CompareTo(a.Key));
        var sb = new StringBuilder(st);
        foreach (var e in edits) sb.Remove(e.Key, e.Value.Key).Insert(e.Key, e.Value.Value);
        return sb.ToString();
    }

    static KeyValuePair<int, KeyValuePair<int, string>> Edit(int pos, int len, string text)
    {
        return new KeyValuePair<int, KeyValuePair<int, string>>(pos, new KeyValuePair<int, string>(len, text));
    }

    // Runs every statement of the batch, returns the reply tokens.
    internal static void Run(string sql, List<KeyValuePair<string, object>> prms, bool rpc, Tds w)
    {
        int doneTok = rpc ? 0xFF : 0xFD; // DONEINPROC inside sp_executesql
        List<string> stmts = Split(sql);
        bool failed = false;
        // One lock around the single shared SQLite connection runs the batches of all sessions one
        // at a time. SQL Server instead runs sessions concurrently, each on its own connection
        // state.
        lock (dbLock)
        {
            for (int n = 0; n < stmts.Count; n++)
            {
                int more = (rpc || n < stmts.Count - 1) ? 0x01 : 0;
                string st = Translate(stmts[n]);
                try
                {
                    using (var cmd = db.CreateCommand())
                    {
                        cmd.CommandText = st;
                        if (prms != null)
                            foreach (var kv in prms) cmd.Parameters.AddWithValue(kv.Key, kv.Value ?? DBNull.Value);
                        using (var r = cmd.ExecuteReader())
                        {
                            if (r.FieldCount > 0)
                            {
                                int rows = Result(r, w);
                                w.Done(doneTok, 0x10 | more, 0xC1, rows);
                            }
                            else
                            {
                                string verb = Mask(st).Trim().Split(' ', '\t', '\r', '\n')[0].ToLowerInvariant();
                                int cur = verb == "insert" ? 0xC3 : verb == "delete" ? 0xC4 : verb == "update" ? 0xC5 : 0;
                                w.Done(doneTok, (cur != 0 ? 0x10 : 0) | more, cur, cur != 0 ? r.RecordsAffected : 0);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    string msg = e.Message.Replace("\r", "").Replace('\n', ' ');
                    Console.Error.WriteLine("sqlserver: " + msg + " -- in: " + st);
                    w.Error(msg);
                    w.Done(doneTok, 0x02 | (rpc ? 0x01 : 0), 0, 0);
                    failed = true;
                    break;
                }
            }
        }
        if (rpc) w.Done(0xFE, failed ? 0x02 : 0, 0, 0);
        else if (stmts.Count == 0) w.Done(0xFD, 0, 0, 0);
    }

    // COLMETADATA + ROWs; column kind: i=int, I=bigint, f=float, d=datetime, s=nvarchar(max)
    static int Result(SqliteDataReader r, Tds w)
    {
        int nc = r.FieldCount;
        var kinds = new char[nc];
        for (int i = 0; i < nc; i++)
        {
            string t = (r.GetDataTypeName(i) ?? "").ToLowerInvariant();
            // The reply type comes from SQLite's declared type name, not from a SQL Server column
            // type. A name containing int becomes int, or bigint when a value does not fit. A name
            // containing date or time becomes datetime. Every other declared name, real and float
            // included, is sent as nvarchar(max).
            kinds[i] = t.Contains("int") ? 'i' : (t.Contains("date") || t.Contains("time")) ? 'd' : t.Length > 0 ? 's' : '?';
        }
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[nc];
            for (int i = 0; i < nc; i++) row[i] = Raw(r, i, kinds[i]);
            rows.Add(row);
        }
        for (int i = 0; i < nc; i++)
        {
            if (kinds[i] == '?') // no declared type (count(), sum(), literals): look at the values
            {
                char k = 'i';
                foreach (var row in rows)
                {
                    object v = row[i];
                    if (v is string || v is byte[]) { k = 's'; break; }
                    if (v is double && (double)v != Math.Floor((double)v)) k = 'f';
                }
                kinds[i] = k;
            }
            if (kinds[i] == 'i')
            {
                foreach (var row in rows)
                {
                    row[i] = ToLong(row[i]);
                    if (row[i] != null && ((long)row[i] > int.MaxValue || (long)row[i] < int.MinValue)) kinds[i] = 'I';
                }
            }
        }
        w.ColMetadata(r, kinds);
        foreach (var row in rows) w.Row(row, kinds);
        return rows.Count;
    }

    // 取原值，不让 Mono.Data.Sqlite 按声明类型转换（datetime 列里可能是任意格式的文本）
    static object Raw(SqliteDataReader r, int i, char kind)
    {
        if (r.IsDBNull(i)) return null;
        if (kind == '?') return r.GetValue(i);
        if (kind != 'i') { try { return r.GetString(i); } catch (InvalidCastException) { } }
        try { return r.GetInt64(i); } catch (InvalidCastException) { }
        try { return r.GetDouble(i); } catch (InvalidCastException) { }
        try { return r.GetString(i); } catch (InvalidCastException) { }
        return null;
    }

    static object ToLong(object v)
    {
        if (v == null || v is long) return v;
        double d;
        if (v is double) d = (double)v;
        else if (!double.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return null;
        return d >= long.MinValue && d <= long.MaxValue ? (object)(long)d : null;
    }

    internal static object ToDate(object v)
    {
        string s = v as string;
        DateTime dt;
        if (s == null) return null;
        if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt)
            || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            return dt.Year >= 1753 ? (object)dt : null;
        return null;
    }
}

// One client connection: TDS packets in, TDS packets out.
class Session
{
    readonly TcpClient client;
    readonly Stream s;
    readonly int spid;
    int packetSize = 4096;
    byte packetId;

    public Session(TcpClient c, int spid)
    {
        client = c; client.NoDelay = true; s = c.GetStream(); this.spid = spid;
    }

    public void Run()
    {
        try
        {
            int type;
            byte[] msg;
            while ((msg = ReadMessage(out type)) != null)
            {
                var w = new Tds();
                switch (type)
                {
                    case 0x12: Prelogin(w); break;
                    case 0x10: Login(msg, w); break;
                    case 0x01: Batch(msg, w); break;
                    case 0x03: Rpc(msg, w); break;
                    case 0x06: w.Done(0xFD, 0x20, 0, 0); break; // attention: DONE with ATTN
                    default: w.Error("unsupported TDS message type 0x" + type.ToString("X2")); w.Done(0xFD, 0x02, 0, 0); break;
                }
                Send(w.ToArray());
                if (type == 0x10) packetSize = loginPacketSize;
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (Exception e) { Console.Error.WriteLine("sqlserver: session " + spid + ": " + e); }
        finally { client.Close(); }
    }

    byte[] ReadMessage(out int type)
    {
        type = 0;
        var ms = new MemoryStream();
        var h = new byte[8];
        while (true)
        {
            if (!ReadFull(h, 8)) return null;
            if (ms.Length == 0) type = h[0];
            int len = (h[2] << 8) | h[3];
            if (len < 8) return null;
            var body = new byte[len - 8];
            if (!ReadFull(body, body.Length)) return null;
            ms.Write(body, 0, body.Length);
            if ((h[1] & 0x01) != 0) return ms.ToArray(); // EOM; 0x08 reset-connection ignored
        }
    }

    bool ReadFull(byte[] b, int n)
    {
        int got = 0;
        while (got < n)
        {
            int k = s.Read(b, got, n - got);
            if (k <= 0) return false;
            got += k;
        }
        return true;
    }

    void Send(byte[] data)
    {
        var o = new MemoryStream();
        int max = packetSize - 8, off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            int len = n + 8;
            o.WriteByte(0x04); o.WriteByte((byte)(last ? 1 : 0));
            o.WriteByte((byte)(len >> 8)); o.WriteByte((byte)len);
            o.WriteByte((byte)(spid >> 8)); o.WriteByte((byte)spid);
            o.WriteByte(++packetId); o.WriteByte(0);
            o.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        byte[] buf = o.ToArray();
        s.Write(buf, 0, buf.Length);
        s.Flush();
    }

    void Prelogin(Tds w)
    {
        // options: VERSION, ENCRYPTION=NOT_SUP(2), INSTOPT, MARS=off
        byte[][] vals = { new byte[] { 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] ids = { 0, 1, 2, 4 };
        int off = ids.Length * 5 + 1;
        for (int i = 0; i < ids.Length; i++)
        {
            w.U8(ids[i]); w.U8((byte)(off >> 8)); w.U8((byte)off); w.U8(0); w.U8((byte)vals[i].Length);
            off += vals[i].Length;
        }
        w.U8(0xFF);
        foreach (var v in vals) w.Raw(v);
    }

    int loginPacketSize = 4096;

    void Login(byte[] m, Tds w)
    {
        int ps = BitConverter.ToInt32(m, 8);
        loginPacketSize = ps < 512 || ps > 32767 ? 4096 : ps;
        int ib = BitConverter.ToUInt16(m, 68), cch = BitConverter.ToUInt16(m, 70);
        string dbName = cch > 0 ? Encoding.Unicode.GetString(m, ib, cch * 2) : "master";
        // user and password are not checked
        var e = new Tds(); e.U8(1); e.BVar(dbName); e.BVar("master");
        w.U8(0xE3); w.Body(e);
        e = new Tds(); e.U8(7); e.U8(5); e.Raw(SqlServerStub.Collation); e.U8(0);
        w.U8(0xE3); w.Body(e);
        var a = new Tds();
        a.U8(1); a.Raw(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
        a.BVar("sqlserver-stub (SQLite)"); a.Raw(new byte[] { 11, 0, 0x08, 0x34 });
        w.U8(0xAD); w.Body(a);
        e = new Tds(); e.U8(4); e.BVar(loginPacketSize.ToString()); e.BVar("4096");
        w.U8(0xE3); w.Body(e);
        w.Done(0xFD, 0, 0, 0);
    }

    static int SkipHeaders(byte[] m)
    {
        return m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0; // ALL_HEADERS total length
    }

    void Batch(byte[] m, Tds w)
    {
        int p = SkipHeaders(m);
        SqlServerStub.Run(Encoding.Unicode.GetString(m, p, m.Length - p), null, false, w);
    }

    void Rpc(byte[] m, Tds w)
    {
        var r = new Rd { b = m, p = SkipHeaders(m) };
        var prms = new List<KeyValuePair<string, object>>();
        string sql = null;
        try
        {
            int nl = r.U16();
            string proc = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Str(nl);
            if (proc.ToLowerInvariant() != "sp_executesql") throw new NotSupportedException("only sp_executesql is supported, not " + proc);
            r.U16(); // option flags
            for (int n = 0; r.p < m.Length; n++)
            {
                string name = r.BVar();
                r.U8(); // status flags
                object v = r.Value();
                if (n == 0) sql = v as string;
                else if (n >= 2) prms.Add(new KeyValuePair<string, object>(name, v)); // n==1: declarations
            }
        }
        catch (Exception e)
        {
            w.Error(e.Message); w.Done(0xFE, 0x02, 0, 0);
            return;
        }
        SqlServerStub.Run(sql ?? "", prms, true, w);
    }
}

// Request reader
class Rd
{
    public byte[] b; public int p;
    public int U8() { return b[p++]; }
    public int U16() { int v = b[p] | (b[p + 1] << 8); p += 2; return v; }
    public uint U32() { uint v = BitConverter.ToUInt32(b, p); p += 4; return v; }
    public ulong U64() { ulong v = BitConverter.ToUInt64(b, p); p += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, p, r, 0, n); p += n; return r; }
    public string Str(int chars) { string s = Encoding.Unicode.GetString(b, p, chars * 2); p += chars * 2; return s; }
    public string BVar() { return Str(U8()); }

    // TYPE_INFO + value of one RPC parameter
    public object Value()
    {
        int t = U8();
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN BITN FLTN DATETIMN
                {
                    U8();
                    int len = U8();
                    if (len == 0) return null;
                    byte[] v = Bytes(len);
                    if (t == 0x26) return len == 1 ? v[0] : len == 2 ? BitConverter.ToInt16(v, 0) : len == 4 ? BitConverter.ToInt32(v, 0) : BitConverter.ToInt64(v, 0);
                    if (t == 0x68) return v[0] != 0 ? 1L : 0L;
                    if (t == 0x6D) return len == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                    DateTime d = len == 4
                        ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0));
                    return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR NCHAR VARCHAR CHAR
                {
                    int max = U16();
                    p += 5; // collation
                    byte[] v;
                    if (max == 0xFFFF) v = Plp();
                    else { int len = U16(); v = len == 0xFFFF ? null : Bytes(len); }
                    return Text(v, t == 0xE7 || t == 0xEF);
                }
            case 0x63: case 0x23: // NTEXT TEXT
                {
                    U32(); p += 5;
                    uint len = U32();
                    return Text(len == 0xFFFFFFFF ? null : Bytes((int)len), t == 0x63);
                }
        }
        throw new NotSupportedException("unsupported parameter type 0x" + t.ToString("X2"));
    }

    static string Text(byte[] v, bool unicode)
    {
        return v == null ? null : (unicode ? Encoding.Unicode : SqlServerStub.Ansi).GetString(v);
    }

    byte[] Plp()
    {
        if (U64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        uint c;
        while ((c = U32()) != 0) { ms.Write(b, p, (int)c); p += (int)c; }
        return ms.ToArray();
    }
}

// Reply token writer
class Tds
{
    readonly MemoryStream ms = new MemoryStream();
    public byte[] ToArray() { return ms.ToArray(); }
    public void U8(int v) { ms.WriteByte((byte)v); }
    public void Raw(byte[] b) { ms.Write(b, 0, b.Length); }
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(long v) { Raw(BitConverter.GetBytes((int)v)); }
    public void I64(long v) { Raw(BitConverter.GetBytes(v)); }
    public void BVar(string s)
    {
        if (s.Length > 255) s = s.Substring(0, 255);
        U8(s.Length); Raw(Encoding.Unicode.GetBytes(s));
    }
    public void Body(Tds t) { byte[] b = t.ToArray(); U16(b.Length); Raw(b); }

    public void Done(int token, int status, int curCmd, long count)
    {
        U8(token); U16(status); U16(curCmd); I64(count);
    }

    public void Error(string msg)
    {
        if (msg.Length > 4000) msg = msg.Substring(0, 4000);
        var e = new Tds();
        // Every error goes out with number 50000, state 1 and severity 16, and names the stub as
        // server. SQL Server instead reports each error with its own number and severity.
        e.I32(50000); e.U8(1); e.U8(16);
        e.U16(msg.Length); e.Raw(Encoding.Unicode.GetBytes(msg));
        e.BVar("sqlserver-stub"); e.BVar(""); e.I32(1);
        U8(0xAA); Body(e);
    }

    public void ColMetadata(SqliteDataReader r, char[] kinds)
    {
        U8(0x81); U16(kinds.Length);
        for (int i = 0; i < kinds.Length; i++)
        {
            I32(0); U16(0x0001); // user type, flags: nullable
            switch (kinds[i])
            {
                case 'i': U8(0x26); U8(4); break;
                case 'I': U8(0x26); U8(8); break;
                case 'f': U8(0x6D); U8(8); break;
                case 'd': U8(0x6F); U8(8); break;
                default: U8(0xE7); U16(0xFFFF); Raw(SqlServerStub.Collation); break; // nvarchar(max)
            }
            BVar(r.GetName(i) ?? "");
        }
    }

    public void Row(object[] row, char[] kinds)
    {
        U8(0xD1);
        for (int i = 0; i < kinds.Length; i++)
        {
            object v = row[i];
            switch (kinds[i])
            {
                case 'i': if (v == null) U8(0); else { U8(4); I32((long)v); } break;
                case 'I': if (v == null) U8(0); else { U8(8); I64((long)v); } break;
                case 'f': if (v == null) U8(0); else { U8(8); Raw(BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture))); } break;
                case 'd':
                    object d = SqlServerStub.ToDate(v);
                    if (d == null) { U8(0); break; }
                    DateTime dt = (DateTime)d;
                    long t300 = (long)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                    int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                    if (t300 >= 300L * 86400) { days++; t300 = 0; }
                    U8(8); I32(days); Raw(BitConverter.GetBytes((uint)t300));
                    break;
                default:
                    if (v == null) { I64(-1); break; } // PLP NULL
                    string s = v as string ?? (v is byte[] ? Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v, CultureInfo.InvariantCulture));
                    byte[] b = Encoding.Unicode.GetBytes(s);
                    I64(b.Length);
                    if (b.Length > 0) { I32(b.Length); Raw(b); }
                    I32(0); // PLP terminator
                    break;
            }
        }
    }
}
