// Stands in for SQL Server's T-SQL batch parser: turns a batch's tokens into statements
// (control flow, declarations, EXEC, transactions, DDL, and DML kept as token lists).
namespace SqlServerStandIn.Sql;

public abstract class Stmt { public int Line; }
public sealed class BlockStmt : Stmt { public List<Stmt> Body = new(); }
public sealed class IfStmt : Stmt { public List<Token> Cond; public Stmt Then, Else; }
public sealed class WhileStmt : Stmt { public List<Token> Cond; public Stmt Body; }
public sealed class DeclVar { public string Name; public SqlType Type; public List<Token> Init; public List<Token> TableDef; }
public sealed class DeclareStmt : Stmt { public List<DeclVar> Vars = new(); }
public sealed class SetVarStmt : Stmt { public string Var; public string Op; public List<Token> Expr; }
public sealed class SetOptionStmt : Stmt { public List<Token> Tokens; }
public sealed class SqlStmt : Stmt { public List<Token> Tokens; public string Kind; }
public sealed class ExecArg { public string Name; public List<Token> Value; public bool Output; public bool Default; }
public sealed class ExecStmt : Stmt { public string ReturnVar; public List<Token> Proc; public List<Token> Dynamic; public List<ExecArg> Args = new(); }
public sealed class ReturnStmt : Stmt { public List<Token> Expr; }
public sealed class RaiseStmt : Stmt { public List<List<Token>> Args = new(); public bool Throw; }
public sealed class PrintStmt : Stmt { public List<Token> Expr; }
public sealed class TranStmt : Stmt { public string Op; public string Name; }
public sealed class DdlStmt : Stmt { public List<Token> Tokens; }
public sealed class TryStmt : Stmt { public Stmt Try, Catch; }
public sealed class LoopCtlStmt : Stmt { public bool Break; }
public sealed class NoopStmt : Stmt { }

public sealed class Parser
{
    readonly List<Token> t;
    int p;
    public Parser(List<Token> tokens) { t = tokens; }

    public static BlockStmt ParseBatch(string sql) => ParseTokens(Lexer.Lex(sql));
    public static BlockStmt ParseTokens(List<Token> toks)
    {
        var ps = new Parser(toks);
        var b = new BlockStmt();
        while (true)
        {
            ps.SkipSemis();
            if (ps.p >= ps.t.Count) break;
            b.Body.Add(ps.Statement());
        }
        return b;
    }

