// Stands in for SQL Server's DDL and module execution: CREATE/ALTER/DROP of schemas, tables,
// views, indexes, procedures and functions; EXEC of procedures and dynamic SQL; user functions.
namespace SqlServerStandIn.Sql;

public sealed partial class Engine
{
    static Token Id(string s) => new(TK.Ident, s);

    void RunDdl(Frame f, List<Token> t0)
    {
        Cat.Changed();
        var t = t0;
        bool create = t[0].Is("CREATE"), alter = t[0].Is("ALTER"), drop = t[0].Is("DROP");
        int i = 1;
        if (create && t[i].Is("OR") && t[i + 1].Is("ALTER")) { i += 2; alter = true; }
        string what = t[i].Upper;
        if (create || alter)
        {
            switch (what)
            {
                // ALTER SCHEMA also lands here, so ALTER SCHEMA x TRANSFER y only adds schema x in
                // this stub, while SQL Server moves object y into schema x.
                case "SCHEMA": Cat.AddSchema(this, t[i + 1].Text); return;
                case "TABLE" when create:
                    {
                        var names = Rewriter.Names(t.GetRange(i + 1, t.Count - i - 1), f);
                        string stored = names[0].Text;
                        bool temp = names[0].Kind == TK.QIdent && t[i + 1].Kind == TK.Temp;
                        int open = names.FindIndex(x => x.IsOp("("));
                        CreateTable(f, stored, names.GetRange(open, Parser.MatchParen(names, open) - open + 1), temp);
                        if (temp) { f.S.TempTables.Add(stored); if (f.Depth > 0) f.OwnedTables.Add(stored); }  // a module's #tables go at its end
                        return;
                    }
                case "TABLE": AlterTable(f, t, i + 1); return;
                case "VIEW": CreateView(f, t, i + 1, alter); return;
                case "PROCEDURE": case "PROC": CreateRoutine(f, t, i + 1, "P", alter); return;
                case "FUNCTION": CreateRoutine(f, t, i + 1, "FN", alter); return;
                case "TRIGGER":
                    // CREATE or ALTER TRIGGER only prints a warning and creates nothing in this
                    // stub, unlike SQL Server, which stores the trigger and fires it on the
                    // table's DML.
                    Console.Error.WriteLine("warning: triggers are not supported by the SQL stand-in; ignored.");
                    return;
                case "FULLTEXT":
                    if (t[i + 1].Is("CATALOG"))
                        ExecRaw("INSERT INTO sys__fulltext_catalogs (fulltext_catalog_id, name, is_default) VALUES (@i, @n, @d)",
                            new() { ["@i"] = (long)Catalog.ObjectId("ftc:" + t[i + 2].Text), ["@n"] = t[i + 2].Text, ["@d"] = t.Any(x => x.Is("DEFAULT")) ? 1L : 0L });
                    else
                    {
                        var names = Rewriter.Names(t.GetRange(i + 3, t.Count - i - 3), f);
                        // The catalog id is always 1 here, whichever catalog the statement names,
                        // and no full-text index is built, while SQL Server records the named
                        // catalog and populates the index.
                        ExecRaw("INSERT INTO sys__fulltext_indexes (object_id, unique_index_id, fulltext_catalog_id, is_enabled, change_tracking_state) VALUES (@o, 1, 1, 1, 'A')",
                            new() { ["@o"] = Catalog.ObjectId(names[0].Text) });
                    }
                    return;
                case "UNIQUE": case "CLUSTERED": case "NONCLUSTERED": case "INDEX":
                    CreateIndex(f, t, i); return;
                case "TYPE": case "SYNONYM": case "USER": case "ROLE": case "LOGIN": case "STATISTICS": case "SEQUENCE": case "DATABASE": case "ASSEMBLY":
                    // These CREATE forms only print a warning and create nothing in this stub,
                    // while SQL Server creates the type, synonym, user, role, login, statistics,
                    // sequence, database or assembly.
                    Console.Error.WriteLine($"warning: CREATE {what} is ignored by the SQL stand-in.");
                    return;
            }
        }
        if (drop)
        {
            bool ifExists = t[i + 1].Is("IF") && t[i + 2].Is("EXISTS");
            int n = ifExists ? i + 3 : i + 1;
            if (what == "INDEX") { DropIndex(f, t, n, ifExists); return; }
            // Dropping these kinds does nothing here, even when the object does not exist and IF
            // EXISTS is absent, whereas SQL Server drops the object or raises an error for a
            // missing one.
            if (what is "TRIGGER" or "TYPE" or "SYNONYM" or "USER" or "ROLE" or "STATISTICS" or "FULLTEXT") return;
            var names = Rewriter.Names(t.GetRange(n, t.Count - n), f);
            foreach (var part in Parser.SplitTopLevel(names))
            {
                if (part.Count == 0) continue;
                string stored = part[0].Text;
                // The schema is removed even if objects still live in it, unlike SQL Server, which
                // refuses to drop a schema that contains objects.
                if (what == "SCHEMA") { Cat.Schemas.Remove(stored); continue; }
                if (!Cat.Objects.ContainsKey(stored) && !(what == "TABLE" && part[0].Kind == TK.QIdent && stored.Contains("@s")))
                {
                    if (ifExists) continue;
                    throw new SqlError(3701, $"Cannot drop the {what.ToLower()} '{stored.Replace("__", ".")}', because it does not exist or you do not have permission.");
                }
                if (what is "TABLE" or "VIEW") ExecRaw($"DROP {what} IF EXISTS \"{stored}\"");
                Cat.Unregister(this, stored);
                f.S.TempTables.Remove(stored);
            }
            return;
        }
        throw new SqlError(102, $"Unsupported statement: {string.Join(" ", t.Take(4).Select(x => x.Text))}...");
    }

