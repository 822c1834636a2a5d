/*
 * Lets the signed-in user view and save personal preferences. Dialog_Start looks up stored
 * preferences and picks Edit mode if a record exists, or Add mode with default values if not. It
 * then fills root data record keys that HandleSave reads back. The mode must survive between
 * requests: Dialog_Return stores it in InteractiveObjects after the init-screen request, and
 * Dialog_Init restores it on later requests. Save builds a fresh UserPreference from session
 * header values and the edited fields, then adds or updates it according to that mode.
 */
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.UserPreferences;
using ServiceDesk.Common.Dialogs;
using ServiceDesk.Common.Models;
using System;

namespace ServiceDesk.CommonConfiguration.UserPreferences.Dialogs
{
    public class UserPreferencesDialogScreen : AddEditDialog
    {
        public UserPreferencesDialogScreen()
        {
            this.DialogFileName = "ServiceDesk\\CommonConfiguration\\UserPreferences\\Dialogs\\xml\\UserPreferencesDialogScreen.xml"; 
        }

        protected override void Dialog_Init()
        {
            base.Dialog_Init();

            // The key is the full type name plus "_Mode", the same key Dialog_Return writes. On
            // the opening request nothing is stored yet, and Dialog_Start sets Mode itself.
            this.Mode = this.InteractiveObjects.FindValue<AddEditMode>(this.GetType().FullName + "_Mode");
        }

        protected override void Dialog_Start()
        {
            decimal partnerId = this.PartitionId;
            int userId = hermes.HermesHeader.AdminID;
            int langId = hermes.HermesHeader.langId;
            decimal partnerUserId = hermes.HermesHeader.PartnerUserId.ToDecimal();

            UserPreference currentPreferences = null;
            
            // The lookup uses the partition plus three session header values. A null record means
            // this user has no stored preferences yet.
            DataRecord rec = UserPreferencesDataProvider.GetUserPreferences(partnerId, userId, langId, partnerUserId);

            if (rec != null)
            {
                currentPreferences = new UserPreference(rec);
                this.Mode = AddEditMode.Edit;
            }
            else
            {
                // A new UserPreference supplies the default values shown to the user in Add mode.
                currentPreferences = new UserPreference();
                this.Mode = AddEditMode.Add;
            }     

            // Save does not read back ContextId, ContextName or PreferenceType. The other keys are
            // read back by HandleSave with the same names, so renaming one here needs the matching
            // change there.
            this.RootDataRecord.Add("ContextId",hermes.HermesHeader.PartnerUserId);
            this.RootDataRecord.Add("ContextName", hermes.HermesHeader.UserName);
            this.RootDataRecord.Add("PreferenceType", currentPreferences.PreferenceType);
            this.RootDataRecord.Add("EmailSendDelay", currentPreferences.EmailSendDelay);
            this.RootDataRecord.Add("refreshInterval", currentPreferences.RefreshInterval);
            this.RootDataRecord.Add("date_range_combobox", currentPreferences.IncCalcMethod);
            this.RootDataRecord.Add("tier1_date_string", currentPreferences.IncCalcParam1);
            this.RootDataRecord.Add("date_color_picker_control_one", currentPreferences.Color1);
            this.RootDataRecord.Add("date_color_picker_control_two", currentPreferences.Color2);
            this.RootDataRecord.Add("tier2_date_string", currentPreferences.IncCalcParam2);
            this.RootDataRecord.Add("date_color_picker_control_three", currentPreferences.Color3);
            this.RootDataRecord.Add("showNotesPaneFlag", currentPreferences.ShowNotesPaneFlag);

            base.Dialog_Start();
        }


        protected override void Dialog_Return()
        {
            // The mode Dialog_Start chose is carried forward from the opening request, so Save knows
            // whether to add or update.
            if (this.Response != null && this.InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN)
            {
                this.InteractiveObjects.Add(this.GetType().FullName + "_Mode", this.Mode);
            }

            base.Dialog_Return();
        }

        [InteractionControllerHandler("Save")]
        private void HandleSave()
        {
            try
            {
                UserPreference newPreferences = new UserPreference();

                {
                    // Every field is set from scratch rather than copied from the loaded record.
                    // Identity and audit values come from the session header, and the rest come
                    // from the edited root data record.
                    newPreferences.ID = this.GetKID();
                    // Builds the reference from the user name. For example, a user name "ops"
                    // gives "User||ops".
                    newPreferences.Ref = "User||" + hermes.HermesHeader.UserName;
                    newPreferences.AdminName = hermes.HermesHeader.UserName;
                    newPreferences.PartitionID = this.PartitionId;
                    newPreferences.TranID = hermes.HermesHeader.TranID;
                    newPreferences.EffID = hermes.HermesHeader.EffectiveID;
                    newPreferences.AdminID = hermes.HermesHeader.AdminID;
                    // Saved as "Assigned" regardless of the PreferenceType shown on the screen.
                    newPreferences.PreferenceType = "Assigned";
                    // Each edited field falls back to the matching value of a new UserPreference,
                    // so a missing key saves the same default that Add mode displayed.
                    newPreferences.Color1 = this.RootDataRecord.FindValue<string>("date_color_picker_control_one", new UserPreference().Color1);
                    newPreferences.Color2 = this.RootDataRecord.FindValue<string>("date_color_picker_control_two", new UserPreference().Color2);
                    newPreferences.Color3 = this.RootDataRecord.FindValue<string>("date_color_picker_control_three", new UserPreference().Color3);
                    newPreferences.IncCalcMethod = this.RootDataRecord.FindValue<string>("date_range_combobox", new UserPreference().IncCalcMethod);
                    // The tier values are stored under "_string" keys but read as int.
                    newPreferences.IncCalcParam1 = this.RootDataRecord.FindValue<int>("tier1_date_string", new UserPreference().IncCalcParam1);
                    newPreferences.IncCalcParam2 = this.RootDataRecord.FindValue<int>("tier2_date_string", new UserPreference().IncCalcParam2);
                    // AdminGroupID takes the same header AdminID value as AdminID.
                    newPreferences.AdminGroupID = hermes.HermesHeader.AdminID;
                    newPreferences.PartnerUserFK = hermes.HermesHeader.PartnerUserId.ToDecimal();
                    newPreferences.EmailSendDelay = this.RootDataRecord.FindValue<int>("EmailSendDelay", new UserPreference().EmailSendDelay);
                    newPreferences.ShowNotesPaneFlag = this.RootDataRecord.FindValue<string>("showNotesPaneFlag", new UserPreference().ShowNotesPaneFlag);
                    newPreferences.RefreshInterval = this.RootDataRecord.FindValue<int>("refreshInterval", new UserPreference().RefreshInterval);
                }

                // Add is set only when no record was found at start; otherwise the existing record
                // is updated.
                if (this.Mode == AddEditMode.Add)
                {
                    UserPreferencesDataProvider.AddUserPreference(newPreferences);
                }
                else
                {
                    UserPreferencesDataProvider.UpdateUserPreference(newPreferences);
                }

                // Reached only if the add or update call did not throw. Otherwise the catch
                // records a system error and no completed response is set.
                this.SetInteractionResponse(KS_RESPONSE_CODES.COMPLETED, true);
            }
            catch (Exception ex)
            {
                this.AddSystemError(ex);
            }
        }
    }
}
