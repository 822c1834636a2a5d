// Stands in for SQL Server's TDS 7.4 token writer: LOGINACK, ENVCHANGE, COLMETADATA, ROW, DONE*,
// RETURNSTATUS, RETURNVALUE, ERROR/INFO, split into packets of the negotiated size.
using System.Numerics;
using System.Text;
using SqlServerStandIn.Sql;

namespace SqlServerStandIn.Tds;

public sealed class TdsWriter
{
    readonly MemoryStream ms = new();
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };  // SQL_Latin1_General_CP1_CI_AS

    public byte[] ToArray() => ms.ToArray();
    public int Length => (int)ms.Length;
    public void Byte(byte b) => ms.WriteByte(b);
    public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
    public void UShort(int v) { Byte((byte)v); Byte((byte)(v >> 8)); }
    public void Int(int v) => Bytes(BitConverter.GetBytes(v));
    public void UInt(uint v) => Bytes(BitConverter.GetBytes(v));
    public void Long(long v) => Bytes(BitConverter.GetBytes(v));
    public void ULong(ulong v) => Bytes(BitConverter.GetBytes(v));
    public void BVarChar(string s) { s ??= ""; Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void USVarChar(string s) { s ??= ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>Writes a token whose body is prefixed by its USHORT length.</summary>
    public void Sized(byte token, Action<TdsWriter> body)
    {
        var w = new TdsWriter(); body(w);
        var b = w.ToArray();
        Byte(token); UShort(b.Length); Bytes(b);
    }

    public void EnvChange(byte type, string newValue, string oldValue)
        => Sized(0xE3, w => { w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue); });

    public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        => Sized(0xE3, w =>
        {
            w.Byte(type);
            w.Byte((byte)(newValue?.Length ?? 0)); if (newValue != null) w.Bytes(newValue);
            w.Byte((byte)(oldValue?.Length ?? 0)); if (oldValue != null) w.Bytes(oldValue);
        });

    public void LoginAck()
        => Sized(0xAD, w =>
        {
            w.Byte(1);                                   // SQL_TSQL
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
            w.BVarChar("Microsoft SQL Server");
            w.Bytes(new byte[] { 12, 0, 0x10, 0x00 });   // 12.0.4096
        });

    public void Message(bool error, int number, byte state, byte cls, string text, string proc, int line)
        => Sized(error ? (byte)0xAA : (byte)0xAB, w =>
        {
            w.Int(number); w.Byte(state); w.Byte(cls);
            // The server name in every ERROR and INFO token is fixed as "localhost". SQL Server
            // sends its own server name.
            w.USVarChar(text); w.BVarChar("localhost"); w.BVarChar(proc ?? ""); w.Int(line);
        });

    public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

    public void Done(byte token, ushort status, ushort cmd, long count)
    {
        Byte(token); UShort(status); UShort(cmd); Long(count);
    }

    public void ReturnStatus(int v) { Byte(0x79); Int(v); }

    // ---------------------------------------------------------------------------------------- types

    static bool IsPlp(SqlType t) => (t.IsString || t.IsBinary) && t.IsLob;

    public void TypeInfo(SqlType t)
    {
        if (t.Name == "bit") { Byte(0x68); Byte(1); }
        else if (t.IsInteger) { Byte(0x26); Byte((byte)(t.Name switch { "tinyint" => 1, "smallint" => 2, "int" => 4, _ => 8 })); }
        else if (t.IsDecimal) { Byte(0x6C); Byte(17); Byte(Precision(t)); Byte(t.Scale); }
        else if (t.IsFloat) { Byte(0x6D); Byte((byte)(t.Name == "real" ? 4 : 8)); }
        else if (t.IsDate) { Byte(0x6F); Byte(8); }
        else if (t.IsGuid) { Byte(0x24); Byte(16); }
        else if (t.Name == "xml") Bytes(new byte[] { 0xF1, 0 }); // XML without a schema collection; its value goes as UTF-16 PLP
        else if (t.IsBinary) { Byte(0xA5); UShort(IsPlp(t) ? 0xFFFF : Math.Min(8000, Math.Max(1, t.Length))); }
        else { Byte(0xE7); UShort(IsPlp(t) ? 0xFFFF : Math.Min(8000, Math.Max(1, t.Length) * 2)); Bytes(Collation); }
    }

    static byte Precision(SqlType t) => t.Precision == 0 ? (byte)38 : t.Precision;

    public void Value(SqlType t, object v)
    {
        if (t.Name == "bit") { if (v == null) Byte(0); else { Byte(1); Byte((bool)v ? (byte)1 : (byte)0); } return; }
        if (t.IsInteger)
        {
            if (v == null) { Byte(0); return; }
            switch (t.Name)
            {
                case "tinyint": Byte(1); Byte(Convert.ToByte(v)); break;
                case "smallint": Byte(2); UShort(Convert.ToInt16(v)); break;
                case "int": Byte(4); Int(Convert.ToInt32(v)); break;
                default: Byte(8); Long(Convert.ToInt64(v)); break;
            }
            return;
        }
        if (t.IsDecimal)
        {
            if (v == null) { Byte(0); return; }
            decimal m = Convert.ToDecimal(v);
            byte p = Precision(t);
            int n = p <= 9 ? 4 : p <= 19 ? 8 : p <= 28 ? 12 : 16;
            var scaled = new BigInteger(Math.Round(Math.Abs(m) * Pow10(t.Scale), 0));
            var mag = scaled.ToByteArray(isUnsigned: true, isBigEndian: false);
            if (mag.Length > n) n = 16;
            Byte((byte)(n + 1)); Byte(m < 0 ? (byte)0 : (byte)1);
            var buf = new byte[n]; Array.Copy(mag, buf, Math.Min(mag.Length, n)); Bytes(buf);
            return;
        }
        if (t.IsFloat)
        {
            if (v == null) { Byte(0); return; }
            if (t.Name == "real") { Byte(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); }
            else { Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
            return;
        }
        if (t.IsDate)
        {
            if (v == null) { Byte(0); return; }
            var d = (DateTime)v;
            var baseDate = new DateTime(1900, 1, 1);
            int days = (int)(d.Date - baseDate).TotalDays;
            uint ticks = (uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
            if (ticks >= 25920000) { ticks = 0; days++; }
            Byte(8); Int(days); UInt(ticks);
            return;
        }
        if (t.IsGuid)
        {
            if (v == null) { Byte(0); return; }
            Byte(16); Bytes(((Guid)v).ToByteArray());
            return;
        }
        byte[] data = v == null ? null : v is byte[] b ? b : Encoding.Unicode.GetBytes((string)v);
        if (IsPlp(t))
        {
            if (data == null) { ULong(0xFFFFFFFFFFFFFFFF); return; }
            ULong((ulong)data.Length);
            if (data.Length > 0) { UInt((uint)data.Length); Bytes(data); }
            UInt(0);
            return;
        }
        if (data == null) { UShort(0xFFFF); return; }
        UShort(data.Length); Bytes(data);
    }

    static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }

    public void ColMetadata(ResultEv r)
    {
        Byte(0x81); UShort(r.Names.Count);
        for (int i = 0; i < r.Names.Count; i++)
        {
            UInt(0);            // user type
            // Every column is marked nullable here. SQL Server sets this flag from the column's
            // actual nullability.
            UShort(0x0001 | 0x0008);   // nullable, updateable-unknown
            TypeInfo(r.Types[i]);
            BVarChar(r.Names[i]);
        }
    }

    public void Row(ResultEv r, object[] row)
    {
        Byte(0xD1);
        for (int i = 0; i < row.Length; i++) Value(r.Types[i], row[i]);
    }

    public void ReturnValue(int ordinal, string name, SqlType t, object clrValue)
    {
        Byte(0xAC); UShort(ordinal); BVarChar(name.StartsWith("@") ? name : "@" + name); Byte(0x01);
        UInt(0); UShort(0x0001);
        TypeInfo(t); Value(t, clrValue);
    }
}