    // ---------------------------------------------------------------------------------------- tables

    public void CreateTable(Frame f, string stored, List<Token> defsGroup, bool temp)
    {
        var defs = Parser.SplitTopLevel(defsGroup.GetRange(1, defsGroup.Count - 2));
        var meta = new TableMeta { SqlName = stored };
        (meta.Schema, meta.Name) = Catalog.Unmangle(stored);
        var cols = new List<(ColumnMeta c, string sql, bool pk)>();
        List<string> tablePk = null; string pkName = null;
        var uniques = new List<(string name, List<string> cols)>();
        var defaults = new List<(string name, string col, string def)>();
        foreach (var d in defs)
        {
            if (d.Count == 0) continue;
            int p = 0;
            string cname = null;
            if (d[0].Is("CONSTRAINT")) { cname = d[1].Text; p = 2; }
            if (d[p].Is("PRIMARY") || d[p].Is("UNIQUE") || d[p].Is("FOREIGN") || d[p].Is("CHECK") || d[p].Is("INDEX"))
            {
                if (d[p].Is("PRIMARY") || d[p].Is("UNIQUE"))
                {
                    int open = d.FindIndex(p, x => x.IsOp("("));
                    var cl = ColumnList(d, open);
                    if (d[p].Is("PRIMARY")) { tablePk = cl; pkName = cname; } else uniques.Add((cname, cl));
                }
                // Table-level FOREIGN KEY, CHECK and INDEX definitions are dropped without effect
                // in this stub, while SQL Server creates and enforces them.
                continue;
            }
            // column definition
            var col = new ColumnMeta { Name = d[0].Text };
            p = 1;
            var sql = new List<string>();
            bool pk = false, notNull = false;
            string def = null;
            if (p < d.Count && d[p].Is("AS"))
            {
                // computed column
                var expr = d.GetRange(p + 1, d.Count - p - 1).TakeWhile(x => !x.Is("PERSISTED")).ToList();
                var rw = Rewriter.Expression(expr, f, false);
                // A computed column is always typed NVarChar and PERSISTED is ignored, so it is
                // always virtual here, unlike SQL Server, which derives the type from the
                // expression and stores persisted columns.
                col.Type = SqlType.NVarChar;
                cols.Add((col, $"\"{col.Name}\" GENERATED ALWAYS AS ({rw.Sql.Substring(6).Trim()}) VIRTUAL", false));
                continue;
            }
            col.Type = SqlType.Parse(d, ref p);
            while (p < d.Count)
            {
                var x = d[p];
                if (x.Is("IDENTITY"))
                {
                    col.Identity = true; p++;
                    // Only the seed of IDENTITY(seed, increment) is used later; the increment is
                    // skipped, so values always step by 1, unlike SQL Server, which honours the
                    // increment.
                    if (p < d.Count && d[p].IsOp("(")) p = Parser.MatchParen(d, p) + 1;
                }
                else if (x.Is("NOT") && p + 1 < d.Count && d[p + 1].Is("NULL")) { notNull = true; p += 2; }
                else if (x.Is("NOT") && p + 1 < d.Count && d[p + 1].Is("FOR")) { p += 3; }
                else if (x.Is("NULL")) p++;
                else if (x.Is("CONSTRAINT")) { cname = d[p + 1].Text; p += 2; }
                else if (x.Is("DEFAULT"))
                {
                    p++;
                    int s = p;
                    if (d[p].IsOp("(")) p = Parser.MatchParen(d, p) + 1;
                    else { if (d[p].IsOp("-") || d[p].IsOp("+")) p++; p++; if (p < d.Count && d[p].IsOp("(")) p = Parser.MatchParen(d, p) + 1; }
                    def = Rewriter.Expression(d.GetRange(s, p - s), f, false).Sql.Substring(6).Trim();
                    defaults.Add((cname ?? $"DF__{meta.Name}__{col.Name}", col.Name, def));
                    cname = null;
                }
                else if (x.Is("PRIMARY")) { pk = true; pkName = cname; p += 2; while (p < d.Count && (d[p].Is("CLUSTERED") || d[p].Is("NONCLUSTERED"))) p++; }
                else if (x.Is("UNIQUE")) { uniques.Add((cname, new List<string> { col.Name })); p++; while (p < d.Count && (d[p].Is("CLUSTERED") || d[p].Is("NONCLUSTERED"))) p++; }
                else if (x.Is("REFERENCES") || x.Is("FOREIGN"))
                {
                    p++;
                    while (p < d.Count && !(d[p].Is("NOT") || d[p].Is("NULL") || d[p].Is("DEFAULT") || d[p].Is("CONSTRAINT") || d[p].Is("PRIMARY") || d[p].Is("UNIQUE") || d[p].Is("CHECK")))
                    { if (d[p].IsOp("(")) p = Parser.MatchParen(d, p); p++; }
                }
                else if (x.Is("CHECK")) { p++; p = Parser.MatchParen(d, p) + 1; }
                else if (x.Is("COLLATE")) p += 2;
                else if (x.Is("WITH") && p + 1 < d.Count && d[p + 1].IsOp("(")) p = Parser.MatchParen(d, p + 1) + 1;
                else p++; // ROWGUIDCOL, SPARSE, FILESTREAM, ON, ...
            }
            col.Nullable = !notNull;
            var s2 = $"\"{col.Name}\" {col.Type.SqliteDecl}";
            if (notNull && !col.Identity) s2 += " NOT NULL";
            if (def != null) s2 += $" DEFAULT ({def})";
            if (col.Type.IsString || col.Type.IsGuid) s2 += " COLLATE NOCASE";
            meta.Columns.Add(col);
            cols.Add((col, s2, pk));
        }
        var ident = meta.IdentityColumn;
        var pkCols = tablePk ?? cols.Where(c => c.pk).Select(c => c.c.Name).ToList();
        bool rowidIdentity = ident != null && (pkCols.Count == 0 || (pkCols.Count == 1 && pkCols[0].Equals(ident.Name, StringComparison.OrdinalIgnoreCase)));
        var parts = new List<string>();
        foreach (var (c, s, pk) in cols)
        {
            if (c == ident && rowidIdentity) parts.Add($"\"{c.Name}\" INTEGER PRIMARY KEY AUTOINCREMENT");
            else if (c == ident) parts.Add($"\"{c.Name}\" INTEGER");
            else parts.Add(s);
        }
        if (!rowidIdentity && pkCols.Count > 0) parts.Add("PRIMARY KEY (" + string.Join(", ", pkCols.Select(c => $"\"{c}\"")) + ")");
        foreach (var u in uniques) parts.Add("UNIQUE (" + string.Join(", ", u.cols.Select(c => $"\"{c}\"")) + ")");
        var ddl = $"CREATE {(temp ? "TEMP " : "")}TABLE \"{stored}\" ({string.Join(", ", parts)})";
        ExecRaw(ddl);
        if (ident != null && !rowidIdentity)
            ExecRaw($"CREATE {(temp ? "TEMP " : "")}TRIGGER \"{stored}$identity\" AFTER INSERT ON \"{stored}\" WHEN NEW.\"{ident.Name}\" IS NULL BEGIN UPDATE \"{stored}\" SET \"{ident.Name}\" = (SELECT IFNULL(MAX(\"{ident.Name}\"), 0) + 1 FROM \"{stored}\") WHERE rowid = NEW.rowid; END");
        if (ident != null && rowidIdentity)
        {
            // IDENTITY(seed, inc): start the AUTOINCREMENT sequence at seed
            var seedTok = FindIdentitySeed(defs, ident.Name);
            if (seedTok > 1) ExecRaw($"INSERT INTO {(temp ? "temp." : "")}sqlite_sequence (name, seq) VALUES ('{stored}', {seedTok - 1})");
        }
        DateTriggers(meta, temp);
        Cat.Tables[stored] = meta;
        if (!temp) Cat.Register(this, stored, "U"); else Cat.Objects[stored] = new ObjInfo { Id = Catalog.ObjectId(stored), SqlName = stored, Name = stored, Schema = "dbo", Type = "U" };
        long oid = Catalog.ObjectId(stored);
        if (pkCols.Count > 0) AddIndexRow(oid, pkName ?? $"PK__{meta.Name}", 1, true, false, "");
        int ix = 2;
        foreach (var u in uniques) AddIndexRow(oid, u.name ?? $"UQ__{meta.Name}__{ix}", ix++, false, true, "");
        foreach (var (n, c, dv) in defaults)
            ExecRaw("INSERT INTO sys__default_constraints (object_id, name, parent_object_id, parent_column_id, definition, schema_id) VALUES (@o, @n, @p, @c, @d, 1)",
                new() { ["@o"] = Catalog.ObjectId(stored + "$" + n), ["@n"] = n, ["@p"] = oid, ["@c"] = (long)(meta.Columns.FindIndex(x => x.Name.Equals(c, StringComparison.OrdinalIgnoreCase)) + 1), ["@d"] = "(" + dv + ")" });
    }

