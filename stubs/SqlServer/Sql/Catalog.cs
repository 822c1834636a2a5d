// Stands in for SQL Server's system catalog: schemas, tables with their declared T-SQL column
// types, views, procedures, functions, indexes, and the sys.* views the project probes.
//
// Naming: SQLite views cannot reference tables of another attached database, so every schema lives
// in the one in-memory database and `schema.object` is stored as "schema__object"; `dbo.object`
// and unqualified names are stored as "object". Object ids are stable hashes of the stored name.
namespace SqlServerStandIn.Sql;

/// <summary>
/// Keeps the interpreter's catalog. Table and routine metadata live in dictionaries keyed by stored
/// name, and rows go into sys__objects, sys__indexes and the other SQLite tables that the sys.* and
/// INFORMATION_SCHEMA views read. Register and Unregister keep the dictionaries and those rows in
/// step. A view column's type is found by following the column back to its origin table; the result
/// is cached until Changed runs, which Register and Unregister call. Unlike SQL Server, sys.columns
/// here shows every column as non-identity, with zero type ids and max_length -1. The
/// INFORMATION_SCHEMA views also give a fixed literal as the catalog name, where SQL Server gives
/// the current database's name.
/// </summary>
public sealed class ColumnMeta { public string Name; public SqlType Type; public bool Identity; public bool Nullable = true; }
public sealed class TableMeta
{
    public string SqlName, Schema, Name;
    public List<ColumnMeta> Columns = new();
    public ColumnMeta Find(string col) => Columns.FirstOrDefault(c => c.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
    public ColumnMeta IdentityColumn => Columns.FirstOrDefault(c => c.Identity);
}
public sealed class RoutineParam { public string Name; public SqlType Type; public List<Token> Default; public bool Output; }
public sealed class Routine
{
    public string SqlName, Schema, Name, Kind;  // Kind: P, FN (scalar), IF (inline table), TF (multi-statement table)
    public List<RoutineParam> Params = new();
    public SqlType Returns;
    public BlockStmt Body;
    public List<Token> InlineBody;           // IF: the SELECT
    public string TableVar; public List<Token> TableDef;   // TF
}
public sealed class ObjInfo { public long Id; public string SqlName, Schema, Name, Type; }

public sealed class Catalog
{
    public readonly HashSet<string> Schemas = new(StringComparer.OrdinalIgnoreCase) { "dbo", "sys", "INFORMATION_SCHEMA", "guest" };
    public readonly HashSet<string> Databases = new(StringComparer.OrdinalIgnoreCase) { "master", "tempdb", "msdb", "model" };
    public readonly Dictionary<string, TableMeta> Tables = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, Routine> Routines = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, ObjInfo> Objects = new(StringComparer.OrdinalIgnoreCase);

    public static string Mangle(string schema, string name)
        => string.IsNullOrEmpty(schema) || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? name : schema + "__" + name;

    public static (string schema, string name) Unmangle(string sqlName)
    {
        int i = sqlName.IndexOf("__", StringComparison.Ordinal);
        return i > 0 ? (sqlName.Substring(0, i), sqlName.Substring(i + 2)) : ("dbo", sqlName);
    }

    /// <summary>
    /// SQL Server gives an object a new id each time it is created. Here the id depends only on the
    /// stored name, so a dropped and recreated object keeps the same id. Ids fall between 1000 and
    /// 1000 + 2^30 - 1.
    /// </summary>
    public static long ObjectId(string sqlName)
    {
        // FNV-1a over the lower-case stored name, folded into a positive int
        uint h = 2166136261;
        foreach (char c in sqlName.ToLowerInvariant()) { h ^= c; h *= 16777619; }
        return (long)(h & 0x3FFFFFFF) + 1000;
    }

    /// <summary>Resolves a (possibly multi-part, bracketed) object name written as a string, e.g. OBJECT_ID(N'[kasadmin].[x]').</summary>
    public string ResolveNameText(string text)
    {
        var parts = new List<string>();
        foreach (var tk in Lexer.Lex(text)) if (tk.IsName || tk.Kind == TK.Temp) parts.Add(tk.Text); else if (!tk.IsOp(".")) return null;
        // db..name
        if (text.Contains("..")) parts = new List<string> { parts[^1] };
        if (parts.Count == 0) return null;
        if (parts.Count >= 3) parts = parts.Skip(parts.Count - 2).ToList();
        return parts.Count == 2 ? Mangle(parts[0], parts[1]) : parts[0];
    }

    public void Register(Engine eng, string sqlName, string type, long parentId = 0)
    {
        var (schema, name) = Unmangle(sqlName);
        Changed();
        var oi = new ObjInfo { Id = ObjectId(sqlName), SqlName = sqlName, Schema = schema, Name = name, Type = type };
        Objects[sqlName] = oi;
        eng.ExecRaw("DELETE FROM sys__objects WHERE object_id = @id", new() { ["@id"] = oi.Id });
        eng.ExecRaw("INSERT INTO sys__objects (object_id, name, schema_id, type, type_desc, parent_object_id, sqlname, create_date) VALUES (@id, @n, @s, @t, @d, @p, @q, @c)",
            new() { ["@id"] = oi.Id, ["@n"] = name, ["@s"] = SchemaId(schema), ["@t"] = type, ["@d"] = TypeDesc(type), ["@p"] = parentId, ["@q"] = sqlName, ["@c"] = SqlType.FormatDate(DateTime.Now) });
    }

