// The SQL Server stand-in: speaks as much TDS on 127.0.0.1 as System.Data.SqlClient needs for this
// project (prelogin, login, SQL batch, sp_executesql, transactions) and hands each statement to SQLite.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public static class Server
{
    static string dbPath;

    /// <summary>Makes a fresh database from the schema script and serves it on 127.0.0.1:port.</summary>
    public static TcpListener Start(string schemaFile, int port = 1433)
    {
        dbPath = Path.Combine(Path.GetTempPath(), $"sqlserver-standin-{port}.db");
        // The database is made anew on each start, so nothing written in an earlier run survives,
        // unlike a SQL Server database.
        foreach (var f in new[] { dbPath, dbPath + "-wal", dbPath + "-shm" }) File.Delete(f);
        using (var c = TSql.Open(dbPath)) TSql.RunSchema(c, File.ReadAllText(schemaFile));
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(TcpClient client)
    {
        SqliteConnection db = null;
        SqliteTransaction tx = null;
        long txId = 0;
        try
        {
            using var stream = client.GetStream();
            while (Read(stream, out byte type, out byte status, out byte[] msg))
            {
                // A pooled connection that is used again starts clean.
                if ((status & 0x08) != 0 && tx != null) { tx.Rollback(); tx = null; }
                var w = new BinaryWriter(new MemoryStream());
                int p = type is 0x01 or 0x03 or 0x0E ? BinaryPrimitives.ReadInt32LittleEndian(msg) : 0;
                switch (type)
                {
                    case 0x12:
                        // VERSION 16.0.2000.0 and ENCRYPTION 2: not supported, so nothing is encrypted.
                        w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0x07, 0xD0, 0, 0, 2 });
                        break;
                    case 0x10:
                        // Any user and password are taken; sign-in is not rebuilt.
                        db ??= TSql.Open(dbPath);
                        w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
                        const string program = "SQL Server stand-in";
                        w.Write((byte)0xAD);
                        w.Write((ushort)(10 + 2 * program.Length));
                        w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
                        BVarchar(w, program);
                        w.Write(new byte[] { 16, 0, 0x07, 0xD0 });
                        Done(w, 0, 0, 0);
                        break;
                    case 0x01:
                        Run(w, db, tx, Encoding.Unicode.GetString(msg, p, msg.Length - p), new());
                        break;
                    case 0x03:
                        var pars = Rpc(msg, p);
                        Run(w, db, tx, (string)pars[0].Value, pars.Skip(2).ToList());
                        break;
                    case 0x0E:
                        int request = BinaryPrimitives.ReadUInt16LittleEndian(msg.AsSpan(p));
                        if (request == 5) { tx = db.BeginTransaction(); txId++; }
                        else { if (request == 7) tx?.Commit(); else tx?.Rollback(); tx = null; }
                        // ENVCHANGE 8 (begin) carries the new descriptor, 9 (commit) and 10 (rollback) the old one.
                        w.Write(new byte[] { 0xE3, 11, 0, (byte)(request == 5 ? 8 : request == 7 ? 9 : 10) });
                        if (request != 5) w.Write((byte)0);
                        w.Write((byte)8);
                        w.Write(txId);
                        if (request == 5) w.Write((byte)0);
                        Done(w, 0, 0, 0);
                        break;
                    default:
                        Done(w, 0x20, 0, 0);
                        break;
                }
                Send(stream, ((MemoryStream)w.BaseStream).ToArray());
            }
        }
        catch (IOException) { }
        finally
        {
            tx?.Dispose();
            db?.Dispose();
            client.Dispose();
        }
    }

    /// <summary>Reads one whole message, however many packets it takes.</summary>
    static bool Read(Stream s, out byte type, out byte status, out byte[] msg)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        type = 0;
        status = 0;
        msg = null;
        do
        {
            if (!Fill(s, header)) return false;
            var payload = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!Fill(s, payload)) return false;
            if (body.Length == 0) type = header[0];
            status |= header[1];
            body.Write(payload);
        } while ((header[1] & 0x01) == 0);
        msg = body.ToArray();
        return true;
    }

    static bool Fill(Stream s, byte[] buffer)
    {
        for (int off = 0, n; off < buffer.Length; off += n)
            if ((n = s.Read(buffer, off, buffer.Length - off)) == 0) return false;
        return true;
    }

    static void Send(Stream s, byte[] data)
    {
        int off = 0;
        byte id = 1;
        do
        {
            // Each packet here carries at most 4096 bytes with its header, whatever packet size
            // the client asked for at login, where SQL Server uses the size agreed at login.
            int n = Math.Min(4096 - 8, data.Length - off);
            bool last = off + n == data.Length;
            s.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 });
            s.Write(data, off, n);
            off += n;
        } while (off < data.Length);
    }

    /// <summary>The parameters of an sp_executesql call: @stmt, @params, then the values by name.</summary>
    static List<KeyValuePair<string, object>> Rpc(byte[] m, int p)
    {
        var span = m.AsSpan();
        int nameLength = BinaryPrimitives.ReadUInt16LittleEndian(span[p..]);
        p += 2 + (nameLength == 0xFFFF ? 2 : 2 * nameLength) + 2;
        var pars = new List<KeyValuePair<string, object>>();
        while (p < m.Length && m[p] < 0x80)
        {
            string name = Encoding.Unicode.GetString(m, p + 1, 2 * m[p]);
            p += 1 + 2 * m[p] + 1;
            byte type = m[p++];
            object v;
            if (type is 0x26 or 0x6D or 0x68 or 0x6F)
            {
                int len = m[++p];
                p++;
                var d = span.Slice(p, len);
                v = len == 0 ? null : type switch
                {
                    0x26 => len == 1 ? d[0] : len == 2 ? BinaryPrimitives.ReadInt16LittleEndian(d) : len == 4 ? BinaryPrimitives.ReadInt32LittleEndian(d) : BinaryPrimitives.ReadInt64LittleEndian(d),
                    0x6D => len == 4 ? (double)BinaryPrimitives.ReadSingleLittleEndian(d) : BinaryPrimitives.ReadDoubleLittleEndian(d),
                    0x68 => d[0] != 0 ? 1L : 0L,
                    _ => (len == 8
                        ? new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadInt32LittleEndian(d)).AddTicks((long)Math.Round(BinaryPrimitives.ReadUInt32LittleEndian(d[4..]) * (TimeSpan.TicksPerSecond / 300.0)))
                        : new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadUInt16LittleEndian(d)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(d[2..])))
                        .ToString("yyyy-MM-dd HH:mm:ss.fff"),
                };
                p += len;
            }
            else if (type is 0xE7 or 0xEF or 0x63)
            {
                bool isLong = type == 0x63;
                bool plp = !isLong && BinaryPrimitives.ReadUInt16LittleEndian(span[p..]) == 0xFFFF;
                p += (isLong ? 4 : 2) + 5;
                var bytes = new MemoryStream();
                long len = isLong ? BinaryPrimitives.ReadInt32LittleEndian(span[p..]) : plp ? BinaryPrimitives.ReadInt64LittleEndian(span[p..]) : BinaryPrimitives.ReadUInt16LittleEndian(span[p..]);
                bool isNull = isLong ? len < 0 : plp ? len == -1 : len == 0xFFFF;
                p += isLong ? 4 : plp ? 8 : 2;
                if (plp && !isNull)
                {
                    for (int chunk; (chunk = BinaryPrimitives.ReadInt32LittleEndian(span[p..])) != 0; p += chunk) bytes.Write(m, p += 4, chunk);
                    p += 4;
                }
                else if (!isNull) { bytes.Write(m, p, (int)len); p += (int)len; }
                v = isNull ? null : Encoding.Unicode.GetString(bytes.ToArray());
            }
            else throw new NotSupportedException($"parameter type 0x{type:X2}");
            pars.Add(new(name, v));
        }
        return pars;
    }

    /// <summary>Runs a batch statement by statement: a result set, or the count of rows changed; an error ends it.</summary>
    static void Run(BinaryWriter w, SqliteConnection db, SqliteTransaction tx, string sql, List<KeyValuePair<string, object>> pars)
    {
        List<Statement> statements;
        try { statements = TSql.Translate(sql); }
        catch (Exception ex) { Error(w, ex.Message); return; }
        if (statements.Count == 0) Done(w, 0, 0, 0);
        for (int i = 0; i < statements.Count; i++)
        {
            int more = i < statements.Count - 1 ? 0x01 : 0;
            try
            {
                using var cmd = new SqliteCommand(statements[i].Sql, db, tx);
                foreach (var par in pars) cmd.Parameters.AddWithValue(par.Key, par.Value ?? DBNull.Value);
                using var r = cmd.ExecuteReader();
                if (r.FieldCount == 0)
                {
                    r.Close();
                    Done(w, (r.RecordsAffected >= 0 ? 0x10 : 0) | more, 0, Math.Max(r.RecordsAffected, 0));
                    continue;
                }
                var rows = new List<object[]>();
                while (r.Read())
                {
                    var values = new object[r.FieldCount];
                    r.GetValues(values);
                    rows.Add(values);
                }
                var types = new SqlType[r.FieldCount];
                for (int c = 0; c < types.Length; c++)
                    types[c] = statements[i].Types?.ElementAtOrDefault(c) ?? TSql.Column(null, r.GetName(c))
                        ?? rows.Select(row => row[c]).Where(v => v is not DBNull).Select(v => v is long ? new SqlType("int") : v is double ? new SqlType("float") : null).FirstOrDefault()
                        ?? new SqlType("nvarchar");
                Results(w, types, Enumerable.Range(0, types.Length).Select(r.GetName).ToArray(), rows);
                Done(w, 0x10 | more, 0xC1, rows.Count);
            }
            catch (Exception ex) when (ex is SqliteException or FormatException or InvalidCastException or OverflowException)
            {
                // Any of these errors ends the batch, and no later statement of it runs. SQL
                // Server without XACT_ABORT goes on with the next statement after most errors that
                // end only the statement.
                Error(w, ex.Message);
                return;
            }
        }
    }

    static void Results(BinaryWriter w, SqlType[] types, string[] names, List<object[]> rows)
    {
        w.Write((byte)0x81);
        w.Write((ushort)types.Length);
        for (int c = 0; c < types.Length; c++)
        {
            w.Write(0u);
            w.Write((ushort)0x0001);
            switch (types[c].Kind)
            {
                case "int": w.Write(new byte[] { 0x26, 4 }); break;
                case "float": w.Write(new byte[] { 0x6D, 8 }); break;
                case "bit": w.Write(new byte[] { 0x68, 1 }); break;
                case "datetime": w.Write(new byte[] { 0x6F, 8 }); break;
                default: w.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
            }
            BVarchar(w, names[c].Length > 128 ? "" : names[c]);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int c = 0; c < types.Length; c++)
            {
                var v = TSql.ToClr(row[c], types[c]);
                switch (v)
                {
                    case null: if (types[c].Kind == "nvarchar") w.Write((ushort)0xFFFF); else w.Write((byte)0); break;
                    case int i: w.Write((byte)4); w.Write(i); break;
                    case double d: w.Write((byte)8); w.Write(d); break;
                    case bool b: w.Write((byte)1); w.Write(b); break;
                    case DateTime t:
                        w.Write((byte)8);
                        w.Write((t.Date - new DateTime(1900, 1, 1)).Days);
                        w.Write((uint)Math.Min(Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)), 300 * 86400 - 1));
                        break;
                    default:
                        var bytes = Encoding.Unicode.GetBytes((string)v);
                        // A string is cut to 8000 bytes, that is 4000 characters, where SQL Server
                        // sends an nvarchar(max) value whole.
                        w.Write((ushort)Math.Min(bytes.Length, 8000));
                        w.Write(bytes, 0, Math.Min(bytes.Length, 8000));
                        break;
                }
            }
        }
    }

    static void Done(BinaryWriter w, int status, int command, long count)
    {
        w.Write((byte)0xFD);
        w.Write((ushort)status);
        w.Write((ushort)command);
        w.Write(count);
    }

    /// <summary>An ERROR token and its DONE: the client raises SqlException with the message.</summary>
    static void Error(BinaryWriter w, string message)
    {
        const string server = "stand-in";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4));
        // Every error goes out as number 50000 with state 1 and severity 16, so
        // SqlException.Number is 50000 for any failure here, whereas SQL Server sends the number
        // of the actual error.
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        BVarchar(w, server);
        BVarchar(w, "");
        w.Write(1);
        Done(w, 0x02, 0, 0);
    }

    static void BVarchar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }
}