    /// <summary>Keeps datetime columns in one text form ('yyyy-MM-dd HH:mm:ss.fff') whatever was
    /// written ('2030-01-01', '1/2/2024 10:00'), so that comparisons and ordering work on the text.</summary>
    void DateTriggers(TableMeta meta, bool temp)
    {
        var cols = meta.Columns.Where(c => c.Type.IsDate).Select(c => $"\"{c.Name}\"").ToList();
        string stored = meta.SqlName;
        ExecRaw($"DROP TRIGGER IF EXISTS \"{stored}$dt_ins\"");
        ExecRaw($"DROP TRIGGER IF EXISTS \"{stored}$dt_upd\"");
        if (cols.Count == 0) return;
        string set = string.Join(", ", cols.Select(c => $"{c} = tsql_cast({c}, 'datetime')"));
        string changed = string.Join(" OR ", cols.Select(c => $"{c} IS NOT tsql_cast({c}, 'datetime')"));
        string tmp = temp ? "TEMP " : "";
        ExecRaw($"CREATE {tmp}TRIGGER \"{stored}$dt_ins\" AFTER INSERT ON \"{stored}\" BEGIN UPDATE \"{stored}\" SET {set} WHERE rowid = NEW.rowid AND ({changed}); END");
        ExecRaw($"CREATE {tmp}TRIGGER \"{stored}$dt_upd\" AFTER UPDATE OF {string.Join(", ", cols)} ON \"{stored}\" BEGIN UPDATE \"{stored}\" SET {set} WHERE rowid = NEW.rowid AND ({changed}); END");
    }

    static long FindIdentitySeed(List<List<Token>> defs, string col)
    {
        foreach (var d in defs)
        {
            if (d.Count == 0 || !d[0].Text.Equals(col, StringComparison.OrdinalIgnoreCase)) continue;
            int i = d.FindIndex(x => x.Is("IDENTITY"));
            if (i >= 0 && i + 2 < d.Count && d[i + 1].IsOp("(") && long.TryParse(d[i + 2].Text, out var seed)) return seed;
        }
        return 1;
    }

