// Stands in for SQL Server's data types: declared T-SQL types, value coercion (CAST/CONVERT,
// assignment) and the CLR values sent to the client. Inside SQLite every value is stored as
// long, double, string (also datetime as 'yyyy-MM-dd HH:mm:ss.fff' and uniqueidentifier as text) or byte[].
using System.Globalization;
using System.Text;

namespace SqlServerStandIn.Sql;

public sealed class SqlType
{
    public string Name = "nvarchar";   // lower-case T-SQL base type name
    public int Length;                 // characters or bytes; -1 = max
    public byte Precision, Scale;

    public static readonly SqlType Int = new() { Name = "int" };
    public static readonly SqlType BigInt = new() { Name = "bigint" };
    public static readonly SqlType Bit = new() { Name = "bit" };
    public static readonly SqlType Float = new() { Name = "float" };
    public static readonly SqlType DateTime = new() { Name = "datetime" };
    public static readonly SqlType NVarChar = new() { Name = "nvarchar", Length = 4000 };
    public static readonly SqlType NVarCharMax = new() { Name = "nvarchar", Length = -1 };
    public static readonly SqlType VarBinaryMax = new() { Name = "varbinary", Length = -1 };
    public static readonly SqlType Guid = new() { Name = "uniqueidentifier" };
    public static SqlType Numeric(byte p, byte s) => new() { Name = "numeric", Precision = p, Scale = s };

    public bool IsInteger => Name is "int" or "bigint" or "smallint" or "tinyint";
    public bool IsDecimal => Name is "numeric" or "decimal" or "money" or "smallmoney";
    public bool IsFloat => Name is "float" or "real";
    public bool IsNumber => IsInteger || IsDecimal || IsFloat || Name == "bit";
    public bool IsDate => Name is "datetime" or "smalldatetime" or "date" or "datetime2" or "time" or "datetimeoffset";
    public bool IsString => Name is "nvarchar" or "varchar" or "nchar" or "char" or "ntext" or "text" or "xml" or "sysname" or "sql_variant";
    public bool IsBinary => Name is "varbinary" or "binary" or "image" or "timestamp" or "rowversion";
    public bool IsGuid => Name == "uniqueidentifier";
    public bool IsLob => Length == -1 || Name is "ntext" or "text" or "image" or "xml";

    public override string ToString()
    {
        if (IsDecimal && Name is "numeric" or "decimal") return $"{Name}({Precision},{Scale})";
        if ((IsString || IsBinary) && Name is not ("ntext" or "text" or "image" or "xml" or "timestamp" or "sysname"))
            return Length == -1 ? Name + "(max)" : $"{Name}({Length})";
        return Name;
    }

    /// <summary>SQLite column type with the right affinity (the exact T-SQL type is kept in the catalog).</summary>
    public string SqliteDecl => IsDecimal ? (Name is "numeric" or "decimal" ? $"{Name}({Precision},{Scale})" : Name) : Name;

    static readonly Dictionary<string, string> Synonyms = new(StringComparer.OrdinalIgnoreCase)
    {
        ["integer"] = "int", ["dec"] = "decimal", ["character"] = "char", ["double"] = "float",
        ["rowversion"] = "timestamp", ["sysname"] = "nvarchar", ["national"] = "nchar",
    };

    /// <summary>Parses a type from tokens at pos ([numeric] (26,0), varchar(max), double precision...).</summary>
    public static SqlType Parse(List<Token> t, ref int pos)
    {
        if (pos >= t.Count || !t[pos].IsName) throw new SqlError(102, "Incorrect syntax: type name expected.");
        string name = t[pos].Text;
        if (pos + 2 < t.Count && t[pos + 1].IsOp(".") && t[pos + 2].IsName) { pos += 2; name = t[pos].Text; } // sys.int
        pos++;
        if (name.Equals("double", StringComparison.OrdinalIgnoreCase) && pos < t.Count && t[pos].Is("precision")) pos++;
        if (name.Equals("char", StringComparison.OrdinalIgnoreCase) || name.Equals("nchar", StringComparison.OrdinalIgnoreCase))
            if (pos < t.Count && t[pos].Is("varying")) { pos++; name = name.ToLower() == "char" ? "varchar" : "nvarchar"; }
        var ty = FromName(name);
        if (pos < t.Count && t[pos].IsOp("("))
        {
            pos++;
            var args = new List<string>();
            while (pos < t.Count && !t[pos].IsOp(")")) { if (!t[pos].IsOp(",")) args.Add(t[pos].Text); pos++; }
            pos++;
            ty.ApplyArgs(args);
        }
        return ty;
    }

