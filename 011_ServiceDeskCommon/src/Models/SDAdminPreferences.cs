/*
 * Holds an admin's colour and threshold-day preferences. Both constructors share the same
 * defaults: three colours, 7 high and 4 medium threshold days, and CreationDate as the calculation
 * method.
 */
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.Models
{
    public class SDAdminPreferences
    {
        public decimal Id;
        public decimal PartitionId;
        public string Color1;
        public string Color2;
        public string Color3;
        public int HighThresholdDays;
        public int MedThresholdDays;
        public string CalcMethod;

        private string sHighThreshholdDays;
        private string sMedThresholdDays;

        #region Constructors
        public SDAdminPreferences()
        {
            this.Id = 0;
            this.PartitionId = 0;
            this.Color1 = "#FF0000";
            this.Color2 = "#FFC000";
            this.Color3 = "#92D050";
            this.HighThresholdDays = 7;
            this.MedThresholdDays = 4;
            this.CalcMethod = "CreationDate";

        }
        public SDAdminPreferences( DataRecord dr )
        {
            this.Id = dr.FindValue<decimal>( "Id", 0 );  
            this.PartitionId = dr.FindValue<decimal>("PartitionId",0);  
            this.Color1 = dr.FindValue<string> ( "Color1", "#FF0000") ;  
            this.Color2 = dr.FindValue<string>("Color2","#FFC000");  
            this.Color3 = dr.FindValue<string> ( "Color3","#92D050") ;
            this.CalcMethod = dr.FindValue<string>("CalcMethod", "CreationDate"); 
            // The thresholds are read as text and parsed afterwards; a missing column falls back
            // to "7" or "4", which parse to 7 and 4.
            this.sHighThreshholdDays = dr.FindValue<string>("HighThresholdDays", "7");
            this.sMedThresholdDays = dr.FindValue<string>("MedThresholdDays", "4");
            // TryParse writes 0 when parsing fails, so a stored value such as "seven" gives 0
            // rather than the default 7.
            int.TryParse( this.sHighThreshholdDays, out this.HighThresholdDays );
            int.TryParse( this.sMedThresholdDays, out this.MedThresholdDays );
        }
        #endregion Constructors

    }

}
