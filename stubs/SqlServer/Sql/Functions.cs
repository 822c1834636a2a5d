// Stands in for SQL Server's built-in functions: registered as SQLite functions (tsql_*) that the
// rewriter calls, with T-SQL semantics (string '+', CAST/CONVERT, DATEADD, LIKE with [sets], ...).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn.Sql;

public static class Functions
{
    static object N(object v) => v is DBNull ? null : v;
    static string S(object v) => N(v) switch { null => null, string s => s, byte[] b => Encoding.UTF8.GetString(b), double d => d.ToString("0.###############", CultureInfo.InvariantCulture), var x => Convert.ToString(x, CultureInfo.InvariantCulture) };
    static long L(object v) => Convert.ToInt64(SqlType.Int.Coerce(N(v)) ?? 0L);
    static double D(object v) => Convert.ToDouble(SqlType.Float.Coerce(N(v)) ?? 0.0);
    static readonly Dictionary<string, SqlType> TypeCache = new();
    static SqlType T(string text) { lock (TypeCache) { if (!TypeCache.TryGetValue(text, out var t)) TypeCache[text] = t = SqlType.Parse(text); return t; } }

    public static void Register(SqliteConnection c, Engine eng)
    {
        void F0(string n, Func<object> f) => c.CreateFunction(n, f, false);
        void F1(string n, Func<object, object> f) => c.CreateFunction<object, object>(n, a => f(N(a)), false);
        void F2(string n, Func<object, object, object> f) => c.CreateFunction<object, object, object>(n, (a, b) => f(N(a), N(b)), false);
        void F3(string n, Func<object, object, object, object> f) => c.CreateFunction<object, object, object, object>(n, (a, b, d) => f(N(a), N(b), N(d)), false);
        void FV(string n, Func<object[], object> f) => c.CreateFunction<object>(n, args => f(args.Select(N).ToArray()), false);

        F2("tsql_add", Add);
        F2("tsql_cast", (v, t) => T((string)t).Coerce(v));
        F3("tsql_cast", (v, t, st) => T((string)t).Coerce(v, st == null ? -1 : (int)L(st)));
        F2("tsql_trycast", (v, t) => { try { return T((string)t).Coerce(v); } catch (SqlError) { return null; } });
        F3("tsql_trycast", (v, t, st) => { try { return T((string)t).Coerce(v, st == null ? -1 : (int)L(st)); } catch (SqlError) { return null; } });
        F0("tsql_getdate", () => SqlType.FormatDate(DateTime.Now));
        F0("tsql_getutcdate", () => SqlType.FormatDate(DateTime.UtcNow));
        F0("tsql_newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
        F3("tsql_dateadd", (p, n, d) => d == null || n == null ? null : SqlType.FormatDate(DateAdd((string)p, (long)Math.Truncate(D(n)), SqlType.ToDate(d))));
        F3("tsql_datediff", (p, a, b) => a == null || b == null ? null : DateDiff((string)p, SqlType.ToDate(a), SqlType.ToDate(b)));
        F2("tsql_datepart", (p, d) => d == null ? null : DatePart((string)p, SqlType.ToDate(d)));
        F2("tsql_datename", (p, d) => d == null ? null : DateName((string)p, SqlType.ToDate(d)));
        F1("tsql_year", d => d == null ? null : SqlType.ToDate(d).Year);
        F1("tsql_month", d => d == null ? null : SqlType.ToDate(d).Month);
        F1("tsql_day", d => d == null ? null : SqlType.ToDate(d).Day);
        F1("tsql_eomonth", d => { if (d == null) return null; var x = SqlType.ToDate(d); return SqlType.FormatDate(new DateTime(x.Year, x.Month, DateTime.DaysInMonth(x.Year, x.Month))); });
        F3("tsql_datefromparts", (y, m, d) => y == null || m == null || d == null ? null : SqlType.FormatDate(new DateTime((int)L(y), (int)L(m), (int)L(d))));
        F1("tsql_len", v => v == null ? null : (object)(long)S(v).TrimEnd(' ').Length);
        // Every string counts 2 bytes per character and every number counts 8 here. SQL Server
        // counts 1 byte per character for varchar and 4 for int.
        F1("tsql_datalength", v => v switch { null => null, byte[] b => (long)b.Length, string s => (long)s.Length * 2, long => 8L, double => 8L, _ => 8L });
        F2("tsql_charindex", (a, b) => a == null || b == null ? null : (object)(long)(S(b).IndexOf(S(a), StringComparison.OrdinalIgnoreCase) + 1));
        F3("tsql_charindex", (a, b, s) => { if (a == null || b == null) return null; var hay = S(b); int st = Math.Max(0, (int)L(s) - 1); return st > hay.Length ? 0L : (long)(hay.IndexOf(S(a), st, StringComparison.OrdinalIgnoreCase) + 1); });
        F2("tsql_patindex", (p, v) => { if (p == null || v == null) return null; var m = LikeRegex(S(p).Trim('%'), null, true).Match(S(v)); return m.Success ? (long)(m.Index + 1) : 0L; });
        F3("tsql_substring", (v, s, l) =>
        {
            if (v == null || s == null || l == null) return null;
            long st = L(s), len = L(l);
            if (len < 0) throw new SqlError(537, "Invalid length parameter passed to the substring function.");
            long from = Math.Max(1, st), to = st + len;  // exclusive
            if (v is byte[] b) { if (from > b.Length || to <= from) return Array.Empty<byte>(); return b.Skip((int)from - 1).Take((int)(Math.Min(to, b.Length + 1) - from)).ToArray(); }
            var str = S(v);
            if (from > str.Length || to <= from) return "";
            return str.Substring((int)from - 1, (int)(Math.Min(to, str.Length + 1) - from));
        });
        F2("tsql_left", (v, n) => v == null || n == null ? null : S(v).Substring(0, (int)Math.Min(Math.Max(0, L(n)), S(v).Length)));
        F2("tsql_right", (v, n) => { if (v == null || n == null) return null; var s = S(v); int k = (int)Math.Min(Math.Max(0, L(n)), s.Length); return s.Substring(s.Length - k); });
        F2("tsql_replicate", (v, n) => v == null || n == null ? null : string.Concat(Enumerable.Repeat(S(v), (int)Math.Max(0, L(n)))));
        F1("tsql_space", n => n == null ? null : new string(' ', (int)Math.Max(0, L(n))));
        // When the number does not fit in the length, this stub only pads. SQL Server STR returns
        // asterisks instead, so STR(12345.6, 3) gives '***'.
        FV("tsql_str", a => a[0] == null ? null : Math.Round(D(a[0]), a.Length > 2 ? (int)L(a[2]) : 0).ToString("F" + (a.Length > 2 ? L(a[2]) : 0), CultureInfo.InvariantCulture).PadLeft(a.Length > 1 ? (int)L(a[1]) : 10));
        FV("tsql_stuff", a => { if (a[0] == null) return null; var s = S(a[0]); int st = (int)L(a[1]) - 1, ln = (int)L(a[2]); if (st < 0 || st > s.Length) return null; ln = Math.Min(ln, s.Length - st); return s.Remove(st, ln).Insert(st, S(a[3]) ?? ""); });
        F1("tsql_reverse", v => v == null ? null : new string(S(v).Reverse().ToArray()));
        F3("tsql_replace", (v, a, b) => v == null || a == null || b == null ? null : (S(a).Length == 0 ? S(v) : Regex.Replace(S(v), Regex.Escape(S(a)), S(b).Replace("$", "$$"), RegexOptions.IgnoreCase)));
        FV("tsql_concat", a => string.Concat(a.Select(x => S(x) ?? "")));
        F1("tsql_quotename", v => v == null ? null : "[" + S(v).Replace("]", "]]") + "]");
        // Any quote character other than a single quote gives brackets here, and input of any
        // length is quoted. SQL Server QUOTENAME uses double quotes for '"' and returns NULL for
        // input longer than 128 characters.
        F2("tsql_quotename", (v, q) => v == null ? null : S(q) == "'" ? "'" + S(v).Replace("'", "''") + "'" : "[" + S(v).Replace("]", "]]") + "]");
        F1("tsql_isnumeric", v => v != null && (v is long || v is double || SqlType.TryNumber(S(v), out _)) ? 1L : 0L);
        F1("tsql_isdate", v => v is string s && SqlType.TryParseDate(s, out _) ? 1L : 0L);
        F2("tsql_format", (v, f) => v == null ? null : v is string s && SqlType.TryParseDate(s, out var d) ? d.ToString(S(f), CultureInfo.InvariantCulture) : Convert.ToDouble(v, CultureInfo.InvariantCulture).ToString(S(f), CultureInfo.InvariantCulture));
        F1("tsql_ceiling", v => v == null ? null : v is long ? v : Math.Ceiling(D(v)));
        F1("tsql_floor", v => v == null ? null : v is long ? v : Math.Floor(D(v)));
        F1("tsql_sign", v => v == null ? null : (object)(long)Math.Sign(D(v)));
        F2("tsql_power", (a, b) => a == null || b == null ? null : (a is long && b is long && L(b) >= 0 ? (object)(long)Math.Pow(L(a), L(b)) : Math.Pow(D(a), D(b))));
        F1("tsql_sqrt", v => v == null ? null : Math.Sqrt(D(v)));
        F1("tsql_log", v => v == null ? null : Math.Log(D(v)));
        F1("tsql_exp", v => v == null ? null : Math.Exp(D(v)));
        F0("tsql_pi", () => Math.PI);
        F0("tsql_rand", () => Random.Shared.NextDouble());
        // The seed is ignored, so the same seed gives a different value each call. SQL Server
        // RAND(seed) repeats its result for a given seed.
        F1("tsql_rand", _ => Random.Shared.NextDouble());
        // String.GetHashCode is randomized per process in .NET Core, so the same values can hash
        // differently across runs. SQL Server CHECKSUM gives the same result every time.
        FV("tsql_checksum", a => (long)string.Join("|", a.Select(S)).GetHashCode());
        F2("tsql_round", (v, n) => v == null ? null : v is long l && L(n) >= 0 ? l : (object)Math.Round(D(v), (int)Math.Max(-15, Math.Min(15, L(n))), MidpointRounding.AwayFromZero) is double r && L(n) < 0 ? Math.Round(D(v) / Math.Pow(10, -L(n)), MidpointRounding.AwayFromZero) * Math.Pow(10, -L(n)) : Math.Round(D(v), (int)Math.Max(0, Math.Min(15, L(n))), MidpointRounding.AwayFromZero));
        F3("tsql_round", (v, n, f) => v == null ? null : (L(f) != 0 ? Math.Truncate(D(v) * Math.Pow(10, L(n))) / Math.Pow(10, L(n)) : Math.Round(D(v), (int)Math.Max(0, L(n)), MidpointRounding.AwayFromZero)));
        F2("tsql_contains", (col, search) => col == null || search == null ? 0L : Contains(S(col), S(search)) ? 1L : 0L);
        F2("like", (p, v) => p == null || v == null ? null : LikeRegex(S(p), null, false).IsMatch(S(v)) ? 1L : 0L);
        F3("like", (p, v, e) => p == null || v == null ? null : LikeRegex(S(p), S(e), false).IsMatch(S(v)) ? 1L : 0L);

        // session- and catalog-dependent
        F1("tsql_global", n => eng.Global((string)n));
        F0("tsql_scope_identity", () => Engine.Current?.Identity);
        F1("tsql_ident_current", n => eng.IdentCurrent(S(n)));
        F1("tsql_object_id", n => n == null ? null : eng.ObjectIdOf(S(n), null));
        F2("tsql_object_id", (n, t) => n == null ? null : eng.ObjectIdOf(S(n), S(t)));
        F1("tsql_object_name", id => id == null ? null : eng.Cat.Objects.Values.FirstOrDefault(o => o.Id == L(id))?.Name);
        F2("tsql_objectproperty", (id, p) => id == null ? null : eng.ObjectProperty(L(id), S(p)));
        // Returns 1 for every property name. SQL Server FULLTEXTSERVICEPROPERTY returns a value
        // that depends on the property asked for.
        F1("tsql_ftsproperty", p => 1L);
        F2("tsql_col_length", (t, col) => { var tn = eng.Cat.ResolveNameText(S(t)); var ty = tn == null ? null : eng.Cat.ColumnType(eng, tn, S(col)); return ty == null ? null : (object)(long)(ty.Length == -1 ? -1 : ty.IsString && ty.Name.StartsWith("n") ? ty.Length * 2 : Math.Max(ty.Length, 8)); });
        F1("tsql_schema_name", id => id == null ? "dbo" : eng.SchemaName(L(id)));
        F0("tsql_schema_name", () => "dbo");
        F1("tsql_schema_id", n => n == null ? 1L : Catalog.SchemaId(S(n)));
        // Always "dbo" in this stub. SQL Server USER returns the name of the current database
        // user.
        F0("tsql_user", () => "dbo");
        F1("tsql_user", _ => "dbo");
        F0("tsql_db_name", () => Engine.DatabaseName);
        F1("tsql_db_name", _ => Engine.DatabaseName);
        // A fixed 5, with or without a name. SQL Server DB_ID returns the real id of the current
        // or named database.
        F0("tsql_db_id", () => 5L);
        F1("tsql_db_id", _ => 5L);
        // Gives the machine running this stub. SQL Server HOST_NAME reports the client's
        // workstation name.
        F0("tsql_host_name", () => Environment.MachineName);
        F0("tsql_app_name", () => Engine.Current?.AppName ?? "");
        F0("tsql_error_message", () => Engine.Current?.CaughtError?.Message);
        F0("tsql_error_number", () => (object)Engine.Current?.CaughtError?.Number);
        F0("tsql_error_severity", () => (object)(long?)Engine.Current?.CaughtError?.Class);
        F0("tsql_error_state", () => (object)(long?)Engine.Current?.CaughtError?.State);
        // Always 1 here. SQL Server ERROR_LINE gives the line where the caught error was raised.
        F0("tsql_error_line", () => 1L);
        // Always null here. SQL Server ERROR_PROCEDURE names the procedure or trigger that raised
        // the caught error.
        F0("tsql_error_procedure", () => null);
    }

    /// <summary>T-SQL '+': concatenation when a side is a string, date arithmetic, otherwise addition.</summary>
    public static object Add(object a, object b)
    {
        if (a == null || b == null) return null;
        if (a is string sa && b is string sb) return sa + sb;
        if (a is string s1 && (b is long || b is double)) return StringPlusNumber(s1, b, false);
        if (b is string s2 && (a is long || a is double)) return StringPlusNumber(s2, a, true);
        if (a is byte[] ba && b is byte[] bb) return ba.Concat(bb).ToArray();
        if (a is long la && b is long lb) return la + lb;
        return D(a) + D(b);
    }

    static object StringPlusNumber(string s, object num, bool numFirst)
    {
        if (SqlType.TryNumber(s, out var n)) return Add(n, num);
        if (s.Length >= 10 && char.IsDigit(s[0]) && SqlType.TryParseDate(s, out var d)) return SqlType.FormatDate(d.AddDays(D(num)));
        var ns = S(num);
        return numFirst ? ns + s : s + ns;
    }

    static DateTime DateAdd(string part, long n, DateTime d) => Part(part) switch
    {
        "year" => d.AddYears((int)n), "quarter" => d.AddMonths((int)n * 3), "month" => d.AddMonths((int)n),
        "day" or "dayofyear" or "weekday" => d.AddDays(n), "week" => d.AddDays(7 * n), "hour" => d.AddHours(n),
        "minute" => d.AddMinutes(n), "second" => d.AddSeconds(n), "millisecond" => d.AddMilliseconds(n),
        _ => throw new SqlError(155, $"'{part}' is not a recognized dateadd option.")
    };

    static long DateDiff(string part, DateTime a, DateTime b) => Part(part) switch
    {
        "year" => b.Year - a.Year,
        "quarter" => (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3,
        "month" => (b.Year - a.Year) * 12 + b.Month - a.Month,
        "day" or "dayofyear" or "weekday" => (long)(b.Date - a.Date).TotalDays,
        "week" => (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7),
        "hour" => (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour,
        "minute" => (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute,
        "second" => (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond,
        "millisecond" => (long)(b - a).TotalMilliseconds,
        _ => throw new SqlError(155, $"'{part}' is not a recognized datediff option.")
    };
    static long Trunc(DateTime d, long unit) => d.Ticks / unit * unit;

    static long DatePart(string part, DateTime d) => Part(part) switch
    {
        "year" => d.Year, "quarter" => (d.Month - 1) / 3 + 1, "month" => d.Month, "dayofyear" => d.DayOfYear, "day" => d.Day,
        "week" => CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday),
        "weekday" => (int)d.DayOfWeek + 1, "hour" => d.Hour, "minute" => d.Minute, "second" => d.Second, "millisecond" => d.Millisecond,
        _ => throw new SqlError(155, $"'{part}' is not a recognized datepart option.")
    };

    static string DateName(string part, DateTime d) => Part(part) switch
    {
        "month" => d.ToString("MMMM", CultureInfo.InvariantCulture), "weekday" => d.DayOfWeek.ToString(),
        _ => DatePart(part, d).ToString(CultureInfo.InvariantCulture)
    };

    static string Part(string p) => p.ToLowerInvariant() switch
    {
        "yy" or "yyyy" or "year" => "year", "qq" or "q" or "quarter" => "quarter", "mm" or "m" or "month" => "month",
        "dy" or "y" or "dayofyear" => "dayofyear", "dd" or "d" or "day" => "day", "wk" or "ww" or "week" => "week",
        "dw" or "w" or "weekday" => "weekday", "hh" or "hour" => "hour", "mi" or "n" or "minute" => "minute",
        "ss" or "s" or "second" => "second", "ms" or "millisecond" => "millisecond", var x => x
    };

    static readonly Dictionary<string, Regex> LikeCache = new();

    /// <summary>T-SQL LIKE: % _ [set] [^set], case-insensitive, optional ESCAPE character.</summary>
    public static Regex LikeRegex(string pattern, string escape, bool partial)
    {
        string key = pattern + "\u0001" + escape + partial;
        lock (LikeCache)
        {
            if (LikeCache.TryGetValue(key, out var rx)) return rx;
            var sb = new StringBuilder(partial ? "" : "^");
            char? esc = string.IsNullOrEmpty(escape) ? null : escape[0];
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (esc == c && i + 1 < pattern.Length) { sb.Append(Regex.Escape(pattern[++i].ToString())); continue; }
                if (c == '%') sb.Append(".*");
                else if (c == '_') sb.Append('.');
                else if (c == '[')
                {
                    int j = pattern.IndexOf(']', i + 1);
                    if (j < 0) { sb.Append("\\["); continue; }
                    string set = pattern.Substring(i + 1, j - i - 1);
                    bool neg = set.StartsWith("^");
                    if (neg) set = set.Substring(1);
                    sb.Append('[').Append(neg ? "^" : "").Append(set.Replace("\\", "\\\\").Replace("[", "\\[")).Append(']');
                    i = j;
                }
                else sb.Append(Regex.Escape(c.ToString()));
            }
            if (!partial) sb.Append('$');
            if (LikeCache.Count > 5000) LikeCache.Clear();
            return LikeCache[key] = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }
    }

    /// <summary>CONTAINS/FREETEXT as a plain match: every word of the search (quotes, AND, *, % removed) occurs in the text.</summary>
    static bool Contains(string text, string search)
    {
        var words = Regex.Split(search, "\\s+|\"|\\(|\\)")
            .Select(w => w.Trim('*', '%', '\'', ','))
            .Where(w => w.Length > 0 && !w.Equals("AND", StringComparison.OrdinalIgnoreCase) && !w.Equals("OR", StringComparison.OrdinalIgnoreCase) && !w.Equals("NEAR", StringComparison.OrdinalIgnoreCase))
            .ToList();
        if (words.Count == 0) return false;
        bool any = Regex.IsMatch(search, "\\bOR\\b", RegexOptions.IgnoreCase);
        return any ? words.Any(w => text.Contains(w, StringComparison.OrdinalIgnoreCase)) : words.All(w => text.Contains(w, StringComparison.OrdinalIgnoreCase));
    }
}
