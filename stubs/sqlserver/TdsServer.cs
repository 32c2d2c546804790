// Stand-in for SQL Server, which can't be had here: a small TDS (MS-TDS 7.4) server on 127.0.0.1
// that System.Data.SqlClient logs into, sending SQL batches and sp_executesql calls. It runs the
// T-SQL the site sends (statement batches, if/begin/end/else, return, declare/set/select @x=,
// top, getdate(), scope_identity(), datediff(d|hh,..), string +, truncate table, create table/view)
// on SQLite through Microsoft.Data.Sqlite. A new database file is created from the schema file.
// Usage: dotnet SqlServerStub.dll <port> <database file> <schema.sql>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

class TdsServer
{
    static SqliteConnection db;

    // whole hours since 0001-01-01, so that datediff(hh,..) counts the hour boundaries crossed, as SQL Server does
    static long Hours(string date)
    {
        return DateTime.Parse(date, CultureInfo.InvariantCulture).Ticks / TimeSpan.TicksPerHour;
    }

    static void Main(string[] args)
    {
        bool isNew = !File.Exists(args[1]);
        db = new SqliteConnection("Data Source=" + args[1]);
        db.Open();
        // Only hh is treated separately: every other datepart, such as month, minute or year, is
        // counted in days here, unlike SQL Server.
        db.CreateFunction<string, string, string, long?>("datediff", (string part, string a, string b) =>
            a == null || b == null ? (long?)null : part == "hh"
            ? Hours(b) - Hours(a)
            : (long)(DateTime.Parse(b, CultureInfo.InvariantCulture).Date - DateTime.Parse(a, CultureInfo.InvariantCulture).Date).TotalDays);
        if (isNew)
        {
            foreach (string part in Regex.Split(File.ReadAllText(args[2]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                new Batch(new Output(), new Dictionary<string, object>(), false).Run(part);
            }
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                int packetSize = 4096;
                while (true)
                {
                    byte type;
                    byte[] msg = ReadMessage(stream, out type);
                    if (msg == null)
                    {
                        return;
                    }
                    Output o = new Output();
                    if (type == 0x12)
                    {
                        o.PreLogin();
                    }
                    else if (type == 0x10)
                    {
                        // Any login is acknowledged without checking the user name or password,
                        // unlike SQL Server, which rejects bad credentials; only the packet size
                        // is read from the login record.
                        packetSize = BitConverter.ToInt32(msg, 8);
                        o.LoginAck(packetSize);
                    }
                    else if (type == 0x01)
                    {
                        int skip = BitConverter.ToInt32(msg, 0);
                        string sql = Encoding.Unicode.GetString(msg, skip, msg.Length - skip);
                        // All batches from every connection run under one lock on a single SQLite
                        // connection, so they run one at a time, whereas SQL Server runs sessions
                        // concurrently.
                        lock (db)
                        {
                            new Batch(o, new Dictionary<string, object>(), false).Run(sql);
                        }
                    }
                    else if (type == 0x03)
                    {
                        Rpc(msg, o);
                    }
                    else if (type == 0x06)
                    {
                        o.Done(0xFD, 0x20, 0, false);
                    }
                    o.Send(stream, packetSize);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("connection closed: " + e.Message);
            }
        }
    }

    static byte[] ReadMessage(Stream s, out byte type)
    {
        MemoryStream msg = new MemoryStream();
        type = 0;
        while (true)
        {
            byte[] header = ReadExact(s, 8);
            if (header == null)
            {
                return null;
            }
            type = header[0];
            byte[] body = ReadExact(s, (header[2] << 8 | header[3]) - 8);
            msg.Write(body, 0, body.Length);
            if ((header[1] & 1) != 0)
            {
                return msg.ToArray();
            }
        }
    }

    static byte[] ReadExact(Stream s, int n)
    {
        byte[] b = new byte[n];
        int read = 0;
        while (read < n)
        {
            int r = s.Read(b, read, n - read);
            if (r <= 0)
            {
                return null;
            }
            read += r;
        }
        return b;
    }

    // RPC: sp_executesql (proc id 10) with the statement, the parameter list and the parameters.
    static void Rpc(byte[] msg, Output o)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(msg));
        r.ReadBytes(r.ReadInt32() - 4);
        int nameLen = r.ReadUInt16();
        if (nameLen == 0xFFFF)
        {
            r.ReadUInt16();
        }
        else
        {
            r.ReadBytes(nameLen * 2);
        }
        r.ReadUInt16();
        List<object> values = new List<object>();
        Dictionary<string, object> vars = new Dictionary<string, object>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2)).ToLowerInvariant();
            r.ReadByte();
            object value = ReadParam(r);
            values.Add(value);
            if (name != "")
            {
                vars[name.StartsWith("@") ? name : "@" + name] = value;
            }
        }
        lock (db)
        {
            new Batch(o, vars, true).Run((string)values[0]);
        }
    }

    static object ReadParam(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F:
                {
                    r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    byte[] b = r.ReadBytes(len);
                    if (type == 0x6D) return len == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                    if (type == 0x6F) return Output.FormatDate(new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(BitConverter.ToUInt32(b, 4) / 0.3));
                    long v = 0;
                    for (int i = len - 1; i >= 0; i--) v = v << 8 | b[i];
                    return len == 1 ? v : len == 2 ? (short)v : len == 4 ? (int)v : v;
                }
            case 0x6A: case 0x6C:
                {
                    r.ReadByte(); r.ReadByte();
                    int scale = r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    bool positive = r.ReadByte() == 1;
                    byte[] b = r.ReadBytes(len - 1);
                    decimal m = 0;
                    for (int i = b.Length - 1; i >= 0; i--) m = m * 256 + b[i];
                    // Decimal and numeric parameters become double here, so they lose the exact
                    // value SQL Server would keep.
                    return (double)((positive ? m : -m) / (decimal)Math.Pow(10, scale));
                }
            case 0x2A:
                {
                    int scale = r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    byte[] b = r.ReadBytes(len);
                    long t = 0;
                    for (int i = len - 4; i >= 0; i--) t = t << 8 | b[i];
                    int days = b[len - 3] | b[len - 2] << 8 | b[len - 1] << 16;
                    return Output.FormatDate(new DateTime(1, 1, 1).AddDays(days).AddTicks(t * (long)Math.Pow(10, 7 - scale)));
                }
            case 0xE7: case 0xA7:
                {
                    int max = r.ReadUInt16();
                    r.ReadBytes(5);
                    byte[] data;
                    if (max == 0xFFFF)
                    {
                        if (r.ReadUInt64() == ulong.MaxValue) return null;
                        MemoryStream ms = new MemoryStream();
                        for (int chunk = r.ReadInt32(); chunk > 0; chunk = r.ReadInt32()) ms.Write(r.ReadBytes(chunk), 0, chunk);
                        data = ms.ToArray();
                    }
                    else
                    {
                        int len = r.ReadUInt16();
                        if (len == 0xFFFF) return null;
                        data = r.ReadBytes(len);
                    }
                    return type == 0xE7 ? Encoding.Unicode.GetString(data) : Encoding.UTF8.GetString(data);
                }
            default:
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }
    }

    // One T-SQL batch: parsed into statements and run one by one on SQLite.
    class Batch
    {
        static readonly HashSet<string> StatementWords = new HashSet<string> {
            "select", "insert", "update", "delete", "if", "else", "begin", "end", "declare", "set", "return", "truncate", "create", "drop" };
        const string Now = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";

        Output o;
        Dictionary<string, object> vars;
        bool rpc;
        List<string> toks;
        int pos;
        bool returned;

        public Batch(Output o, Dictionary<string, object> vars, bool rpc)
        {
            this.o = o;
            this.vars = vars;
            this.rpc = rpc;
        }

        public void Run(string sql)
        {
            toks = Regex.Matches(sql, @"--[^\n]*|\d+\.\d+|/\*.*?\*/|'(?:[^']|'')*'|\[[^\]]*\]|@?@?[\w$#]+|<>|<=|>=|!=|\|\||\S", RegexOptions.Singleline)
                .Cast<Match>().Select(m => m.Value).Where(t => !t.StartsWith("--") && !t.StartsWith("/*")).ToList();
            pos = 0;
            try
            {
                foreach (Stmt s in ParseList(false))
                {
                    Exec(s);
                    if (returned) break;
                }
                if (!rpc) o.Done(0xFD, 0, 0, false);
            }
            catch (Exception e)
            {
                // The first error ends the whole batch, while SQL Server goes on with the
                // following statements after many statement-level errors.
                Console.WriteLine("error: " + e.Message + " in: " + sql);
                o.Error(e.Message);
                o.Done(rpc ? (byte)0xFF : (byte)0xFD, 0x02, 0, rpc);
            }
            if (rpc)
            {
                o.ReturnStatus();
                o.Done(0xFE, 0, 0, false);
            }
        }

        class Stmt
        {
            public string Kind;
            public string Var;
            public List<string> Toks = new List<string>();
            public List<Stmt> Body;
            public Stmt Then, Else;
        }

        string Tok(int i) { return i < toks.Count ? toks[i].ToLowerInvariant() : ""; }

        bool AtStatementStart()
        {
            string t = Tok(pos);
            if (!StatementWords.Contains(t)) return false;
            if (t == "set") return Tok(pos + 1).StartsWith("@");
            if (t == "select") return pos == 0 || !new[] { "as", "union", "all" }.Contains(Tok(pos - 1));
            return true;
        }

        List<string> Collect()
        {
            List<string> list = new List<string>();
            int depth = 0;
            while (pos < toks.Count && !(depth == 0 && (toks[pos] == ";" || AtStatementStart())))
            {
                if (toks[pos] == "(") depth++;
                if (toks[pos] == ")") depth--;
                list.Add(toks[pos++]);
            }
            return list;
        }

        List<Stmt> ParseList(bool inBlock)
        {
            List<Stmt> list = new List<Stmt>();
            while (pos < toks.Count)
            {
                if (toks[pos] == ";") { pos++; continue; }
                if (inBlock && Tok(pos) == "end") { pos++; break; }
                list.Add(ParseStmt());
            }
            return list;
        }

        Stmt ParseStmt()
        {
            Stmt s = new Stmt { Kind = Tok(pos) };
            pos++;
            switch (s.Kind)
            {
                case "begin":
                    s.Body = ParseList(true);
                    break;
                case "if":
                    s.Toks = Collect();
                    s.Then = ParseStmt();
                    while (Tok(pos) == ";") pos++;
                    if (Tok(pos) == "else")
                    {
                        pos++;
                        s.Else = ParseStmt();
                    }
                    break;
                case "declare":
                    s.Var = Tok(pos);
                    Collect();
                    break;
                case "set":
                    s.Var = Tok(pos);
                    pos += 2;
                    s.Toks = Collect();
                    break;
                case "return":
                    break;
                default:
                    s.Kind = "sql";
                    s.Toks.Add(toks[pos - 1]);
                    s.Toks.AddRange(Collect());
                    break;
            }
            return s;
        }

        void Exec(Stmt s)
        {
            switch (s.Kind)
            {
                case "begin":
                    foreach (Stmt b in s.Body)
                    {
                        Exec(b);
                        if (returned) return;
                    }
                    break;
                case "if":
                    if (Convert.ToInt64(Scalar("select case when (" + Render(s.Toks) + ") then 1 else 0 end")) == 1)
                        Exec(s.Then);
                    else if (s.Else != null)
                        Exec(s.Else);
                    break;
                case "declare":
                    vars[s.Var] = null;
                    break;
                case "set":
                    vars[s.Var] = Scalar("select " + Render(s.Toks));
                    break;
                case "return":
                    returned = true;
                    break;
                default:
                    ExecSql(s.Toks);
                    break;
            }
        }

        void ExecSql(List<string> t)
        {
            string first = t[0].ToLowerInvariant();
            if (first == "select" && t.Count > 2 && t[1].StartsWith("@") && t[2] == "=")
            {
                vars[t[1].ToLowerInvariant()] = Scalar("select " + Render(t.Skip(3).ToList()));
                return;
            }
            if (first == "truncate")
            {
                string table = t[2];
                int n = Command("delete from " + table).ExecuteNonQuery();
                SqliteCommand sequence = Command("delete from sqlite_sequence where name=$table");
                sequence.Parameters.AddWithValue("$table", table.Trim('[', ']'));
                sequence.ExecuteNonQuery();
                o.Done(rpc ? (byte)0xFF : (byte)0xFD, 0, 0, true);
                return;
            }
            using (SqliteDataReader reader = Command(Render(t)).ExecuteReader())
            {
                if (reader.FieldCount > 0)
                {
                    o.ResultSet(reader);
                    o.Done(rpc ? (byte)0xFF : (byte)0xFD, 0x10, o.LastRowCount, true);
                }
                else
                {
                    bool dml = first == "insert" || first == "update" || first == "delete";
                    o.Done(rpc ? (byte)0xFF : (byte)0xFD, dml ? (ushort)0x10 : (ushort)0, dml ? reader.RecordsAffected : 0, true);
                }
            }
        }

        object Scalar(string sql)
        {
            object v = Command(sql).ExecuteScalar();
            return v == DBNull.Value ? null : v;
        }

        SqliteCommand Command(string sql)
        {
            SqliteCommand cmd = db.CreateCommand();
            cmd.CommandText = sql;
            foreach (Match m in Regex.Matches(sql, @"@\w+"))
            {
                if (!cmd.Parameters.Contains(m.Value))
                {
                    object v;
                    vars.TryGetValue(m.Value, out v);
                    cmd.Parameters.AddWithValue(m.Value, v ?? DBNull.Value);
                }
            }
            return cmd;
        }

        // T-SQL tokens to SQLite text.
        static string Render(List<string> src)
        {
            List<string> t = new List<string>(src);
            string limit = "";
            for (int i = 0; i < t.Count; i++)
            {
                string w = t[i].ToLowerInvariant();
                string next = i + 1 < t.Count ? t[i + 1] : "";
                if (w.StartsWith("@"))
                {
                    t[i] = w;
                }
                else if (w == "top" && i == 1 && Regex.IsMatch(next, @"^\d+$"))
                {
                    // Only TOP with a plain number right after the statement's first word becomes
                    // LIMIT; SQL Server also accepts TOP (n) and TOP inside subqueries, and these
                    // pass through here untranslated.
                    limit = " limit " + next;
                    t.RemoveRange(i, 2);
                    i--;
                }
                else if ((w == "getdate" || w == "scope_identity") && next == "(")
                {
                    t[i] = w == "getdate" ? Now : "last_insert_rowid()";
                    t.RemoveRange(i + 1, 2);
                }
                else if (w == "datediff" && next == "(")
                {
                    t[i + 2] = "'" + t[i + 2] + "'";
                }
                else if (w == "+" && ((i > 0 && t[i - 1].StartsWith("'")) || next.StartsWith("'")))
                {
                    // A plus sign becomes || only next to a string literal; SQL Server also joins
                    // two string columns or variables with +, which SQLite here adds as numbers.
                    t[i] = "||";
                }
                else if (w == "identity" && next == "(")
                {
                    // The seed and increment are dropped, so every identity column numbers from 1
                    // in steps of 1 here, whatever SQL Server would use.
                    t.RemoveRange(i, 6);
                    if (i > 0 && t[i - 1].ToLowerInvariant() == "int") t[i - 1] = "integer";
                    int key = t.FindIndex(i, x => x.ToLowerInvariant() == "key");
                    t.Insert(key + 1, "autoincrement");
                    i--;
                }
            }
            return string.Join(" ", t) + limit;
        }
    }

    // The reply being built: TDS tokens, sent in packets of the negotiated size.
    class Output
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        MemoryStream ms = new MemoryStream();
        BinaryWriter w;
        public long LastRowCount;

        public Output()
        {
            w = new BinaryWriter(ms);
        }

        public static string FormatDate(DateTime d)
        {
            return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        void BVarChar(string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        public void PreLogin()
        {
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write((byte)i);
                w.Write((byte)(offset >> 8)); w.Write((byte)offset);
                w.Write((byte)0); w.Write((byte)options[i].Length);
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] b in options) w.Write(b);
        }

        void EnvChange(byte type, Action values)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter outer = w;
            w = new BinaryWriter(body);
            w.Write(type);
            values();
            w = outer;
            w.Write((byte)0xE3);
            w.Write((ushort)body.Length);
            w.Write(body.ToArray());
        }

        public void LoginAck(int packetSize)
        {
            EnvChange(1, () => { BVarChar("vote"); BVarChar("master"); });
            EnvChange(7, () => { w.Write((byte)5); w.Write(Collation); w.Write((byte)0); });
            EnvChange(4, () => { BVarChar(packetSize.ToString()); BVarChar(packetSize.ToString()); });
            string name = "SqlServerStub";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0, 0, 4 });
            BVarChar(name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            Done(0xFD, 0, 0, false);
        }

        public void Done(byte token, ushort status, long count, bool more)
        {
            w.Write(token);
            w.Write((ushort)(status | (more ? 1 : 0)));
            w.Write((ushort)0xC1);
            w.Write(count);
        }

        public void Error(string message)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter e = new BinaryWriter(body);
            // Every error is sent as number 50000 with state 1 and severity 16, whereas SQL Server
            // reports each error under its own number and severity.
            e.Write(50000); e.Write((byte)1); e.Write((byte)16);
            e.Write((ushort)message.Length); e.Write(Encoding.Unicode.GetBytes(message));
            e.Write((byte)0); e.Write((byte)0); e.Write(1);
            w.Write((byte)0xAA);
            w.Write((ushort)body.Length);
            w.Write(body.ToArray());
        }

        public void ReturnStatus()
        {
            w.Write((byte)0x79);
            w.Write(0);
        }

        // Column types: int, bigint, float, datetime from the declared type or the values; else nvarchar(max).
        public void ResultSet(SqliteDataReader reader)
        {
            // Columns are reported only as int, bigint, float, datetime or nvarchar(max), so bit,
            // decimal, varchar or smalldatetime columns reach the client under a different type
            // than SQL Server would give them.
            int n = reader.FieldCount;
            string[] decl = new string[n];
            for (int i = 0; i < n; i++)
            {
                try { decl[i] = reader.GetDataTypeName(i).ToUpperInvariant(); } catch { decl[i] = ""; }
            }
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[n];
                reader.GetValues(row);
                rows.Add(row);
            }
            char[] kind = new char[n];
            for (int i = 0; i < n; i++)
            {
                string d = decl[i];
                var values = rows.Select(r => r[i]).Where(v => v != DBNull.Value).ToList();
                if (d.Contains("INT") || d.Contains("BIT") || (d == "" && values.Count > 0 && values.All(v => v is long)))
                    kind[i] = values.All(v => !(v is long) || ((long)v >= int.MinValue && (long)v <= int.MaxValue)) ? 'i' : 'l';
                else if (d.Contains("DATE") || d.Contains("TIME"))
                    kind[i] = 'd';
                else if (d.Contains("REAL") || d.Contains("FLOA") || d.Contains("DOUB") || d.Contains("DEC") || d.Contains("NUM") || d.Contains("MONEY")
                    || (d == "" && values.Count > 0 && values.All(v => v is double)))
                    kind[i] = 'f';
                else
                    kind[i] = 's';
            }
            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                w.Write(0);
                w.Write((ushort)0x09);
                switch (kind[i])
                {
                    case 'i': w.Write((byte)0x26); w.Write((byte)4); break;
                    case 'l': w.Write((byte)0x26); w.Write((byte)8); break;
                    case 'f': w.Write((byte)0x6D); w.Write((byte)8); break;
                    case 'd': w.Write((byte)0x6F); w.Write((byte)8); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                }
                BVarChar(reader.GetName(i));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    WriteValue(kind[i], row[i]);
                }
            }
            LastRowCount = rows.Count;
        }

        void WriteValue(char kind, object v)
        {
            if (kind == 's')
            {
                if (v == DBNull.Value)
                {
                    w.Write(ulong.MaxValue);
                    return;
                }
                byte[] b = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                w.Write((ulong)b.Length);
                if (b.Length > 0)
                {
                    w.Write(b.Length);
                    w.Write(b);
                }
                w.Write(0);
                return;
            }
            if (v is string && kind != 'd')
            {
                double parsed;
                v = double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
            }
            DateTime date = DateTime.MinValue;
            if (v == DBNull.Value || (kind == 'd' && !DateTime.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out date)))
            {
                w.Write((byte)0);
                return;
            }
            switch (kind)
            {
                case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
                case 'l': w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
                case 'f': w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
                default:
                    w.Write((byte)8);
                    w.Write((date.Date - new DateTime(1900, 1, 1)).Days);
                    w.Write((uint)Math.Min(25919999, Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3)));
                    break;
            }
        }

        public void Send(Stream s, int packetSize)
        {
            byte[] data = ms.ToArray();
            int chunk = packetSize - 8;
            byte id = 1;
            for (int offset = 0; offset < data.Length || offset == 0; offset += chunk)
            {
                int len = Math.Min(chunk, data.Length - offset);
                bool last = offset + len >= data.Length;
                // The SPID bytes in the header are always zero, whereas SQL Server puts the
                // session's process id there.
                byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, id++, 0 };
                s.Write(header, 0, 8);
                s.Write(data, offset, len);
                if (last) break;
            }
            s.Flush();
        }
    }
}
