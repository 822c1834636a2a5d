// Stands in for SQL Server's network layer: a TCP listener on 127.0.0.1 that speaks TDS 7.4 with
// Mono's System.Data.SqlClient: PRELOGIN (no encryption), LOGIN7, SQL batches, RPC, transaction
// manager requests and attention.
using System.Net;
using System.Net.Sockets;
using System.Text;
using SqlServerStandIn.Sql;

namespace SqlServerStandIn.Tds;

public sealed class TdsServer
{
    readonly Engine engine;
    readonly TcpListener listener;
    public TdsServer(Engine engine, int port)
    {
        this.engine = engine;
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public void Start() => listener.Start();
    public void Stop() { try { listener.Stop(); } catch { } }

    public async Task AcceptLoop(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            TcpClient c;
            try { c = await listener.AcceptTcpClientAsync(ct); }
            catch { break; }
            var th = new Thread(() => Serve(c)) { IsBackground = true };
            th.Start();
        }
    }

    void Serve(TcpClient client)
    {
        var session = new Session();
        var conn = new Connection(client.GetStream(), session.Id);
        engine.AddSession(session);
        try
        {
            client.NoDelay = true;
            while (true)
            {
                var (type, data) = conn.ReadMessage();
                if (data == null) break;
                try { Dispatch(conn, session, type, data); }
                catch (Exception ex) when (ex is not IOException and not SocketException and not ObjectDisposedException)
                {
                    Console.Error.WriteLine("request error: " + ex);
                    var w = new TdsWriter();
                    w.Message(true, 50000, 1, 16, "SQL stand-in internal error: " + ex.Message, "", 0);
                    w.Done(0xFD, TdsWriter.DoneError, 0, 0);
                    conn.Send(0x04, w.ToArray());
                }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (Exception ex) { Console.Error.WriteLine("connection error: " + ex); }
        finally
        {
            try { engine.EndSession(session); } catch (Exception ex) { Console.Error.WriteLine("session end: " + ex.Message); }
            engine.RemoveSession(session);
            client.Dispose();
        }
    }

    void Dispatch(Connection conn, Session session, byte type, byte[] data)
    {
                switch (type)
                {
                    case 0x12: conn.Send(0x04, PreloginResponse()); break;
                    case 0x10: Login(conn, session, data); break;
                    case 0x01: Batch(conn, session, data); break;
                    case 0x03: Rpc(conn, session, data); break;
                    case 0x0E: TransactionManager(conn, session, data); break;
                    case 0x06:
                        {
                            var w = new TdsWriter(); w.Done(0xFD, TdsWriter.DoneAttn, 0, 0); conn.Send(0x04, w.ToArray());
                            break;
                        }
                    default:
                        {
                            var w = new TdsWriter();
                            w.Message(true, 4002, 1, 16, $"The SQL stand-in does not handle TDS message type 0x{type:X2}.", "", 0);
                            w.Done(0xFD, TdsWriter.DoneError, 0, 0);
                            conn.Send(0x04, w.ToArray());
                            break;
                        }
                }
    }

    static byte[] PreloginResponse()
    {
        // options: VERSION(0) ENCRYPTION(1)=NOT_SUP INSTOPT(2) THREADID(3) MARS(4)
        var opts = new List<(byte token, byte[] data)>
        {
            (0, new byte[] { 12, 0, 0x10, 0x00, 0, 0 }),
            (1, new byte[] { 2 }),
            (2, new byte[] { 0 }),
            (3, Array.Empty<byte>()),
            (4, new byte[] { 0 }),
        };
        int headerLen = opts.Count * 5 + 1;
        var w = new TdsWriter();
        int off = headerLen;
        foreach (var (token, data) in opts)
        {
            w.Byte(token); w.Byte((byte)(off >> 8)); w.Byte((byte)off); w.Byte((byte)(data.Length >> 8)); w.Byte((byte)data.Length);
            off += data.Length;
        }
        w.Byte(0xFF);
        foreach (var (_, data) in opts) w.Bytes(data);
        return w.ToArray();
    }

    void Login(Connection conn, Session s, byte[] data)
    {
        // Only the database, application name and packet size are taken from LOGIN7. No user name
        // or password is checked, and any database name is accepted. SQL Server, in contrast,
        // authenticates the login and fails it when the requested database cannot be opened.
        var (db, app, packetSize) = TdsReader.Login7(data);
        s.AppName = app;
        if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
        var w = new TdsWriter();
        // The database reported back is the requested name, or Engine.DatabaseName when none was
        // given, whether or not such a database exists. SQL Server only reports a database it has
        // actually switched to.
        w.EnvChange(1, string.IsNullOrEmpty(db) ? Engine.DatabaseName : db, "master");
        w.Message(false, 5701, 2, 0, $"Changed database context to '{(string.IsNullOrEmpty(db) ? Engine.DatabaseName : db)}'.", "", 1);
        w.EnvChangeBytes(7, TdsWriter.Collation, null);
        w.EnvChange(2, "us_english", "");
        w.LoginAck();
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(0xFD, 0, 0, 0);
        conn.Send(0x04, w.ToArray());
        conn.PacketSize = packetSize;
    }

    void Batch(Connection conn, Session s, byte[] data)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        string sql = Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos);
        if (Program.Verbose) Console.Error.WriteLine($"[batch s{s.Id}] {sql}");
        s.Out = new List<Ev>();
        engine.ExecuteBatch(s, sql, null);
        var w = new TdsWriter();
        WriteEvents(w, s.Out, inProc: false);
        w.Done(0xFD, s.Out.OfType<MsgEv>().Any(m => m.IsError) ? TdsWriter.DoneError : (ushort)0, 0, 0);
        conn.Send(0x04, w.ToArray());
    }

