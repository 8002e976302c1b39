// The SQL Server stand-in: turns the T-SQL that this project sends into SQLite SQL, gives each
// result column the type SQL Server would give it, and stores values as SQL Server would convert them.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

enum TokKind { Word, String, Number, Param, Op }

record Tok(TokKind Kind, string Text, bool Bracketed = false);

/// <summary>A type as SQL Server names it: int, float, bit, datetime or nvarchar (Length 0: not known).</summary>
record SqlType(string Kind, int Length = 0);

/// <summary>One statement of a batch in SQLite's words, with the SQL Server types of its select list.</summary>
record Statement(string Sql, List<SqlType> Types);

static class TSql
{
    /// <summary>Each table of the schema and its columns' declared types, read back from SQLite.</summary>
    public static readonly Dictionary<string, Dictionary<string, SqlType>> Tables = new(StringComparer.OrdinalIgnoreCase);
    const string Stamp = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly string[] Compare = { "=", "<", ">", "<=", ">=", "<>", "!=" };

    /// <summary>Opens a connection to the database file with the functions and collation that the SQL needs.</summary>
    public static SqliteConnection Open(string path)
    {
        var c = new SqliteConnection($"Data Source={path};Default Timeout=30");
        c.Open();
        // The default collation of SQL Server: case is ignored, and so are trailing spaces.
        c.CreateCollation("TSQL", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
        c.CreateFunction("getdate", () => DateTime.Now.ToString(Stamp));
        c.CreateFunction<object, object>("tsql_bit", Bit);
        c.CreateFunction<object, object>("tsql_datetime", Date);
        c.CreateFunction<object, object, object, object, object>("tsql_varchar", Varchar);
        c.CreateFunction<string, object, object>("tsql_norm", Norm);
        return c;
    }

    /// <summary>Runs the T-SQL schema script: each CREATE TABLE also gets triggers that store its values as SQL Server would.</summary>
    public static void RunSchema(SqliteConnection c, string script)
    {
        Exec(c, "PRAGMA journal_mode=WAL");
        var all = Tokenize(script);
        foreach (var (s, e) in Split(all))
        {
            var toks = all.GetRange(s, e - s);
            string sql = new Rewriter(toks).Emit(0, toks.Count);
            if (!Regex.IsMatch(sql, @"^CREATE\s+TABLE", RegexOptions.IgnoreCase)) { Exec(c, sql); continue; }
            // SQLite's AUTOINCREMENT counts from 1 in steps of 1 and ignores the seed and
            // increment written in IDENTITY. It also takes an explicit value in an insert, which
            // SQL Server refuses unless IDENTITY_INSERT is on.
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            // Only columns declared as a char type get the TSQL collation. A comparison between
            // literals, parameters or function results uses SQLite's binary collation and so heeds
            // case and trailing spaces, while a case-insensitive SQL Server collation applies to
            // those as well.
            sql = Regex.Replace(sql, @"\bN?(VAR)?CHAR\s*\(\s*\w+\s*\)", "$0 COLLATE TSQL", RegexOptions.IgnoreCase);
            Exec(c, sql);
            string table = toks[2].Text;
            var cols = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
            var sets = new List<string>();
            using (var cmd = new SqliteCommand($"PRAGMA table_info(\"{table}\")", c))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var type = ParseType(r.GetString(2));
                    cols[r.GetString(1)] = type;
                    if (type.Kind != "nvarchar" && r.GetInt64(5) == 0) sets.Add($"\"{r.GetString(1)}\" = tsql_norm('{type.Kind}', \"{r.GetString(1)}\")");
                }
            Tables[table] = cols;
            foreach (var ev in new[] { "INSERT", "UPDATE" })
                if (sets.Count > 0)
                    Exec(c, $"CREATE TRIGGER \"{table}_{ev}\" AFTER {ev} ON \"{table}\" BEGIN UPDATE \"{table}\" SET {string.Join(", ", sets)} WHERE rowid = NEW.rowid; END");
        }
    }

    static void Exec(SqliteConnection c, string sql)
    {
        using var cmd = new SqliteCommand(sql, c);
        cmd.ExecuteNonQuery();
    }

    /// <summary>Splits a batch into its statements and gives each in SQLite's words.</summary>
    public static List<Statement> Translate(string batch)
    {
        var toks = Tokenize(batch);
        var list = new List<Statement>();
        foreach (var (s, e) in Split(toks))
        {
            var part = toks.GetRange(s, e - s);
            var w = new Rewriter(part);
            list.Add(new Statement(w.Emit(0, part.Count), w.SelectTypes()));
        }
        return list;
    }

