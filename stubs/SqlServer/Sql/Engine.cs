// Stands in for SQL Server's execution engine: runs T-SQL batches, procedures and functions on one
// in-memory SQLite database (Microsoft.Data.Sqlite, raw SQLitePCL statements), keeping the declared
// T-SQL types so that results go back to the client with the right types.
using System.Text;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn.Sql;

// ---- what a request produces, in order (the TDS layer turns these into tokens)
public abstract class Ev { }
public sealed class ResultEv : Ev { public List<string> Names = new(); public List<SqlType> Types = new(); public List<object[]> Rows = new(); }
public sealed class DoneEv : Ev { public bool HasCount; public long Count; public ushort Cmd; public bool Error; }
public sealed class MsgEv : Ev { public bool IsError; public int Number; public byte Class, State; public string Text, Proc; public int Line; }
public sealed class EnvTranEv : Ev { public byte Type; public long NewDescriptor, OldDescriptor; }

public sealed class Session
{
    static int nextId = 50;
    public readonly int Id = Interlocked.Increment(ref nextId);
    public int TranCount;
    public long TranDescriptor;
    public bool NoCount;
    public long RowCount;
    public object Identity;
    public string AppName = "";
    public SqlError CaughtError;
    public int TryDepth;
    public List<Ev> Out = new();
    public readonly HashSet<string> TempTables = new(StringComparer.OrdinalIgnoreCase);
}

public sealed class Var { public SqlType Type; public object Value; public string Table; }

enum Flow { Next, Break, Continue, Return }

public sealed class Frame : IRewriteHost
{
    public readonly Engine E; public readonly Session S;
    public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    public string Schema; public string ProcName; public object ReturnValue; public int Depth;
    public readonly List<string> OwnedTables = new();
    public Frame(Engine e, Session s, string schema, int depth) { E = e; S = s; Schema = schema; Depth = depth; if (depth > 32) throw new SqlError(217, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32)."); }
    public Catalog Cat => E.Cat;
    public string ModuleSchema => Schema;
    public int SessionId => S.Id;
    public string TableVariable(string name) => Vars.TryGetValue(name, out var v) ? v.Table : null;
    public SqlType VariableType(string name) => Vars.TryGetValue(name, out var v) ? v.Type : null;
    public string MaterializeTableFunction(Routine r, List<List<Token>> args) => E.MaterializeTvf(this, r, args);
    public SqlType ColumnType(string table, string column) => E.Cat.ColumnType(E, table, column);
    public object Get(string name)
    {
        if (Vars.TryGetValue(name, out var v)) return v.Value;
        throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
    }
    public void Set(string name, object value)
    {
        if (!Vars.TryGetValue(name, out var v)) throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
        v.Value = v.Type.Coerce(value);
    }
}

public sealed class RpcParam { public string Name; public SqlType Type; public object Value; public bool Output; }
public sealed class RpcResult { public int? ReturnStatus; public List<RpcParam> Outputs = new(); }

public sealed class Query
{
    public List<string> Names = new(); public List<string> DeclTypes = new(); public List<string> Tables = new(); public List<string> Origins = new();
    public List<object[]> Rows = new(); public long Changes; public bool HasColumns;
}

public sealed partial class Engine
{
    public const string DatabaseName = "ksubscribers";
    public readonly SqliteConnection Conn;
    readonly sqlite3 db;
    public readonly Catalog Cat = new();
    public readonly object Lock = new();
    [ThreadStatic] public static Session Current;
    readonly Session system = new();
    int tvfCounter;

    public Engine()
    {
        Conn = new SqliteConnection("Data Source=:memory:");
        Conn.Open();
        db = Conn.Handle;
        Functions.Register(Conn, this);
        ExecRaw(Catalog.SystemObjects);
        foreach (var s in new[] { "dbo", "guest", "INFORMATION_SCHEMA", "sys" }) Cat.AddSchema(this, s);
        RunScript(Catalog.SystemTsql, "system");
    }

    // ---------------------------------------------------------------------------------------- raw SQLite

    public void ExecRaw(string sql, Dictionary<string, object> ps = null)
        => RunSql(sql, n => ps != null && ps.TryGetValue(n, out var v) ? v : throw new SqlError(137, $"Must declare the scalar variable \"{n}\"."));