    static readonly HashSet<string> Starters = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","INSERT","UPDATE","DELETE","DECLARE","SET","IF","ELSE","WHILE","BEGIN","END","EXEC","EXECUTE","RETURN","PRINT",
        "RAISERROR","THROW","CREATE","ALTER","DROP","COMMIT","ROLLBACK","SAVE","WITH","TRUNCATE","BREAK","CONTINUE","MERGE","GOTO",
        "USE","GRANT","DENY","REVOKE","OPEN","CLOSE","FETCH","DEALLOCATE","DBCC","CHECKPOINT","WAITFOR",
    };

    Token Cur => p < t.Count ? t[p] : null;
    bool AtWord(string w) => p < t.Count && t[p].Is(w);
    bool AtWord(int i, string w) => i < t.Count && t[i].Is(w);
    void SkipSemis() { while (p < t.Count && t[p].IsOp(";")) p++; }
    void Expect(string w) { if (!AtWord(w)) throw Syntax(); p++; }
    SqlError Syntax() => new(102, $"Incorrect syntax near '{(p < t.Count ? t[p].Text : "end of batch")}'.") { };

    /// <summary>True if token i starts a new statement (at paren depth 0, outside CASE).</summary>
    bool IsStarter(int i)
    {
        if (i >= t.Count) return true;
        var tk = t[i];
        if (tk.IsOp(";")) return true;
        if (tk.Kind != TK.Ident || !Starters.Contains(tk.Text)) return false;
        if (i > 0 && (t[i - 1].IsOp(".") || t[i - 1].Is("AS"))) return false;
        if (i + 1 < t.Count && t[i + 1].IsOp(".")) return false;
        if (tk.Is("WITH") && i + 1 < t.Count && (t[i + 1].IsOp("(") || t[i + 1].Is("CHECK") || t[i + 1].Is("NOCHECK") || t[i + 1].Is("TIES") || t[i + 1].Is("NOWAIT") || t[i + 1].Is("LOG") || t[i + 1].Is("SETERROR") || t[i + 1].Is("GRANT") || t[i + 1].Is("EXECUTE") || t[i + 1].Is("SCHEMABINDING") || t[i + 1].Is("ENCRYPTION") || t[i + 1].Is("RECOMPILE"))) return false;
        if (tk.Is("SET") && i > 0 && t[i - 1].Is("DEFAULT")) return false;  // ON DELETE SET DEFAULT
        if (tk.Is("FETCH") && i > 0 && (t[i - 1].Is("ROWS") || t[i - 1].Is("ROW"))) return false;  // OFFSET n ROWS FETCH NEXT
        return true;
    }

    /// <summary>Reads tokens from p up to the next statement start at depth 0; allow says which
    /// starter words may continue the statement (each allowed once unless repeatable).</summary>
    List<Token> ScanUntilStarter(Func<int, bool> allow = null)
    {
        int start = p, depth = 0, caseDepth = 0;
        while (p < t.Count)
        {
            var tk = t[p];
            if (tk.IsOp("(")) depth++;
            else if (tk.IsOp(")")) { if (depth == 0) break; depth--; }
            else if (depth == 0 && tk.IsOp(";")) break;
            else if (depth == 0)
            {
                if (tk.Is("CASE")) caseDepth++;
                else if (tk.Is("END") && caseDepth > 0) { caseDepth--; p++; continue; }
                else if (caseDepth == 0 && p > start && IsStarter(p) && !(allow != null && allow(p))) break;
                else if (caseDepth > 0 && tk.Is("ELSE")) { p++; continue; }
            }
            p++;
        }
        var r = t.GetRange(start, p - start);
        if (p < t.Count && t[p].IsOp(";")) p++;
        return r;
    }

    List<Token> ScanExpr() => ScanUntilStarter(i => false);

    public Stmt Statement()
    {
        SkipSemis();
        if (p >= t.Count) throw new SqlError(102, "Incorrect syntax near the end of the batch: a statement is missing.");
        var tk = Cur;
        int line = tk.Line;
        var s = StatementInner();
        s.Line = line;
        return s;
    }

    Stmt StatementInner()
    {
        var tk = Cur;
        if (tk.Kind != TK.Ident)
        {
            if (tk.IsOp("(")) return Dml("SELECT");  // (SELECT ...) UNION ...
            throw Syntax();
        }
        switch (tk.Upper)
        {
            case "BEGIN":
                if (AtWord(p + 1, "TRAN") || AtWord(p + 1, "TRANSACTION") || AtWord(p + 1, "DISTRIBUTED"))
                {
                    p++; if (AtWord("DISTRIBUTED")) p++; p++;
                    return new TranStmt { Op = "BEGIN", Name = TranName() };
                }
                if (AtWord(p + 1, "TRY"))
                {
                    p += 2;
                    var tryB = BlockUntil("END"); Expect("END"); Expect("TRY"); SkipSemis();
                    Expect("BEGIN"); Expect("CATCH");
                    var catchB = BlockUntil("END"); Expect("END"); Expect("CATCH");
                    return new TryStmt { Try = tryB, Catch = catchB };
                }
                {
                    p++;
                    var b = BlockUntil("END"); Expect("END");
                    return b;
                }
            case "IF":
                {
                    p++;
                    var cond = ScanExpr();
                    var st = new IfStmt { Cond = cond, Then = Statement() };
                    SkipSemis();
                    if (AtWord("ELSE")) { p++; st.Else = Statement(); }
                    return st;
                }
            case "WHILE":
                { p++; var cond = ScanExpr(); return new WhileStmt { Cond = cond, Body = Statement() }; }
            case "BREAK": p++; return new LoopCtlStmt { Break = true };
            case "CONTINUE": p++; return new LoopCtlStmt { Break = false };
            case "DECLARE": return Declare();
            case "SET": return Set();
            case "SELECT": case "INSERT": case "UPDATE": case "DELETE": case "MERGE": return Dml(tk.Upper);
            case "WITH": return Dml("WITH");
            // TRUNCATE [TABLE] is rewritten into DELETE FROM the same table, unlike SQL Server,
            // where TRUNCATE TABLE is a statement of its own that also resets the table's identity
            // seed.
            case "TRUNCATE":
                { p++; if (AtWord("TABLE")) p++; var rest = ScanExpr(); var toks = new List<Token> { new(TK.Ident, "DELETE"), new(TK.Ident, "FROM") }; toks.AddRange(rest); return new SqlStmt { Tokens = toks, Kind = "DELETE" }; }
            case "EXEC": case "EXECUTE": return Exec();
            case "RETURN":
                {
                    p++;
                    if (p >= t.Count || IsStarter(p) || t[p].IsOp(";")) { SkipSemis(); return new ReturnStmt(); }
                    return new ReturnStmt { Expr = ScanExpr() };
                }
            case "PRINT": p++; return new PrintStmt { Expr = ScanExpr() };
            case "RAISERROR":
                {
                    p++;
                    var r = new RaiseStmt();
                    if (Cur != null && Cur.IsOp("("))
                    {
                        int close = MatchParen(t, p);
                        r.Args = SplitTopLevel(t.GetRange(p + 1, close - p - 1));
                        p = close + 1;
                    }
                    // The NOWAIT, LOG and SETERROR options are skipped and not stored in the
                    // RaiseStmt, while SQL Server acts on them: it sends the message at once,
                    // writes it to the error log, or sets @@ERROR.
                    if (AtWord("WITH")) { p++; while (Cur != null && (Cur.Is("NOWAIT") || Cur.Is("LOG") || Cur.Is("SETERROR") || Cur.IsOp(","))) p++; }
                    SkipSemis();
                    return r;
                }
            case "THROW":
                {
                    p++;
                    var r = new RaiseStmt { Throw = true };
                    var rest = ScanExpr();
                    if (rest.Count > 0) r.Args = SplitTopLevel(rest);
                    return r;
                }
            case "COMMIT": case "ROLLBACK":
                {
                    string op = tk.Upper; p++;
                    if (AtWord("TRAN") || AtWord("TRANSACTION") || AtWord("WORK")) p++;
                    return new TranStmt { Op = op, Name = TranName() };
                }
            case "SAVE":
                { p++; p++; return new TranStmt { Op = "SAVE", Name = TranName() }; }
            case "CREATE": case "ALTER":
                {
                    int q = p + 1;
                    if (AtWord(q, "OR") && AtWord(q + 1, "ALTER")) q += 2;
                    if (AtWord(q, "PROCEDURE") || AtWord(q, "PROC") || AtWord(q, "FUNCTION") || AtWord(q, "VIEW") || AtWord(q, "TRIGGER"))
                    {
                        var rest = t.GetRange(p, t.Count - p); p = t.Count;
                        return new DdlStmt { Tokens = rest };
                    }
                    if (tk.Is("ALTER") && AtWord(q, "TABLE"))
                    {
                        p++;
                        return new DdlStmt { Tokens = Prepend(tk, ScanUntilStarter(i => (t[i].Is("ALTER") && AtWord(i + 1, "COLUMN")) || (t[i].Is("DROP") && (AtWord(i + 1, "COLUMN") || AtWord(i + 1, "CONSTRAINT") || t[i - 1].IsName)))) };
                    }
                    p++;
                    return new DdlStmt { Tokens = Prepend(tk, ScanExpr()) };
                }
            case "DROP":
                { p++; return new DdlStmt { Tokens = Prepend(tk, ScanExpr()) }; }
            // GRANT, DENY and REVOKE are read up to the grantee list and yield a NoopStmt, so no
            // permission changes here, unlike SQL Server, which applies them.
            case "GRANT": case "DENY": case "REVOKE":
                {
                    while (p < t.Count && !t[p].Is("TO") && !t[p].Is("FROM")) p++;
                    p += 2;
                    while (p < t.Count && t[p].IsOp(",")) p += 2;
                    if (AtWord("WITH") && AtWord(p + 1, "GRANT")) p += 3;
                    SkipSemis();
                    return new NoopStmt();
                }
            // USE, DBCC, CHECKPOINT and WAITFOR are parsed and discarded here, whereas SQL Server
            // switches the database, runs the check, writes a checkpoint or waits.
            case "USE": case "DBCC": case "CHECKPOINT": case "WAITFOR":
                { p++; ScanExpr(); return new NoopStmt(); }
            case "GOTO": case "OPEN": case "CLOSE": case "FETCH": case "DEALLOCATE":
                throw new SqlError(102, $"The SQL stand-in does not support {tk.Upper}.");
        }
        // label "name:" is not supported; anything else is a syntax error
        throw Syntax();
    }

    static List<Token> Prepend(Token first, List<Token> rest) { var l = new List<Token> { first }; l.AddRange(rest); return l; }

    string TranName()
    {
        if (p < t.Count && (t[p].Kind == TK.Var || (t[p].IsName && !IsStarter(p)))) return t[p++].Text;
        SkipSemis();
        return null;
    }

    BlockStmt BlockUntil(string endWord)
    {
        var b = new BlockStmt();
        while (true)
        {
            SkipSemis();
            if (p >= t.Count) throw new SqlError(102, "Incorrect syntax near the end of the batch: END expected.");
            if (AtWord(endWord)) break;
            b.Body.Add(Statement());
        }
        return b;
    }

    Stmt Declare()
    {
        p++;
        var d = new DeclareStmt();
        while (true)
        {
            if (Cur == null || Cur.Kind != TK.Var)
            {
                // DECLARE name CURSOR ... is not supported
                throw new SqlError(102, $"Incorrect syntax near '{Cur?.Text}' in DECLARE.");
            }
            var v = new DeclVar { Name = Cur.Text }; p++;
            if (AtWord("AS")) p++;
            if (AtWord("TABLE"))
            {
                p++;
                int close = MatchParen(t, p);
                v.TableDef = t.GetRange(p, close - p + 1);
                p = close + 1;
            }
            else
            {
                v.Type = SqlType.Parse(t, ref p);
                if (Cur != null && Cur.IsOp("="))
                {
                    p++;
                    int start = p, depth = 0, caseDepth = 0;
                    while (p < t.Count)
                    {
                        var tk = t[p];
                        if (tk.IsOp("(")) depth++;
                        else if (tk.IsOp(")")) { if (depth == 0) break; depth--; }
                        else if (depth == 0)
                        {
                            if (tk.Is("CASE")) caseDepth++;
                            else if (tk.Is("END") && caseDepth > 0) caseDepth--;
                            else if (caseDepth == 0 && (tk.IsOp(",") || IsStarter(p))) break;
                        }
                        p++;
                    }
                    v.Init = t.GetRange(start, p - start);
                }
            }
            d.Vars.Add(v);
            if (Cur != null && Cur.IsOp(",")) { p++; continue; }
            break;
        }
        SkipSemis();
        return d;
    }

    Stmt Set()
    {
        p++;
        if (Cur != null && Cur.Kind == TK.Var && p + 1 < t.Count && t[p + 1].Kind == TK.Op && t[p + 1].Text is "=" or "+=" or "-=" or "*=" or "/=" or "|=" or "&=")
        {
            var s = new SetVarStmt { Var = Cur.Text, Op = t[p + 1].Text };
            p += 2;
            s.Expr = ScanExpr();
            return s;
        }
        return new SetOptionStmt { Tokens = ScanExpr() };
    }

    Stmt Dml(string kind)
    {
        int start = p;
        string main = kind;
        if (kind == "WITH")
        {
            // WITH name [(cols)] AS (...) [, ...] then the main statement
            p++;
            while (true)
            {
                p++; // name
                if (Cur != null && Cur.IsOp("(")) p = MatchParen(t, p) + 1;
                Expect("AS");
                p = MatchParen(t, p) + 1;
                if (Cur != null && Cur.IsOp(",")) { p++; continue; }
                break;
            }
            main = Cur?.Upper ?? "SELECT";
        }
        bool usedSet = false, usedSelect = false;
        int mainStart = p;
        if (!t[p].IsOp("(")) p++; // main keyword
        ScanUntilStarter(i =>
        {
            var w = t[i];
            if (w.Is("SELECT") && i > 0 && (t[i - 1].Is("UNION") || t[i - 1].Is("ALL") || t[i - 1].Is("EXCEPT") || t[i - 1].Is("INTERSECT"))) return true;
            if (main == "UPDATE" && w.Is("SET") && !usedSet) { usedSet = true; return true; }
            if (main == "INSERT" && !usedSelect && (w.Is("SELECT") || w.Is("EXEC") || w.Is("EXECUTE") || w.Is("WITH"))
                && !t.Skip(mainStart).Take(i - mainStart).Any(x => x.Is("VALUES"))) { usedSelect = true; return true; }
            if (main == "MERGE" && (w.Is("UPDATE") || w.Is("INSERT") || w.Is("DELETE") || w.Is("SET"))) return true;
            return false;
        });
        // ScanUntilStarter consumed a trailing ';' — take the range without it
        int end = p;
        if (end > start && t[end - 1].IsOp(";")) end--;
        return new SqlStmt { Tokens = t.GetRange(start, end - start), Kind = main };
    }

    Stmt Exec()
    {
        p++;
        var e = new ExecStmt();
        if (Cur != null && Cur.IsOp("("))
        {
            int close = MatchParen(t, p);
            e.Dynamic = t.GetRange(p + 1, close - p - 1);
            p = close + 1;
            if (AtWord("AS")) { p++; p++; } // AS USER/LOGIN = ...: ignored
            SkipSemis();
            return e;
        }
        if (Cur != null && Cur.Kind == TK.Var && p + 1 < t.Count && t[p + 1].IsOp("=")) { e.ReturnVar = Cur.Text; p += 2; }
        int ns = p;
        if (Cur != null && Cur.Kind == TK.Var) p++;
        else while (p < t.Count && (t[p].IsName || t[p].IsOp(".")) && !(p > ns && t[p - 1].IsName && t[p].IsName)) p++;
        e.Proc = t.GetRange(ns, p - ns);
        var args = ScanExpr();
        foreach (var a in SplitTopLevel(args))
        {
            if (a.Count == 0) continue;
            var arg = new ExecArg();
            int i = 0;
            if (a.Count > 1 && a[0].Kind == TK.Var && a[1].IsOp("=")) { arg.Name = a[0].Text; i = 2; }
            int j = a.Count;
            if (j > i && (a[j - 1].Is("OUTPUT") || a[j - 1].Is("OUT"))) { arg.Output = true; j--; }
            arg.Value = a.GetRange(i, j - i);
            if (arg.Value.Count == 1 && arg.Value[0].Is("DEFAULT")) arg.Default = true;
            e.Args.Add(arg);
        }
        return e;
    }

    public static int MatchParen(List<Token> t, int open)
    {
        int depth = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) depth++;
            else if (t[i].IsOp(")")) { depth--; if (depth == 0) return i; }
        }
        throw new SqlError(102, "Incorrect syntax: missing ')'.");
    }

    public static List<List<Token>> SplitTopLevel(List<Token> toks, string sep = ",")
    {
        var res = new List<List<Token>>();
        var cur = new List<Token>();
        int depth = 0, caseDepth = 0;
        foreach (var tk in toks)
        {
            if (tk.IsOp("(")) depth++;
            else if (tk.IsOp(")")) depth--;
            else if (depth == 0 && tk.Is("CASE")) caseDepth++;
            else if (depth == 0 && tk.Is("END") && caseDepth > 0) caseDepth--;
            if (depth == 0 && caseDepth == 0 && tk.IsOp(sep)) { res.Add(cur); cur = new List<Token>(); continue; }
            cur.Add(tk);
        }
        if (cur.Count > 0 || res.Count > 0) res.Add(cur);
        return res;
    }
}
