/*
 * Selects custom field definitions that belong to one storage family, picking the WHERE filter and
 * the default sort column from a format name. Formats that share a position column are grouped:
 * String and List sort by cfvStringPos; Amt, Quantity and Rate by cfvNumericPos; Date and Datetime
 * by cfvDatePos; MultiLineString and RichText by cfvBlobPos. Integer and Boolean stand alone. Both
 * constructors run the same switch; the first then narrows the rows to one partition and desk,
 * while the second leaves them unrestricted.
 */
using Pridavex.AppFoundation.Data;
namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class GetCustomFieldsByFormat : SelectCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetCustomFieldsByFormat" /> class.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="deskID">The desk ID.</param>
        /// <param name="fieldFormat">The field format.</param>
        public GetCustomFieldsByFormat(decimal partitionID, decimal deskID, string fieldFormat)
        {
            // These parameters are referenced only by the clause appended after the switch.
            baseCommand.Parameters.AddWithValue("@partitionId", partitionID);
            baseCommand.Parameters.AddWithValue("@deskId", deskID);
            // Matching is exact and case-sensitive, so a value such as "string", an unknown format
            // or null falls to the default branch and is treated as String/List.
            switch (fieldFormat)
            {
                case "String":
                case "List":
                    this.BaseWhereSqlStatement = "(fieldFormat = 'String' or fieldFormat = 'List')";
                    this.DefaultOrderBySqlStatement = "cfvStringPos ASC";
                    break;
                case "Integer":
                    this.BaseWhereSqlStatement = "fieldFormat = 'Integer'";
                    this.DefaultOrderBySqlStatement = "cfvIntPos ASC";
                    break;
                case "Amt":
                case "Quantity":
                case "Rate":
                    // Any one of the three numeric formats selects all three; for example, "Rate"
                    // also returns Amt and Quantity fields, sorted by cfvNumericPos.
                    this.BaseWhereSqlStatement = "(fieldFormat = 'Amt' or fieldFormat = 'Rate' or fieldFormat = 'Quantity')";
                    this.DefaultOrderBySqlStatement = "cfvNumericPos ASC";
                    break;
                case "Date":
                case "Datetime":
                    this.BaseWhereSqlStatement = "(fieldFormat = 'Date' or fieldFormat = 'Datetime')";
                    this.DefaultOrderBySqlStatement = "cfvDatePos ASC";
                    break;
                case "Boolean":
                    this.BaseWhereSqlStatement = "fieldFormat = 'Boolean'";
                    this.DefaultOrderBySqlStatement = "cfvBoolPos ASC";
                    break;
                case "MultiLineString":
                case "RichText":
                    this.BaseWhereSqlStatement = "(fieldFormat = 'MultiLineString' or fieldFormat = 'RichText')";
                    this.DefaultOrderBySqlStatement = "cfvBlobPos ASC";
                    break;
                // Unrecognised input yields the String/List filter rather than an error or an
                // empty result.
                default:
                    this.BaseWhereSqlStatement = "(fieldFormat = 'String' or fieldFormat = 'List')";
                    this.DefaultOrderBySqlStatement = "cfvStringPos ASC";
                    break; //default to string
            }
            // The AND is appended after the switch, which works because every branch leaves either
            // a single comparison or a parenthesised OR group. For "List" the filter becomes
            // (fieldFormat = 'String' or fieldFormat = 'List') AND partitionid = @partitionId AND
            // deskID = @deskId; without the parentheses, the AND would bind only to the last OR
            // term.
            this.BaseWhereSqlStatement += " AND partitionid = @partitionId AND deskID = @deskId";
            // The column list omits title, which GetCustomFieldByRef does return.
            BaseSqlStatement = @"select id, ref, partitionId, fieldNameRef, fieldFormat, caption, defaultValue, fieldOrder, deskID, cfvStringPos, cfvBlobPos, cfvBoolPos, cfvIntPos, cfvNumericPos, cfvDatePos, cfvRef
                                FROM JALDETRO.CustomFields";
        }

        /// <summary>
        /// Binds no parameters and adds no partition or desk condition, so it matches every
        /// definition of the family in the table.
        /// </summary>
        public GetCustomFieldsByFormat(string fieldFormat)
        {
            switch (fieldFormat)
            {
                case "String":
                case "List":
                    this.BaseWhereSqlStatement = "(fieldFormat = 'String' or fieldFormat = 'List')";
                    this.DefaultOrderBySqlStatement = "cfvStringPos ASC";
                    break;
                case "Integer":
                    this.BaseWhereSqlStatement = "fieldFormat = 'Integer'";
                    this.DefaultOrderBySqlStatement = "cfvIntPos ASC";
                    break;
                case "Amt":
                case "Quantity":
                case "Rate":
                    this.BaseWhereSqlStatement = "(fieldFormat = 'Amt' or fieldFormat = 'Rate' or fieldFormat = 'Quantity')";
                    this.DefaultOrderBySqlStatement = "cfvNumericPos ASC";
                    break;
                case "Date":
                case "Datetime":
                    this.BaseWhereSqlStatement = "(fieldFormat = 'Date' or fieldFormat = 'Datetime')";
                    this.DefaultOrderBySqlStatement = "cfvDatePos ASC";
                    break;
                case "Boolean":
                    this.BaseWhereSqlStatement = "fieldFormat = 'Boolean'";
                    this.DefaultOrderBySqlStatement = "cfvBoolPos ASC";
                    break;
                case "MultiLineString":
                case "RichText":
                    this.BaseWhereSqlStatement = "(fieldFormat = 'MultiLineString' or fieldFormat = 'RichText')";
                    this.DefaultOrderBySqlStatement = "cfvBlobPos ASC";
                    break;
                default:
                    this.BaseWhereSqlStatement = "(fieldFormat = 'String' or fieldFormat = 'List')";
                    this.DefaultOrderBySqlStatement = "cfvStringPos ASC";
                    break; //default to string
            }
            BaseSqlStatement = @"select id, ref, partitionId, fieldNameRef, fieldFormat, caption, defaultValue, fieldOrder, deskID, cfvStringPos, cfvBlobPos, cfvBoolPos, cfvIntPos, cfvNumericPos, cfvDatePos, cfvRef
                                FROM JALDETRO.CustomFields";
        }
    }
}
