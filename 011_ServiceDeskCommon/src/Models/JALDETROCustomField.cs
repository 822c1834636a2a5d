/*
 * Maps a custom field definition record to an object and classifies its FieldFormat text into a
 * storage type. The record constructor copies the raw columns, including one position for each
 * storage type. A chain of case-insensitive comparisons then picks DataType and copies the
 * matching position into cfvPosition. BuildCustomFieldList applies that constructor to every
 * record of a DataObject and returns an empty list for null.
 */
using System.Collections.Generic;

using Pridavex.Model.Interaction;

using ServiceDesk.Common.enums;

namespace ServiceDesk.Common.Models
{
    public class JALDETROCustomField
    {
        public decimal Id;
        public decimal PartitionId;
        public decimal DeskId;
        public string Ref;
        public string Caption;
        public string FieldNameRef;
        public string FieldFormat;
        public string DefaultValue;
        public string cfvRef;
        public int FieldOrder;
        public int cfvNumericPos;
        public int cfvIntPos;
        public int cfvBoolPos;
        public int cfvDatePos;
        public int cfvStringPos;
        public int cfvBlobPos;
        public CustomFieldTypes DataType;
        /// <summary>
        /// Slot used for this field's value, taken from whichever of the per-type positions matches
        /// DataType; stays 0 when the format is not recognised.
        /// </summary>
        public int cfvPosition;

        #region Constructors
        /// <summary>
        /// Blank definition: DataType is Unknown, every number is 0 and every string is empty.
        /// </summary>
        public JALDETROCustomField()
        {
            this.DataType = CustomFieldTypes.Unknown;
            Id = PartitionId = DeskId = 0;
            Ref = Caption = FieldNameRef = FieldFormat = DefaultValue = cfvRef = string.Empty;
            cfvPosition = FieldOrder = cfvNumericPos = cfvIntPos = cfvBoolPos = cfvDatePos = cfvStringPos = cfvBlobPos = 0;
        }
        public JALDETROCustomField( DataRecord dr )
        {
           Id = dr.FindValue<decimal>("Id",0);
           PartitionId = dr.FindValue<decimal>("PartitionId",0);
           DeskId = dr.FindValue<decimal>("DeskId",0);
           // Ref comes from the lower-case column "ref". The second argument of each FindValue
           // call is the fallback, so absent columns give 0 or an empty string.
           Ref = dr.FindValue<string>("ref","");
           FieldNameRef = dr.FindValue<string>("FieldNameRef","");
           FieldFormat = dr.FindValue<string>("FieldFormat","");
           DefaultValue = dr.FindValue<string>("DefaultValue","");
           cfvRef = dr.FindValue<string>("cfvRef","");
           FieldOrder = dr.FindValue<int>("FieldOrder",0);
           cfvNumericPos = dr.FindValue<int>("cfvNumericPos",0);
           cfvIntPos = dr.FindValue<int>("cfvIntPos",0);
           cfvBoolPos = dr.FindValue<int>("cfvBoolPos",0);
           cfvDatePos = dr.FindValue<int>("cfvDatePos",0);
           cfvStringPos = dr.FindValue<int>("cfvStringPos",0);
           cfvBlobPos = dr.FindValue<int>("cfvBlobPos",0);

            #region - Custom Field Type -
            // Formats are compared ignoring case, so "richtext" or "DATETIME" match too. RichText
            // and MultiLineString are stored as blobs: FieldFormat "MultiLineString" with
            // cfvBlobPos 2 gives typeBlob and cfvPosition 2.
            if ( 
                (string.Compare( this.FieldFormat, "RichText", true ) == 0) 
                || (string.Compare( this.FieldFormat, "MultiLineString", true ) == 0))
            {
                this.DataType = CustomFieldTypes.typeBlob ;
                this.cfvPosition = this.cfvBlobPos;
            }
            else if ( 
                    ( string.Compare( this.FieldFormat, "List", true ) == 0 )
                    || ( string.Compare( this.FieldFormat, "String", true ) == 0 ) )
            {
                // List fields share the string slot with plain String fields.
                this.DataType = CustomFieldTypes.typeString  ;
                this.cfvPosition = this.cfvStringPos;
            }
            else if ( (string.Compare( this.FieldFormat, "Date", true ) == 0) || (string.Compare( this.FieldFormat, "Datetime", true ) == 0) )
            {
                this.DataType = CustomFieldTypes.typeDate   ;
                this.cfvPosition = this.cfvDatePos;
            }
            else if ( string.Compare( this.FieldFormat, "Integer", true ) == 0  )
            {
                this.DataType = CustomFieldTypes.typeInt   ;
                this.cfvPosition = this.cfvIntPos;
            }
            else if ( 
                (string.Compare( this.FieldFormat, "Rate", true ) == 0)
                || (string.Compare( this.FieldFormat, "Amt", true ) == 0)
                || (string.Compare( this.FieldFormat, "Quantity", true ) == 0))
            {
                // Rate, Amt and Quantity all share the numeric slot.
                this.DataType = CustomFieldTypes.typeNumeric;
                this.cfvPosition = this.cfvNumericPos;
            }
            else if ( string.Compare( this.FieldFormat, "Boolean", true ) ==0)
            {
                this.DataType = CustomFieldTypes.typeBool  ;
                this.cfvPosition = this.cfvBoolPos;
            }
            else
            {
                // Any other format, including an empty one when the column is missing, leaves
                // cfvPosition at its default of 0.
                this.DataType = CustomFieldTypes.Unknown;
            }
            #endregion 

        }
        #endregion Constructors

        /// <summary>
        /// Each record is converted on its own; a null DataObject returns an empty list rather than
        /// null.
        /// </summary>
        public static List<JALDETROCustomField> BuildCustomFieldList(DataObject doObj)
        {
            List<JALDETROCustomField> list = new List<JALDETROCustomField>();
            if (doObj != null)
            {
                foreach (DataRecord dr in doObj.DataRecord)
                {
                    list.Add(new JALDETROCustomField(dr));
                }
            }
            return list;
        }

    }
}