    /// <summary>Runs every statement in sql; returns the rows of the last one that has columns.</summary>
    public Query RunSql(string sql, Func<string, object> bind)
    {
        var q = new Query();
        string rest = sql;
        while (!string.IsNullOrWhiteSpace(rest))
        {
            int rc = raw.sqlite3_prepare_v2(db, rest, out sqlite3_stmt st, out string tail);
            if (rc != raw.SQLITE_OK) throw SqliteError(rest);
            rest = tail;
            if (st == null || st.IsInvalid) continue;
            try
            {
                int np = raw.sqlite3_bind_parameter_count(st);
                for (int i = 1; i <= np; i++)
                {
                    string name = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
                    Bind(st, i, SqlType.ToStore(bind(name)));
                }
                int nc = raw.sqlite3_column_count(st);
                var cur = nc > 0 ? new Query { HasColumns = true } : null;
                if (cur != null)
                    for (int i = 0; i < nc; i++)
                    {
                        cur.Names.Add(raw.sqlite3_column_name(st, i).utf8_to_string());
                        cur.DeclTypes.Add(raw.sqlite3_column_decltype(st, i).utf8_to_string());
                        cur.Tables.Add(raw.sqlite3_column_table_name(st, i).utf8_to_string());
                        cur.Origins.Add(raw.sqlite3_column_origin_name(st, i).utf8_to_string());
                    }
                while (true)
                {
                    rc = raw.sqlite3_step(st);
                    if (rc == raw.SQLITE_DONE) break;
                    if (rc != raw.SQLITE_ROW) throw SqliteError(sql);
                    if (cur == null) continue;
                    var row = new object[nc];
                    for (int i = 0; i < nc; i++)
                        row[i] = raw.sqlite3_column_type(st, i) switch
                        {
                            raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
                            raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
                            raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
                            raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
                            _ => null
                        };
                    cur.Rows.Add(row);
                }
                if (cur != null) q = cur;
                q.Changes = raw.sqlite3_stmt_readonly(st) == 0 ? raw.sqlite3_changes(db) : 0;
            }
            finally { raw.sqlite3_finalize(st); }
        }
        return q;
    }

    static void Bind(sqlite3_stmt st, int i, object v)
    {
        switch (v)
        {
            case null: raw.sqlite3_bind_null(st, i); break;
            case long l: raw.sqlite3_bind_int64(st, i, l); break;
            case double d: raw.sqlite3_bind_double(st, i, d); break;
            case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
            default: raw.sqlite3_bind_text(st, i, v.ToString()); break;
        }
    }

    SqlError SqliteError(string sql)
    {
        string msg = raw.sqlite3_errmsg(db).utf8_to_string();
        int code = raw.sqlite3_extended_errcode(db);
        if ((code & 0xFF) == raw.SQLITE_CONSTRAINT)
        {
            // Every constraint failure other than UNIQUE or PRIMARY KEY is reported here as error
            // 515, while SQL Server reports CHECK and FOREIGN KEY violations as error 547. Any
            // SQLite message not matched below becomes error 102, whatever its cause.
            bool unique = msg.Contains("UNIQUE") || msg.Contains("PRIMARY");
            return new SqlError(unique ? 2627 : 515, (unique ? "Violation of PRIMARY KEY or UNIQUE constraint: " : "Cannot insert the value NULL: ") + msg + ". The statement has been terminated.", 14) { AbortBatch = false };
        }
        if (msg.StartsWith("no such table")) return new SqlError(208, "Invalid object name '" + Pretty(msg.Substring(msg.IndexOf(':') + 1).Trim()) + "'.");
        if (msg.StartsWith("no such column")) return new SqlError(207, "Invalid column name '" + msg.Substring(msg.IndexOf(':') + 1).Trim() + "'.");
        if (msg.StartsWith("no such function")) return new SqlError(195, "'" + Pretty(msg.Substring(msg.IndexOf(':') + 1).Trim()) + "' is not a recognized built-in function name.");
        if (Program.Verbose) Console.Error.WriteLine("[sqlite] " + msg + "\n   in: " + sql);
        return new SqlError(102, "SQLite: " + msg + " [in: " + (sql.Length > 400 ? sql.Substring(0, 400) + "..." : sql) + "]");
    }

    static string Pretty(string stored) => stored.Replace("__", ".");

