// Stand-in for the platform's Reporting shell, the part the report settings dialogs build on
// (Pridavex.Reporting.Common.*): the base of a report's settings dialog (AddEditDialog), the report it adds or
// edits (ReportInstance, with its parameters kept in dbo.reportInstance and dbo.reportInstanceParameter), and
// the time range helper. The report itself (its query and its rendering) is not rebuilt.
//
// A settings dialog's definition is Reports\<module>\<dialog class>.xml under the XML folder (the module being
// the last part of the dialog's namespace), as rIncidentLookup names its own. Its first meta-object holds the
// report's parameters. The dialog edits the saved report whose id comes with the interactive object
// "ReportInstanceId", else it adds one. When it opens, each parameter is a field of the dialog's record (with the
// saved values in Edit mode) and each constrained parameter gets its choices from the dialog's value handler.
// Save runs ValidateReportParameters and, when it passes, keeps the record's values as the report's parameters
// and answers with the report's id.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Hermes;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using Pridavex.Reporting.Common.Models;

namespace Pridavex.Reporting.Common.StandardReports
{
    public enum AddEditModeType
    {
        Add = 0,
        Edit = 1,
    }

    public abstract class AddEditDialog : DialogPage
    {
        public const string ReportInstanceIdKey = "ReportInstanceId";

        private DataManager dataManager;

        protected AddEditDialog()
        {
            string ns = GetType().Namespace ?? "";
            DialogFileName = @"Reports\" + ns.Substring(ns.LastIndexOf('.') + 1) + @"\" + GetType().Name + ".xml";
        }

        public AddEditModeType Mode { get; private set; }

        /// <summary>The report the dialog edits (a new one in Add mode).</summary>
        public ReportInstance ReportInstance { get; private set; }

        /// <summary>A connection to the platform database for the dialog's own queries, closed when the request ends.</summary>
        public DataManager ADODataManager
        {
            get { return dataManager ?? (dataManager = new DataManager()); }
        }

        private MetaObjectType Parameters
        {
            get { return MetaObjects.Find(RootDataObject.name) ?? new MetaObjectType(); }
        }

        protected override void Dialog_Init()
        {
            base.Dialog_Init();
            decimal id = InteractiveObjects.FindValue<decimal>(ReportInstanceIdKey);
            Mode = id == 0 ? AddEditModeType.Add : AddEditModeType.Edit;
            ReportInstance = id == 0 ? new ReportInstance { Dialog = GetType().FullName } : ReportInstance.Load(id, PartitionId, GetType().FullName);
        }

        protected override void Dialog_Start()
        {
            base.Dialog_Start();
            foreach (Field field in Parameters.Items)
            {
                DataField value = RootDataRecord.Find(field.name);
                if (value == null)
                    RootDataRecord.Items.Add(value = new DataField { name = field.name });
                if (Mode == AddEditModeType.Edit)
                {
                    value.FieldValue.Clear();
                    value.FieldValue.AddRange(ReportInstance.Parameters.Where(p => p.Name == field.name).Select(p => new FieldValue { value = p.Value }));
                }
            }
            foreach (ConstrainedStringField field in Parameters.Items.OfType<ConstrainedStringField>())
            {
                FieldValidValueCollection choices = Choices(field.name);
                if (choices != null)
                    field.FieldValidValue = choices;
            }
        }

        protected override void Dialog_Return()
        {
            base.Dialog_Return();
            if (dataManager != null)
                dataManager.CloseConnection();
        }

        /// <summary>What the dialog checks beyond its definition's required fields and lengths (which the platform has
        /// checked before Save runs); a report's dialog overrides it with its own rules.</summary>
        protected virtual bool ValidateReportParameters()
        {
            return true;
        }

        [InteractionControllerHandler("Save")]
        protected void Save()
        {
            SetInteractionResponse(KS_RESPONSE_CODES.NONE);
            if (!ValidateReportParameters())
            {
                if (Response.code == KS_RESPONSE_CODES.NONE)
                    SetInteractionResponse(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, false, true);
                return;
            }
            ReportInstance.Parameters.Clear();
            foreach (Field field in Parameters.Items)
            {
                DataField value = RootDataRecord.Find(field.name);
                if (value != null)
                    ReportInstance.Parameters.AddRange(value.FieldValue.Where(v => !string.IsNullOrEmpty(v.value))
                        .Select(v => new ParameterInstance { Name = field.name, Value = v.value }));
            }
            ReportInstance.Save(PartitionId);
            InteractiveObjects.Add(ReportInstanceIdKey, ReportInstance.Id);
            SetInteractionResponse(KS_RESPONSE_CODES.OK, true, true);
        }