    public static SqlType Parse(string text)
    {
        var toks = Lexer.Lex(text); int p = 0; return Parse(toks, ref p);
    }

    public static SqlType FromName(string name)
    {
        string n = name.ToLowerInvariant();
        if (Synonyms.TryGetValue(n, out var syn)) n = syn;
        var t = new SqlType { Name = n };
        switch (n)
        {
            case "numeric": case "decimal": t.Precision = 18; t.Scale = 0; break;
            case "money": t.Precision = 19; t.Scale = 4; break;
            case "smallmoney": t.Precision = 10; t.Scale = 4; break;
            case "varchar": case "char": case "varbinary": case "binary": t.Length = 1; break;
            case "nvarchar": case "nchar": t.Length = name.Equals("sysname", StringComparison.OrdinalIgnoreCase) ? 128 : 1; break;
            case "ntext": case "text": case "image": case "xml": t.Length = -1; break;
            case "timestamp": t.Name = "binary"; t.Length = 8; break;
        }
        return t;
    }

    public void ApplyArgs(List<string> args)
    {
        if (args.Count == 0) return;
        if (IsDecimal) { Precision = byte.Parse(args[0]); Scale = args.Count > 1 ? byte.Parse(args[1]) : (byte)0; }
        else if (IsString || IsBinary) Length = args[0].Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(args[0]);
        else if (IsFloat && args.Count > 0 && int.TryParse(args[0], out var bits) && bits <= 24) Name = "real";
    }

    /// <summary>Same type with the length T-SQL gives CAST/CONVERT when none is written (30).</summary>
    public SqlType WithCastDefaults(bool lengthGiven)
    {
        if (!lengthGiven && (IsString || IsBinary) && Length == 1) return new SqlType { Name = Name, Length = 30 };
        return this;
    }

    // ----------------------------------------------------------------------------------------
    // Values

    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly DateTime Epoch = new(1900, 1, 1);

    public static string FormatDate(DateTime d) => d.ToString(DateFormat, CultureInfo.InvariantCulture);

    static readonly string[] DateFormats =
    {
        "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss.FFF",
        "yyyy/MM/dd HH:mm:ss.FFF", "yyyy/MM/dd", "MM/dd/yyyy HH:mm:ss.FFF", "MM/dd/yyyy", "M/d/yyyy h:mm:ss tt", "M/d/yyyy H:mm:ss", "M/d/yyyy",
        "yy/MM/dd HH:mm:ss.FFF", "yy/MM/dd", "MMM d yyyy h:mmtt", "MMM d yyyy", "dd MMM yyyy", "dd MMM yyyy HH:mm:ss.FFF", "HH:mm:ss.FFF", "HH:mm",
        "yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz", "yyyy-MM-dd HH:mm:ss.FFFFFFF zzz",
    };