    public void Unregister(Engine eng, string sqlName)
    {
        Changed();
        Objects.Remove(sqlName);
        Tables.Remove(sqlName);
        Routines.Remove(sqlName);
        long id = ObjectId(sqlName);
        eng.ExecRaw("DELETE FROM sys__objects WHERE object_id = @id OR parent_object_id = @id", new() { ["@id"] = id });
        eng.ExecRaw("DELETE FROM sys__indexes WHERE object_id = @id", new() { ["@id"] = id });
        eng.ExecRaw("DELETE FROM sys__default_constraints WHERE parent_object_id = @id", new() { ["@id"] = id });
        eng.ExecRaw("DELETE FROM sys__fulltext_indexes WHERE object_id = @id", new() { ["@id"] = id });
    }

    public static long SchemaId(string schema) => schema.ToLowerInvariant() switch
    {
        "dbo" => 1, "guest" => 2, "information_schema" => 3, "sys" => 4, _ => ObjectId("schema:" + schema)
    };

    static string TypeDesc(string t) => t switch
    {
        "U" => "USER_TABLE", "V" => "VIEW", "P" => "SQL_STORED_PROCEDURE", "FN" => "SQL_SCALAR_FUNCTION",
        "IF" => "SQL_INLINE_TABLE_VALUED_FUNCTION", "TF" => "SQL_TABLE_VALUED_FUNCTION", "PK" => "PRIMARY_KEY_CONSTRAINT",
        "UQ" => "UNIQUE_CONSTRAINT", "D" => "DEFAULT_CONSTRAINT", "F" => "FOREIGN_KEY_CONSTRAINT", "C" => "CHECK_CONSTRAINT", _ => t
    };

    /// <summary>The sys.* and INFORMATION_SCHEMA objects, created at start.</summary>
    public const string SystemObjects = @"
CREATE TABLE sys__objects (object_id INTEGER PRIMARY KEY, name nvarchar COLLATE NOCASE, schema_id int, type char COLLATE NOCASE, type_desc nvarchar, parent_object_id int, sqlname nvarchar COLLATE NOCASE, create_date datetime, principal_id int, is_ms_shipped bit DEFAULT 0);
CREATE TABLE sys__schemas (schema_id INTEGER PRIMARY KEY, name nvarchar COLLATE NOCASE, principal_id int DEFAULT 1);
CREATE TABLE sys__indexes (object_id int, name nvarchar COLLATE NOCASE, index_id int, type int, type_desc nvarchar, is_unique bit, is_primary_key bit, is_unique_constraint bit, sqlname nvarchar COLLATE NOCASE, is_disabled bit DEFAULT 0);
CREATE TABLE sys__default_constraints (object_id int, name nvarchar COLLATE NOCASE, parent_object_id int, parent_column_id int, definition nvarchar, schema_id int, type char DEFAULT 'D');
CREATE TABLE sys__fulltext_indexes (object_id int, unique_index_id int, fulltext_catalog_id int, is_enabled bit, change_tracking_state char, has_crawl_completed bit DEFAULT 1);
CREATE TABLE sys__fulltext_catalogs (fulltext_catalog_id int, name nvarchar COLLATE NOCASE, is_default bit, is_accent_sensitivity_on bit DEFAULT 0);
CREATE TABLE sys__foreign_keys (object_id int, name nvarchar COLLATE NOCASE, parent_object_id int, referenced_object_id int);
CREATE TABLE sys__triggers (object_id int, name nvarchar COLLATE NOCASE, parent_id int, is_disabled bit);
CREATE TABLE sysprocesses (spid smallint, kpid smallint, blocked smallint, waittype binary, dbid smallint, status nchar, program_name nchar, loginame nchar, hostname nchar, cmd nchar, sql_handle binary, last_batch datetime);
CREATE VIEW sys__tables AS SELECT object_id, name, schema_id, type, type_desc, parent_object_id, create_date, principal_id, is_ms_shipped FROM sys__objects WHERE type = 'U';
CREATE VIEW sys__views AS SELECT object_id, name, schema_id, type, type_desc, parent_object_id, create_date FROM sys__objects WHERE type = 'V';
CREATE VIEW sys__procedures AS SELECT object_id, name, schema_id, type, type_desc, parent_object_id, create_date FROM sys__objects WHERE type = 'P';
CREATE VIEW sys__all_objects AS SELECT * FROM sys__objects;
CREATE VIEW sysobjects AS SELECT name, object_id AS id, type AS xtype, type, schema_id AS uid, parent_object_id AS parent_obj, create_date AS crdate FROM sys__objects;
CREATE VIEW sys__key_constraints AS SELECT sqlname AS name, object_id AS parent_object_id, CASE WHEN is_primary_key = 1 THEN 'PK' ELSE 'UQ' END AS type, index_id AS unique_index_id FROM sys__indexes WHERE is_primary_key = 1 OR is_unique_constraint = 1;
CREATE VIEW sys__columns AS SELECT o.object_id AS object_id, p.name AS name, p.cid + 1 AS column_id, CASE WHEN p.""notnull"" THEN 0 ELSE 1 END AS is_nullable,
  0 AS is_identity, 0 AS is_computed, -1 AS max_length, 0 AS precision, 0 AS scale, 0 AS system_type_id, 0 AS user_type_id, 0 AS default_object_id
  FROM sys__objects o JOIN pragma_table_info(o.sqlname) p WHERE o.type IN ('U', 'V');
CREATE VIEW syscolumns AS SELECT object_id AS id, name, column_id AS colid, is_nullable AS isnullable FROM sys__columns;
CREATE VIEW INFORMATION_SCHEMA__TABLES AS SELECT 'ksubscribers' AS TABLE_CATALOG, s.name AS TABLE_SCHEMA, o.name AS TABLE_NAME,
  CASE o.type WHEN 'U' THEN 'BASE TABLE' ELSE 'VIEW' END AS TABLE_TYPE FROM sys__objects o JOIN sys__schemas s ON s.schema_id = o.schema_id WHERE o.type IN ('U','V');
CREATE VIEW INFORMATION_SCHEMA__COLUMNS AS SELECT 'ksubscribers' AS TABLE_CATALOG, s.name AS TABLE_SCHEMA, o.name AS TABLE_NAME, p.name AS COLUMN_NAME,
  p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, CASE WHEN p.""notnull"" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, lower(p.type) AS DATA_TYPE
  FROM sys__objects o JOIN sys__schemas s ON s.schema_id = o.schema_id JOIN pragma_table_info(o.sqlname) p WHERE o.type IN ('U','V');
CREATE VIEW INFORMATION_SCHEMA__ROUTINES AS SELECT 'ksubscribers' AS SPECIFIC_CATALOG, s.name AS SPECIFIC_SCHEMA, o.name AS SPECIFIC_NAME, s.name AS ROUTINE_SCHEMA, o.name AS ROUTINE_NAME,
  CASE WHEN o.type = 'P' THEN 'PROCEDURE' ELSE 'FUNCTION' END AS ROUTINE_TYPE FROM sys__objects o JOIN sys__schemas s ON s.schema_id = o.schema_id WHERE o.type IN ('P','FN','IF','TF');
CREATE VIEW INFORMATION_SCHEMA__SCHEMATA AS SELECT 'ksubscribers' AS CATALOG_NAME, name AS SCHEMA_NAME, 'dbo' AS SCHEMA_OWNER FROM sys__schemas;
";