    public (string table, string column, SqlType decl) ColumnOrigin(string sql)
    {
        if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt st, out string _) != raw.SQLITE_OK) return (null, null, null);
        try
        {
            var dt = raw.sqlite3_column_decltype(st, 0).utf8_to_string();
            return (raw.sqlite3_column_table_name(st, 0).utf8_to_string(), raw.sqlite3_column_origin_name(st, 0).utf8_to_string(), ParseDecl(dt));
        }
        finally { raw.sqlite3_finalize(st); }
    }

    static SqlType ParseDecl(string decl)
    {
        if (string.IsNullOrEmpty(decl)) return null;
        switch (decl.ToUpperInvariant())
        {
            case "INTEGER": case "INT": return SqlType.Int;
            case "TEXT": return SqlType.NVarChar;
            case "REAL": return SqlType.Float;
            case "BLOB": return SqlType.VarBinaryMax;
            case "NUM": case "NUMERIC": return SqlType.Numeric(38, 0);
        }
        try { var t = SqlType.Parse(decl); if (t.IsString && t.Length == 1) t.Length = 4000; return t; } catch { return null; }
    }

    public bool InTransaction => raw.sqlite3_get_autocommit(db) == 0;

    // ---------------------------------------------------------------------------------------- entry points

    /// <summary>Runs a script of GO-separated batches (Database/*.sql at start); errors are printed.</summary>
    public int RunScript(string script, string label)
    {
        int errors = 0;
        foreach (var batch in Lexer.SplitBatches(script))
        {
            var s = system; s.Out.Clear();
            try { ExecuteBatch(s, batch, null); }
            catch (Exception ex) { errors++; Console.Error.WriteLine($"{label}: {ex.Message}"); }
            foreach (var m in s.Out.OfType<MsgEv>().Where(m => m.IsError)) { errors++; Console.Error.WriteLine($"{label}: line {m.Line}: {m.Text}"); }
            s.Out.Clear();
        }
        return errors;
    }

    /// <summary>Runs a SQL batch (or sp_executesql with parameters); results go to s.Out.</summary>
    public RpcResult ExecuteBatch(Session s, string sql, List<RpcParam> ps, string paramDecl = null)
    {
        // One engine-wide lock serializes every batch, procedure call and session end, so requests
        // from different sessions never run at the same time, unlike SQL Server.
        lock (Lock)
        {
            Current = s;
            var f = new Frame(this, s, null, 0);
            var result = new RpcResult();
            try
            {
                if (paramDecl != null) DeclareParams(f, paramDecl, ps);
                var block = Parser.ParseBatch(sql);
                Run(f, block);
            }
            catch (SqlError e) { Error(s, e, null); }
            catch (Exception e) { Error(s, Internal(e), null); }
            finally { DropOwned(f); }
            if (paramDecl != null && ps != null)
                foreach (var p in ps.Where(p => p.Output))
                    result.Outputs.Add(new RpcParam { Name = p.Name, Type = p.Type, Value = f.Vars.TryGetValue(p.Name, out var v) ? v.Value : null });
            return result;
        }
    }

    void DeclareParams(Frame f, string decl, List<RpcParam> ps)
    {
        var toks = Lexer.Lex(decl);
        foreach (var part in Parser.SplitTopLevel(toks))
        {
            if (part.Count == 0) continue;
            int p = 1;
            if (p < part.Count && part[p].Is("AS")) p++;
            var ty = SqlType.Parse(part, ref p);
            f.Vars[part[0].Text] = new Var { Type = ty };
        }
        if (ps != null)
            foreach (var rp in ps)
            {
                if (rp.Name == null) continue;
                if (!f.Vars.TryGetValue(rp.Name, out var v)) f.Vars[rp.Name] = v = new Var { Type = rp.Type ?? SqlType.OfValue(rp.Value) };
                v.Value = v.Type.Coerce(rp.Value);
            }
    }

    /// <summary>An RPC call of a stored procedure by name.</summary>
    public RpcResult ExecuteProcedure(Session s, string name, List<RpcParam> ps)
    {
        lock (Lock)
        {
            Current = s;
            var result = new RpcResult();
            var f = new Frame(this, s, null, 0);
            try
            {
                var stored = Cat.ResolveNameText(name);
                if (stored == null || !Cat.Routines.TryGetValue(stored, out var r) || r.Kind != "P")
                {
                    if (SystemProcedure(f, name, ps.Select(p => (p.Name, p.Value)).ToList(), out var rv)) { result.ReturnStatus = rv; return result; }
                    throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
                }
                var args = ps.Select(p => (p.Name, p.Value, p.Output)).ToList();
                var (ret, outs) = CallProcedure(f, r, args);
                result.ReturnStatus = ret;
                foreach (var p in ps.Where(p => p.Output))
                    result.Outputs.Add(new RpcParam { Name = p.Name, Type = p.Type, Value = outs.TryGetValue(p.Name ?? "", out var ov) ? ov : null });
            }
            catch (SqlError e) { Error(s, e, name); }
            catch (Exception e) { Error(s, Internal(e), name); }
            return result;
        }
    }

    static SqlError Internal(Exception e)
    {
        Console.Error.WriteLine("internal error: " + e);
        return new SqlError(50000, "SQL stand-in internal error: " + e.Message);
    }

    void Error(Session s, SqlError e, string proc)
    {
        s.Out.Add(new MsgEv { IsError = true, Number = e.Number, Class = e.Class, State = e.State, Text = e.Message, Proc = proc ?? "", Line = e.Data["line"] is int l ? l : 1 });
        s.Out.Add(new DoneEv { Error = true });
        if (Program.Verbose) Console.Error.WriteLine($"[error {e.Number}] {e.Message}");
    }

    // ---------------------------------------------------------------------------------------- statements

    Flow Run(Frame f, Stmt st)
    {
        if (st is BlockStmt b)
        {
            foreach (var x in b.Body)
            {
                Flow fl;
                try { fl = Run(f, x); }
                catch (SqlError e) when (!e.AbortBatch && f.S.TryDepth == 0)
                {
                    if (e.Data["line"] == null) e.Data["line"] = x.Line;
                    Error(f.S, e, f.ProcName);
                    continue;
                }
                if (fl != Flow.Next) return fl;
            }
            return Flow.Next;
        }
        try { return RunOne(f, st); }
        catch (SqlError e) { if (e.Data["line"] == null) e.Data["line"] = st.Line; throw; }
    }

    Flow RunOne(Frame f, Stmt st)
    {
        switch (st)
        {
            case IfStmt i:
                if (Truth(f, i.Cond)) return Run(f, i.Then);
                return i.Else != null ? Run(f, i.Else) : Flow.Next;
            case WhileStmt w:
                for (int guard = 0; Truth(f, w.Cond); guard++)
                {
                    if (guard > 1_000_000) throw new SqlError(50000, "WHILE loop runaway in the SQL stand-in.");
                    var fl = Run(f, w.Body);
                    if (fl == Flow.Break) break;
                    if (fl == Flow.Return) return fl;
                }
                return Flow.Next;
            case LoopCtlStmt l: return l.Break ? Flow.Break : Flow.Continue;
            case DeclareStmt d:
                foreach (var v in d.Vars)
                {
                    if (v.TableDef != null)
                    {
                        string tn = $"{v.Name}@s{f.S.Id}_{Interlocked.Increment(ref tvfCounter)}";
                        CreateTable(f, tn, v.TableDef, temp: true);
                        f.OwnedTables.Add(tn);
                        f.Vars[v.Name] = new Var { Table = tn, Type = SqlType.Int };
                        continue;
                    }
                    var nv = new Var { Type = v.Type };
                    f.Vars[v.Name] = nv;
                    if (v.Init != null) nv.Value = v.Type.Coerce(Eval(f, v.Init));
                }
                return Flow.Next;
            case SetVarStmt sv:
                {
                    var val = Eval(f, sv.Expr);
                    if (sv.Op != "=")
                    {
                        var old = f.Get(sv.Var);
                        val = sv.Op switch
                        {
                            "+=" => Functions.Add(old, val),
                            "-=" => Arith(old, val, (a, b) => a - b),
                            "*=" => Arith(old, val, (a, b) => a * b),
                            "/=" => Arith(old, val, (a, b) => a / b),
                            _ => val
                        };
                    }
                    f.Set(sv.Var, val);
                    f.S.RowCount = 1;
                    return Flow.Next;
                }
            case SetOptionStmt so:
                // Only SET NOCOUNT takes effect. Every other SET option is accepted and ignored,
                // whereas SQL Server applies it to the session.
                if (so.Tokens.Count >= 2 && so.Tokens[0].Is("NOCOUNT")) f.S.NoCount = so.Tokens[1].Is("ON");
                return Flow.Next;
            case SqlStmt sq: RunSqlStmt(f, sq); return Flow.Next;
            case ExecStmt ex: RunExec(f, ex); return Flow.Next;
            case ReturnStmt r:
                f.ReturnValue = r.Expr == null ? null : Eval(f, r.Expr);
                return Flow.Return;
            case PrintStmt p:
                f.S.Out.Add(new MsgEv { Number = 0, Class = 0, Text = Convert.ToString(Eval(f, p.Expr)) ?? "", Proc = f.ProcName ?? "", Line = p.Line });
                return Flow.Next;
            case RaiseStmt r: Raise(f, r); return Flow.Next;
            case TranStmt t: Tran(f.S, t.Op, t.Name); return Flow.Next;
            case TryStmt t:
                {
                    f.S.TryDepth++;
                    try { var fl = Run(f, t.Try); f.S.TryDepth--; return fl; }
                    catch (SqlError e)
                    {
                        f.S.TryDepth--;
                        var prev = f.S.CaughtError;
                        f.S.CaughtError = e;
                        try { return Run(f, t.Catch); } finally { f.S.CaughtError = prev; }
                    }
                }
            case DdlStmt d: RunDdl(f, d.Tokens); return Flow.Next;
            case NoopStmt: return Flow.Next;
            case BlockStmt: return Run(f, st);
        }
        throw new SqlError(102, "Unsupported statement.");
    }

    static object Arith(object a, object b, Func<double, double, double> op)
    {
        a = SqlType.ToStore(a); b = SqlType.ToStore(b);
        if (a == null || b == null) return null;
        double r = op(Convert.ToDouble(a), Convert.ToDouble(b));
        return a is long && b is long ? (object)(long)r : r;
    }

    void Raise(Frame f, RaiseStmt r)
    {
        if (r.Throw && r.Args.Count == 0)
        {
            if (f.S.CaughtError != null) throw f.S.CaughtError;
            throw new SqlError(10704, "To rethrow an error, a THROW statement must be used inside a CATCH block.");
        }
        var vals = r.Args.Select(a => Eval(f, a)).ToList();
        if (r.Throw)
            throw new SqlError((int)Convert.ToInt64(vals[0]), Convert.ToString(vals[1]), 16, (byte)Convert.ToInt64(vals.Count > 2 ? vals[2] : 1L)) { AbortBatch = true };
        string msg = vals.Count > 0 ? Convert.ToString(vals[0]) : "";
        int number = 50000;
        // A numeric first argument gives the text "Error N" here, whereas SQL Server takes the
        // message text for that number from sys.messages.
        if (vals.Count > 0 && vals[0] is long mid) { number = (int)mid; msg = $"Error {mid}"; }
        byte sev = (byte)(vals.Count > 1 ? Convert.ToInt64(vals[1]) : 16);
        byte state = (byte)(vals.Count > 2 ? Convert.ToInt64(vals[2]) : 1);
        msg = FormatMessage(msg, vals.Skip(3).ToList());
        if (sev <= 10)
        {
            f.S.Out.Add(new MsgEv { Number = number, Class = sev, State = state, Text = msg, Proc = f.ProcName ?? "", Line = r.Line });
            return;
        }
        // Severity 20 or more only aborts the batch here. In SQL Server such errors need WITH LOG
        // and end the connection.
        throw new SqlError(number, msg, sev, state) { AbortBatch = sev >= 20 };
    }

    /// <summary>
    /// Each %d, %s, %i, %u, %o, %x or %X takes the next argument as plain text. Width, precision
    /// and flags are skipped, and %x prints decimal digits, unlike RAISERROR in SQL Server.
    /// </summary>
    static string FormatMessage(string fmt, List<object> args)
    {
        var sb = new StringBuilder();
        int ai = 0;
        for (int i = 0; i < fmt.Length; i++)
        {
            if (fmt[i] == '%' && i + 1 < fmt.Length)
            {
                int j = i + 1;
                while (j < fmt.Length && "-+ #0123456789.lhI".IndexOf(fmt[j]) >= 0) j++;
                if (j < fmt.Length && "dsiuoxX".IndexOf(fmt[j]) >= 0)
                {
                    sb.Append(ai < args.Count ? Convert.ToString(args[ai++]) ?? "(null)" : "(null)");
                    i = j; continue;
                }
                if (fmt[i + 1] == '%') { sb.Append('%'); i++; continue; }
            }
            sb.Append(fmt[i]);
        }
        return sb.ToString();
    }

    // ---------------------------------------------------------------------------------------- expressions

    public object Eval(Frame f, List<Token> expr)
    {
        if (expr.Count == 1)
        {
            var t = expr[0];
            if (t.Kind == TK.Var && !t.Text.StartsWith("@@") && f.Vars.TryGetValue(t.Text, out var v) && v.Table == null) return v.Value;
            if (t.Kind == TK.Str) return t.Text;
            if (t.Kind == TK.Num && long.TryParse(t.Text, out var l)) return l;
            if (t.Is("NULL")) return null;
        }
        if (expr.Count == 0) return null;
        var rw = Rewriter.Expression(expr, f, false);
        var q = RunSql(rw.Sql, n => f.Get(n));
        return q.Rows.Count > 0 ? q.Rows[0][0] : null;
    }

    bool Truth(Frame f, List<Token> cond)
    {
        var rw = Rewriter.Expression(cond, f, true);
        var q = RunSql(rw.Sql, n => f.Get(n));
        return q.Rows.Count > 0 && q.Rows[0][0] is long l && l != 0;
    }

    // ---------------------------------------------------------------------------------------- DML

    void RunSqlStmt(Frame f, SqlStmt st)
    {
        // INSERT ... EXEC proc: run the procedure and insert its first result set
        if (st.Kind == "INSERT")
        {
            int ex = st.Tokens.FindIndex(x => x.Is("EXEC") || x.Is("EXECUTE"));
            if (ex > 0) { InsertExec(f, st, ex); return; }
        }
        var rw = Rewriter.Statement(st.Tokens, f, st.Kind);
        if (Program.Verbose) Console.Error.WriteLine("[sql] " + rw.Sql);
        var q = RunSql(rw.Sql, n => f.Get(n));
        if (rw.Kind == "SELECTINTO")
        {
            RegisterCreatedTable(rw.InsertTarget);
            if (rw.InsertTarget.Contains("@s")) { f.S.TempTables.Add(rw.InsertTarget); if (f.Depth > 0) f.OwnedTables.Add(rw.InsertTarget); }
            long n = Convert.ToInt64(RunSql($"SELECT COUNT(*) FROM \"{rw.InsertTarget}\"", _ => null).Rows[0][0]);
            f.S.RowCount = n;
            if (!f.S.NoCount) f.S.Out.Add(new DoneEv { HasCount = true, Count = n, Cmd = 0xC3 });
            return;
        }
        if (rw.AssignVars != null)
        {
            foreach (var row in q.Rows)
                for (int i = 0; i < rw.AssignVars.Count; i++) f.Set(rw.AssignVars[i], row[i]);
            f.S.RowCount = q.Rows.Count;
            return;
        }
        if (st.Kind == "INSERT" && rw.InsertTarget != null && q.Changes > 0 && Cat.Tables.TryGetValue(rw.InsertTarget, out var tm) && tm.IdentityColumn != null)
        {
            var idq = RunSql($"SELECT \"{tm.IdentityColumn.Name}\" FROM \"{tm.SqlName}\" WHERE rowid = last_insert_rowid()", _ => null);
            if (idq.Rows.Count > 0) f.S.Identity = idq.Rows[0][0];
        }
        if (q.HasColumns)
        {
            f.S.Out.Add(MakeResult(q, rw.Hints));
            f.S.RowCount = q.Rows.Count;
            if (st.Kind is "INSERT" or "UPDATE" or "DELETE") f.S.RowCount = q.Changes;
            f.S.Out.Add(new DoneEv { HasCount = !f.S.NoCount, Count = f.S.RowCount, Cmd = st.Kind is "SELECT" or "WITH" ? (ushort)0xC1 : CmdOf(st.Kind) });
            return;
        }
        f.S.RowCount = q.Changes;
        if (!f.S.NoCount) f.S.Out.Add(new DoneEv { HasCount = true, Count = q.Changes, Cmd = CmdOf(st.Kind) });
    }

    static ushort CmdOf(string kind) => kind switch { "INSERT" => 0xC3, "UPDATE" => 0xC5, "DELETE" => 0xC4, "SELECT" => 0xC1, _ => 0xC5 };

    ResultEv MakeResult(Query q, List<ColHint> hints)
    {
        var r = new ResultEv();
        for (int i = 0; i < q.Names.Count; i++)
        {
            var hint = hints != null && i < hints.Count ? hints[i] : null;
            r.Names.Add(hint?.Name ?? q.Names[i]);
            SqlType ty = hint?.Type;
            if (ty == null && q.Tables[i] != null) ty = Cat.ColumnType(this, q.Tables[i], q.Origins[i]);
            if (ty == null) ty = ParseDecl(q.DeclTypes[i]);
            if (ty == null || (ty == SqlType.Int && q.DeclTypes[i] == null))
            {
                var first = q.Rows.Select(row => row[i]).FirstOrDefault(v => v != null);
                ty = first == null ? (ty ?? SqlType.Int) : SqlType.OfValue(first);
                if (ty == SqlType.Int && q.Rows.Any(row => row[i] is long l && (l > int.MaxValue || l < int.MinValue))) ty = SqlType.BigInt;
                if (ty == SqlType.Int && q.Rows.Any(row => row[i] is double)) ty = SqlType.Float;
                if (ty == SqlType.Int && q.Rows.Any(row => row[i] is string)) ty = SqlType.NVarChar;
            }
            r.Types.Add(ty);
        }
        foreach (var row in q.Rows)
        {
            var o = new object[row.Length];
            for (int i = 0; i < row.Length; i++)
            {
                try { o[i] = r.Types[i].ToClr(row[i]); }
                catch (Exception) { r.Types[i] = SqlType.NVarCharMax; o[i] = row[i]?.ToString(); }
            }
            r.Rows.Add(o);
        }
        // strings wider than nvarchar(4000) go as nvarchar(max)
        for (int i = 0; i < r.Types.Count; i++)
        {
            var t = r.Types[i];
            if (t.IsString && t.Length != -1 && r.Rows.Any(x => x[i] is string s && s.Length > Math.Min(4000, t.Length <= 0 ? 4000 : t.Length)))
                r.Types[i] = SqlType.NVarCharMax;
            if (t.IsBinary && t.Length != -1 && r.Rows.Any(x => x[i] is byte[] b && b.Length > Math.Min(8000, t.Length <= 0 ? 8000 : t.Length)))
                r.Types[i] = SqlType.VarBinaryMax;
        }
        return r;
    }

    void InsertExec(Frame f, SqlStmt st, int ex)
    {
        var execToks = st.Tokens.Skip(ex).ToList();
        var saved = f.S.Out;
        f.S.Out = new List<Ev>();
        try { foreach (var s in Parser.ParseTokens(execToks).Body) Run(f, s); }
        finally { var produced = f.S.Out; f.S.Out = saved; saved.AddRange(produced.Where(e => e is MsgEv)); CaptureInto(f, st, ex, produced.OfType<ResultEv>().FirstOrDefault()); }
    }

    /// <summary>INSERT ... EXEC: inserts the rows the procedure returned.</summary>
    void CaptureInto(Frame f, SqlStmt st, int ex, ResultEv res)
    {
        // Only the first result set is inserted, whereas SQL Server's INSERT ... EXEC inserts the
        // rows of every result set the procedure returns.
        if (res == null) return;
        var head = Rewriter.Emit(Rewriter.Names(st.Tokens.Take(ex).ToList(), f));
        if (!head.TrimStart().StartsWith("INSERT INTO", StringComparison.OrdinalIgnoreCase)) head = "INSERT INTO " + head.Trim().Substring(6);
        long n = 0;
        foreach (var row in res.Rows)
        {
            var ps = new Dictionary<string, object>();
            for (int i = 0; i < row.Length; i++) ps["@__c" + i] = row[i];
            ExecRaw(head + " VALUES (" + string.Join(",", Enumerable.Range(0, row.Length).Select(i => "@__c" + i)) + ")", ps);
            n++;
        }
        f.S.RowCount = n;
        if (!f.S.NoCount) f.S.Out.Add(new DoneEv { HasCount = true, Count = n, Cmd = 0xC3 });
    }

    void DropOwned(Frame f)
    {
        foreach (var t in f.OwnedTables) { try { ExecRaw($"DROP TABLE IF EXISTS \"{t}\""); } catch { } Cat.Tables.Remove(t); Cat.Objects.Remove(t); f.S.TempTables.Remove(t); }
        f.OwnedTables.Clear();
    }

    public void EndSession(Session s)
    {
        lock (Lock)
        {
            Current = s;
            if (s.TranCount > 0) { try { Tran(s, "ROLLBACK", null); } catch { } }
            foreach (var t in s.TempTables) { try { ExecRaw($"DROP TABLE IF EXISTS \"{t}\""); } catch { } Cat.Tables.Remove(t); Cat.Objects.Remove(t); }
        }
    }

    // ---------------------------------------------------------------------------------------- transactions

    static long descriptorSeed = 0x1000;

    public void Tran(Session s, string op, string name)
    {
        switch (op)
        {
            case "BEGIN":
                // Every session runs on the same SQLite connection, so a BEGIN joins any
                // transaction another session already has open, unlike SQL Server, where each
                // session has its own transaction.
                if (!InTransaction) ExecRaw("BEGIN");
                s.TranCount++;
                if (s.TranCount == 1)
                {
                    s.TranDescriptor = Interlocked.Increment(ref descriptorSeed);
                    s.Out.Add(new EnvTranEv { Type = 8, NewDescriptor = s.TranDescriptor });
                }
                break;
            case "COMMIT":
                if (s.TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                s.TranCount--;
                if (s.TranCount == 0)
                {
                    // The shared SQLite transaction is committed only after no other session still
                    // holds an open transaction, so this session's work stays uncommitted until
                    // then.
                    if (InTransaction && !OtherSessionsInTransaction(s)) ExecRaw("COMMIT");
                    s.Out.Add(new EnvTranEv { Type = 9, OldDescriptor = s.TranDescriptor });
                    s.TranDescriptor = 0;
                }
                break;
            case "ROLLBACK":
                if (name != null && !name.StartsWith("@") && s.TranCount > 0 && savepoints.Contains(name))
                {
                    ExecRaw($"ROLLBACK TO \"{name}\"");
                    break;
                }
                if (s.TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                s.TranCount = 0;
                // Rolls back the one SQLite transaction that all sessions share, including other
                // sessions' uncommitted work, and clears the engine-wide savepoint names. SQL
                // Server touches only this session's transaction.
                if (InTransaction) ExecRaw("ROLLBACK");
                savepoints.Clear();
                s.Out.Add(new EnvTranEv { Type = 10, OldDescriptor = s.TranDescriptor });
                s.TranDescriptor = 0;
                break;
            case "SAVE":
                if (name != null) { ExecRaw($"SAVEPOINT \"{name}\""); savepoints.Add(name); }
                break;
        }
    }

    readonly HashSet<string> savepoints = new(StringComparer.OrdinalIgnoreCase);
    readonly HashSet<Session> sessions = new();
    public void AddSession(Session s) { lock (Lock) sessions.Add(s); }
    public void RemoveSession(Session s) { lock (Lock) sessions.Remove(s); }
    bool OtherSessionsInTransaction(Session s) => sessions.Any(o => o != s && o.TranCount > 0);

    // ---------------------------------------------------------------------------------------- globals and catalog functions

    public object Global(string name)
    {
        var s = Current;
        // Here @@ERROR is always 0, @@FETCH_STATUS always -1 and @@NESTLEVEL always 0, whereas SQL
        // Server tracks the last error, the last fetch and the current nesting level. @@DBTS gives
        // clock ticks as a number, not SQL Server's varbinary(8) timestamp.
        return name switch
        {
            "ROWCOUNT" => s?.RowCount ?? 0,
            "IDENTITY" => s?.Identity,
            "TRANCOUNT" => (long)(s?.TranCount ?? 0),
            "SPID" => (long)(s?.Id ?? 0),
            "ERROR" => 0L,
            "FETCH_STATUS" => -1L,
            "VERSION" => "Microsoft SQL Server 2014 (SQL stand-in on SQLite " + raw.sqlite3_libversion().utf8_to_string() + ")",
            "SERVERNAME" => "localhost",
            "SERVICENAME" => "MSSQLSERVER",
            "LANGUAGE" => "us_english",
            "NESTLEVEL" => 0L,
            "OPTIONS" => 0L,
            "DBTS" => DateTime.Now.Ticks,
            _ => throw new SqlError(137, $"Must declare the scalar variable \"@@{name}\".")
        };
    }

    public object ObjectIdOf(string name, string type)
    {
        if (name.StartsWith("tempdb..", StringComparison.OrdinalIgnoreCase) || name.StartsWith("#"))
        {
            var tn = Rewriter.TempName(name.Substring(name.LastIndexOf('#')), Current?.Id ?? 0);
            var q = RunSql("SELECT 1 FROM sqlite_temp_master WHERE name = @n", _ => tn);
            return q.Rows.Count > 0 ? Catalog.ObjectId(tn) : null;
        }
        var stored = Cat.ResolveNameText(name);
        if (stored == null || !Cat.Objects.TryGetValue(stored, out var o)) return null;
        if (type != null && !type.Trim().Equals(o.Type, StringComparison.OrdinalIgnoreCase)) return null;
        return o.Id;
    }

    public object ObjectProperty(long id, string prop)
    {
        var o = Cat.Objects.Values.FirstOrDefault(x => x.Id == id);
        if (o == null) return null;
        // An unknown property gives 0 here, whereas SQL Server's OBJECTPROPERTY gives NULL.
        // IsMSShipped is always 0.
        return prop.ToLowerInvariant() switch
        {
            "isusertable" => o.Type == "U" ? 1L : 0L,
            "istable" => o.Type == "U" ? 1L : 0L,
            "isview" => o.Type == "V" ? 1L : 0L,
            "isprocedure" => o.Type == "P" ? 1L : 0L,
            "isscalarfunction" => o.Type == "FN" ? 1L : 0L,
            "istablefunction" => o.Type is "IF" or "TF" ? 1L : 0L,
            "isinlinefunction" => o.Type == "IF" ? 1L : 0L,
            "ismsshipped" => 0L,
            "tablehasidentity" => Cat.Tables.TryGetValue(o.SqlName, out var t) && t.IdentityColumn != null ? 1L : 0L,
            _ => 0L
        };
    }

    public object IdentCurrent(string table)
    {
        var stored = Cat.ResolveNameText(table);
        if (stored == null || !Cat.Tables.TryGetValue(stored, out var t) || t.IdentityColumn == null) return null;
        // The value is the largest identity now stored, so it drops after the top rows are deleted
        // and is NULL for an empty table. SQL Server's IDENT_CURRENT gives the last value
        // generated, or the seed.
        var q = RunSql($"SELECT MAX(\"{t.IdentityColumn.Name}\") FROM \"{stored}\"", _ => null);
        return q.Rows[0][0];
    }

    public string SchemaName(long id) => Cat.Schemas.FirstOrDefault(s => Catalog.SchemaId(s) == id);
}