        /// <summary>The choices the dialog's [ConstrainedStringDataHandler] gives for the parameter, or null.</summary>
        private FieldValidValueCollection Choices(string fieldName)
        {
            for (Type t = GetType(); t != typeof(AddEditDialog); t = t.BaseType)
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (method.GetCustomAttributes(typeof(ConstrainedStringDataHandlerAttribute), false).Cast<ConstrainedStringDataHandlerAttribute>()
                        .Any(a => a.Matches(RootDataObject.name, fieldName, ConstrainedStringDataEventType.determineValues)))
                        return (FieldValidValueCollection)method.Invoke(this, method.GetParameters().Length == 0 ? new object[0] : new object[] { null });
            return null;
        }
    }
}

namespace Pridavex.Reporting.Common.Models
{
    /// <summary>One value of a report parameter (a parameter of several values has one instance each).</summary>
    public class ParameterInstance
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A saved report: the settings dialog it belongs to and its parameters.</summary>
    public class ReportInstance
    {
        public ReportInstance()
        {
            Parameters = new List<ParameterInstance>();
        }

        public decimal Id { get; private set; }
        public string Dialog { get; set; }
        public List<ParameterInstance> Parameters { get; private set; }

        private static SqlCommand Command(SqlConnection connection, string sql, params object[] args)
        {
            var command = new SqlCommand(sql, connection);
            for (int i = 0; i < args.Length; i += 2)
                command.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            return command;
        }

        /// <summary>The report of that id in the partition, saved by that dialog; another is an error.</summary>
        public static ReportInstance Load(decimal id, decimal partitionId, string dialog)
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                object saved = Command(connection, "SELECT dialog FROM dbo.reportInstance WHERE id = @id AND partitionId = @partitionId",
                    "@id", id, "@partitionId", partitionId).ExecuteScalar();
                if (!dialog.Equals(saved))
                    throw new InvalidOperationException(string.Format("No report {0} of {1} in partition {2}.", id, dialog, partitionId));
                var report = new ReportInstance { Id = id, Dialog = dialog };
                using (SqlDataReader reader = Command(connection, "SELECT name, value FROM dbo.reportInstanceParameter WHERE reportInstanceFK = @id ORDER BY seq",
                    "@id", id).ExecuteReader())
                {
                    while (reader.Read())
                        report.Parameters.Add(new ParameterInstance { Name = reader.GetString(0), Value = reader.IsDBNull(1) ? null : reader.GetString(1) });
                }
                return report;
            }
        }

        /// <summary>Adds the report (it gets its id) or replaces the parameters of the saved one.</summary>
        public void Save(decimal partitionId)
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    if (Id == 0)
                    {
                        Id = Util.GetKID();
                        SqlCommand add = Command(connection, "INSERT INTO dbo.reportInstance (id, partitionId, dialog) VALUES (@id, @partitionId, @dialog)",
                            "@id", Id, "@partitionId", partitionId, "@dialog", Dialog);
                        add.Transaction = transaction;
                        add.ExecuteNonQuery();
                    }
                    SqlCommand clear = Command(connection, "DELETE FROM dbo.reportInstanceParameter WHERE reportInstanceFK = @id", "@id", Id);
                    clear.Transaction = transaction;
                    clear.ExecuteNonQuery();
                    for (int i = 0; i < Parameters.Count; i++)
                    {
                        SqlCommand keep = Command(connection, "INSERT INTO dbo.reportInstanceParameter (reportInstanceFK, seq, name, value) VALUES (@id, @seq, @name, @value)",
                            "@id", Id, "@seq", i, "@name", Parameters[i].Name, "@value", Parameters[i].Value);
                        keep.Transaction = transaction;
                        keep.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            }
        }
    }
}

namespace Pridavex.Reporting.Common
{
    /// <summary>
    /// The time range of a report's settings: the record's TimeRangeType is "LastNDays" (the NumberOfDays days up to
    /// the report's run) or a fixed range (StartDateTime to EndDateTime). The controls of the range not chosen are
    /// locked.
    /// </summary>
    public class TimeRangeHelper
    {
        public const string LastNDays = "LastNDays";

        /// <summary>Locks or unlocks the date and day-count controls for the record's time range type. Every range
        /// is offered whether or not the report runs on the SQL Server's scope (sqlServerScopeSelectable).</summary>
        public void HandleTimeRangeTypeChange(ViewControlCollection controls, DataRecord record, bool sqlServerScopeSelectable)
        {
            bool fixedRange = record.GetStringField("TimeRangeType") != LastNDays;
            foreach (ViewStringField control in controls.OfType<ViewStringField>())
            {
                if (control.name == "StartDateTime" || control.name == "EndDateTime")
                    control.editable = fixedRange;
                else if (control.name == "NumberOfDays")
                    control.editable = !fixedRange;
            }
        }
    }
}