    void Rpc(Connection conn, Session s, byte[] data)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        var w = new TdsWriter();
        while (true)
        {
            string proc; List<RpcParam> ps;
            s.Out = new List<Ev>();
            RpcResult res;
            try
            {
                (proc, ps) = r.Rpc();
                if (Program.Verbose) Console.Error.WriteLine($"[rpc s{s.Id}] {proc} " + string.Join(", ", ps.Select(p => $"{p.Name}={p.Value}")));
                if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    string sql = Convert.ToString(ps.Count > 0 ? ps[0].Value : "");
                    string decl = ps.Count > 1 ? Convert.ToString(ps[1].Value) : "";
                    res = engine.ExecuteBatch(s, sql, ps.Skip(2).ToList(), decl);
                    res.ReturnStatus = 0;
                }
                else res = engine.ExecuteProcedure(s, proc, ps);
                WriteEvents(w, s.Out, inProc: true);
                if (res.ReturnStatus.HasValue) w.ReturnStatus(res.ReturnStatus.Value);
                int ordinal = 0;
                foreach (var o in res.Outputs)
                {
                    int idx = ps.FindIndex(p => p.Name != null && p.Name.Equals(o.Name, StringComparison.OrdinalIgnoreCase));
                    var ty = WireType(o.Type ?? SqlType.OfValue(o.Value));
                    object clr;
                    try { clr = ty.ToClr(o.Value); } catch { clr = null; }
                    if (clr is string str && !ty.IsLob && ty.Length > 0 && str.Length > ty.Length) clr = str.Substring(0, ty.Length);
                    w.ReturnValue(idx < 0 ? ordinal : idx, o.Name ?? "", ty, clr);
                    ordinal++;
                }
            }
            catch (SqlError e)
            {
                WriteEvents(w, s.Out, inProc: true);
                w.Message(true, e.Number, e.State, e.Class, e.Message, "", 1);
                s.Out.Add(new MsgEv { IsError = true });
            }
            bool more = r.NextRpc();
            ushort status = (ushort)((more ? TdsWriter.DoneMore : 0) | (s.Out.OfType<MsgEv>().Any(m => m.IsError) ? TdsWriter.DoneError : 0));
            w.Done(0xFE, status, 0xE0, 0);
            if (!more) break;
        }
        conn.Send(0x04, w.ToArray());
    }

    /// <summary>The type an output parameter travels back as.</summary>
    static SqlType WireType(SqlType t)
    {
        // Output parameters of the date and time types go back as datetime, and money and
        // smallmoney go back as numeric(19,4). SQL Server returns each output parameter in its
        // declared type.
        if (t.Name is "date" or "datetime2" or "smalldatetime" or "datetimeoffset" or "time") return SqlType.DateTime;
        if (t.Name is "money" or "smallmoney") return SqlType.Numeric(19, 4);
        if (t.Name is "ntext" or "text" or "xml") return SqlType.NVarCharMax;
        if (t.Name == "image") return SqlType.VarBinaryMax;
        return t;
    }

    void TransactionManager(Connection conn, Session s, byte[] data)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        ushort req = r.UShort();
        s.Out = new List<Ev>();
        try
        {
            lock (engine.Lock)
            {
                Engine.Current = s;
                switch (req)
                {
                    case 5: engine.Tran(s, "BEGIN", null); break;
                    case 7:
                        {
                            engine.Tran(s, "COMMIT", null);
                            r.BVarChar(); byte flags = r.Byte();
                            if ((flags & 1) != 0) engine.Tran(s, "BEGIN", null);
                            break;
                        }
                    case 8:
                        {
                            string name = r.BVarChar(); byte flags = r.Byte();
                            engine.Tran(s, "ROLLBACK", name.Length > 0 ? name : null);
                            if ((flags & 1) != 0) engine.Tran(s, "BEGIN", null);
                            break;
                        }
                    case 9: engine.Tran(s, "SAVE", r.BVarChar()); break;
                    // Any transaction manager request other than begin (5), commit (7), rollback
                    // (8) and save (9) gets error 8509 here. SQL Server also serves the
                    // distributed-transaction requests, such as enlisting in or propagating a
                    // transaction.
                    default: throw new SqlError(8509, "Distributed transactions are not supported by the SQL stand-in.");
                }
            }
        }
        catch (SqlError e) { s.Out.Add(new MsgEv { IsError = true, Number = e.Number, Class = e.Class, State = e.State, Text = e.Message, Proc = "" }); }
        var w = new TdsWriter();
        WriteEvents(w, s.Out, inProc: false);
        w.Done(0xFD, s.Out.OfType<MsgEv>().Any(m => m.IsError) ? TdsWriter.DoneError : (ushort)0, 0, 0);
        conn.Send(0x04, w.ToArray());
    }

    static void WriteEvents(TdsWriter w, List<Ev> evs, bool inProc)
    {
        byte doneToken = inProc ? (byte)0xFF : (byte)0xFD;
        foreach (var e in evs)
        {
            switch (e)
            {
                case ResultEv r:
                    w.ColMetadata(r);
                    foreach (var row in r.Rows) w.Row(r, row);
                    break;
                case DoneEv d:
                    w.Done(doneToken, (ushort)(TdsWriter.DoneMore | (d.HasCount ? TdsWriter.DoneCount : 0) | (d.Error ? TdsWriter.DoneError : 0)), d.Cmd, d.HasCount ? d.Count : 0);
                    break;
                case MsgEv m:
                    w.Message(m.IsError, m.Number, m.State, m.Class, m.Text, m.Proc, m.Line);
                    break;
                case EnvTranEv t:
                    w.EnvChangeBytes(t.Type, t.Type == 8 ? BitConverter.GetBytes(t.NewDescriptor) : null, t.Type == 8 ? null : BitConverter.GetBytes(t.OldDescriptor));
                    break;
            }
        }
    }

    /// <summary>TDS packet framing over one socket.</summary>
    sealed class Connection
    {
        readonly Stream stream;
        readonly int spid;
        public int PacketSize = 4096;
        byte packetId;
        public Connection(Stream s, int spid) { stream = s; this.spid = spid; }

        public (byte type, byte[] data) ReadMessage()
        {
            var ms = new MemoryStream();
            byte type = 0;
            var header = new byte[8];
            while (true)
            {
                if (!ReadExact(header, 8)) return (0, null);
                type = header[0];
                int len = (header[2] << 8) | header[3];
                var body = new byte[len - 8];
                if (!ReadExact(body, body.Length)) return (0, null);
                ms.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            return (type, ms.ToArray());
        }

        bool ReadExact(byte[] buf, int n)
        {
            int got = 0;
            while (got < n)
            {
                int r = stream.Read(buf, got, n - got);
                if (r <= 0) return false;
                got += r;
            }
            return true;
        }

        public void Send(byte type, byte[] payload)
        {
            int max = PacketSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, payload.Length - off);
                bool last = off + n >= payload.Length;
                var pkt = new byte[n + 8];
                pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
                pkt[4] = (byte)(spid >> 8); pkt[5] = (byte)spid;
                pkt[6] = ++packetId; pkt[7] = 0;
                Array.Copy(payload, off, pkt, 8, n);
                stream.Write(pkt, 0, pkt.Length);
                off += n;
            } while (off < payload.Length);
            stream.Flush();
        }
    }
}