    public static bool TryParseDate(string s, out DateTime d)
    {
        s = s.Trim();
        if (System.DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out d))
        {
            if (d.Year == 1 && d.Month == 1 && d.Day == 1) d = Epoch + d.TimeOfDay;
            return true;
        }
        return System.DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d);
    }

    public static DateTime ToDate(object v)
    {
        switch (v)
        {
            case null: case DBNull: throw new InvalidCastException();
            case DateTime d: return d;
            case string s:
                if (TryParseDate(s, out var d2)) return d2;
                throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
            case long l: return Epoch.AddDays(l);
            case double f: return Epoch.AddDays(f);
            default: return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
        }
    }

    public static bool TryNumber(string s, out object num)
    {
        s = s.Trim();
        if (long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var l)) { num = l; return true; }
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) { num = d; return true; }
        num = null; return false;
    }

    /// <summary>Normalises any CLR value to what SQLite stores: long, double, string, byte[] or null.</summary>
    public static object ToStore(object v) => v switch
    {
        null or DBNull => null,
        long or double or string or byte[] => v,
        int i => (long)i, short s => (long)s, byte b => (long)b, sbyte sb => (long)sb, uint ui => (long)ui, ushort us => (long)us, ulong ul => (long)ul,
        bool b => b ? 1L : 0L,
        decimal m => m == decimal.Truncate(m) && m >= long.MinValue && m <= long.MaxValue ? (object)(long)m : (double)m,
        float f => (double)f,
        DateTime d => FormatDate(d),
        DateTimeOffset o => FormatDate(o.DateTime),
        TimeSpan ts => ts.ToString(),
        Guid g => g.ToString().ToUpperInvariant(),
        char c => c.ToString(),
        _ => v.ToString()
    };

    static string NumText(object v) => v switch
    {
        double d => d.ToString("0.###############", CultureInfo.InvariantCulture),
        _ => Convert.ToString(v, CultureInfo.InvariantCulture)
    };

    /// <summary>Converts a stored value to this type (CAST, assignment to a variable or parameter).</summary>
    public object Coerce(object v, int style = -1)
    {
        v = ToStore(v);
        if (v == null) return null;
        try
        {
            if (IsInteger || Name == "bit")
            {
                long r = v switch
                {
                    long l => l,
                    double d => (long)Math.Truncate(d),
                    string s => ParseIntText(s),
                    byte[] b => b.Aggregate(0L, (a, x) => (a << 8) | x),
                    _ => Convert.ToInt64(v, CultureInfo.InvariantCulture)
                };
                if (Name == "bit") return r != 0 ? 1L : 0L;
                // In this stub an out-of-range value comes back unchanged for every integer type.
                // SQL Server instead raises an arithmetic overflow error, for example when
                // 3000000000 is cast to int.
                return r;
            }
            if (IsDecimal)
            {
                decimal m = v switch
                {
                    long l => l, double d => (decimal)d,
                    string s => TryNumber(s, out var n) ? Convert.ToDecimal(n, CultureInfo.InvariantCulture) : throw new SqlError(8114, $"Error converting data type varchar to {Name}."),
                    _ => Convert.ToDecimal(v, CultureInfo.InvariantCulture)
                };
                m = Math.Round(m, Scale, MidpointRounding.AwayFromZero);
                return ToStore(m);
            }
            if (IsFloat)
                return v switch
                {
                    long l => (double)l, double d => d,
                    string s => TryNumber(s, out var n) ? Convert.ToDouble(n, CultureInfo.InvariantCulture) : throw new SqlError(8114, "Error converting data type varchar to float."),
                    _ => Convert.ToDouble(v, CultureInfo.InvariantCulture)
                };
            if (IsDate)
            {
                var d = ToDate(v);
                if (Name == "date") d = d.Date;
                // This stub drops the seconds, unlike SQL Server, which rounds smalldatetime to
                // the nearest minute.
                if (Name == "smalldatetime") d = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
                // This stub keeps every date type to milliseconds. In SQL Server, datetime moves
                // in steps of 1/300 s and datetime2 holds up to seven fractional digits.
                return FormatDate(d);
            }
            if (IsGuid)
            {
                if (v is byte[] gb && gb.Length == 16) return new System.Guid(gb).ToString().ToUpperInvariant();
                if (System.Guid.TryParse(v.ToString(), out var g)) return g.ToString().ToUpperInvariant();
                throw new SqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
            }
            if (IsBinary)
            {
                // This stub turns strings into UTF-8 bytes, unlike SQL Server, where an nvarchar
                // value casts to its UTF-16 bytes.
                byte[] b = v switch
                {
                    byte[] x => x, string s => Encoding.UTF8.GetBytes(s),
                    long l => BitConverter.GetBytes(l).Reverse().ToArray(), _ => Encoding.UTF8.GetBytes(v.ToString())
                };
                if (Length > 0 && b.Length > Length) b = b.Take(Length).ToArray();
                return b;
            }
            // string types
            string str = v switch
            {
                string s => s,
                byte[] b => Encoding.UTF8.GetString(b),
                _ => NumText(v)
            };
            if (style >= 0 && v is string ds && (style is 101 or 103 or 104 or 105 or 110 or 111 or 112 or 120 or 121 or 126 or 108 or 23 or 20 or 21 or 100 or 0 or 1 or 3)
                && TryParseDate(ds, out var dd))
                str = FormatStyle(dd, style);
            if (Length > 0 && str.Length > Length) str = str.Substring(0, Length);
            return str;
        }
        catch (SqlError) { throw; }
        catch (Exception)
        {
            throw new SqlError(245, $"Conversion failed when converting the value '{v}' to data type {Name}.");
        }
    }

    static long ParseIntText(string s)
    {
        s = s.Trim();
        if (s.Length == 0) return 0;
        if (long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var l)) return l;
        // Decimal text such as '1.5' gives 1 here, unlike SQL Server, where converting it to int
        // fails.
        if (decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var m)) return (long)Math.Truncate(m);
        if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
        if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0;
        throw new SqlError(245, $"Conversion failed when converting the varchar value '{s}' to data type int.");
    }

    public static string FormatStyle(DateTime d, int style) => style switch
    {
        101 => d.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
        1 => d.ToString("MM/dd/yy", CultureInfo.InvariantCulture),
        103 => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
        3 => d.ToString("dd/MM/yy", CultureInfo.InvariantCulture),
        104 => d.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
        105 => d.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
        110 => d.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture),
        111 => d.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture),
        112 => d.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
        108 => d.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
        23 => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        20 or 120 => d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
        126 => d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture),
        _ => d.ToString("MMM d yyyy h:mmtt", CultureInfo.InvariantCulture)
    };

    /// <summary>The CLR value the client gets for a stored value of this type.</summary>
    public object ToClr(object v)
    {
        v = ToStore(v);
        if (v == null) return null;
        if (Name == "bit") return Convert.ToInt64(Coerce(v)) != 0;
        if (Name == "int") return (int)Convert.ToInt64(Coerce(v));
        if (Name == "bigint") return Convert.ToInt64(Coerce(v));
        if (Name == "smallint") return (short)Convert.ToInt64(Coerce(v));
        if (Name == "tinyint") return (byte)Convert.ToInt64(Coerce(v));
        if (IsDecimal)
        {
            var m = v switch { long l => (decimal)l, double d => (decimal)d, string s => Convert.ToDecimal(Coerce(s) is long l2 ? l2 : Convert.ToDouble(Coerce(s))), _ => 0m };
            return Math.Round(m, Scale, MidpointRounding.AwayFromZero);
        }
        if (Name == "float") return Convert.ToDouble(Coerce(v), CultureInfo.InvariantCulture);
        if (Name == "real") return (float)Convert.ToDouble(Coerce(v), CultureInfo.InvariantCulture);
        if (IsDate) return ToDate(v);
        if (IsGuid) return System.Guid.Parse((string)Coerce(v));
        if (IsBinary) return v is byte[] b ? b : (byte[])Coerce(v);
        return v is string s2 ? s2 : (string)new SqlType { Name = "nvarchar", Length = -1 }.Coerce(v);
    }

    /// <summary>Type of a value when nothing declares it.</summary>
    public static SqlType OfValue(object v) => ToStore(v) switch
    {
        long l => l is >= int.MinValue and <= int.MaxValue ? Int : BigInt,
        double => Float,
        byte[] => VarBinaryMax,
        string => NVarChar,
        _ => Int
    };
}
