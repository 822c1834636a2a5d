namespace ServiceDesk.Common.enums
{
    /// <summary>
    /// Storage types of custom fields. The type* names give the slot column prefixes of
    /// JALDETRO.CustomFieldsValues (the name without "type", e.g. typeNumeric gives "Numeric3");
    /// the SQL type names are the column types the desk configuration adds.
    /// </summary>
    public enum CustomFieldTypes
    {
        Unknown = 0,
        typeString = 1,
        typeInt = 2,
        typeNumeric = 3,
        typeDate = 4,
        typeBool = 5,
        typeBlob = 6,
        VARCHAR = 7,
        INTEGER = 8,
        DOUBLE = 9,
        DATETIME = 10,
        BOOLEAN = 11,
        TEXT = 12
    }
}
