// Stands in for SQL Server's query compiler: rewrites one T-SQL DML statement or expression into
// SQLite SQL. Passes, in order: names (schema.object -> "schema__object", temp tables, table
// variables, @@globals), inline table-valued functions, table hints, statement forms (SELECT @v =,
// alias = expr, SELECT INTO, UPDATE/DELETE ... FROM, TOP in UPDATE/DELETE), functions (CAST,
// CONVERT, DATEADD, CONTAINS, ISNULL, ...), TOP/OFFSET-FETCH -> LIMIT, '+' -> tsql_add(), emission.
using System.Text;

namespace SqlServerStandIn.Sql;

public sealed class ColHint { public string Name; public SqlType Type; }

public sealed class Rewritten
{
    public string Sql;
    public List<ColHint> Hints;          // per result column, null when the select list has '*'
    public List<string> AssignVars;      // SELECT @a = ..., @b = ...
    public string InsertTarget;          // stored name of an INSERT's table
    public string Kind;
}

public interface IRewriteHost
{
    Catalog Cat { get; }
    string ModuleSchema { get; }
    int SessionId { get; }
    string TableVariable(string name);               // stored name of a table variable, or null
    SqlType VariableType(string name);               // declared type of a scalar variable, or null
    string MaterializeTableFunction(Routine r, List<List<Token>> args);  // multi-statement TVF -> table name
    SqlType ColumnType(string table, string column);
}

