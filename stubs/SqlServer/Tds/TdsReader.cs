// Stands in for SQL Server's TDS request reader: LOGIN7 fields, ALL_HEADERS, SQL batch text,
// RPC requests (sp_executesql by id or name, procedures by name) and their typed parameters.
using System.Numerics;
using System.Text;
using SqlServerStandIn.Sql;

namespace SqlServerStandIn.Tds;

public sealed class TdsReader
{
    readonly byte[] b; int p;
    public TdsReader(byte[] data, int pos = 0) { b = data; p = pos; }
    public bool End => p >= b.Length;
    public int Pos { get => p; set => p = value; }
    public byte Byte() => b[p++];
    public ushort UShort() { var v = BitConverter.ToUInt16(b, p); p += 2; return v; }
    public int Int() { var v = BitConverter.ToInt32(b, p); p += 4; return v; }
    public uint UInt() { var v = BitConverter.ToUInt32(b, p); p += 4; return v; }
    public long Long() { var v = BitConverter.ToInt64(b, p); p += 8; return v; }
    public ulong ULong() { var v = BitConverter.ToUInt64(b, p); p += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, p, r, 0, n); p += n; return r; }
    public string UString(int chars) { var s = Encoding.Unicode.GetString(b, p, chars * 2); p += chars * 2; return s; }
    public string BVarChar() => UString(Byte());

    public void SkipAllHeaders()
    {
        if (b.Length - p < 4) return;
        uint total = BitConverter.ToUInt32(b, p);
        if (total >= 4 && total <= b.Length - p && total < 1024) p += (int)total;
    }

    public static (string database, string app, int packetSize) Login7(byte[] d)
    {
        int packetSize = BitConverter.ToInt32(d, 8);
        string Field(int off)
        {
            int ib = BitConverter.ToUInt16(d, off), cch = BitConverter.ToUInt16(d, off + 2);
            return cch == 0 || ib + cch * 2 > d.Length ? "" : Encoding.Unicode.GetString(d, ib, cch * 2);
        }
        return (Field(68), Field(48), packetSize);
    }

    /// <summary>One RPC call: name (or sp_executesql for ProcID 10) and parameters.</summary>
    public (string proc, List<RpcParam> ps) Rpc()
    {
        string proc;
        ushort nameLen = UShort();
        if (nameLen == 0xFFFF)
        {
            ushort id = UShort();
            // Any other id becomes a name like "sp_proc1" instead of the system procedure that SQL
            // Server runs for that id, for example the cursor procedures.
            proc = id switch { 10 => "sp_executesql", 11 => "sp_prepare", 12 => "sp_execute", 13 => "sp_prepexec", 15 => "sp_unprepare", _ => "sp_proc" + id };
        }
        else proc = UString(nameLen);
        UShort(); // option flags
        var ps = new List<RpcParam>();
        while (!End && b[p] != 0xFF && b[p] != 0x80)
        {
            string name = BVarChar();
            byte status = Byte();
            var (type, value) = TypedValue();
            ps.Add(new RpcParam { Name = name.Length == 0 ? null : name, Type = type, Value = value, Output = (status & 1) != 0 });
        }
        return (proc, ps);
    }

    public bool NextRpc() { if (!End && (b[p] == 0xFF || b[p] == 0x80)) { p++; return !End; } return false; }

    (SqlType, object) TypedValue()
    {
        byte tt = Byte();
        switch (tt)
        {
            case 0x1F: return (SqlType.Int, null);
            case 0x30: return (SqlType.FromName("tinyint"), (long)Byte());
            case 0x32: return (SqlType.Bit, Byte() != 0 ? 1L : 0L);
            case 0x34: return (SqlType.FromName("smallint"), (long)(short)UShort());
            case 0x38: return (SqlType.Int, (long)Int());
            case 0x7F: return (SqlType.BigInt, Long());
            case 0x3B: return (SqlType.FromName("real"), (double)BitConverter.ToSingle(Bytes(4), 0));
            case 0x3E: return (SqlType.Float, BitConverter.ToDouble(Bytes(8), 0));
            case 0x3D: return (SqlType.DateTime, DateTimeValue(8));
            case 0x3A: return (SqlType.FromName("smalldatetime"), DateTimeValue(4));
            case 0x3C: return (SqlType.FromName("money"), MoneyValue(8));
            case 0x7A: return (SqlType.FromName("smallmoney"), MoneyValue(4));
            case 0x26: // INTN
                {
                    byte len = Byte(); byte vl = Byte();
                    var ty = len switch { 1 => SqlType.FromName("tinyint"), 2 => SqlType.FromName("smallint"), 4 => SqlType.Int, _ => SqlType.BigInt };
                    if (vl == 0) return (ty, null);
                    long v = vl switch { 1 => Byte(), 2 => (short)UShort(), 4 => Int(), _ => Long() };
                    return (ty, v);
                }
            case 0x68: { Byte(); byte vl = Byte(); return (SqlType.Bit, vl == 0 ? null : (object)(Byte() != 0 ? 1L : 0L)); }
            case 0x6D: { byte len = Byte(); byte vl = Byte(); var ty = len == 4 ? SqlType.FromName("real") : SqlType.Float; if (vl == 0) return (ty, null); return (ty, vl == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0)); }
            case 0x6E: { Byte(); byte vl = Byte(); return (SqlType.FromName("money"), vl == 0 ? null : MoneyValue(vl)); }
            case 0x6F: { Byte(); byte vl = Byte(); return (SqlType.DateTime, vl == 0 ? null : DateTimeValue(vl)); }
            case 0x6A: case 0x6C: case 0x37: case 0x3F:
                {
                    Byte(); byte prec = Byte(), scale = Byte();
                    var ty = SqlType.Numeric(prec, scale);
                    byte vl = Byte();
                    if (vl == 0) return (ty, null);
                    byte sign = Byte();
                    var mag = new BigInteger(Bytes(vl - 1), isUnsigned: true, isBigEndian: false);
                    decimal m = (decimal)mag;
                    for (int i = 0; i < scale; i++) m /= 10;
                    return (ty, SqlType.ToStore(sign == 0 ? -m : m));
                }
            case 0x24: { Byte(); byte vl = Byte(); return (SqlType.Guid, vl == 0 ? null : new Guid(Bytes(16)).ToString().ToUpperInvariant()); }
            case 0x28: { byte vl = Byte(); if (vl == 0) return (SqlType.FromName("date"), null); return (SqlType.FromName("date"), SqlType.FormatDate(new DateTime(1, 1, 1).AddDays(Int3()))); }
            case 0x29: case 0x2A: case 0x2B:
                {
                    byte scale = Byte(); byte vl = Byte();
                    var ty = SqlType.FromName(tt == 0x29 ? "time" : tt == 0x2A ? "datetime2" : "datetimeoffset");
                    if (vl == 0) return (ty, null);
                    int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    var tb = Bytes(tlen); long units = 0; for (int i = tlen - 1; i >= 0; i--) units = (units << 8) | tb[i];
                    for (int i = scale; i < 7; i++) units *= 10;
                    var ts = new TimeSpan(units);
                    if (tt == 0x29) return (ty, ts.ToString());
                    var d = new DateTime(1, 1, 1).AddDays(Int3()) + ts;
                    if (tt == 0x2B) { short off = (short)UShort(); d = d.AddMinutes(off); }
                    return (ty, SqlType.FormatDate(d));
                }
            case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                {
                    ushort max = UShort();
                    bool isChar = tt is 0xA7 or 0xAF or 0xE7 or 0xEF;
                    bool unicode = tt is 0xE7 or 0xEF;
                    if (isChar) Bytes(5);
                    var ty = new SqlType { Name = tt switch { 0xA5 => "varbinary", 0xAD => "binary", 0xA7 => "varchar", 0xAF => "char", 0xE7 => "nvarchar", _ => "nchar" }, Length = max == 0xFFFF ? -1 : (unicode ? max / 2 : max) };
                    byte[] data;
                    if (max == 0xFFFF) data = Plp();
                    else { ushort len = UShort(); data = len == 0xFFFF ? null : Bytes(len); }
                    if (data == null) return (ty, null);
                    return (ty, isChar ? (unicode ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data)) : data);
                }
            case 0x22: case 0x23: case 0x63:
                {
                    UInt();
                    if (tt != 0x22) Bytes(5);
                    var ty = SqlType.FromName(tt == 0x22 ? "image" : tt == 0x23 ? "text" : "ntext");
                    int len = Int();
                    if (len < 0) return (ty, null);
                    var data = Bytes(len);
                    return (ty, tt == 0x22 ? data : tt == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
                }
            case 0xF1:
                {
                    if (Byte() != 0) { BVarChar(); BVarChar(); UString(UShort()); }
                    var data = Plp();
                    return (SqlType.FromName("xml"), data == null ? null : Encoding.Unicode.GetString(data).TrimStart('\uFEFF'));
                }
        }
        // sql_variant (0x62), table-valued (0xF3) and CLR user-defined (0xF0) parameters end here,
        // although SQL Server accepts them.
        throw new SqlError(8016, $"The SQL stand-in does not read RPC parameters of TDS type 0x{tt:X2}.");
    }

    int Int3() { int v = b[p] | (b[p + 1] << 8) | (b[p + 2] << 16); p += 3; return v; }

    object DateTimeValue(int len)
    {
        var baseDate = new DateTime(1900, 1, 1);
        if (len == 4) { int days = UShort(); int mins = UShort(); return SqlType.FormatDate(baseDate.AddDays(days).AddMinutes(mins)); }
        int d = Int(); uint ticks = UInt();
        return SqlType.FormatDate(baseDate.AddDays(d).AddMilliseconds(Math.Round(ticks / 0.3)));
    }

    object MoneyValue(int len)
    {
        long v = len == 4 ? Int() : ((long)Int() << 32) | UInt();
        return SqlType.ToStore(v / 10000m);
    }

    byte[] Plp()
    {
        ulong total = ULong();
        if (total == 0xFFFFFFFFFFFFFFFF) return null;
        var ms = new MemoryStream();
        while (true)
        {
            uint chunk = UInt();
            if (chunk == 0) break;
            ms.Write(b, p, (int)chunk); p += (int)chunk;
        }
        return ms.ToArray();
    }
}