    /// <summary>T-SQL objects of the system, defined through the interpreter itself.</summary>
    public const string SystemTsql = @"
CREATE FUNCTION sys.dm_exec_sql_text(@handle varbinary(64)) RETURNS TABLE AS RETURN (SELECT CAST(NULL AS nvarchar(max)) AS text, CAST(NULL AS smallint) AS dbid, CAST(NULL AS int) AS objectid)
";

    public void AddSchema(Engine eng, string name)
    {
        Schemas.Add(name);
        eng.ExecRaw("INSERT OR REPLACE INTO sys__schemas (schema_id, name) VALUES (@i, @n)", new() { ["@i"] = SchemaId(name), ["@n"] = name });
    }

    /// <summary>The declared type of a column of a table, or of a view (followed to its origin).</summary>
    public SqlType ColumnType(Engine eng, string sqlName, string column, int depth = 0)
    {
        if (Tables.TryGetValue(sqlName, out var tm)) return tm.Find(column)?.Type;
        if (depth > 8 || !Objects.TryGetValue(sqlName, out var oi) || oi.Type != "V") return null;
        string key = sqlName + "\u0001" + column;
        if (viewTypes.TryGetValue(key, out var cached)) return cached;
        var origin = eng.ColumnOrigin($"SELECT \"{column.Replace("\"", "\"\"")}\" FROM \"{sqlName}\"");
        var ty = origin.table == null ? origin.decl : ColumnType(eng, origin.table, origin.column, depth + 1) ?? origin.decl;
        // A computed column of a view has the type of its expression, as its definition gives it.
        if (ty == null && ViewHints.TryGetValue(sqlName, out var hints)) ty = hints.FirstOrDefault(x => string.Equals(x.Name, column, StringComparison.OrdinalIgnoreCase))?.Type;
        viewTypes[key] = ty;
        return ty;
    }

    readonly Dictionary<string, SqlType> viewTypes = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>The select-list types of each view's definition (computed columns have no declared type in SQLite).</summary>
    public readonly Dictionary<string, List<ColHint>> ViewHints = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Forgets the view column types worked out so far (after any DDL).</summary>
    public void Changed() => viewTypes.Clear();
}