    void AddIndexRow(long oid, string name, int id, bool pk, bool unique, string sqlname)
        => ExecRaw("INSERT INTO sys__indexes (object_id, name, index_id, type, type_desc, is_unique, is_primary_key, is_unique_constraint, sqlname) VALUES (@o, @n, @i, @t, @d, @u, @p, @c, @s)",
            new() { ["@o"] = oid, ["@n"] = name, ["@i"] = (long)id, ["@t"] = pk ? 1L : 2L, ["@d"] = pk ? "CLUSTERED" : "NONCLUSTERED", ["@u"] = pk || unique ? 1L : 0L, ["@p"] = pk ? 1L : 0L, ["@c"] = unique && sqlname == "" ? 1L : 0L, ["@s"] = sqlname });

    static List<string> ColumnList(List<Token> d, int open)
    {
        int close = Parser.MatchParen(d, open);
        return Parser.SplitTopLevel(d.GetRange(open + 1, close - open - 1)).Where(c => c.Count > 0).Select(c => c[0].Text).ToList();
    }

    /// <summary>Records the columns of a table that SQLite made (SELECT INTO) in the catalog.</summary>
    void RegisterCreatedTable(string stored)
    {
        var meta = new TableMeta { SqlName = stored };
        (meta.Schema, meta.Name) = Catalog.Unmangle(stored);
        var q = RunSql($"SELECT name, type FROM pragma_table_info('{stored.Replace("'", "''")}')", _ => null);
        foreach (var r in q.Rows) meta.Columns.Add(new ColumnMeta { Name = (string)r[0], Type = ParseDecl((string)r[1]) ?? SqlType.NVarChar });
        Cat.Tables[stored] = meta;
        if (!stored.Contains("@s")) Cat.Register(this, stored, "U");
        else Cat.Objects[stored] = new ObjInfo { Id = Catalog.ObjectId(stored), SqlName = stored, Name = stored, Schema = "dbo", Type = "U" };
    }

