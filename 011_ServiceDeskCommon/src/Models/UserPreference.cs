/*
 * Holds a user's display and incident-colouring preferences. The parameterless constructor sets a
 * full set of defaults. The record constructor reads a subset of columns and takes each fallback
 * from a fresh default instance, so both constructors agree on those fields.
 */
using Pridavex.Model.Interaction;


namespace ServiceDesk.Common.Models
{
    public class UserPreference
    {
        public decimal ID;
        public string Ref;
        public string AdminName;
        public decimal PartitionID;
        public decimal TranID;
        public decimal EffID;
        public int AdminID;
        public string PreferenceType;
        public int Status;
        public string HasUserData;
        public string Color1;
        public string Color2;
        public string Color3;
        public string IncMethodFlag;
        public string IncCalcMethod;
        public int IncCalcParam1;
        public int IncCalcParam2;
        public int IncCalcParam3;
        public int IncCalcParam4;
        public string ColumnSelect;
        public decimal SDParticipantFK;
        public decimal SDRoleFK;
        public int AdminGroupID;
        public decimal PartnerUserFK;
        public decimal DefaultServDeskDefnFK;
        public int EmailSendDelay;
        public string ShowNotesPaneFlag;
        public int RefreshInterval;
        public string ColumnConstrainedStringField;

        /// <summary>
        /// Defaults: preference type Inherited, status 1, the same three colours and 7/4
        /// calculation parameters as SDAdminPreferences, an email send delay of 5 and a refresh
        /// interval of 10.
        /// </summary>
        public UserPreference()
        {
            this.ID = 0;
            this.Ref = string.Empty;
            this.AdminName = string.Empty;
            this.PartitionID = 0;
            this.TranID = 0;
            this.EffID = 0;
            this.AdminID = 0;
            this.PreferenceType = "Inherited";
            this.Status = 1;
            this.HasUserData = "N";
            this.Color1 = "#FF0000";
            this.Color2 = "#FFC000";
            this.Color3 = "#92D050";
            this.IncMethodFlag = "N";
            this.IncCalcMethod = "CreationDate";
            this.IncCalcParam1 = 7;
            this.IncCalcParam2 = 4;
            this.IncCalcParam3 = 0;
            this.IncCalcParam4 = 0;
            this.ColumnSelect = string.Empty;
            this.SDParticipantFK = 0;
            this.SDRoleFK = 0;
            this.AdminGroupID = 0;
            this.PartnerUserFK = 0;
            this.DefaultServDeskDefnFK = 0;
            this.EmailSendDelay = 5;
            this.ShowNotesPaneFlag = "N";
            this.RefreshInterval = 10;
            this.ColumnConstrainedStringField = "assignee,category";
        }

        /// <summary>
        /// Reads eleven fields; all others keep the type defaults of null or 0 rather than the
        /// parameterless values, so Status is 0 and HasUserData is null here. Each fallback builds
        /// a whole new UserPreference just to read one default.
        /// </summary>
        public UserPreference( DataRecord dr )
        {
            // ID comes from the column "ContextId" and PreferenceType from "XPreferenceType".
            this.ID = dr.FindValue<decimal>( "ContextId", new UserPreference().ID );  
            this.PreferenceType = dr.FindValue<string> ( "XPreferenceType", new UserPreference().PreferenceType );  
            this.Color1 = dr.FindValue<string>("Color1", new UserPreference().Color1);  
            this.Color2 = dr.FindValue<string>("Color2", new UserPreference().Color2);  
            this.Color3 = dr.FindValue<string>("Color3", new UserPreference().Color3);
            this.IncCalcMethod = dr.FindValue<string>("IncCalcMethod", new UserPreference().IncCalcMethod);  
            // Only the first two calculation parameters are loaded; IncCalcParam3 and
            // IncCalcParam4 stay 0, which matches the parameterless default.
            this.IncCalcParam1 = dr.FindValue<int>("IncCalcParam1", new UserPreference().IncCalcParam1);  
            this.IncCalcParam2 = dr.FindValue<int>("IncCalcParam2", new UserPreference().IncCalcParam2);
            this.EmailSendDelay = dr.FindValue<int>("EmailSendDelay", new UserPreference().EmailSendDelay);
            this.ShowNotesPaneFlag = dr.FindValue<string>("ShowNotesPaneFlag", new UserPreference().ShowNotesPaneFlag);
            this.RefreshInterval = dr.FindValue<int>("RefreshInterval", new UserPreference().RefreshInterval);
        
        }
    }
}
