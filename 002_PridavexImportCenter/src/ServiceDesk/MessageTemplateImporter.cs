namespace Pridavex.ImportCenter.ServiceDesk
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;

    using Pridavex.ImportCenter;
    using Pridavex.Module;
    using Pridavex.Model.Interaction;

    /// <summary>
    /// Importer for service desk message templates; the file is streamed with an XmlReader and
    /// handed on to the template import/export object, which reports which templates it skipped.
    /// </summary>
    [Pridavex.Module.PridavexModule(AssociatedModuleId = PridavexModules.ServiceDesk),
        Pridavex.Module.PridavexImporter(Name = "SDMsgTemplateImporter", DisplayName = "Service Desk Message Templates", MessageMapFile = "SDMsgTemplateMessages.xml", DialogDefinitionFile = "SDMsgTemplateImport.xml")]
    class MessageTemplateImporter : ImporterUI, IPridavexImporter
    {
        const string INCIDENT_ROOTNODE = "SDMessageTemplates";
        const string INCIDENT_NAMESPACE = "http://www.pridavex.com/vsa/2007/12/SDMessageTemplate.xsd";

        State _state = null;

        public Pridavex.Model.Interaction.State SessionState
        {
            set { _state = value; }
        }

        #region IPridavexImporter Members

        /// <summary>
        /// Returns true only when the file exists and its first element matches the expected root
        /// name and namespace; on false the reason is already added to the response and reader may
        /// be null.
        /// </summary>
        private bool IsValid(string fullPath, ImportResponse response, out XmlReader reader)
        {
            bool result = false;
            reader = null;

            if (string.IsNullOrEmpty(fullPath))
            {
                response.AddError("NoFile");
            }
            else if (!File.Exists(fullPath))
            {
                response.AddError("FileNotFound", Path.GetFileName(fullPath));
            }
            else
            {
                // Only the first entry of the root map is checked, so adding a second entry there
                // has no effect on validation.
                KeyValuePair<string,string> rootElementNamespaces = this.RootElementNamesAndNamespaces.FirstOrDefault();
                
                ///Open the .SDEXport file, there is rootnode that differs per type of data that
                ///can be exported (incident templates, notes, or meetings) check that file is valid.

                reader = XmlReader.Create(fullPath);
                //Advances the reader to the next element (incident template, note, meeting).
                reader.MoveToContent();

                //Make sure the root node of this XML file is what we want, otherwise show error
                if (reader.IsStartElement(rootElementNamespaces.Key, rootElementNamespaces.Value))
                {
                    result = true;
                }
                else
                {
                    response.AddError("LoadFailed", Path.GetFileName(fullPath));
                }
            }
            return result;
        }

        public void ProcessImport(ImportRequest request, ImportResponse response)
        {
            Pridavex.ServiceDesk.rMessageTemplateImportExport imp = null;

            Dictionary<string, string> skippedTemplates = null;
            try
            {
                XmlReader reader;
                // The reader check guards the case where IsValid returns true without opening a
                // file.
                if (this.IsValid(request.FileLocation, response, out reader) && reader != null)
                {
                    // Overwrite is on only for the exact value "1"; a missing or other value
                    // leaves existing templates in place.
                    bool OverwriteExistingTemplates = request.FormFields["OverwriteExistingTemplates"] == "1";

                    imp = new Pridavex.ServiceDesk.rMessageTemplateImportExport(new ProxyTransactionHost(this._state));

                    // The transaction and its response are created when absent so the template
                    // calls have somewhere to record results.
                    if (imp.hermes.MTTransaction == null)
                    {
                        imp.hermes.MTTransaction = new Hermes.mTTransaction();
                    }

                    if (imp.hermes.MTTransaction.Response == null)
                    {
                        imp.hermes.MTTransaction.Response = new Hermes.response();
                    }


                    // The returned map holds name to ID of templates that were not imported; they
                    // are reported in finally so that skips already known are listed even if a
                    // later step throws.
                    skippedTemplates = imp.CreateMessageTemplates(OverwriteExistingTemplates, reader);
                }

            }
            catch (Exception ex)
            { 
                // Exception text and stack trace go back to the user, and the full exception is
                // also written to the system error log.
                response.AddError("Exception: " + ex.Message + " Stack Trace: " + ex.StackTrace );
                global::ServiceDesk.Common.CommonFunctions.InternalAddSystemError("Message Templates Import : " + ex, GetType().FullName);
            }
            finally
            {
                if (skippedTemplates != null)
                {
                    foreach (KeyValuePair<string, string> kp in skippedTemplates)
                    {
                        /// <KeyValue Key="EXTEXP.SD.MSGTEMPLATE.SkippedTemplate">Skipped Template: Name="{0}" ID="{1}"</KeyValue>
                        /// <KeyValue Key="EXTEXP.SD.MSGTEMPLATE.SkippedTemplate.Warn1">This message template already exists and Overwrite Existing Templates was not checked.</KeyValue>
                        /// <KeyValue Key="EXTEXP.SD.MSGTEMPLATE.SkippedTemplate.Warn2">This message template already exists in a service desk that the current user does not have role/scope access to.</KeyValue>
                        response.AddMessage("SkippedTemplate", kp.Key, kp.Value);
                    }
                }
            }
        }
        #endregion

        #region ImporterUI Members

        /// <summary>
        /// A new dictionary is built on every read; it holds the single root element name and
        /// namespace that IsValid accepts.
        /// </summary>
        public Dictionary<string, string> RootElementNamesAndNamespaces
        {
            get
            {
                Dictionary<string, string> elements = new Dictionary<string, string>();
                elements.Add(INCIDENT_ROOTNODE, INCIDENT_NAMESPACE);
                return elements;
            }
        }

        #endregion

        public void ValidateImport(ImportRequest request, ValidateResponse response)
        {
        }

        public override void Initialize()
        {
        }

    }

}
