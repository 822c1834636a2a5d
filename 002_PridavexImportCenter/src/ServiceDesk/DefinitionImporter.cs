/*
 * Loads an uploaded service desk definition file, checks it, and creates the service desk from it
 * through the import center. Initialize runs when the dialog opens: it loads the file and fills
 * the form with its name, prefix, date and size. ValidateImport loads the file again with the
 * prefix from the form, reports any problems, and keeps the loaded rCreateServiceDesk in the
 * plugin field. ProcessImport then works only on that stored object, so it does nothing unless a
 * validation passed on this instance. IsValid is the loading and checking step that both entry
 * points share, and IsSDPrefixUnique compares a prefix with those already in the partition.
 */
namespace Pridavex.ImportCenter.ServiceDesk
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    using Hermes;
    using Pridavex.ImportCenter;
    using Pridavex.Module;
    using Pridavex.Model.Interaction;

    using global::ServiceDesk.Common;

    [Pridavex.Module.PridavexModule(AssociatedModuleId = PridavexModules.ServiceDesk),
    Pridavex.Module.PridavexImporter(Name = "SDDefinitionsImporter", DisplayName = "Service Desk Definitions", MessageMapFile = "SDDefinitionsMessages.xml", DialogDefinitionFile = "SDDefinitionsImportMessages.xml")]
    class DefinitionImporter : ImporterUI, IPridavexImporter
    {
        /// <summary>
        /// Root element name, which the file is searched for and which
        /// RootElementNamesAndNamespaces advertises to the host.
        /// </summary>
        const string DEFINITION_ROOTNODE = "ServiceDeskExport";
        const string DEFINITION_NAMESPACE = "http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export";

        /// <summary>
        /// Session state set by the host; IsSDPrefixUnique, IsValid and the transaction hosts all
        /// read it.
        /// </summary>
        State _state = null;
        /// <summary>
        /// Definition loaded and accepted by ValidateImport, which ProcessImport later uses; null
        /// until a validation succeeds.
        /// </summary>
        private Pridavex.ServiceDesk.rCreateServiceDesk plugin;

        public Pridavex.Model.Interaction.State SessionState
        {
            set { _state = value; }
        }

        /// <summary>
        /// Returns false if any prefix already defined in the partition matches the given one,
        /// ignoring case and anything from the first '{' onward.
        /// </summary>
        private bool IsSDPrefixUnique(string servDeskPrefix)
        {
            bool unique = true;

            LIST ids = new LIST();

            hermes hermes = new hermes();
            hermes.HermesHeader = _state.GetHeader();
            ids = ReadDataLists.ReadDataListServDeskDefnPrefix(hermes, _state.PartitionId);


            // Only the part before '{' is compared, e.g. "HD{x}" is compared as "HD"; a '{' at
            // position 0 is not cut because loc must be above zero.
            int loc = servDeskPrefix.IndexOf('{');
            if (loc > 0)
            {
                servDeskPrefix = servDeskPrefix.Substring(0, loc);
            }
            
            // The loop checks all entries and does not stop at the first match; the result only
            // changes from true to false.
            foreach (Item id in ids)
            {
                string existingId = id.Value;

                loc = existingId.IndexOf('{');
                if (loc > 0)
                {
                    existingId = existingId.Substring(0, loc);
                }

                
                // Case is ignored, so "hd" and "HD" count as the same prefix.
                if (existingId.Equals(servDeskPrefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    unique = false;
                }
            }
            return unique;
        }

        #region IPridavexImporter Members

        /// <summary>
        /// Tells the host which root element and namespace identify a file this importer handles.
        /// </summary>
        public Dictionary<string, string> RootElementNamesAndNamespaces
        {
            get
            {
                Dictionary<string, string> elements = new Dictionary<string, string>();
                elements.Add(DEFINITION_ROOTNODE, DEFINITION_NAMESPACE);
                return elements;
            }
        }

        /// <summary>
        /// Loads the service desk definition from the file and checks that its prefix can be used.
        /// </summary>
        /// <param name="fullPath">The name of the file to be imported.</param>
        /// <param name="serviceDeskPrefix"></param>
        /// <param name="errors"></param>
        /// <param name="plugin"></param>
        /// <returns></returns>
        private bool IsValid(string fullPath, string serviceDeskPrefix, List<string> errors, out Pridavex.ServiceDesk.rCreateServiceDesk plugin)
        {
            // Checks the file step by step, adds error codes to the list, and gives back the
            // loaded definition through plugin even when the prefix check then fails.
            bool result = false;
            plugin = null;

            // Callers that pass null get a fresh list here, but that list is not returned, so
            // those callers cannot see the errors.
            if (errors == null)
            {
                errors = new List<string>();
            }

            if (string.IsNullOrEmpty(fullPath))
            {
                errors.Add("NoFile");
            }
            else if (!File.Exists(fullPath))
            {
                errors.Add("FileNotFound");
            }
            else
            {

                XmlDocument doc = new XmlDocument();
                // With no resolver the document does not fetch external resources such as DTDs
                // while it loads.
                doc.XmlResolver = null;
                doc.Load(fullPath);

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("sd", DEFINITION_NAMESPACE);

                //get the root node data.
                XmlNode ndCreate = doc.DocumentElement.SelectSingleNode("//sd:" + DEFINITION_ROOTNODE, nsmgr);

                // A file without the expected root element in the namespace stops the check here,
                // with LoadFailed and no plugin.
                if (ndCreate == null)
                {
                    errors.Add("LoadFailed");
                    return result;
                }

                // The definition is created on a transaction host for this session and initialized
                // before it loads the XML node.
                plugin = new Pridavex.ServiceDesk.rCreateServiceDesk(new ProxyTransactionHost(_state));

                plugin.Initialize();

                // A false result from LoadXML becomes the NoFeature error.
                result = plugin.LoadXML(ndCreate);

                if (!result)
                {
                    errors.Add("NoFeature");
                }
                else 
                {
                    // An empty prefix takes the file's own prefix, so the uniqueness test below is
                    // skipped.
                    if (string.IsNullOrEmpty(serviceDeskPrefix))
                    {
                        serviceDeskPrefix = plugin.Prefix;
                    }
                    // A uniqueness lookup is made only when the requested prefix differs from the
                    // file's, compared case-sensitively; otherwise the file's prefix is accepted.
                    if (!plugin.Prefix.Equals(serviceDeskPrefix) && !IsSDPrefixUnique(serviceDeskPrefix))
                    {
                        errors.Add("DuplicateServiceDesk");
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Validates the uploaded file against the prefix typed on the form, and stores the loaded
        /// definition on success for ProcessImport.
        /// </summary>
        public void ValidateImport(ImportRequest request, ValidateResponse response)
        {
            string fullPath = request.FileLocation;
            Pridavex.ServiceDesk.rCreateServiceDesk plugin = null;

            List<string> errors = new List<string>();

            string serviceDeskPrefix = request.FormFields["txtSDPrefix"];

            // The plugin from IsValid is not stored when validation fails, so an earlier
            // successful validation's plugin stays in the field.
            if(!IsValid(fullPath, serviceDeskPrefix, errors, out plugin))
            {
                foreach (string error in errors)
                {
                    // These two error codes get the bare file name as a message argument, and the
                    // rest are reported without one.
                    if (error.Equals("FileNotFound") || error.Equals("LoadFailed"))
                    {
                        response.AddError(error, Path.GetFileName(request.FileLocation));
                    }
                    else
                    {
                        response.AddError(error);
                    }
                }
            }
            else
            {
                // The prefix typed on the form (checked above) replaces the file's.
                if (!string.IsNullOrEmpty(serviceDeskPrefix))
                {
                    // The prefix is written both to the loaded definition and to the service desk
                    // object it exposes.
                    plugin.GetServDesk.SDPrefix = plugin.Prefix = serviceDeskPrefix;
                }
                // Storing the plugin is what lets ProcessImport act; the state now spans two calls
                // on this instance.
                this.plugin = plugin;
            }
        }

        /// <summary>
        /// Processes the definition that ValidateImport loaded and checked.
        /// </summary>
        public void ProcessImport(ImportRequest request, ImportResponse response)
        {
            try
            {
                // Without a prior successful validation, the import returns without any error or
                // message.
                if (this.plugin != null)
                {
                    // The transaction and its response are created before Process if the host has
                    // none yet.
                    if (this.plugin.hermes.MTTransaction == null)
                    {
                        this.plugin.hermes.MTTransaction = new mTTransaction();
                    }

                    if (this.plugin.hermes.MTTransaction.Response == null)
                    {
                        this.plugin.hermes.MTTransaction.Response = new response();
                    }


                    // Templates need a name from the form, and regular definitions are processed
                    // as loaded.
                    if (!this.plugin.IsTemplate)
                    {
                        this.plugin.Process();
                    }
                    else
                    {
                        string serviceDeskName = request.FormFields["ServiceDeskName"];

                        // A template with no name adds the TemplateRequireName error and nothing
                        // is processed.
                        if (string.IsNullOrEmpty(serviceDeskName))
                        {
                            response.AddError("TemplateRequireName");
                        }
                        else
                        {
                            // The template's name is replaced with the typed name before
                            // processing.
                            plugin.ReplaceTemplateName(serviceDeskName);
                            this.plugin.Process();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                response.AddError("Exception: " + ex.Message + " Stack Trace: " + ex.StackTrace);
                CommonFunctions.InternalAddSystemError("ServiceDesk Definition Import : " + ex, GetType().FullName);
            }
            finally
            {
                // Warnings are reported from the finally block, so they appear even when
                // processing threw.
                if (this.plugin != null &&  this.plugin.Warnings != null)
                {
                    foreach (string warning in this.plugin.Warnings)
                    {
                        response.AddMessage("Warning", warning);
                    }
                }
            }

        }

        #endregion
        /// <summary>
        /// called when lauching the UI in order to gain information
        /// about the files to be imported. use the object, DataField,
        /// do define the values for the defined controls in the xml file.
        /// </summary>
        public override void Initialize()
        {
            // Runs when the dialog opens: it loads the uploaded file and prefills the form fields
            // from it.
            DataField uploadField = GetUpdatedFieldValue("IMPINF__uploadFileLocation");

            //get the file... before submit
            string file = string.Format("{0}ManagedFiles\\ImportCenter\\Import\\{1}", Hermes.Util.GetPathWebRoot(), Path.GetFileName(uploadField.Value));

            Pridavex.ServiceDesk.rCreateServiceDesk serviceDesk = null;

            List<string> errors = new List<string>();

            // A null prefix makes IsValid use the file's own prefix, so no uniqueness lookup
            // happens when the dialog opens.
            if (IsValid(file, null, errors, out serviceDesk))
            {
                if (serviceDesk == null)
                {
                    return;
                }

                /// <KeyValue Key="EXTEXP.SDDEF.NAME">Name</KeyValue>
                uploadField = FindDataField("ServiceDeskName");
                // The name field is prefilled only for non-template definitions that carry a name,
                // and templates leave it for the user to type.
                if(uploadField != null && !serviceDesk.IsTemplate && !string.IsNullOrEmpty(serviceDesk.ServiceDeskName))
                {
                    uploadField.Value = serviceDesk.ServiceDeskName;
                }

                // The prefix field shows the file's prefix, which the user may change before
                // ValidateImport rechecks it.
                uploadField = FindDataField("txtSDPrefix");
                if (uploadField != null && !string.IsNullOrEmpty(serviceDesk.Prefix))
                {
                    uploadField.Value = serviceDesk.Prefix;
                }

                // File details for the two info fields below are read from the same path that was
                // validated.
                FileInfo f = new FileInfo(file);

                if (f == null)
                {
                    return;
                }

                /// <KeyValue Key="EXTEXP.SDDEF.SAVED">Saved</KeyValue>
                uploadField = FindDataField("dtModified");
                if (uploadField != null)
                {
                    // The "d" format gives the short date pattern of the current culture.
                    uploadField.Value = f.LastWriteTime.ToString("d");
                }

                /// <KeyValue Key="EXTEXP.SDDEF.SIZE">Size</KeyValue>
                uploadField = FindDataField("lengthFile");
                if (uploadField != null)
                {
                    // Size is shown in bytes.
                    uploadField.Value = f.Length.ToString();
                }
            }
        }
    }
}