    /// <summary>
    /// Statements are told apart only by a semicolon outside parentheses. Two statements written
    /// one after the other without one are taken here as a single statement, which SQL Server would
    /// run as two.
    /// </summary>
    static IEnumerable<(int, int)> Split(List<Tok> t)
    {
        int start = 0, depth = 0;
        for (int i = 0; i <= t.Count; i++)
        {
            if (i < t.Count && t[i].Kind == TokKind.Op)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")") depth--;
            }
            if (i == t.Count || (depth == 0 && t[i].Text == ";" && t[i].Kind == TokKind.Op))
            {
                if (i > start) yield return (start, i);
                start = i + 1;
            }
        }
    }

    static List<Tok> Tokenize(string sql)
    {
        var t = new List<Tok>();
        int i = 0, n = sql.Length;
        while (i < n)
        {
            char c = sql[i];
            char next = i + 1 < n ? sql[i + 1] : '\0';
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && next == '-') { while (i < n && sql[i] != '\n') i++; continue; }
            if (c == '/' && next == '*') { int e = sql.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            if (c == '\'' || ((c == 'N' || c == 'n') && next == '\''))
            {
                i += c == '\'' ? 1 : 2;
                var sb = new StringBuilder();
                while (i < n)
                {
                    if (sql[i] == '\'')
                    {
                        if (i + 1 < n && sql[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                        i++;
                        break;
                    }
                    sb.Append(sql[i++]);
                }
                t.Add(new Tok(TokKind.String, sb.ToString()));
                continue;
            }
            if (c == '[' || c == '"')
            {
                int e = sql.IndexOf(c == '[' ? ']' : '"', i + 1);
                if (e < 0) e = n;
                t.Add(new Tok(TokKind.Word, sql.Substring(i + 1, e - i - 1), true));
                i = e + 1;
                continue;
            }
            int s = i;
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(next)))
            {
                // A number ends where its digits end, so "5AND" is the number 5 and the word AND.
                while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                t.Add(new Tok(TokKind.Number, sql.Substring(s, i - s)));
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
            {
                i++;
                while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                t.Add(new Tok(c == '@' ? TokKind.Param : TokKind.Word, sql.Substring(s, i - s)));
                continue;
            }
            string two = sql.Substring(i, Math.Min(2, n - i));
            int len = two is "<=" or ">=" or "<>" or "!=" or "||" ? 2 : 1;
            t.Add(new Tok(TokKind.Op, sql.Substring(i, len)));
            i += len;
        }
        return t;
    }

    static SqlType ParseType(string decl)
    {
        var m = Regex.Match(decl ?? "", @"^\s*(\w+)\s*(?:\(\s*(\d+))?");
        int len = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
        return m.Groups[1].Value.ToLowerInvariant() switch
        {
            "int" or "integer" or "bigint" or "smallint" or "tinyint" => new SqlType("int"),
            "float" or "real" or "decimal" or "numeric" or "money" => new SqlType("float"),
            "bit" => new SqlType("bit"),
            "datetime" or "date" or "smalldatetime" or "datetime2" => new SqlType("datetime"),
            "char" or "varchar" or "nchar" or "nvarchar" or "text" or "ntext" => new SqlType("nvarchar", len),
            _ => null,
        };
    }

    /// <summary>A column's declared type: in the named table where the qualifier is one, else in the first table that has it.</summary>
    public static SqlType Column(string qualifier, string name)
    {
        if (qualifier != null && Tables.TryGetValue(qualifier, out var cols) && cols.TryGetValue(name, out var type)) return type;
        foreach (var table in Tables.Values)
            if (table.TryGetValue(name, out type)) return type;
        return null;
    }

    static object Bit(object v) => v switch
    {
        long l => l != 0 ? 1L : 0L,
        double d => d != 0 ? 1L : 0L,
        string s when bool.TryParse(s.Trim(), out var b) => b ? 1L : 0L,
        string s when double.TryParse(s, NumberStyles.Float, Inv, out var d) => d != 0 ? 1L : 0L,
        null => DBNull.Value,
        _ => v,
    };

    /// <summary>
    /// A string that does not parse as a date is kept as it is, where SQL Server raises a
    /// conversion error.
    /// </summary>
    static object Date(object v) =>
        v is string s && DateTime.TryParse(s.Trim() == "" ? "1900-01-01" : s, Inv, DateTimeStyles.AllowWhiteSpaces, out var d) ? d.ToString(Stamp) : v ?? DBNull.Value;

    /// <summary>CONVERT(varchar(n), x, style): a date comes as 'yyyy-MM-dd HH:mm:ss' (style 120, the one the code asks for), cut to n.</summary>
    static object Varchar(object v, object n, object style, object isDate)
    {
        if (v is null or DBNull) return DBNull.Value;
        // The style argument is not read, so every date takes this one form. SQL Server lays a
        // date out by the style given, style 101 for one giving month/day/year.
        string s = Convert.ToInt64(isDate) == 1 && DateTime.TryParse(Convert.ToString(v, Inv), Inv, DateTimeStyles.None, out var d)
            ? d.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v, Inv);
        int len = (int)Convert.ToInt64(n);
        return s.Length > len ? s.Substring(0, len) : s;
    }

    /// <summary>What SQL Server stores when a value is written to a column of this kind: 'FALSE' in a bit is 0, '' in an int is 0.</summary>
    static object Norm(string kind, object v)
    {
        if (v is not string s) return kind == "bit" ? Bit(v) : v ?? DBNull.Value;
        switch (kind)
        {
            case "bit": return Bit(v);
            case "datetime": return Date(v);
            case "int" when s.Trim() == "": return 0L;
            case "int" when long.TryParse(s, NumberStyles.Integer, Inv, out var l): return l;
            case "float" when s.Trim() == "": return 0.0;
            case "float" when double.TryParse(s, NumberStyles.Float, Inv, out var d): return d;
        }
        // A string that does not convert to the column's kind is stored as it stands, where SQL
        // Server refuses the write with a conversion error. Here the failure shows only when the
        // value is read back through ToClr.
        return v;
    }

    /// <summary>The stored value as .NET has it for a column of this SQL Server type.</summary>
    public static object ToClr(object v, SqlType type)
    {
        if (v is null or DBNull) return null;
        switch (type.Kind)
        {
            case "int": return v is string si ? (int)double.Parse(si, Inv) : (int)Convert.ToDouble(v, Inv);
            case "float": return v is string sf ? double.Parse(sf, Inv) : Convert.ToDouble(v, Inv);
            case "bit": return Convert.ToInt64(Bit(v), Inv) != 0;
            case "datetime": return DateTime.Parse(Convert.ToString(v, Inv), Inv);
            default: return v is double dd ? dd.ToString(Inv) : Convert.ToString(v, Inv);
        }
    }

    /// <summary>Walks one statement's tokens and writes them out in SQLite's words.</summary>
    sealed class Rewriter
    {
        readonly List<Tok> t;

        public Rewriter(List<Tok> tokens) { t = tokens; }

        bool Is(int i, string text) => i < t.Count && t[i].Kind != TokKind.String && string.Equals(t[i].Text, text, StringComparison.OrdinalIgnoreCase);

        int Close(int open)
        {
            for (int i = open, depth = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokKind.Op) continue;
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")" && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        List<(int, int)> Args(int open, int close)
        {
            var args = new List<(int, int)>();
            int start = open + 1;
            for (int i = start; i < close; i++)
            {
                if (Is(i, "(")) i = Close(i);
                else if (Is(i, ",")) { args.Add((start, i)); start = i + 1; }
            }
            if (close > start) args.Add((start, close));
            return args;
        }

        /// <summary>The end of a dotted name that starts at i.</summary>
        int Chain(int i, int j)
        {
            while (i + 2 < j && Is(i + 1, ".") && t[i + 2].Kind == TokKind.Word) i += 2;
            return i + 1;
        }

        /// <summary>One database and one schema are served: db.dbo.T and dbo.T are T.</summary>
        List<Tok> Parts(int i, int e)
        {
            var parts = new List<Tok>();
            for (int k = i; k < e; k += 2) parts.Add(t[k]);
            int dbo = parts.FindLastIndex(p => p.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase));
            if (dbo >= 0 && dbo < parts.Count - 1) parts.RemoveRange(0, dbo + 1);
            return parts;
        }

        static string Name(Tok k) => k.Bracketed ? "\"" + k.Text + "\"" : k.Text;

        static string Quote(string s) => "'" + s.Replace("'", "''") + "'";

        public string Emit(int i, int j)
        {
            var sb = new StringBuilder();
            while (i < j)
            {
                var k = t[i];
                if (k.Kind == TokKind.Word && !k.Bracketed && Is(i + 1, "(") && (Is(i, "isnull") || Is(i, "convert") || Is(i, "max") || Is(i, "min")))
                {
                    int close = Close(i + 1);
                    Append(sb, Call(i, close), false);
                    i = close + 1;
                    continue;
                }
                if (k.Kind == TokKind.Word)
                {
                    int e = Chain(i, j);
                    var parts = Parts(i, e);
                    Append(sb, string.Join(".", parts.Select(Name)), false);
                    // A datetime column compared with a string compares as dates.
                    var col = Column(parts.Count > 1 ? parts[^2].Text : null, parts[^1].Text);
                    if (col?.Kind == "datetime" && e + 1 < j && t[e].Kind == TokKind.Op && Compare.Contains(t[e].Text) && t[e + 1].Kind == TokKind.String)
                    {
                        Append(sb, t[e].Text + " " + Quote(Convert.ToString(Date(t[e + 1].Text), Inv)), false);
                        e += 2;
                    }
                    i = e;
                    continue;
                }
                Append(sb, k.Kind == TokKind.String ? Quote(k.Text) : k.Text, k.Kind == TokKind.Op && k.Text == ".");
                i++;
            }
            return sb.ToString();
        }

        static void Append(StringBuilder sb, string text, bool glue)
        {
            if (sb.Length > 0 && !glue && sb[^1] != '.') sb.Append(' ');
            sb.Append(text);
        }

        /// <summary>ISNULL takes its first argument's type; CONVERT gives its target type; MAX and MIN refuse a bit.</summary>
        string Call(int name, int close)
        {
            var args = Args(name + 1, close);
            if ((Is(name, "max") || Is(name, "min")) && args.Count == 1 && TypeOf(args[0].Item1, args[0].Item2)?.Kind == "bit")
                throw new InvalidOperationException($"Operand data type bit is invalid for {t[name].Text.ToLowerInvariant()} operator.");
            if (Is(name, "isnull") && args.Count == 2)
                return $"coalesce({Emit(args[0].Item1, args[0].Item2)}, {As(Emit(args[1].Item1, args[1].Item2), TypeOf(args[0].Item1, args[0].Item2))})";
            if (!Is(name, "convert") || args.Count < 2) return t[name].Text + "(" + string.Join(", ", args.Select(a => Emit(a.Item1, a.Item2))) + ")";
            var target = ParseType(string.Join("", t.GetRange(args[0].Item1, args[0].Item2 - args[0].Item1).Select(k => k.Text)));
            string x = Emit(args[1].Item1, args[1].Item2);
            if (target?.Kind != "nvarchar") return As(x, target);
            string style = args.Count > 2 ? Emit(args[2].Item1, args[2].Item2) : "0";
            int isDate = TypeOf(args[1].Item1, args[1].Item2)?.Kind == "datetime" ? 1 : 0;
            return $"tsql_varchar({x}, {(target.Length > 0 ? target.Length : 30)}, {style}, {isDate})";
        }

        static string As(string x, SqlType type) => type?.Kind switch
        {
            "int" => $"CAST({x} AS INTEGER)",
            "float" => $"CAST({x} AS REAL)",
            "bit" => $"tsql_bit({x})",
            "datetime" => $"tsql_datetime({x})",
            "nvarchar" when type.Length > 0 => $"substr({x}, 1, {type.Length})",
            _ => x,
        };

        SqlType TypeOf(int s, int e)
        {
            while (e - s > 2 && Is(s, "(") && Close(s) == e - 1) { s++; e--; }
            if (e - s == 1 && t[s].Kind == TokKind.Number) return new SqlType(t[s].Text.Contains('.') ? "float" : "int");
            if (e - s == 1 && t[s].Kind == TokKind.String) return new SqlType("nvarchar", t[s].Text.Length);
            if (t[s].Kind != TokKind.Word) return null;
            if (Chain(s, e) == e)
            {
                var parts = Parts(s, e);
                return Column(parts.Count > 1 ? parts[^2].Text : null, parts[^1].Text);
            }
            if (!Is(s + 1, "(") || Close(s + 1) != e - 1) return null;
            var args = Args(s + 1, e - 1);
            switch (t[s].Text.ToLowerInvariant())
            {
                case "isnull" or "max" or "min" or "sum" or "abs" when args.Count > 0: return TypeOf(args[0].Item1, args[0].Item2);
                case "convert" when args.Count > 0: return ParseType(string.Join("", t.GetRange(args[0].Item1, args[0].Item2 - args[0].Item1).Select(k => k.Text)));
                case "count": return new SqlType("int");
                case "getdate": return new SqlType("datetime");
                case "substring" or "upper" or "lower" or "ltrim" or "rtrim": return new SqlType("nvarchar");
            }
            return null;
        }

        /// <summary>The types of the first SELECT's columns, null for a column that can't be typed from its text.</summary>
        public List<SqlType> SelectTypes()
        {
            int i = 0;
            while (i < t.Count && !Is(i, "select")) i = Is(i, "(") ? Close(i) + 1 : i + 1;
            if (i == t.Count) return null;
            i++;
            if (Is(i, "distinct") || Is(i, "all")) i++;
            var types = new List<SqlType>();
            int start = i;
            for (; i <= t.Count; i++)
            {
                if (i < t.Count && Is(i, "(")) { i = Close(i); continue; }
                if (i < t.Count && !Is(i, ",") && !Is(i, "from")) continue;
                int e = i;
                if (e - start > 1 && t[e - 1].Kind == TokKind.Word && (Is(e - 2, "as") || !Is(e - 2, "."))) e -= Is(e - 2, "as") ? 2 : 1;
                types.Add(e > start && !Is(e - 1, "*") ? TypeOf(start, e) : null);
                if (i == t.Count || Is(i, "from")) break;
                start = i + 1;
            }
            return types;
        }
    }
}
