// Stands in for SQL Server's T-SQL parser (first stage): splits T-SQL text into tokens.
using System.Text;

namespace SqlServerStandIn.Sql;

public enum TK { Ident, QIdent, Var, Str, Num, Bin, Op, Temp }

/// <summary>One T-SQL token. Ident: plain name; QIdent: [quoted] or "quoted"; Var: @x or @@x;
/// Str: string literal (Text = value); Num; Bin: 0x..; Op: punctuation/operator; Temp: #table.</summary>
public sealed class Token
{
    public TK Kind;
    public string Text;
    public int Line;
    public bool SpaceBefore;
    public Token(TK kind, string text, int line = 0) { Kind = kind; Text = text; Line = line; }
    public bool Is(string word) => (Kind == TK.Ident) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string op) => Kind == TK.Op && Text == op;
    public bool IsName => Kind == TK.Ident || Kind == TK.QIdent;
    public string Upper => Text.ToUpperInvariant();
    public override string ToString() => Kind switch
    {
        TK.Str => "'" + Text.Replace("'", "''") + "'",
        TK.QIdent => "[" + Text.Replace("]", "]]") + "]",
        _ => Text
    };
    public Token Clone() => new Token(Kind, Text, Line) { SpaceBefore = SpaceBefore };
}

public static class Lexer
{
    public static List<Token> Lex(string s)
    {
        var list = new List<Token>();
        int i = 0, line = 1, n = s.Length;
        bool space = false;
        while (i < n)
        {
            char c = s[i];
            if (c == '\n') { line++; i++; space = true; continue; }
            if (char.IsWhiteSpace(c)) { i++; space = true; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; space = true; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                while (i < n)
                {
                    if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                    else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                    else { if (s[i] == '\n') line++; i++; }
                }
                space = true; continue;
            }
            Token t;
            int start = i;
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                i++;
                var sb = new StringBuilder();
                while (true)
                {
                    if (i >= n) throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                    if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                    if (s[i] == '\n') line++;
                    sb.Append(s[i++]);
                }
                t = new Token(TK.Str, sb.ToString(), line);
            }
            else if (c == '[')
            {
                i++;
                var sb = new StringBuilder();
                while (true)
                {
                    if (i >= n) throw new SqlError(105, "Unclosed bracket.");
                    if (s[i] == ']') { if (i + 1 < n && s[i + 1] == ']') { sb.Append(']'); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                t = new Token(TK.QIdent, sb.ToString(), line);
            }
            else if (c == '"')
            {
                // An unclosed double-quoted name runs to the end of the text without an error,
                // unlike SQL Server, which reports an unclosed quotation mark. Double quotes are
                // also always read as identifiers, even where QUOTED_IDENTIFIER OFF would make
                // them strings in SQL Server.
                i++;
                var sb = new StringBuilder();
                while (i < n) { if (s[i] == '"') { if (i + 1 < n && s[i + 1] == '"') { sb.Append('"'); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                t = new Token(TK.QIdent, sb.ToString(), line);
            }
            else if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                i += 2;
                while (i < n && Uri.IsHexDigit(s[i])) i++;
                t = new Token(TK.Bin, s.Substring(start + 2, i - start - 2), line);
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < n && char.IsDigit(s[i + 2]))))
                {
                    i += 2;
                    while (i < n && char.IsDigit(s[i])) i++;
                }
                t = new Token(TK.Num, s.Substring(start, i - start), line);
            }
            else if (c == '@' || c == '#' || char.IsLetter(c) || c == '_')
            {
                i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                string w = s.Substring(start, i - start);
                t = new Token(c == '@' ? TK.Var : c == '#' ? TK.Temp : TK.Ident, w, line);
            }
            else
            {
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "*=" or "/=" or "::" or "|=" or "&=") { i += 2; t = new Token(TK.Op, two, line); }
                else { i++; t = new Token(TK.Op, c.ToString(), line); }
            }
            t.SpaceBefore = space;
            space = false;
            list.Add(t);
        }
        return list;
    }

    /// <summary>Splits a script into batches on lines holding only GO.</summary>
    public static List<string> SplitBatches(string script)
    {
        var batches = new List<string>();
        var sb = new StringBuilder();
        foreach (var raw in script.Replace("\r\n", "\n").Split('\n'))
        {
            var l = raw.Trim();
            // Only a bare GO or GO; splits batches here, so a line like GO 3 stays in the batch
            // text. sqlcmd and SSMS treat that line as a separator that runs the batch 3 times.
            if (l.Equals("GO", StringComparison.OrdinalIgnoreCase) || l.Equals("GO;", StringComparison.OrdinalIgnoreCase))
            {
                if (sb.ToString().Trim().Length > 0) batches.Add(sb.ToString());
                sb.Clear();
            }
            else { sb.Append(raw).Append('\n'); }
        }
        if (sb.ToString().Trim().Length > 0) batches.Add(sb.ToString());
        return batches;
    }
}

/// <summary>An error raised to the client as an ERROR token.</summary>
public class SqlError : Exception
{
    public int Number; public byte Class; public byte State;
    public bool AbortBatch = true;
    public SqlError(int number, string message, byte cls = 16, byte state = 1) : base(message) { Number = number; Class = cls; State = state; }
}
