// Stand-in for the platform's interaction side of its application plug-ins (Pridavex.Application,
// continued): a plug-in reached by an interaction (a dialog or windowless action of the web UI, or a page
// that chained to it) gets an InteractionDialogRequest as its message data and answers with a DialogResponse:
// its response (InteractionDialogResponse), its form's record and messages, the validation errors. Marked
// rows of a list are read as the platform does: the listed IDs, or, when the whole list is marked, every key
// of the list's view (its filter applied) but the listed IDs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Context;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using VField = Pridavex.Model.ViewDefinition.Field;

namespace Pridavex.Application
{
    public partial class GenericPluginBase
    {
        private InteractionDialogRequest dialogRequest;
        private bool dialogRequestRead;
        private Response dialogResponse;

        /// <summary>The interaction request the plug-in was sent (null when its data is no interaction request).</summary>
        public InteractionDialogRequest InteractionDialogRequest
        {
            get
            {
                if (!dialogRequestRead)
                {
                    dialogRequestRead = true;
                    string data = MTTransaction == null || MTTransaction.Request == null ? null : MTTransaction.Request.Data;
                    if (!string.IsNullOrEmpty(data) && data.Contains("InteractionDialogRequest"))
                    {
                        try { dialogRequest = Model.Interaction.InteractionDialogRequest.Read(data); }
                        catch (InvalidOperationException) { dialogRequest = null; }
                    }
                    if (dialogRequest != null && dialogRequest.activeController == null)
                        dialogRequest.activeController = "";
                }
                return dialogRequest;
            }
            set
            {
                dialogRequest = value;
                dialogRequestRead = true;
            }
        }

        /// <summary>The response the plug-in gives the interaction.</summary>
        public Response InteractionDialogResponse
        {
            get
            {
                if (dialogResponse == null)
                    dialogResponse = new Response { code = KS_RESPONSE_CODES.OK, InteractiveInterface = new InteractiveInterface() };
                return dialogResponse;
            }
            set { dialogResponse = value; }
        }

        /// <summary>The record and messages of the plug-in's form (its root data object).</summary>
        public virtual DataObject RootDataObject
        {
            get
            {
                if (rootDataObject == null)
                {
                    rootDataObject = new DataObject(GetType().Name);
                    rootDataObject.DataRecord.Add(new DataRecord());
                }
                return rootDataObject;
            }
            set { rootDataObject = value; }
        }

        private DataObject rootDataObject;

        public DataRecord RootDataRecord { get { return RootDataObject.DataRecord[0]; } }

        /// <summary>The validation errors of the form.</summary>
        public List<ValidationError> ValidationErrors { get { return validationErrors ?? (validationErrors = new List<ValidationError>()); } }

        private List<ValidationError> validationErrors;

        /// <summary>What the plug-in answers an interaction with; null for a message that is no interaction.</summary>
        private object GetDialogResponse()
        {
            if (InteractionDialogRequest == null)
                return null;
            return new DialogResponse { Response = InteractionDialogResponse, DataObject = RootDataObject, ValidationErrors = ValidationErrors };
        }

        /// <summary>The marked object of the list the plug-in was started from (activeObjectName), else the first one.</summary>
        public MarkedObject GetActiveMarkedObject()
        {
            InteractionDialogRequest request = InteractionDialogRequest;
            if (request == null || request.MarkedObjects == null || request.MarkedObjects.Count == 0)
                return null;
            return request.MarkedObjects.FirstOrDefault(m => string.Equals(m.objectName, request.activeObjectName, StringComparison.OrdinalIgnoreCase))
                   ?? request.MarkedObjects[0];
        }

        public string[] GetMarkedItems(string viewName)
        {
            return GetMarkedItems(viewName, null);
        }

        /// <summary>
        /// The keys marked in that list: its listed IDs; when the whole list is marked, every key of the list's view
        /// (its filter) but the listed IDs. None when the list is not marked.
        /// </summary>
        public string[] GetMarkedItems(string viewName, IFilterParameterHost host)
        {
            InteractionDialogRequest request = InteractionDialogRequest;
            MarkedObject marked = request == null || request.MarkedObjects == null ? null
                : request.MarkedObjects.FirstOrDefault(m => string.Equals(m.objectName, viewName, StringComparison.OrdinalIgnoreCase));
            if (marked == null)
                return new string[0];
            List<string> listed = marked.ID.Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
            if (marked.selectionMode != KS_SELECTION_MODES.selectAll)
                return listed.ToArray();
            IFilterParameterHost parameters = host ?? new FilterParameterHost(this);
            ViewDocument doc = ViewDocument.Create(viewName, parameters, CurrentRoleName);
            VField key = doc.Fields.FirstOrDefault(f => f is Pridavex.Model.ViewDefinition.KeyField);
            var keys = new List<string>();
            using (SqlDataReader reader = doc.ExecuteQuery(parameters, ViewDocument.GetAdminFilter(parameters, marked), 0, null))
            {
                int ordinal = reader.GetOrdinal(key == null ? "ref" : key.ColumnName);
                while (reader.Read())
                {
                    string value = Convert.ToString(reader.GetValue(ordinal), CultureInfo.InvariantCulture);
                    if (!listed.Contains(value) && !keys.Contains(value))
                        keys.Add(value);
                }
            }
            return keys.ToArray();
        }

        /// <summary>The value of the interactive input of that name as T (default when there is none).</summary>
        public T DeserializeResponseInput<T>(string name)
        {
            InteractionDialogRequest request = InteractionDialogRequest;
            if (request == null || request.InteractiveInput == null)
                return default(T);
            return request.InteractiveInput.FindValue<T>(name);
        }

        /// <summary>Hands a value back to the platform (and the page or plug-in it goes on to) under that name.</summary>
        public void SerializeResponseOutput(string name, object value)
        {
            InteractionDialogResponse.InteractiveOutput_.RemoveAll(o => o.name == name);
            InteractionDialogResponse.InteractiveOutput_.Add(new InteractiveObject { name = name, Value = value });
        }

        /// <summary>A validation error on a field of the form.</summary>
        public void AddValidationError(string fieldName, string message)
        {
            ValidationErrors.Add(new ValidationError { fieldName = fieldName, message = message });
        }

        public void AddSystemError(string message, Exception ex)
        {
            AddSystemError(message + " " + ex.Message, GetType().FullName);
        }
    }

    /// <summary>A plug-in's answer to an interaction: its response, its form's record and messages, the validation errors.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlRoot("DialogResponse", Namespace = InteractionNamespace.Uri)]
    public class DialogResponse
    {
        public DialogResponse() { ValidationErrors = new List<ValidationError>(); }

        public Response Response { get; set; }
        public DataObject DataObject { get; set; }

        [XmlElement("ValidationError")]
        public List<ValidationError> ValidationErrors { get; set; }

        public static DialogResponse Read(string xml)
        {
            using (var reader = new StringReader(xml))
                return (DialogResponse)new XmlSerializer(typeof(DialogResponse)).Deserialize(reader);
        }
    }
}

namespace Pridavex.Context
{
    public partial class KTransactionTemplate
    {
        /// <summary>The template in a document element of its own (a dialog definition's Transaction element).</summary>
        public static KTransactionTemplate FromElement(XmlElement element)
        {
            var document = new XmlDocument { XmlResolver = null };
            document.AppendChild(document.ImportNode(element, true));
            return new KTransactionTemplate(document);
        }
    }
}