    void AlterTable(Frame f, List<Token> t0, int i)
    {
        var t = Rewriter.Names(t0.GetRange(i, t0.Count - i), f);
        string stored = t[0].Text;
        if (!Cat.Tables.TryGetValue(stored, out var meta)) throw new SqlError(4902, $"Cannot find the object \"{stored.Replace("__", ".")}\" because it does not exist or you do not have permissions.");
        int p = 1;
        if (t[p].Is("WITH")) p += 2;                  // WITH CHECK / NOCHECK
        // WITH CHECK / NOCHECK CONSTRAINT does nothing here, whereas SQL Server enables or
        // disables the named constraint.
        if (t[p].Is("CHECK") || t[p].Is("NOCHECK")) return; // (NO)CHECK CONSTRAINT x
        if (t[p].Is("ADD"))
        {
            p++;
            foreach (var d in Parser.SplitTopLevel(t.GetRange(p, t.Count - p)))
            {
                if (d.Count == 0) continue;
                int q = 0; string cname = null;
                if (d[0].Is("CONSTRAINT")) { cname = d[1].Text; q = 2; }
                if (d[q].Is("DEFAULT"))
                {
                    int forIdx = d.FindIndex(x => x.Is("FOR"));
                    var expr = d.GetRange(q + 1, forIdx - q - 1);
                    string dcol = d[forIdx + 1].Text;
                    ExecRaw("INSERT INTO sys__default_constraints (object_id, name, parent_object_id, parent_column_id, definition, schema_id) VALUES (@o, @n, @p, @c, @d, 1)",
                        new() { ["@o"] = Catalog.ObjectId(stored + "$" + cname), ["@n"] = cname ?? $"DF__{meta.Name}__{dcol}", ["@p"] = Catalog.ObjectId(stored), ["@c"] = (long)(meta.Columns.FindIndex(x => x.Name.Equals(dcol, StringComparison.OrdinalIgnoreCase)) + 1), ["@d"] = Rewriter.Emit(expr) });
                    continue;
                }
                if (d[q].Is("PRIMARY") || d[q].Is("UNIQUE"))
                {
                    var cl = ColumnList(d, d.FindIndex(x => x.IsOp("(")));
                    string idx = stored + "$" + (cname ?? "UQ" + cl.Count);
                    ExecRaw($"CREATE UNIQUE INDEX IF NOT EXISTS \"{idx}\" ON \"{stored}\" ({string.Join(", ", cl.Select(c => $"\"{c}\""))})");
                    AddIndexRow(Catalog.ObjectId(stored), cname ?? idx, 10 + cl.Count, d[q].Is("PRIMARY"), true, idx);
                    continue;
                }
                // Foreign key and check constraints added through ALTER TABLE are ignored in this
                // stub, while SQL Server creates and enforces them.
                if (d[q].Is("FOREIGN") || d[q].Is("CHECK")) continue;
                // new column(s)
                var tmpDefs = new List<Token> { new(TK.Op, "(") }; tmpDefs.AddRange(d); tmpDefs.Add(new(TK.Op, ")"));
                var col = new ColumnMeta { Name = d[0].Text };
                int pp = 1; col.Type = SqlType.Parse(d, ref pp);
                string def = null;
                int di = d.FindIndex(x => x.Is("DEFAULT"));
                if (di > 0)
                {
                    int s = di + 1, e = s;
                    if (d[e].IsOp("(")) e = Parser.MatchParen(d, e) + 1; else { if (d[e].IsOp("-")) e++; e++; if (e < d.Count && d[e].IsOp("(")) e = Parser.MatchParen(d, e) + 1; }
                    def = Rewriter.Expression(d.GetRange(s, e - s), f, false).Sql.Substring(6).Trim();
                }
                bool notNull = d.Select((x, k) => x.Is("NOT") && k + 1 < d.Count && d[k + 1].Is("NULL")).Any(b => b);
                var sql = $"ALTER TABLE \"{stored}\" ADD COLUMN \"{col.Name}\" {col.Type.SqliteDecl}";
                if (def != null) sql += $" DEFAULT ({def})";
                // NOT NULL is kept only when a default is given, so a new column without a default
                // stays nullable here, while SQL Server enforces NOT NULL.
                if (notNull && def != null) sql += " NOT NULL";
                if (col.Type.IsString || col.Type.IsGuid) sql += " COLLATE NOCASE";
                try { ExecRaw(sql); }
                catch (SqlError) when (def != null)
                {
                    // SQLite needs a constant default for ADD COLUMN: add it plain and fill existing rows
                    ExecRaw($"ALTER TABLE \"{stored}\" ADD COLUMN \"{col.Name}\" {col.Type.SqliteDecl}" + (col.Type.IsString ? " COLLATE NOCASE" : ""));
                    ExecRaw($"UPDATE \"{stored}\" SET \"{col.Name}\" = ({def})");
                }
                meta.Columns.Add(col);
                if (col.Type.IsDate) DateTriggers(meta, false);
            }
            return;
        }
        if (t[p].Is("DROP"))
        {
            p++;
            if (t[p].Is("CONSTRAINT"))
            {
                p++;
                if (t[p].Is("IF")) p += 2;
                string n = t[p].Text;
                ExecRaw("DELETE FROM sys__default_constraints WHERE name = @n AND parent_object_id = @o", new() { ["@n"] = n, ["@o"] = Catalog.ObjectId(stored) });
                var ix = RunSql("SELECT sqlname FROM sys__indexes WHERE name = @n AND object_id = @o", k => k == "@n" ? n : Catalog.ObjectId(stored));
                foreach (var r in ix.Rows) if (!string.IsNullOrEmpty((string)r[0])) ExecRaw($"DROP INDEX IF EXISTS \"{r[0]}\"");
                ExecRaw("DELETE FROM sys__indexes WHERE name = @n AND object_id = @o", new() { ["@n"] = n, ["@o"] = Catalog.ObjectId(stored) });
                return;
            }
            if (t[p].Is("COLUMN")) p++;
            foreach (var c in Parser.SplitTopLevel(t.GetRange(p, t.Count - p)))
            {
                if (c.Count == 0) continue;
                string col = c[^1].Text;
                // SQLite refuses to drop an indexed column: drop those indexes first
                var idx = RunSql($"SELECT il.name FROM pragma_index_list('{stored.Replace("'", "''")}') il JOIN pragma_index_info(il.name) ii WHERE ii.name = @c COLLATE NOCASE AND il.origin = 'c'", _ => col);
                foreach (var r in idx.Rows) { ExecRaw($"DROP INDEX IF EXISTS \"{r[0]}\""); ExecRaw("DELETE FROM sys__indexes WHERE sqlname = @s", new() { ["@s"] = r[0] }); }
                bool wasDate = meta.Find(col)?.Type.IsDate == true;
                if (wasDate) { meta.Columns.RemoveAll(x => x.Name.Equals(col, StringComparison.OrdinalIgnoreCase)); DateTriggers(meta, false); }
                ExecRaw($"ALTER TABLE \"{stored}\" DROP COLUMN \"{col}\"");
                meta.Columns.RemoveAll(x => x.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
            }
            return;
        }
        if (t[p].Is("ALTER") && t[p + 1].Is("COLUMN"))
        {
            var c = meta.Find(t[p + 2].Text);
            int pp = p + 3;
            // ALTER COLUMN only changes the recorded type; stored data and nullability stay as
            // they were, unlike SQL Server, which converts the data and applies the new
            // definition.
            if (c != null) c.Type = SqlType.Parse(t, ref pp);
            return;
        }
        throw new SqlError(102, "Unsupported ALTER TABLE form in the SQL stand-in.");
    }

    void CreateIndex(Frame f, List<Token> t, int i)
    {
        bool unique = false;
        while (!t[i].Is("INDEX")) { if (t[i].Is("UNIQUE")) unique = true; i++; }
        string name = t[i + 1].Text;
        var rest = Rewriter.Names(t.GetRange(i + 3, t.Count - i - 3), f);   // after ON
        string stored = rest[0].Text;
        var cols = ColumnList(rest, 1);
        int close = Parser.MatchParen(rest, 1);
        string where = "";
        int w = rest.FindIndex(close, x => x.Is("WHERE"));
        if (w > 0)
        {
            int e = rest.FindIndex(w, x => x.Is("WITH") || x.Is("ON"));
            var cond = rest.GetRange(w + 1, (e < 0 ? rest.Count : e) - w - 1);
            where = " WHERE " + Rewriter.Expression(cond, f, false).Sql.Substring(6).Trim();
        }
        string idx = stored + "$" + name;
        ExecRaw($"CREATE {(unique ? "UNIQUE " : "")}INDEX IF NOT EXISTS \"{idx}\" ON \"{stored}\" ({string.Join(", ", cols.Select(c => $"\"{c}\""))}){where}");
        var n = RunSql("SELECT COUNT(*) FROM sys__indexes WHERE object_id = @o", _ => Catalog.ObjectId(stored));
        AddIndexRow(Catalog.ObjectId(stored), name, (int)(long)n.Rows[0][0] + 2, false, unique, idx);
    }

    void DropIndex(Frame f, List<Token> t, int n, bool ifExists)
    {
        // DROP INDEX name ON table | DROP INDEX table.name | [schema].[table].[name]
        var rest = t.GetRange(n, t.Count - n);
        string name, stored;
        int on = rest.FindIndex(x => x.Is("ON"));
        if (on > 0) { name = rest[on - 1].Text; stored = Rewriter.Names(rest.GetRange(on + 1, rest.Count - on - 1), f)[0].Text; }
        else
        {
            var parts = rest.Where(x => x.IsName).Select(x => x.Text).ToList();
            name = parts[^1];
            stored = parts.Count >= 3 ? Catalog.Mangle(parts[^3], parts[^2]) : parts[^2];
        }
        var ix = RunSql("SELECT sqlname FROM sys__indexes WHERE name = @n AND object_id = @o", k => k == "@n" ? name : Catalog.ObjectId(stored));
        if (ix.Rows.Count == 0 && !ifExists) throw new SqlError(3701, $"Cannot drop the index '{stored.Replace("__", ".")}.{name}', because it does not exist or you do not have permission.");
        foreach (var r in ix.Rows) if (!string.IsNullOrEmpty((string)r[0])) ExecRaw($"DROP INDEX IF EXISTS \"{r[0]}\"");
        ExecRaw("DELETE FROM sys__indexes WHERE name = @n AND object_id = @o", new() { ["@n"] = name, ["@o"] = Catalog.ObjectId(stored) });
    }

    // ---------------------------------------------------------------------------------------- views and routines

    void CreateView(Frame f, List<Token> t, int i, bool alter)
    {
        var nameToks = Rewriter.Names(t.GetRange(i, Math.Min(4, t.Count - i)), f);
        string stored = nameToks[0].Text;
        var (schema, _) = Catalog.Unmangle(stored);
        int p = i + 1;
        while (p < t.Count && t[p].IsOp(".") ) p += 2;
        string colList = "";
        if (t[p].IsOp("(")) { int c = Parser.MatchParen(t, p); colList = "(" + string.Join(", ", ColumnList(t, p).Select(x => $"\"{x}\"")) + ")"; p = c + 1; }
        while (!t[p].Is("AS")) p++;
        var body = t.GetRange(p + 1, t.Count - p - 1);
        if (body.Count > 2 && body[^2].Is("CHECK") && body[^1].Is("OPTION")) body = body.GetRange(0, body.Count - 3);
        var host = new Frame(this, f.S, schema, f.Depth + 1);
        var rw = Rewriter.Statement(body, host, body[0].Is("WITH") ? "WITH" : "SELECT");
        // CREATE VIEW silently replaces an existing view in this stub, whereas SQL Server raises
        // an error unless ALTER or CREATE OR ALTER is used.
        if (Cat.Objects.ContainsKey(stored)) { ExecRaw($"DROP VIEW IF EXISTS \"{stored}\""); Cat.Unregister(this, stored); }
        ExecRaw($"CREATE VIEW \"{stored}\"{colList} AS {rw.Sql}");
        Cat.Register(this, stored, "V");
        if (rw.Hints != null && colList == "") Cat.ViewHints[stored] = rw.Hints; else Cat.ViewHints.Remove(stored);
    }

    void CreateRoutine(Frame f, List<Token> t, int i, string kind, bool alter)
    {
        var nameToks = Rewriter.Names(t.GetRange(i, Math.Min(4, t.Count - i)), f);
        string stored = nameToks[0].Text;
        var (schema, name) = Catalog.Unmangle(stored);
        int p = i + 1;
        while (p < t.Count && t[p].IsOp(".")) p += 2;
        if (p < t.Count && t[p].IsOp(";")) p++;
        if (p < t.Count && t[p].Kind == TK.Num) p++;  // proc;1
        var r = new Routine { SqlName = stored, Schema = schema, Name = name, Kind = kind };
        // parameters
        int paramEnd;
        bool parens = p < t.Count && t[p].IsOp("(");
        if (parens) paramEnd = Parser.MatchParen(t, p);
        else { paramEnd = p; while (paramEnd < t.Count && !t[paramEnd].Is("AS") && !t[paramEnd].Is("WITH") && !t[paramEnd].Is("RETURNS")) { if (t[paramEnd].IsOp("(")) paramEnd = Parser.MatchParen(t, paramEnd); paramEnd++; } }
        var plist = t.GetRange(parens ? p + 1 : p, paramEnd - (parens ? p + 1 : p));
        foreach (var pd in Parser.SplitTopLevel(plist))
        {
            if (pd.Count == 0) continue;
            var rp = new RoutineParam { Name = pd[0].Text };
            int q = 1;
            if (pd[q].Is("AS")) q++;
            rp.Type = SqlType.Parse(pd, ref q);
            while (q < pd.Count)
            {
                if (pd[q].IsOp("=")) { int s = ++q; while (q < pd.Count && !(pd[q].Is("OUTPUT") || pd[q].Is("OUT") || pd[q].Is("READONLY"))) q++; rp.Default = pd.GetRange(s, q - s); continue; }
                if (pd[q].Is("OUTPUT") || pd[q].Is("OUT")) rp.Output = true;
                q++;
            }
            r.Params.Add(rp);
        }
        p = parens ? paramEnd + 1 : paramEnd;
        if (kind == "FN")
        {
            if (!t[p].Is("RETURNS")) throw new SqlError(102, "RETURNS expected.");
            p++;
            if (t[p].Is("TABLE"))
            {
                r.Kind = "IF";
                while (!t[p].Is("AS") || !(t[p + 1].Is("RETURN") || t[p + 1].IsOp("("))) { if (t[p].IsOp("(")) p = Parser.MatchParen(t, p); p++; }
                p++;
                if (t[p].Is("RETURN")) p++;
                var body = t.GetRange(p, t.Count - p);
                while (body.Count > 0 && body[^1].IsOp(";")) body.RemoveAt(body.Count - 1);
                if (body[0].IsOp("(") && Parser.MatchParen(body, 0) == body.Count - 1) body = body.GetRange(1, body.Count - 2);
                r.InlineBody = body;
            }
            else if (t[p].Kind == TK.Var)
            {
                r.Kind = "TF";
                r.TableVar = t[p].Text;
                p++; // TABLE
                p++;
                int close = Parser.MatchParen(t, p);
                r.TableDef = t.GetRange(p, close - p + 1);
                p = close + 1;
                while (!t[p].Is("AS") && !t[p].Is("BEGIN")) { if (t[p].IsOp("(")) p = Parser.MatchParen(t, p); p++; }
                if (t[p].Is("AS")) p++;
                r.Body = Parser.ParseTokens(t.GetRange(p, t.Count - p));
            }
            else
            {
                r.Returns = SqlType.Parse(t, ref p);
                while (!t[p].Is("AS") && !t[p].Is("BEGIN")) { if (t[p].IsOp("(")) p = Parser.MatchParen(t, p); p++; }
                if (t[p].Is("AS")) p++;
                r.Body = Parser.ParseTokens(t.GetRange(p, t.Count - p));
                var rr = r;
                Conn.CreateFunction<object>(stored, args => CallScalar(rr, args), false);
            }
        }
        else
        {
            while (!t[p].Is("AS")) { if (t[p].IsOp("(")) p = Parser.MatchParen(t, p); p++; }  // WITH RECOMPILE, EXECUTE AS ...
            p++;
            r.Body = Parser.ParseTokens(t.GetRange(p, t.Count - p));
        }
        Cat.Routines[stored] = r;
        Cat.Register(this, stored, r.Kind);
    }

    object CallScalar(Routine r, object[] args)
    {
        var s = Current ?? system;
        var f = new Frame(this, s, r.Schema, 1) { ProcName = r.Name };
        BindParams(f, r, args.Select((a, k) => ((string)null, a is DBNull ? null : a, false)).ToList(), callerFrame: null);
        var saved = s.RowCount;
        Run(f, r.Body);
        s.RowCount = saved;
        return SqlType.ToStore(r.Returns.Coerce(f.ReturnValue)) ?? DBNull.Value;
    }

    public string MaterializeTvf(Frame caller, Routine r, List<List<Token>> args)
    {
        var f = new Frame(this, caller.S, r.Schema, caller.Depth + 1) { ProcName = r.Name };
        BindParams(f, r, args.Select(a => ((string)null, a.Count == 1 && a[0].Is("DEFAULT") ? (object)DefaultMarker : Eval(caller, a), false)).ToList(), caller);
        string tn = $"{r.Name}@s{caller.S.Id}_{Interlocked.Increment(ref tvfCounter)}";
        CreateTable(f, tn, r.TableDef, temp: true);
        caller.OwnedTables.Add(tn);
        f.Vars[r.TableVar] = new Var { Table = tn, Type = SqlType.Int };
        var saved = caller.S.Out; caller.S.Out = new List<Ev>();
        try { Run(f, r.Body); } finally { caller.S.Out = saved; }
        return tn;
    }

    static readonly object DefaultMarker = new();

    void BindParams(Frame f, Routine r, List<(string name, object value, bool output)> args, Frame callerFrame)
    {
        foreach (var p in r.Params) f.Vars[p.Name] = new Var { Type = p.Type };
        var supplied = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        for (int k = 0; k < args.Count; k++)
        {
            var (name, value, _) = args[k];
            RoutineParam p;
            if (name != null)
            {
                p = r.Params.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (p == null) throw new SqlError(8145, $"{name} is not a parameter for procedure {r.Name}.");
            }
            else
            {
                if (k >= r.Params.Count) throw new SqlError(8144, $"Procedure or function {r.Name} has too many arguments specified.");
                p = r.Params[k];
            }
            if (value == DefaultMarker) continue;
            f.Vars[p.Name].Value = p.Type.Coerce(value);
            supplied.Add(p.Name);
        }
        foreach (var p in r.Params.Where(p => !supplied.Contains(p.Name)))
        {
            if (p.Default != null) f.Vars[p.Name].Value = p.Type.Coerce(Eval(f, p.Default));
            else
                throw new SqlError(201, $"Procedure or function '{r.Name}' expects parameter '{p.Name}', which was not supplied.");
        }
    }

    (int ret, Dictionary<string, object> outs) CallProcedure(Frame caller, Routine r, List<(string name, object value, bool output)> args)
    {
        var f = new Frame(this, caller.S, r.Schema, caller.Depth + 1) { ProcName = r.Name };
        BindParams(f, r, args, caller);
        bool noCount = caller.S.NoCount;
        try { Run(f, r.Body); }
        finally { DropOwned(f); caller.S.NoCount = noCount; }
        var outs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        for (int k = 0; k < args.Count; k++)
        {
            if (!args[k].output) continue;
            var p = args[k].name != null ? r.Params.FirstOrDefault(x => x.Name.Equals(args[k].name, StringComparison.OrdinalIgnoreCase)) : (k < r.Params.Count ? r.Params[k] : null);
            if (p != null) outs[args[k].name ?? p.Name] = f.Vars[p.Name].Value;
        }
        int ret = f.ReturnValue == null ? 0 : (int)Convert.ToInt64(SqlType.Int.Coerce(f.ReturnValue));
        return (ret, outs);
    }

    void RunExec(Frame f, ExecStmt e)
    {
        if (e.Dynamic != null)
        {
            var sql = Convert.ToString(Eval(f, e.Dynamic));
            RunDynamic(f, sql, null, null);
            return;
        }
        string name;
        if (e.Proc.Count == 1 && e.Proc[0].Kind == TK.Var) name = Convert.ToString(f.Get(e.Proc[0].Text));
        else name = string.Join("", e.Proc.Select(x => x.Kind == TK.QIdent ? "[" + x.Text + "]" : x.Text));
        // argument values (constants, variables, DEFAULT)
        var args = new List<(string name, object value, bool output)>();
        foreach (var a in e.Args)
        {
            object v;
            if (a.Default) v = DefaultMarker;
            else if (a.Value.Count == 1 && a.Value[0].Kind == TK.Ident && !a.Value[0].Is("NULL")) v = a.Value[0].Text;  // unquoted string
            else v = Eval(f, a.Value);
            args.Add((a.Name, v, a.Output));
        }
        var stored = Cat.ResolveNameText(name);
        if (stored != null && !Cat.Routines.ContainsKey(stored) && f.Schema != null && Cat.Routines.ContainsKey(Catalog.Mangle(f.Schema, stored))) stored = Catalog.Mangle(f.Schema, stored);
        if (stored == null || !Cat.Routines.TryGetValue(stored, out var r) || r.Kind != "P")
        {
            if (SystemProcedure(f, name, args.Select(x => (x.name, x.value)).ToList(), out var sret, e)) { if (e.ReturnVar != null) f.Set(e.ReturnVar, sret); return; }
            throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        }
        var (ret, outs) = CallProcedure(f, r, args);
        for (int k = 0; k < e.Args.Count; k++)
        {
            var a = e.Args[k];
            if (!a.Output || a.Value.Count != 1 || a.Value[0].Kind != TK.Var) continue;
            var p = a.Name != null ? r.Params.FirstOrDefault(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase)) : (k < r.Params.Count ? r.Params[k] : null);
            if (p != null && outs.TryGetValue(a.Name ?? p.Name, out var ov)) f.Set(a.Value[0].Text, ov);
        }
        if (e.ReturnVar != null) f.Set(e.ReturnVar, (long)ret);
    }

    void RunDynamic(Frame f, string sql, string decl, List<(string name, object value, bool output)> args, ExecStmt e = null)
    {
        var df = new Frame(this, f.S, null, f.Depth + 1);
        if (decl != null)
        {
            foreach (var part in Parser.SplitTopLevel(Lexer.Lex(decl)))
            {
                if (part.Count == 0) continue;
                int p = 1; if (part[p].Is("AS")) p++;
                df.Vars[part[0].Text] = new Var { Type = SqlType.Parse(part, ref p) };
            }
            var names = df.Vars.Keys.ToList();
            for (int k = 0; k < (args?.Count ?? 0); k++)
            {
                string n = args[k].name ?? (k < names.Count ? names[k] : null);
                if (n != null && df.Vars.TryGetValue(n, out var v) && args[k].value != DefaultMarker) v.Value = v.Type.Coerce(args[k].value);
            }
        }
        bool noCount = f.S.NoCount;
        try { Run(df, Parser.ParseBatch(sql)); }
        finally { DropOwned(df); f.S.NoCount = noCount; }
        if (e != null && args != null)
        {
            var names = df.Vars.Keys.ToList();
            for (int k = 0; k < args.Count; k++)
            {
                if (!args[k].output) continue;
                var a = e.Args[k + 2];
                string n = args[k].name ?? (k < names.Count ? names[k] : null);
                if (n != null && a.Value.Count == 1 && a.Value[0].Kind == TK.Var) f.Set(a.Value[0].Text, df.Vars[n].Value);
            }
        }
    }

    /// <summary>The system procedures the project or its scripts call.</summary>
    bool SystemProcedure(Frame f, string name, List<(string name, object value)> args, out int ret, ExecStmt e = null)
    {
        ret = 0;
        string n = name.Replace("[", "").Replace("]", "");
        if (n.Contains('.')) n = n.Substring(n.LastIndexOf('.') + 1);
        switch (n.ToLowerInvariant())
        {
            case "sp_executesql":
                {
                    var rest = args.Skip(2).Select((a, k) => (a.name, a.value, e != null && e.Args.Count > k + 2 && e.Args[k + 2].Output)).ToList();
                    RunDynamic(f, Convert.ToString(args[0].value), args.Count > 1 ? Convert.ToString(args[1].value) : null, rest, e);
                    return true;
                }
            case "sp_addextendedproperty": case "sp_updateextendedproperty": case "sp_dropextendedproperty": case "sp_fulltext_database":
            case "sp_fulltext_table": case "sp_fulltext_column": case "sp_fulltext_catalog": case "sp_setapprole": case "sp_getapplock": case "sp_releaseapplock":
            case "sp_refreshview": case "sp_recompile": case "sp_updatestats": case "sp_configure": case "sp_reset_connection":
                // These system procedures return status 0 and do nothing in this stub; SQL Server
                // really stores extended properties, takes and releases app locks, changes
                // configuration and so on.
                return true;
            case "sp_rename":
                // sp_rename always fails here, while SQL Server renames the object, column or
                // index.
                throw new SqlError(15248, "sp_rename is not supported by the SQL stand-in.");
        }
        return false;
    }
}