public static class Rewriter
{
    static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","FROM","WHERE","AND","OR","NOT","IS","IN","LIKE","BETWEEN","AS","ON","JOIN","INNER","LEFT","RIGHT","FULL","OUTER","CROSS",
        "APPLY","THEN","WHEN","ELSE","END","CASE","ORDER","BY","GROUP","HAVING","UNION","ALL","EXCEPT","INTERSECT","DISTINCT","TOP","INTO",
        "VALUES","SET","UPDATE","DELETE","INSERT","WITH","ASC","DESC","EXISTS","ESCAPE","OVER","PARTITION","OPTION","FOR","USING","OUTPUT",
        "OFFSET","FETCH","ROWS","ROW","ONLY","NEXT","LIMIT","COLLATE","DEFAULT","EXEC","EXECUTE","WHILE","IF","BEGIN","RETURN","DECLARE",
        "PIVOT","UNPIVOT","TABLESAMPLE","ANY","SOME","NULL",
    };
    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase)
    {
        "NOLOCK","READUNCOMMITTED","UPDLOCK","ROWLOCK","HOLDLOCK","NOWAIT","READPAST","XLOCK","PAGLOCK","TABLOCK","TABLOCKX",
        "READCOMMITTED","REPEATABLEREAD","SERIALIZABLE","INDEX","FORCESEEK","FORCESCAN","NOEXPAND","SNAPSHOT","READCOMMITTEDLOCK","KEEPIDENTITY","KEEPDEFAULTS",
    };
    static readonly Dictionary<string, string> Renames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ISNULL"] = "ifnull", ["SUBSTRING"] = "tsql_substring", ["LEN"] = "tsql_len", ["DATALENGTH"] = "tsql_datalength",
        ["CHARINDEX"] = "tsql_charindex", ["PATINDEX"] = "tsql_patindex", ["GETDATE"] = "tsql_getdate", ["GETUTCDATE"] = "tsql_getutcdate",
        ["SYSDATETIME"] = "tsql_getdate", ["SYSUTCDATETIME"] = "tsql_getutcdate", ["SYSDATETIMEOFFSET"] = "tsql_getdate", ["NEWID"] = "tsql_newid", ["NEWSEQUENTIALID"] = "tsql_newid",
        ["OBJECT_ID"] = "tsql_object_id", ["OBJECTPROPERTY"] = "tsql_objectproperty", ["FULLTEXTSERVICEPROPERTY"] = "tsql_ftsproperty",
        ["LEFT"] = "tsql_left", ["RIGHT"] = "tsql_right", ["REPLICATE"] = "tsql_replicate", ["SPACE"] = "tsql_space", ["STR"] = "tsql_str",
        ["STUFF"] = "tsql_stuff", ["REVERSE"] = "tsql_reverse", ["YEAR"] = "tsql_year", ["MONTH"] = "tsql_month", ["DAY"] = "tsql_day",
        ["ISNUMERIC"] = "tsql_isnumeric", ["ISDATE"] = "tsql_isdate", ["FORMAT"] = "tsql_format", ["SCOPE_IDENTITY"] = "tsql_scope_identity",
        ["IDENT_CURRENT"] = "tsql_ident_current", ["ERROR_MESSAGE"] = "tsql_error_message", ["ERROR_NUMBER"] = "tsql_error_number",
        ["ERROR_SEVERITY"] = "tsql_error_severity", ["ERROR_STATE"] = "tsql_error_state", ["ERROR_LINE"] = "tsql_error_line", ["ERROR_PROCEDURE"] = "tsql_error_procedure",
        ["SUSER_SNAME"] = "tsql_user", ["SUSER_NAME"] = "tsql_user", ["USER_NAME"] = "tsql_user", ["ORIGINAL_LOGIN"] = "tsql_user",
        ["DB_NAME"] = "tsql_db_name", ["HOST_NAME"] = "tsql_host_name", ["APP_NAME"] = "tsql_app_name", ["CEILING"] = "tsql_ceiling",
        ["FLOOR"] = "tsql_floor", ["POWER"] = "tsql_power", ["SQRT"] = "tsql_sqrt", ["COL_LENGTH"] = "tsql_col_length", ["QUOTENAME"] = "tsql_quotename",
        ["EOMONTH"] = "tsql_eomonth", ["DATEFROMPARTS"] = "tsql_datefromparts", ["CONCAT"] = "tsql_concat", ["ASCII"] = "unicode", ["NCHAR"] = "char",
        ["REPLACE"] = "tsql_replace", ["COUNT_BIG"] = "count", ["STRING_AGG"] = "group_concat", ["ROUND"] = "tsql_round", ["DB_ID"] = "tsql_db_id",
        ["SCHEMA_NAME"] = "tsql_schema_name", ["OBJECT_NAME"] = "tsql_object_name", ["SCHEMA_ID"] = "tsql_schema_id", ["SIGN"] = "tsql_sign", ["ABS"] = "abs",
        ["LOG"] = "tsql_log", ["EXP"] = "tsql_exp", ["PI"] = "tsql_pi", ["RAND"] = "tsql_rand", ["CHECKSUM"] = "tsql_checksum", ["BINARY_CHECKSUM"] = "tsql_checksum",
        ["LTRIM"] = "ltrim", ["RTRIM"] = "rtrim", ["TRIM"] = "trim", ["UPPER"] = "upper", ["LOWER"] = "lower",
    };
    static readonly HashSet<string> NoParenFunctions = new(StringComparer.OrdinalIgnoreCase) { "CURRENT_TIMESTAMP", "SYSTEM_USER", "CURRENT_USER", "SESSION_USER", "USER" };

    static Token Id(string s) => new(TK.Ident, s);
    static Token Q(string s) => new(TK.QIdent, s);
    static Token Op(string s) => new(TK.Op, s);
    static Token Str(string s) => new(TK.Str, s);
    static Token Raw(string s) => new(TK.Op, s);   // emitted verbatim

    // ------------------------------------------------------------------------------------------

    /// <summary>Rewrites a whole statement.</summary>
    public static Rewritten Statement(List<Token> input, IRewriteHost h, string kind)
    {
        var t = Names(input, h);
        t = TableFunctions(t, h);
        t = StripHints(t);
        var rw = new Rewritten { Kind = kind };
        t = StatementForms(t, h, rw);
        t = Functions(t, h);
        t = Tops(t);
        t = Plus(t);
        rw.Sql = Emit(t);
        return rw;
    }

    /// <summary>Rewrites an expression as "SELECT expr" (or a condition as SELECT CASE WHEN ...).</summary>
    public static Rewritten Expression(List<Token> expr, IRewriteHost h, bool condition)
    {
        var toks = new List<Token> { Id("SELECT") };
        if (condition) { toks.Add(Id("CASE")); toks.Add(Id("WHEN")); toks.Add(Op("(")); }
        toks.AddRange(expr);
        if (condition) { toks.Add(Op(")")); toks.Add(Id("THEN")); toks.Add(Num("1")); toks.Add(Id("ELSE")); toks.Add(Num("0")); toks.Add(Id("END")); }
        return Statement(toks, h, "SELECT");
    }

    static Token Num(string s) => new(TK.Num, s);

    // ------------------------------------------------------------------------------------------ names

    public static List<Token> Names(List<Token> t, IRewriteHost h)
    {
        var cat = h.Cat;
        var r = new List<Token>(t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            var tk = t[i];
            if (tk.Kind == TK.Temp) { r.Add(Q(TempName(tk.Text, h.SessionId))); continue; }
            if (tk.Kind == TK.Var)
            {
                if (tk.Text.StartsWith("@@"))
                {
                    r.Add(Id("tsql_global")); r.Add(Op("(")); r.Add(Str(tk.Text.Substring(2).ToUpperInvariant())); r.Add(Op(")"));
                    continue;
                }
                var tv = h.TableVariable(tk.Text);
                r.Add(tv != null ? Q(tv) : tk);
                continue;
            }
            if (tk.Kind == TK.Ident && NoParenFunctions.Contains(tk.Text) && !(i + 1 < t.Count && t[i + 1].IsOp("(")) && !(i > 0 && t[i - 1].IsOp(".")))
            {
                if (tk.Is("USER") && i > 0 && (t[i - 1].Is("EXECUTE") || t[i - 1].Is("AS"))) { r.Add(tk); continue; }
                r.Add(Id(tk.Is("CURRENT_TIMESTAMP") ? "tsql_getdate" : "tsql_user")); r.Add(Op("(")); r.Add(Op(")"));
                continue;
            }
            if (!tk.IsName) { r.Add(tk); continue; }
            // collect a dotted chain
            var parts = new List<Token> { tk };
            int j = i + 1;
            while (j + 1 < t.Count && t[j].IsOp("."))
            {
                if (t[j + 1].IsName || t[j + 1].IsOp("*")) { parts.Add(t[j + 1]); j += 2; }
                else if (t[j + 1].IsOp(".") && j + 2 < t.Count && t[j + 2].IsName) { parts.Add(Id("dbo")); j += 1; }
                else break;
            }
            if (parts.Count >= 3 && (cat.Databases.Contains(parts[0].Text) || parts[0].Text.Equals(Engine.DatabaseName, StringComparison.OrdinalIgnoreCase))
                && cat.Schemas.Contains(parts[1].Text))
                parts.RemoveAt(0);
            if (parts.Count >= 2 && cat.Schemas.Contains(parts[0].Text) && !parts[1].IsOp("*") && !(i > 0 && t[i - 1].IsOp(".")))
            {
                string stored = Catalog.Mangle(parts[0].Text, parts[1].Text);
                if (parts.Count >= 3)
                {
                    // schema.table.column: the table is known in the query by its own name (see below)
                    r.Add(Q(parts[1].Text));
                    for (int k = 2; k < parts.Count; k++) { r.Add(Op(".")); r.Add(parts[k]); }
                }
                else
                {
                    r.Add(Q(stored));
                    // a schema-qualified table without alias in FROM/JOIN gets its own name as alias,
                    // so that table.column references keep working
                    if (!stored.Equals(parts[1].Text, StringComparison.OrdinalIgnoreCase) && !(j < t.Count && t[j].IsOp("(")) && InFromClause(t, i) && !HasAlias(t, j))
                    { r.Add(Id("AS")); r.Add(Q(parts[1].Text)); }
                }
            }
            else if (parts.Count == 1 && IsTablePosition(t, i) && !cat.Objects.ContainsKey(tk.Text) && !DefinedAsAliasLater(t, i))
            {
                r.Add(ResolveUnqualified(tk, h));
            }
            else
            {
                for (int k = 0; k < parts.Count; k++) { if (k > 0) r.Add(Op(".")); r.Add(parts[k]); }
            }
            i = j - 1;
        }
        return r;
    }

    static readonly HashSet<string> ClauseWords = new(StringComparer.OrdinalIgnoreCase)
    { "FROM", "JOIN", "SELECT", "WHERE", "ON", "SET", "GROUP", "ORDER", "HAVING", "VALUES", "INTO", "UPDATE", "DELETE", "APPLY", "UNION", "BY", "WHEN", "THEN", "AND", "OR" };

    /// <summary>True if token i is a table reference of a FROM clause (after FROM, JOIN or a comma of the list).</summary>
    static bool InFromClause(List<Token> t, int i)
    {
        int depth = 0;
        for (int k = i - 1; k >= 0; k--)
        {
            if (t[k].IsOp(")")) { depth++; continue; }
            if (t[k].IsOp("(")) { if (depth == 0) return false; depth--; continue; }
            if (depth > 0) continue;
            if (k == i - 1 && !(t[k].Is("FROM") || t[k].Is("JOIN") || t[k].IsOp(","))) return false;
            if (t[k].Kind == TK.Ident && ClauseWords.Contains(t[k].Text))
                return (t[k].Is("FROM") && !(k > 0 && t[k - 1].Is("DELETE"))) || t[k].Is("JOIN");
        }
        return false;
    }

    /// <summary>UPDATE x SET ... FROM table x: x names an alias defined further on.</summary>
    static bool DefinedAsAliasLater(List<Token> t, int i)
    {
        for (int k = i + 2; k < t.Count; k++)
            if (t[k].IsName && t[k].Text.Equals(t[i].Text, StringComparison.OrdinalIgnoreCase) && (t[k - 1].Is("AS") || (t[k - 1].IsName && !Reserved.Contains(t[k - 1].Text))) && !(k + 1 < t.Count && t[k + 1].IsOp(".")))
                return true;
        return false;
    }

    static bool HasAlias(List<Token> t, int j)
        => j < t.Count && (t[j].Is("AS") || (t[j].IsName && !Reserved.Contains(t[j].Text) && !t[j].Is("WITH")));

    public static string TempName(string name, int sid) => name.StartsWith("##") ? name : name + "@s" + sid;

    static bool IsTablePosition(List<Token> t, int i)
    {
        if (i == 0) return false;
        var p = t[i - 1];
        if (p.Is("FROM") || p.Is("JOIN") || p.Is("INTO") || p.Is("UPDATE") || p.Is("TABLE") || p.Is("APPLY")) return !(i + 1 < t.Count && t[i + 1].IsOp("(") && !p.Is("INTO") && !p.Is("TABLE"));
        if (p.Is("DELETE") || p.Is("INSERT")) return true;
        return false;
    }

    static Token ResolveUnqualified(Token tk, IRewriteHost h)
    {
        var cat = h.Cat;
        if (h.ModuleSchema != null && cat.Objects.ContainsKey(Catalog.Mangle(h.ModuleSchema, tk.Text))) return Q(Catalog.Mangle(h.ModuleSchema, tk.Text));
        var matches = cat.Objects.Values.Where(o => o.Name.Equals(tk.Text, StringComparison.OrdinalIgnoreCase) && (o.Type == "U" || o.Type == "V")).ToList();
        if (matches.Count == 1) return Q(matches[0].SqlName);
        return tk;
    }

    // ------------------------------------------------------------------------------------------ table-valued functions

    public static List<Token> TableFunctions(List<Token> t, IRewriteHost h, int depth = 0)
    {
        // Inline table-valued functions may nest at most 16 levels before error 217 here, while
        // SQL Server allows nesting up to 32 levels.
        if (depth > 16) throw new SqlError(217, "Maximum function nesting level exceeded.");
        var r = new List<Token>(t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            var tk = t[i];
            // CROSS/OUTER APPLY x alias  ->  [LEFT] JOIN x alias ON 1=1
            if ((tk.Is("CROSS") || tk.Is("OUTER")) && i + 1 < t.Count && t[i + 1].Is("APPLY"))
            {
                r.Add(Id(tk.Is("OUTER") ? "LEFT" : "")); r.Add(Id("JOIN"));
                i++;
                int start = i + 1, end = start;
                if (end < t.Count && t[end].IsOp("(")) end = Parser.MatchParen(t, end) + 1;
                else { end++; if (end < t.Count && t[end].IsOp("(")) end = Parser.MatchParen(t, end) + 1; }
                if (end < t.Count && t[end].Is("AS")) end++;
                if (end < t.Count && t[end].IsName && !Reserved.Contains(t[end].Text)) end++;
                var inner = TableFunctions(t.GetRange(start, end - start), h, depth);
                r.AddRange(inner); r.Add(Id("ON")); r.Add(Num("1")); r.Add(Op("=")); r.Add(Num("1"));
                i = end - 1;
                continue;
            }
            if (tk.IsName && i + 1 < t.Count && t[i + 1].IsOp("(") && !(i > 0 && t[i - 1].IsOp("."))
                && h.Cat.Routines.TryGetValue(tk.Text, out var fn) && (fn.Kind == "IF" || fn.Kind == "TF"))
            {
                int close = Parser.MatchParen(t, i + 1);
                var args = Parser.SplitTopLevel(t.GetRange(i + 2, close - i - 2)).Select(a => TableFunctions(a, h, depth)).ToList();
                if (args.Count == 1 && args[0].Count == 0) args.Clear();
                if (fn.Kind == "IF")
                {
                    var body = Names(fn.InlineBody.Select(x => x.Clone()).ToList(), new SchemaHost(h, fn.Schema));
                    body = TableFunctions(body, h, depth + 1);
                    r.Add(Op("("));
                    foreach (var b in body)
                    {
                        int pi = b.Kind == TK.Var ? fn.Params.FindIndex(p => p.Name.Equals(b.Text, StringComparison.OrdinalIgnoreCase)) : -1;
                        if (pi < 0) { r.Add(b); continue; }
                        List<Token> arg = pi < args.Count ? args[pi] : null;
                        if (arg == null || (arg.Count == 1 && arg[0].Is("DEFAULT"))) arg = fn.Params[pi].Default ?? new List<Token> { Id("NULL") };
                        r.Add(Op("(")); r.AddRange(arg); r.Add(Op(")"));
                    }
                    r.Add(Op(")"));
                }
                else
                {
                    r.Add(Q(h.MaterializeTableFunction(fn, args)));
                }
                int after = close + 1;
                bool hasAlias = after < t.Count && (t[after].Is("AS") || (t[after].IsName && !Reserved.Contains(t[after].Text) && !t[after].Is("WITH")));
                if (!hasAlias) r.Add(Q(fn.Name));
                i = close;
                continue;
            }
            r.Add(tk);
        }
        return r;
    }

    sealed class SchemaHost : IRewriteHost
    {
        readonly IRewriteHost inner; readonly string schema;
        public SchemaHost(IRewriteHost inner, string schema) { this.inner = inner; this.schema = schema; }
        public Catalog Cat => inner.Cat;
        public string ModuleSchema => schema;
        public int SessionId => inner.SessionId;
        public string TableVariable(string name) => null;
        public SqlType VariableType(string name) => null;
        public string MaterializeTableFunction(Routine r, List<List<Token>> args) => inner.MaterializeTableFunction(r, args);
        public SqlType ColumnType(string table, string column) => inner.ColumnType(table, column);
    }

    // ------------------------------------------------------------------------------------------ hints

    static List<Token> StripHints(List<Token> t)
    {
        var r = new List<Token>(t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            var tk = t[i];
            // Table hints, in WITH (...) or in the older bare (NOLOCK) form after a table name,
            // are dropped, so none of their locking or index choices take effect, unlike SQL
            // Server.
            if (tk.Is("WITH") && i + 2 < t.Count && t[i + 1].IsOp("(") && t[i + 2].Kind == TK.Ident && Hints.Contains(t[i + 2].Text))
            { i = Parser.MatchParen(t, i + 1); continue; }
            if (tk.IsOp("(") && i + 2 < t.Count && t[i + 1].Kind == TK.Ident && Hints.Contains(t[i + 1].Text) && i > 0 && t[i - 1].IsName
                && (t[i + 2].IsOp(")") || t[i + 2].IsOp(",")))
            { i = Parser.MatchParen(t, i); continue; }
            // OPTION (...) query hints are removed whole and have no effect, unlike SQL Server,
            // which applies them to the plan.
            if (tk.Is("OPTION") && i + 1 < t.Count && t[i + 1].IsOp("(")) { i = Parser.MatchParen(t, i + 1); continue; }
            // COLLATE and the collation name after it are dropped, so the comparison runs without
            // the named collation, whereas SQL Server applies it.
            if (tk.Is("COLLATE") && i + 1 < t.Count) { i++; continue; }
            r.Add(tk);
        }
        return r;
    }

    // ------------------------------------------------------------------------------------------ statement forms

    static int FindTop(List<Token> t, int from, Func<Token, bool> pred, int to = -1)
    {
        int depth = 0;
        if (to < 0) to = t.Count;
        for (int i = from; i < to; i++)
        {
            if (t[i].IsOp("(")) depth++;
            else if (t[i].IsOp(")")) depth--;
            else if (depth == 0 && pred(t[i])) return i;
        }
        return -1;
    }

    static readonly string[] ClauseEnds = { "FROM", "INTO", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "OPTION", "FOR" };

    static List<Token> StatementForms(List<Token> t, IRewriteHost h, Rewritten rw)
    {
        if (t.Count == 0) return t;
        var first = t[0];
        if (first.Is("INSERT"))
        {
            int k = 1;
            // INSERT TOP raises error 102 here, while SQL Server accepts it.
            if (k < t.Count && t[k].Is("TOP")) throw new SqlError(102, "INSERT TOP is not supported by the SQL stand-in.");
            if (k < t.Count && !t[k].Is("INTO")) t.Insert(k, Id("INTO"));
            if (k + 1 < t.Count && (t[k + 1].Kind == TK.QIdent || t[k + 1].Kind == TK.Ident)) rw.InsertTarget = t[k + 1].Text;
            // OUTPUT INSERTED.x -> RETURNING x
            int o = FindTop(t, 0, x => x.Is("OUTPUT"));
            if (o > 0)
            {
                int e = FindTop(t, o + 1, x => x.Is("VALUES") || x.Is("SELECT") || x.Is("DEFAULT"));
                var cols = t.GetRange(o + 1, e - o - 1);
                var ret = new List<Token> { Id("RETURNING") };
                for (int c = 0; c < cols.Count; c++)
                {
                    if ((cols[c].Is("INSERTED")) && c + 1 < cols.Count && cols[c + 1].IsOp(".")) { c++; continue; }
                    ret.Add(cols[c]);
                }
                t.RemoveRange(o, e - o);
                t.AddRange(ret);
            }
            return t;
        }
        if (first.Is("DELETE")) return DeleteForm(t);
        if (first.Is("UPDATE")) return UpdateForm(t);
        // SELECT (possibly after WITH ...)
        int s = first.Is("WITH") ? FindTop(t, 1, x => x.Is("SELECT")) : (first.Is("SELECT") ? 0 : -1);
        if (s < 0) return t;
        int listStart = s + 1;
        if (listStart < t.Count && (t[listStart].Is("DISTINCT") || t[listStart].Is("ALL"))) listStart++;
        if (listStart < t.Count && t[listStart].Is("TOP"))
        {
            listStart++;
            if (t[listStart].IsOp("(")) listStart = Parser.MatchParen(t, listStart) + 1; else listStart++;
            if (listStart < t.Count && t[listStart].Is("PERCENT")) listStart++;
            if (listStart + 1 < t.Count && t[listStart].Is("WITH") && t[listStart + 1].Is("TIES")) listStart += 2;
        }
        int listEnd = FindTop(t, listStart, x => x.Kind == TK.Ident && ClauseEnds.Contains(x.Upper));
        if (listEnd < 0) listEnd = t.Count;
        var items = Parser.SplitTopLevel(t.GetRange(listStart, listEnd - listStart));
        var aliases = AliasMap(t, listEnd);
        var newList = new List<Token>();
        var hints = new List<ColHint>();
        bool star = false;
        var assigns = new List<string>();
        foreach (var item0 in items)
        {
            var item = item0;
            if (item.Count >= 2 && item[0].Kind == TK.Var && item[1].Kind == TK.Op && item[1].Text is "=" or "+=" or "-=")
            {
                assigns.Add(item[0].Text);
                if (item[1].Text != "=") { var e2 = new List<Token> { item[0], Op(item[1].Text.Substring(0, 1)), Op("(") }; e2.AddRange(item.Skip(2)); e2.Add(Op(")")); item = e2; }
                else item = item.GetRange(2, item.Count - 2);
            }
            else if (item.Count >= 3 && (item[0].IsName || item[0].Kind == TK.Str) && item[1].IsOp("=") && !Reserved.Contains(item[0].Text))
            {
                var e2 = item.GetRange(2, item.Count - 2);
                e2.Add(Id("AS")); e2.Add(Q(item[0].Text));
                item = e2;
            }
            if (newList.Count > 0) newList.Add(Op(","));
            newList.AddRange(item);
            if (item.Count > 0 && item[^1].IsOp("*")) star = true;
            hints.Add(new ColHint { Type = Hint(item, h, aliases), Name = assigns.Count > 0 ? null : ItemName(item) });
        }
        if (assigns.Count > 0)
        {
            if (assigns.Count != items.Count) throw new SqlError(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
            rw.AssignVars = assigns;
        }
        rw.Hints = star ? null : hints;
        // SELECT * from one view: the view's columns, typed as its definition gives them.
        if (star && items.Count == 1 && items[0].Count == 1 && aliases.Values.Distinct(StringComparer.OrdinalIgnoreCase).Count() == 1
            && h.Cat.ViewHints.TryGetValue(aliases.Values.First(), out var viewHints))
            rw.Hints = viewHints;
        t.RemoveRange(listStart, listEnd - listStart);
        t.InsertRange(listStart, newList);
        // SELECT ... INTO t FROM ...  ->  CREATE TABLE t AS SELECT ...
        int into = FindTop(t, listStart, x => x.Is("INTO"));
        if (into > 0 && into + 1 < t.Count)
        {
            var target = t[into + 1];
            t.RemoveRange(into, 2);
            var pre = new List<Token> { Id("CREATE"), Id(target.Text.Contains("@s") ? "TEMP" : ""), Id("TABLE"), Q(target.Text), Id("AS") };
            t.InsertRange(0, pre);
            rw.Kind = "SELECTINTO";
            rw.InsertTarget = target.Text;
        }
        return t;
    }

    /// <summary>alias -> stored table name, from the FROM clause at top level.</summary>
    static Dictionary<string, string> AliasMap(List<Token> t, int from)
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        int depth = 0;
        for (int i = from; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) { depth++; continue; }
            if (t[i].IsOp(")")) { depth--; continue; }
            if (depth != 0) continue;
            if ((t[i].Is("FROM") || t[i].Is("JOIN") || t[i].IsOp(",")) && i + 1 < t.Count && t[i + 1].IsName)
            {
                string table = t[i + 1].Text;
                int a = i + 2;
                if (a < t.Count && t[a].Is("AS")) a++;
                string alias = a < t.Count && t[a].IsName && !Reserved.Contains(t[a].Text) ? t[a].Text : table;
                map[alias] = table;
                if (!map.ContainsKey(table)) map[table] = table;
            }
        }
        return map;
    }

    /// <summary>The column name T-SQL gives a select item: its alias, the column's name, or "".</summary>
    static string ItemName(List<Token> e)
    {
        if (e.Count >= 3 && e[^2].Is("AS")) return e[^1].Text;
        if (e.Count == 1 && e[0].IsName) return e[0].Text;
        if (e.Count >= 3 && e[^2].IsOp(".") && e[^1].IsName && e.Take(e.Count - 1).All(x => x.IsName || x.IsOp("."))) return e[^1].Text;
        if (e.Count >= 2 && (e[^1].IsName || e[^1].Kind == TK.Str) && !Reserved.Contains(e[^1].Text) && !e[^2].IsOp(".") && !(e[^2].Kind == TK.Op && e[^2].Text != ")")) return e[^1].Text;
        return "";
    }

    static SqlType Hint(List<Token> item, IRewriteHost h, Dictionary<string, string> aliases)
    {
        var e = item;
        // drop a trailing alias
        if (e.Count >= 3 && e[^2].Is("AS")) e = e.GetRange(0, e.Count - 2);
        else if (e.Count >= 2 && (e[^1].IsName || e[^1].Kind == TK.Str) && !Reserved.Contains(e[^1].Text) && !e[^2].IsOp(".") && !(e[^2].Kind == TK.Op && e[^2].Text != ")"))
            e = e.GetRange(0, e.Count - 1);
        return ExprType(e, h, aliases);
    }

    static SqlType ExprType(List<Token> e, IRewriteHost h, Dictionary<string, string> aliases)
    {
        if (e.Count == 0) return null;
        while (e.Count >= 2 && e[0].IsOp("(") && Parser.MatchParen(e, 0) == e.Count - 1) e = e.GetRange(1, e.Count - 2);
        if (e.Count == 1)
        {
            var x = e[0];
            if (x.Kind == TK.Var) return h.VariableType(x.Text);
            if (x.Kind == TK.Str) return new SqlType { Name = "varchar", Length = Math.Max(1, x.Text.Length) };
            // A numeric literal that contains e or E is typed as numeric here, unlike SQL Server,
            // which types such a literal as float.
            if (x.Kind == TK.Num) return x.Text.Contains('.') || x.Text.Contains('e') || x.Text.Contains('E') ? SqlType.Numeric((byte)Math.Min(38, x.Text.Length), (byte)(x.Text.Length - x.Text.IndexOf('.') - 1)) : (long.TryParse(x.Text, out var lv) && lv <= int.MaxValue ? SqlType.Int : SqlType.Numeric(38, 0));
            if (x.IsName) return ColumnRefType(null, x.Text, h, aliases);
            return null;
        }
        if (e.Count == 3 && e[0].IsName && e[1].IsOp(".") && e[2].IsName) return ColumnRefType(e[0].Text, e[2].Text, h, aliases);
        if (e.Count == 2 && e[0].IsOp("-") && e[1].Kind == TK.Num) return ExprType(e.GetRange(1, 1), h, aliases);
        if (e[0].Is("CASE"))
        {
            int th = FindTop(e, 1, x => x.Is("THEN"));
            if (th > 0)
            {
                int end = FindTop(e, th + 1, x => x.Is("WHEN") || x.Is("ELSE") || x.Is("END"));
                if (end > th) { var ty = ExprType(e.GetRange(th + 1, end - th - 1), h, aliases); if (ty != null) return ty; }
            }
            return null;
        }
        if (e[0].IsName && e.Count >= 3 && e[1].IsOp("(") && Parser.MatchParen(e, 1) is int close)
        {
            string fn = e[0].Text.ToUpperInvariant();
            var inner = e.GetRange(2, close - 2);
            bool whole = close == e.Count - 1;
            if (fn == "ROW_NUMBER" || fn == "RANK" || fn == "DENSE_RANK" || fn == "NTILE" || fn == "COUNT_BIG") return SqlType.BigInt;
            if (!whole) return null;
            switch (fn)
            {
                case "CAST": case "TRY_CAST":
                    {
                        int a = FindTop(inner, 0, x => x.Is("AS"));
                        if (a > 0) { int p = a + 1; var ty = SqlType.Parse(inner, ref p); return ty.WithCastDefaults(inner.Count > a + 2); }
                        return null;
                    }
                case "CONVERT": case "TRY_CONVERT":
                    { int p = 0; var ty = SqlType.Parse(inner, ref p); return ty.WithCastDefaults(p > 1); }
                case "COUNT": case "LEN": case "DATALENGTH": case "CHARINDEX": case "PATINDEX": case "DATEDIFF": case "DATEPART":
                case "YEAR": case "MONTH": case "DAY": case "OBJECT_ID": case "ISNUMERIC": case "ISDATE": case "CHECKSUM":
                    return SqlType.Int;
                case "GETDATE": case "GETUTCDATE": case "SYSDATETIME": case "DATEADD": case "EOMONTH": case "DATEFROMPARTS":
                    return SqlType.DateTime;
                case "NEWID": return SqlType.Guid;
                case "SCOPE_IDENTITY": case "IDENT_CURRENT": return SqlType.Numeric(38, 0);
                case "DATENAME": case "SUBSTRING": case "LEFT": case "RIGHT": case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "REPLACE":
                case "STUFF": case "REPLICATE": case "FORMAT": case "CONCAT": case "QUOTENAME": case "ERROR_MESSAGE": case "DB_NAME":
                    return SqlType.NVarChar;
                case "ISNULL": case "COALESCE": case "MAX": case "MIN": case "SUM": case "ABS": case "ROUND":
                    {
                        var a0 = Parser.SplitTopLevel(inner);
                        if (a0.Count == 0) return null;
                        var ty = ExprType(a0[0], h, aliases);
                        if (ty == null && a0.Count > 1 && fn != "ROUND") ty = ExprType(a0[1], h, aliases);
                        if (fn == "SUM" && ty != null && ty.IsDecimal) return SqlType.Numeric(38, ty.Scale);
                        if (fn == "SUM" && ty != null && (ty.Name is "smallint" or "tinyint" or "bit")) return SqlType.Int;
                        return ty;
                    }
                case "AVG":
                    {
                        var ty = ExprType(inner, h, aliases);
                        if (ty != null && ty.IsDecimal) return SqlType.Numeric(38, Math.Max((byte)6, ty.Scale));
                        return ty;
                    }
            }
            if (h.Cat.Routines.TryGetValue(e[0].Text, out var r) && r.Kind == "FN") return r.Returns;
        }
        return null;
    }

    static SqlType ColumnRefType(string alias, string col, IRewriteHost h, Dictionary<string, string> aliases)
    {
        if (alias != null) return aliases.TryGetValue(alias, out var tbl) ? h.ColumnType(tbl, col) : null;
        foreach (var tbl in aliases.Values.Distinct())
        {
            var ty = h.ColumnType(tbl, col);
            if (ty != null) return ty;
        }
        return null;
    }

    static List<Token> DeleteForm(List<Token> t)
    {
        // DELETE [TOP (n)] [FROM] target [FROM ...] [WHERE ...]
        int i = 1;
        List<Token> top = null;
        if (i < t.Count && t[i].Is("TOP")) { int c = t[i + 1].IsOp("(") ? Parser.MatchParen(t, i + 1) : i + 1; top = t.GetRange(i + 1, c - i); i = c + 1; }
        if (i < t.Count && t[i].Is("FROM")) i++;
        var target = t[i];
        int afterTarget = i + 1;
        int from2 = FindTop(t, afterTarget, x => x.Is("FROM"));
        int where = FindTop(t, afterTarget, x => x.Is("WHERE"));
        if (from2 < 0 && top == null)
        {
            var r = new List<Token> { Id("DELETE"), Id("FROM") };
            r.AddRange(t.Skip(i));
            return r;
        }
        var res = new List<Token>();
        if (from2 < 0)
        {
            // DELETE TOP (n) FROM t [alias] WHERE ...
            res.AddRange(new[] { Id("DELETE"), Id("FROM"), target, Id("WHERE"), Id("rowid"), Id("IN"), Op("("), Id("SELECT"), Id("rowid"), Id("FROM") });
            res.AddRange(t.Skip(i));
            res.Add(Id("LIMIT")); res.AddRange(top); res.Add(Op(")"));
            return res;
        }
        // DELETE alias FROM table alias JOIN ... WHERE ...  ->  rowid IN (SELECT alias.rowid FROM ...)
        var fromPart = t.Skip(from2 + 1).ToList();
        string aliasName = target.Text;
        string table = target.Text;
        var am = AliasMap(t, from2);
        if (am.TryGetValue(aliasName, out var tb)) table = tb;
        res.AddRange(new[] { Id("DELETE"), Id("FROM"), Q(table), Id("WHERE"), Id("rowid"), Id("IN"), Op("("), Id("SELECT"), Q(aliasName), Op("."), Id("rowid"), Id("FROM") });
        res.AddRange(fromPart);
        if (top != null) { res.Add(Id("LIMIT")); res.AddRange(top); }
        res.Add(Op(")"));
        return res;
    }

    static List<Token> UpdateForm(List<Token> t)
    {
        int i = 1;
        List<Token> top = null;
        if (i < t.Count && t[i].Is("TOP")) { int c = t[i + 1].IsOp("(") ? Parser.MatchParen(t, i + 1) : i + 1; top = t.GetRange(i + 1, c - i); i = c + 1; }
        var target = t[i];
        int set = FindTop(t, i + 1, x => x.Is("SET"));
        if (set < 0) return t;
        int from = FindTop(t, set + 1, x => x.Is("FROM"));
        int where = FindTop(t, set + 1, x => x.Is("WHERE"));
        // SET a.col = ... -> SET col = ...
        int setEnd = from > 0 ? from : where > 0 ? where : t.Count;
        var setList = new List<Token>();
        foreach (var item in Parser.SplitTopLevel(t.GetRange(set + 1, setEnd - set - 1)))
        {
            var it = item;
            if (it.Count > 3 && it[0].IsName && it[1].IsOp(".") && it[2].IsName && it[3].IsOp("=")) it = it.Skip(2).ToList();
            // SET @variable = inside UPDATE raises error 102 here, while SQL Server accepts it and
            // assigns the variable as rows are updated.
            if (it.Count > 2 && it[0].Kind == TK.Var && it[1].IsOp("="))
                throw new SqlError(102, "UPDATE ... SET @variable = is not supported by the SQL stand-in.");
            if (it.Count > 1 && it[1].Kind == TK.Op && it[1].Text is "+=" or "-=" or "*=" or "/=")
            {
                var n = new List<Token> { it[0], Op("="), it[0], Op(it[1].Text.Substring(0, 1)), Op("(") };
                n.AddRange(it.Skip(2)); n.Add(Op(")")); it = n;
            }
            if (setList.Count > 0) setList.Add(Op(","));
            setList.AddRange(it);
        }
        var res = new List<Token>();
        if (from < 0)
        {
            res.Add(Id("UPDATE")); res.Add(target); res.Add(Id("SET")); res.AddRange(setList);
            var wherePart = where > 0 ? t.Skip(where).ToList() : new List<Token>();
            if (top != null)
            {
                res.AddRange(new[] { Id("WHERE"), Id("rowid"), Id("IN"), Op("("), Id("SELECT"), Id("rowid"), Id("FROM"), target });
                res.AddRange(wherePart); res.Add(Id("LIMIT")); res.AddRange(top); res.Add(Op(")"));
            }
            else res.AddRange(wherePart);
            return res;
        }
        // UPDATE alias SET ... FROM table alias JOIN ... WHERE ...
        var am = AliasMap(t, from);
        string aliasName = target.Text, table = am.TryGetValue(aliasName, out var tb) ? tb : aliasName;
        res.Add(Id("UPDATE")); res.Add(Q(table)); res.Add(Id("AS")); res.Add(Q(aliasName + "__upd"));
        res.Add(Id("SET")); res.AddRange(setList);
        res.Add(Id("FROM"));
        res.AddRange(t.GetRange(from + 1, (where > 0 ? where : t.Count) - from - 1));
        res.Add(Id("WHERE")); res.Add(Q(aliasName + "__upd")); res.Add(Op(".")); res.Add(Id("rowid")); res.Add(Op("=")); res.Add(Q(aliasName)); res.Add(Op(".")); res.Add(Id("rowid"));
        if (where > 0) { res.Add(Id("AND")); res.Add(Op("(")); res.AddRange(t.Skip(where + 1)); res.Add(Op(")")); }
        // UPDATE TOP together with a FROM clause raises error 102 here, while SQL Server runs it.
        if (top != null) throw new SqlError(102, "UPDATE TOP ... FROM is not supported by the SQL stand-in.");
        return res;
    }

    // ------------------------------------------------------------------------------------------ functions

    static List<Token> Functions(List<Token> t, IRewriteHost h)
    {
        var r = new List<Token>(t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            var tk = t[i];
            bool call = tk.Kind == TK.Ident && i + 1 < t.Count && t[i + 1].IsOp("(") && !(i > 0 && t[i - 1].IsOp("."));
            if (!call) { r.Add(tk); continue; }
            int close = Parser.MatchParen(t, i + 1);
            var inner = t.GetRange(i + 2, close - i - 2);
            string fn = tk.Upper;
            switch (fn)
            {
                case "CAST": case "TRY_CAST":
                    {
                        int a = FindTop(inner, 0, x => x.Is("AS"));
                        if (a < 0) throw new SqlError(102, "Incorrect syntax near 'CAST'.");
                        int p = a + 1; var ty = SqlType.Parse(inner, ref p).WithCastDefaults(inner.Count > a + 2);
                        r.Add(Id(fn == "CAST" ? "tsql_cast" : "tsql_trycast")); r.Add(Op("("));
                        r.AddRange(Functions(inner.GetRange(0, a), h)); r.Add(Op(",")); r.Add(Str(ty.ToString())); r.Add(Op(")"));
                        break;
                    }
                case "CONVERT": case "TRY_CONVERT":
                    {
                        int p = 0; var ty = SqlType.Parse(inner, ref p).WithCastDefaults(p > 1);
                        var args = Parser.SplitTopLevel(inner.GetRange(p + 1, inner.Count - p - 1));
                        r.Add(Id(fn == "CONVERT" ? "tsql_cast" : "tsql_trycast")); r.Add(Op("("));
                        r.AddRange(Functions(args[0], h)); r.Add(Op(",")); r.Add(Str(ty.ToString()));
                        if (args.Count > 1) { r.Add(Op(",")); r.AddRange(Functions(args[1], h)); }
                        r.Add(Op(")"));
                        break;
                    }
                case "DATEADD": case "DATEDIFF": case "DATEDIFF_BIG": case "DATEPART": case "DATENAME":
                    {
                        var args = Parser.SplitTopLevel(inner);
                        r.Add(Id("tsql_" + (fn == "DATEDIFF_BIG" ? "datediff" : fn.ToLowerInvariant()))); r.Add(Op("("));
                        r.Add(Str(args[0][0].Text));
                        for (int k = 1; k < args.Count; k++) { r.Add(Op(",")); r.AddRange(Functions(args[k], h)); }
                        r.Add(Op(")"));
                        break;
                    }
                case "CONTAINS": case "FREETEXT":
                    {
                        var args = Parser.SplitTopLevel(inner);
                        var cols = args[0].Count > 0 && args[0][0].IsOp("(") ? Parser.SplitTopLevel(args[0].GetRange(1, args[0].Count - 2)) : new List<List<Token>> { args[0] };
                        var search = Functions(args[1], h);
                        r.Add(Op("("));
                        for (int k = 0; k < cols.Count; k++)
                        {
                            if (k > 0) r.Add(Id("OR"));
                            r.Add(Id("tsql_contains")); r.Add(Op("(")); r.AddRange(cols[k]); r.Add(Op(",")); r.AddRange(search); r.Add(Op(")"));
                        }
                        r.Add(Op(")"));
                        break;
                    }
                default:
                    {
                        r.Add(Renames.TryGetValue(fn, out var nn) ? Id(nn) : tk);
                        r.Add(Op("("));
                        r.AddRange(Functions(inner, h));
                        r.Add(Op(")"));
                        break;
                    }
            }
            i = close;
        }
        return r;
    }

    // ------------------------------------------------------------------------------------------ TOP / OFFSET FETCH

    static List<Token> Tops(List<Token> t)
    {
        // recurse into groups first
        var r = new List<Token>(t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].IsOp("("))
            {
                int c = Parser.MatchParen(t, i);
                r.Add(t[i]); r.AddRange(Tops(t.GetRange(i + 1, c - i - 1))); r.Add(t[c]);
                i = c; continue;
            }
            r.Add(t[i]);
        }
        t = r;
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) { i = Parser.MatchParen(t, i); continue; }
            if (t[i].Is("OFFSET") && i + 2 < t.Count)
            {
                // OFFSET x ROWS [FETCH NEXT y ROWS ONLY]
                int rows = FindTop(t, i + 1, x => x.Is("ROWS") || x.Is("ROW"));
                if (rows < 0) continue;
                var off = t.GetRange(i + 1, rows - i - 1);
                List<Token> lim = new() { Num("-1") };
                int end = rows + 1;
                if (end < t.Count && t[end].Is("FETCH"))
                {
                    int rows2 = FindTop(t, end + 2, x => x.Is("ROWS") || x.Is("ROW"));
                    lim = t.GetRange(end + 2, rows2 - end - 2);
                    end = rows2 + 2; // ROWS ONLY
                }
                var rep = new List<Token> { Id("LIMIT"), Op("(") }; rep.AddRange(lim); rep.Add(Op(")")); rep.Add(Id("OFFSET")); rep.Add(Op("(")); rep.AddRange(off); rep.Add(Op(")"));
                t.RemoveRange(i, end - i); t.InsertRange(i, rep);
                i += rep.Count - 1;
                continue;
            }
            if (!t[i].Is("SELECT")) continue;
            int k = i + 1;
            if (k < t.Count && (t[k].Is("DISTINCT") || t[k].Is("ALL"))) k++;
            if (k >= t.Count || !t[k].Is("TOP")) continue;
            int topStart = k; k++;
            List<Token> n;
            if (t[k].IsOp("(")) { int c = Parser.MatchParen(t, k); n = t.GetRange(k, c - k + 1); k = c + 1; }
            else { n = new List<Token> { t[k] }; k++; }
            bool percent = false;
            if (k < t.Count && t[k].Is("PERCENT")) { percent = true; k++; }
            // WITH TIES is dropped, so only n rows come back, unlike SQL Server, which also
            // returns further rows that tie with the last one on the ORDER BY.
            if (k + 1 < t.Count && t[k].Is("WITH") && t[k + 1].Is("TIES")) k += 2;
            t.RemoveRange(topStart, k - topStart);
            int uend = FindTop(t, topStart, x => x.Is("UNION") || x.Is("EXCEPT") || x.Is("INTERSECT"));
            // With PERCENT the TOP clause is removed and no LIMIT is added, so every row is
            // returned, unlike SQL Server, which returns only that percentage of the rows.
            if (percent) continue;
            var limit = new List<Token> { Id("LIMIT") }; limit.AddRange(n);
            if (uend < 0) t.AddRange(limit);
            else
            {
                // wrap this part: SELECT * FROM (SELECT ... LIMIT n) UNION ...
                t.InsertRange(uend, limit);
                t.Insert(uend + limit.Count, Op(")"));
                t.InsertRange(i, new[] { Id("SELECT"), Op("*"), Id("FROM"), Op("(") });
                i += 4;
            }
        }
        return t;
    }

    // ------------------------------------------------------------------------------------------ '+'

    static bool PrimaryStart(Token x) =>
        x.Kind is TK.Num or TK.Str or TK.Bin or TK.Var or TK.QIdent || x.IsOp("(") || x.IsOp("-") || x.IsOp("+") || x.IsOp("~")
        || (x.Kind == TK.Ident && (!Reserved.Contains(x.Text) || x.Is("CASE") || x.Is("NULL") || x.Is("LEFT") || x.Is("RIGHT")));

    /// <summary>Parses a primary at i (returns index after it) or -1.</summary>
    static int Primary(List<Token> t, int i)
    {
        if (i >= t.Count) return -1;
        var x = t[i];
        if (x.IsOp("-") || x.IsOp("+") || x.IsOp("~")) return Primary(t, i + 1);
        if (x.IsOp("(")) return Parser.MatchParen(t, i) + 1;
        if (x.Is("CASE"))
        {
            int depth = 0;
            for (int j = i; j < t.Count; j++)
            {
                if (t[j].IsOp("(")) { j = Parser.MatchParen(t, j); continue; }
                if (t[j].Is("CASE")) depth++;
                else if (t[j].Is("END")) { depth--; if (depth == 0) return j + 1; }
            }
            return -1;
        }
        if (x.Kind is TK.Num or TK.Str or TK.Bin or TK.Var) return i + 1;
        if (x.IsName && (!Reserved.Contains(x.Text) || x.Is("NULL") || x.Is("LEFT") || x.Is("RIGHT")))
        {
            int j = i + 1;
            while (j + 1 < t.Count && t[j].IsOp(".") && (t[j + 1].IsName || t[j + 1].IsOp("*"))) j += 2;
            if (j < t.Count && t[j].IsOp("(")) { j = Parser.MatchParen(t, j) + 1; if (j < t.Count && t[j].Is("OVER") && j + 1 < t.Count && t[j + 1].IsOp("(")) j = Parser.MatchParen(t, j + 1) + 1; }
            return j;
        }
        return -1;
    }

    static bool ArithOp(Token x) => x.Kind == TK.Op && x.Text is "+" or "-" or "*" or "/" or "%";

    static List<Token> Plus(List<Token> t)
    {
        var r = new List<Token>(t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].IsOp("("))
            {
                int c = Parser.MatchParen(t, i);
                r.Add(t[i]); r.AddRange(Plus(t.GetRange(i + 1, c - i - 1))); r.Add(t[c]);
                i = c;
                continue;
            }
            if (t[i].Is("CASE"))
            {
                int end = Primary(t, i);
                if (end > i + 1)
                {
                    // CASE ... END is one operand outside; its branches are processed inside
                    r.Add(t[i]); r.AddRange(Plus(t.GetRange(i + 1, end - i - 2))); r.Add(t[end - 1]);
                    i = end - 1;
                    continue;
                }
            }
            r.Add(t[i]);
        }
        t = r;
        var o = new List<Token>(t.Count);
        int k = 0;
        while (k < t.Count)
        {
            bool prevOperand = o.Count > 0 && (o[^1].Kind is TK.Num or TK.Str or TK.Var or TK.QIdent or TK.Bin || o[^1].IsOp(")") || (o[^1].Kind == TK.Ident && !Reserved.Contains(o[^1].Text)) || o[^1].Is("END"));
            if (!prevOperand && PrimaryStart(t[k]))
            {
                // parse chain P (op P)*
                var operands = new List<(int s, int e)>();
                var ops = new List<string>();
                int p = k;
                int e = Primary(t, p);
                if (e > p)
                {
                    operands.Add((p, e));
                    while (e < t.Count && ArithOp(t[e]))
                    {
                        int e2 = Primary(t, e + 1);
                        if (e2 <= e + 1) break;
                        ops.Add(t[e].Text); operands.Add((e + 1, e2)); e = e2;
                    }
                    if (ops.Contains("+"))
                    {
                        o.AddRange(BuildChain(t, operands, ops));
                        k = e;
                        continue;
                    }
                    o.AddRange(t.GetRange(k, e - k));
                    k = e;
                    continue;
                }
            }
            o.Add(t[k]); k++;
        }
        return o;
    }

    static List<Token> BuildChain(List<Token> t, List<(int s, int e)> operands, List<string> ops)
    {
        // precedence: * / % bind first, then + - left to right
        var terms = new List<List<Token>>();
        var addOps = new List<string>();
        var cur = new List<Token>(t.GetRange(operands[0].s, operands[0].e - operands[0].s));
        for (int i = 0; i < ops.Count; i++)
        {
            var next = t.GetRange(operands[i + 1].s, operands[i + 1].e - operands[i + 1].s);
            if (ops[i] is "*" or "/" or "%") { cur.Add(Op(ops[i])); cur.AddRange(next); }
            else { terms.Add(cur); addOps.Add(ops[i]); cur = new List<Token>(next); }
        }
        terms.Add(cur);
        var acc = terms[0];
        for (int i = 0; i < addOps.Count; i++)
        {
            var rhs = terms[i + 1];
            if (addOps[i] == "-" || (IsNumLit(acc) && IsNumLit(rhs))) { acc = new List<Token>(acc) { Op(addOps[i]) }; acc.AddRange(rhs); continue; }
            var n = new List<Token> { Id("tsql_add"), Op("(") };
            n.AddRange(acc); n.Add(Op(",")); n.AddRange(rhs); n.Add(Op(")"));
            acc = n;
        }
        return acc;
    }

    static bool IsNumLit(List<Token> x) => x.Count == 1 && x[0].Kind == TK.Num || x.Count == 2 && x[0].IsOp("-") && x[1].Kind == TK.Num;

    // ------------------------------------------------------------------------------------------ emit

    public static string Emit(List<Token> t)
    {
        var sb = new StringBuilder();
        Token prev = null;
        foreach (var x in t)
        {
            if (prev != null && !(x.IsOp(".") || prev.IsOp(".") || x.IsOp(",") || x.IsOp(")") || prev.IsOp("(") || (x.IsOp("(") && prev.IsName && !Reserved.Contains(prev.Text))))
                sb.Append(' ');
            switch (x.Kind)
            {
                case TK.Str: sb.Append('\'').Append(x.Text.Replace("'", "''")).Append('\''); break;
                case TK.QIdent: sb.Append('"').Append(x.Text.Replace("\"", "\"\"")).Append('"'); break;
                case TK.Bin: sb.Append("X'").Append(x.Text.Length % 2 == 1 ? "0" + x.Text : x.Text).Append('\''); break;
                case TK.Temp: sb.Append('"').Append(x.Text).Append('"'); break;
                case TK.Op:
                    sb.Append(x.Text switch { "!<" => ">=", "!>" => "<=", _ => x.Text });
                    break;
                default: sb.Append(x.Text); break;
            }
            prev = x;
        }
        return sb.ToString();
    }
}
