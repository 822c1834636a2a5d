/*
 * Builds approval lists for procedure steps from XML definition files kept under xmlPath, and
 * checks a chosen SQL statement, shell command or external script against them. Each list merges a
 * shared folder numbered 0 with a folder named after the partition ID into one SortedDictionary
 * keyed by label, then turns it into a DataObject of records holding a URL-encoded value and a
 * label. Shell and script entries carry a value of the form file path + "Label=" + label +
 * "LabelNumber=" + n, which the static figureOut methods parse to reload the n-th definition with
 * that label from the same file. The shell and script approval checks rebuild that same value from
 * a stored command or script path and return it with its label as dropdownValue and
 * dropdownDisplay.
 */
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Web;
using System;

namespace ServiceDesk.Common.DataAccess.ProcedureSql
{
    public class ProcedureSecurityDataProvider
    {
        /// <summary>
        /// The fast path asks FindDataRecord for a record whose sql field equals the trimmed text.
        /// Otherwise each stored value, which GetProcedureSql URL-encodes, is decoded, trimmed and
        /// lowercased and compared with the trimmed, lowercased input, so case and surrounding
        /// whitespace don't matter. An empty list returns false, and a null sql throws on Trim.
        /// </summary>
        public static bool SqlIsApproved(string sql, DataObject listOfApprovedSql)
        {
            DataRecord sqlRecord = listOfApprovedSql.FindDataRecord("sql", sql.Trim());
            if (sqlRecord != null) return true;

            sql = sql.Trim().ToLower();
            foreach (DataRecord record in listOfApprovedSql.DataRecord)
            {
                string approvedSql = HttpUtility.UrlDecode(record.FindValue<string>("sql", ""));
                approvedSql = approvedSql.Trim().ToLower();
                if (approvedSql == sql) return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the approved list from disk on every call, then defers to the static overload;
        /// queryFlag picks the SQLQuery folder when true and SQLNonQuery when false.
        /// </summary>
        public bool SqlIsApproved(string sql, decimal partitionID, bool queryFlag, string xmlPath)
        {
            DataObject listOfApprovedSql = GetProcedureSql(partitionID, queryFlag, xmlPath);
            bool isValid = SqlIsApproved(sql, listOfApprovedSql);
            return isValid;
        }

        /// <summary>
        /// Returns a DataObject named "sql" with one record per queryDef, in label order. The
        /// shared 0 folder is read before the partition folder, so on a label clash the partition
        /// entry is the one renamed with a "-1" suffix.
        /// </summary>
        public DataObject GetProcedureSql(decimal partitionID, bool queryFlag, string xmlPath)
        {
            DataObject returnObj = new DataObject();
            returnObj.name = "sql";

            string whichFolderToLookAt = "SQLQuery";
            if (!queryFlag)
                whichFolderToLookAt = "SQLNonQuery";

            // xmlPath is joined with no separator, so it must end in a backslash; e.g. xmlPath
            // C:\defs\, partition 7 and queryFlag false give C:\defs\SDProcSQL\7\SQLNonQuery.
            string pathName1 = xmlPath + @"SDProcSQL\0\" + whichFolderToLookAt;
            string pathName2 = xmlPath + @"SDProcSQL\" + partitionID.ToString() + @"\" + whichFolderToLookAt;

            SortedDictionary<string, string> queries = new SortedDictionary<string, string>();
            // Look in non-specific folder first...
            procedureSqlList(pathName1, ref queries);

            // Look in folder that is specific to this partitionID
            procedureSqlList(pathName2, ref queries);

            foreach (var item in queries)
            {
                DataRecord rec = new DataRecord();
                // The SQL text is URL-encoded here and decoded again in SqlIsApproved before
                // comparing.
                rec.AddField("sql", HttpUtility.UrlEncode(item.Value));
                rec.AddField("label", item.Key);
                returnObj.DataRecord.Add(rec);
            }

            return returnObj;
        }


        /// <summary>
        /// Adds every queryDef found at any depth in each file of the folder; a missing folder adds
        /// nothing. Files are not filtered by extension, so every file there must be XML, and each
        /// queryDef needs sql and label attributes or reading it throws.
        /// </summary>
        private void procedureSqlList(string pathName, ref SortedDictionary<string, string> queries)
        {
            if (Directory.Exists(pathName))
            {
                DirectoryInfo oDirInfo = new DirectoryInfo(pathName);
                foreach (FileInfo oFileInfo in oDirInfo.GetFiles())
                {
                    string fileName = oFileInfo.FullName;
                    XmlDocument storeReader = new XmlDocument();
                    // A null resolver keeps Load from fetching external entities or DTDs.
                    storeReader.XmlResolver = null;
                    storeReader.Load(fileName);

                    XmlNodeList foundNodes = storeReader.SelectNodes("//queryDef");
   
                    foreach (XmlNode foundNode in foundNodes)
                    {
                        string query = foundNode.Attributes["sql"].Value;
                        // Any Environment.NewLine sequence in the attribute becomes a single space
                        // before trimming, so multi-line SQL is stored as one line.
                        query = query.Replace(Environment.NewLine, " ").Trim();
                        string label = foundNode.Attributes["label"].Value;
                        // Duplicate labels get "-1" appended until unique, e.g. a third "Count"
                        // becomes "Count-1-1"; each rename also adds a trailing space to the
                        // query, which the Trim in SqlIsApproved removes again.
                        while (queries.ContainsKey(label))
                        {
                            label += "-1";
                            query += " ";
                        }

                        queries.Add(label, query);
                    }
                }
            }
        }
        /// <summary>
        /// Returns a DataObject named "shell" whose records pair the label key with a URL-encoded
        /// id of the form file path + "Label=" + label + "LabelNumber=" + n, which
        /// figureOutShellCommandChosen later parses.
        /// </summary>
        public DataObject GetProcedureShellCommands(decimal partitionID, string xmlPath)
        {
            DataObject returnObj = new DataObject();
            returnObj.name = "shell";

            string pathName1 = xmlPath + @"SDProcShellCommand\0\";
            string pathName2 = xmlPath + @"SDProcShellCommand\" + partitionID.ToString();

            SortedDictionary<string, string> commands = new SortedDictionary<string, string>();
            // Look in non-specific folder first...
            procedureCommandShellList(pathName1, ref commands);

            // Look in folder that is specific to this partitionID
            procedureCommandShellList(pathName2, ref commands);

            foreach (var item in commands)
            {
                DataRecord rec = new DataRecord();
                rec.AddField("id", HttpUtility.UrlEncode(item.Value));
                rec.AddField("label", item.Key);
                returnObj.DataRecord.Add(rec);
            }

            return returnObj;
        }

        /// <summary>
        /// Collects shellCommandDef nodes from each file of the folder. Each stored value records
        /// its file and its position among same-label nodes in that file, e.g. three "LS" nodes in
        /// A.xml get keys "LS", "LS-1", "LS-1-1" and LabelNumber 0, 1 and 2.
        /// </summary>
        private void procedureCommandShellList(string pathName, ref SortedDictionary<string, string> commands)
        {
            if (Directory.Exists(pathName))
            {
                DirectoryInfo oDirInfo = new DirectoryInfo(pathName);
                foreach (FileInfo oFileInfo in oDirInfo.GetFiles())
                {
                    string fileName = oFileInfo.FullName;
                    XmlDocument storeReader = new XmlDocument();
                    storeReader.XmlResolver = null;
                    storeReader.Load(fileName);

                    XmlNodeList foundNodes = storeReader.SelectNodes("//shellCommandDef");

                    foreach (XmlNode foundNode in foundNodes)
                    {
                        string label = foundNode.Attributes["label"].Value;
                        string origLabel = foundNode.Attributes["label"].Value;
                        string deskLabel = fileName + "Label=" + label + "LabelNumber=0";
                        int j = 0;
                        while (commands.ContainsKey(origLabel))
                        {
                            // Runs only when the label key is taken: j climbs until the value is
                            // new. The same label from a different file never clashes here because
                            // the file path differs, so it keeps LabelNumber 0 and only its key is
                            // renamed.
                            while (commands.ContainsValue(deskLabel))
                            {
                                j++;
                                deskLabel = fileName + "Label=" + label + "LabelNumber=" + j;
                            }
                            origLabel += "-1";
                        }

                        commands.Add(origLabel, deskLabel);
                    }
                }
            }
        }

		/// <summary>
		/// Reloads the definition file named in a value built by procedureCommandShellList and
		/// returns the attributes of the n-th shellCommandDef with that label, counting nodes at
		/// all depths in document order as the list builder did. Outputs start empty; a missing
		/// file throws, an index past the same-label count throws ArgumentOutOfRangeException, and
		/// each of the five attributes read must exist.
		/// </summary>
		public static void figureOutShellCommandChosen(string shellChosen, out string outputVariable, out string outputFile,
                out string sendOutputToLog, out string waitForCompletion, out string commandToExecute)
        {
            // shellChosen looks like:  "c:\<Blah>\TestShellCommand.xmlLabel=LS 2LabelNumber=0"
            // pathName = c;\<Blah>\TestShellCommand.xml
            // label = LS 2
            // labelNumber = 0
            string pathName = shellChosen.Substring(0, shellChosen.IndexOf("Label="));
            int startLabel = shellChosen.IndexOf("Label=") + "Label=".Length;
            int startLabelNum = shellChosen.IndexOf("LabelNumber=") + "LabelNumber=".Length;
            // The label length is the start of "LabelNumber=" minus the start of the label text;
            // "LabelNumber=" itself contains "Label=", but IndexOf returns the first "Label=",
            // which follows the file path.
            string label = shellChosen.Substring(startLabel, startLabelNum - "LabelNumber=".Length - startLabel);
            int labelNumber = shellChosen.Substring(startLabelNum).ToInt();
            outputVariable = "";
            outputFile = "";
            sendOutputToLog = "";
            waitForCompletion = "";
            commandToExecute = "";

            if (File.Exists(pathName))
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(pathName);
                XmlNode root = xDoc.DocumentElement;
                XmlNodeList foundNodes = root.SelectNodes("descendant::shellCommandDef");
                List<XmlNode> matchingNodes = foundNodes.Cast<XmlNode>()
                    .Where(node => node.Attributes["label"] != null && node.Attributes["label"].Value == label).ToList();
                XmlNode item = matchingNodes[labelNumber];
                outputVariable = item.Attributes["outputVariable"].Value;
                outputFile = item.Attributes["outputFile"].Value;
                commandToExecute = item.Attributes["commandToExecute"].Value;
                // Flags become "Y" when the attribute reads true in any case and "false"
                // otherwise; ShellIsApproved maps "y" back to "true" and anything else to "false".
                sendOutputToLog = item.Attributes["sendOutputToLog"].Value.ToLower() == "true" ? "Y" : "false";
                waitForCompletion = item.Attributes["waitForCompletion"].Value.ToLower() == "true" ? "Y" : "false";
            }
            else
            {
                throw new Exception("Cannot find file " + pathName);
            }

            return;
        }

        /// <summary>
        /// Matches a stored command's settings against the definitions, trying the shared 0 folder
        /// first and the partition folder only if nothing was found there. On a match it returns
        /// the label as dropdownDisplay and the URL-encoded file, label and index value as
        /// dropdownValue; otherwise both stay empty.
        /// </summary>
        public bool ShellIsApproved(decimal partitionID, string xmlPath, string outputVariable, string outputFile,
            string sendOutputToLog, string waitForCompletion, string commandToExecute, out string dropdownDisplay,
            out string dropdownValue)
        {
            dropdownDisplay = "";
            dropdownValue = "";
            string pathName1 = xmlPath + @"SDProcShellCommand\0\";
            string pathName2 = xmlPath + @"SDProcShellCommand\" + partitionID.ToString();
            // Stored flags use "Y", while definition files hold true or false, so the flags are
            // converted before comparing.
            sendOutputToLog = sendOutputToLog.ToLower() == "y" ? "true" : "false";
            waitForCompletion = waitForCompletion.ToLower() == "y" ? "true" : "false";
            bool found = foundShellCommand(pathName1, outputVariable, outputFile, sendOutputToLog, waitForCompletion,
                    commandToExecute, out dropdownDisplay, out dropdownValue);
            if (!found)
            {
                found = foundShellCommand(pathName2, outputVariable, outputFile, sendOutputToLog, waitForCompletion,
                        commandToExecute, out dropdownDisplay, out dropdownValue);
            }
            return found;
        }

        /// <summary>
        /// Scans only *.xml files and only shellCommandDef elements directly under a
        /// shellCommandList. The first file with a match wins, and within it the first matching
        /// element.
        /// </summary>
        private bool foundShellCommand(string pathName, string outputVariable, string outputFile,
            string sendOutputToLog, string waitForCompletion, string commandToExecute,
            out string dropdownDisplay, out string dropdownValue)
        {
            bool ret = false;
            dropdownDisplay = "";
            dropdownValue = "";

            if (Directory.Exists(pathName))
            {
                DirectoryInfo oDirInfo = new DirectoryInfo(pathName);
                // The &apos; entity in the stored command is turned back into a quote so it can
                // equal the parsed attribute value.
                commandToExecute = commandToExecute.Replace("&apos;", "'");
                foreach (FileInfo oFileInfo in oDirInfo.GetFiles("*.xml"))
                {
                    string fileName = oFileInfo.FullName;
                    XDocument storeReader;
                    // With no resolver, external entities and DTDs aren't fetched, while inline
                    // DTDs are still parsed.
                    using (XmlReader xmlReader = XmlReader.Create(fileName, new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Parse }))
                    {
                        storeReader = XDocument.Load(xmlReader);
                    }

                     // A definition matches when commandToExecute is exactly equal,
                     // waitForCompletion and sendOutputToLog are present and equal ignoring case,
                     // and outputFile and outputVariable are each either equal or absent while
                     // IsNullOrEmpty holds for the given value.
                     var foundNodes = storeReader.Descendants("shellCommandList").Elements("shellCommandDef")
                        .Select(elem => new { elem, commandAttribute = elem.Attribute("commandToExecute") })
                        .Select(sq => new { sq, waitAttribute = sq.elem.Attribute("waitForCompletion") })
                        .Select(st => new { st, outputFileAttribute = st.sq.elem.Attribute("outputFile") })
                        .Select(sw => new { sw, sendOutputToLogAttribute = sw.st.sq.elem.Attribute("sendOutputToLog") })
                        .Select(sz => new { sz, outputVariableAttribute = sz.sw.st.sq.elem.Attribute("outputVariable") })
                         .Where(a => (a.sz.sw.st.sq.commandAttribute != null && a.sz.sw.st.sq.commandAttribute.Value == commandToExecute && a.sz.sw.st.waitAttribute != null &&
                         (a.sz.sw.st.waitAttribute.Value.Equals(waitForCompletion, StringComparison.CurrentCultureIgnoreCase)))
                            &&
                            ((a.sz.sw.outputFileAttribute != null && a.sz.sw.outputFileAttribute.Value == outputFile) || ((a.sz.sw.outputFileAttribute == null) && outputFile.IsNullOrEmpty()))
                            && (a.sz.sendOutputToLogAttribute != null && a.sz.sendOutputToLogAttribute.Value.Equals(sendOutputToLog, StringComparison.CurrentCultureIgnoreCase))
                            &&
                            ((a.outputVariableAttribute != null && a.outputVariableAttribute.Value == outputVariable) || ((a.outputVariableAttribute == null) && outputVariable.IsNullOrEmpty())))
                        .Select(a => a.sz.sw.st.sq.elem).ToList();
                     
                    if (foundNodes != null && foundNodes.Count > 0)
                    {
                        dropdownDisplay = foundNodes[0].Attribute("label").Value;
                        // The index counts same-label shellCommandDef elements at any depth in the
                        // file, the same way figureOutShellCommandChosen picks its node, so the
                        // rebuilt value resolves back to this element.
                        int labelNumber = storeReader.Descendants("shellCommandDef")
                            .Where(e => e.Attribute("label") != null && e.Attribute("label").Value == foundNodes[0].Attribute("label").Value).ToList().IndexOf(foundNodes[0]);
                        dropdownValue = HttpUtility.UrlEncode(fileName + "Label=" + dropdownDisplay + "LabelNumber=" + labelNumber);
                        return true;
                    }
                }
            }
            return ret;
        }

		/// <summary>
		/// Returns a DataObject named "externalScript" built like the shell list, from
		/// externalScriptDef nodes in the shared 0 folder and then the partition folder under
		/// SDProcExecuteScript.
		/// </summary>
		public DataObject GetProcedureExternalScript(decimal partitionID, string xmlPath)
        {
            DataObject returnObj = new DataObject();
            returnObj.name = "externalScript";

            string pathName1 = xmlPath + @"SDProcExecuteScript\0\";
            string pathName2 = xmlPath + @"SDProcExecuteScript\" + partitionID.ToString();

            SortedDictionary<string, string> commands = new SortedDictionary<string, string>();
            // Look in non-specific folder first...
            procedureExternalScriptList(pathName1, ref commands);

            // Look in folder that is specific to this partitionID
            procedureExternalScriptList(pathName2, ref commands);

            foreach (var item in commands)
            {
                DataRecord rec = new DataRecord();
                rec.AddField("id", HttpUtility.UrlEncode(item.Value));
                rec.AddField("label", item.Key);
                returnObj.DataRecord.Add(rec);
            }

            return returnObj;
        }

        /// <summary>
        /// Uses the same renaming scheme as procedureCommandShellList: duplicate labels get "-1"
        /// suffixes as keys, and the stored value keeps the file path and the node's index among
        /// same-label nodes in that file.
        /// </summary>
        private void procedureExternalScriptList(string pathName, ref SortedDictionary<string, string> commands)
        {
            if (Directory.Exists(pathName))
            {
                DirectoryInfo oDirInfo = new DirectoryInfo(pathName);
                foreach (FileInfo oFileInfo in oDirInfo.GetFiles())
                {
                    string fileName = oFileInfo.FullName;
                    XmlDocument storeReader = new XmlDocument();
                    storeReader.XmlResolver = null;
                    storeReader.Load(fileName);

                    XmlNodeList foundNodes = storeReader.SelectNodes("//externalScriptDef");

                    foreach (XmlNode foundNode in foundNodes)
                    {
                        string label = foundNode.Attributes["label"].Value;
                        string origLabel = foundNode.Attributes["label"].Value;
                        string deskLabel = fileName + "Label=" + label + "LabelNumber=0";
                        int j = 0;
                        while (commands.ContainsKey(origLabel))
                        {
                            while (commands.ContainsValue(deskLabel))
                            {
                                j++;
                                deskLabel = fileName + "Label=" + label + "LabelNumber=" + j;
                            }
                            origLabel += "-1";
                        }

                        commands.Add(origLabel, deskLabel);
                    }
                }
            }
        }

		/// <summary>
		/// Resolves a value from GetProcedureExternalScript to the n-th externalScriptDef with that
		/// label, then derives the script path from its fileName attribute: a definition C:\d\S.xml
		/// with fileName run.cs gives C:\d\Script\run.cs and CSharp.
		/// </summary>
		public static void figureOutExternalScriptChosen(string scriptChosen, out string scriptLanguage, out string referencedAssemblies,
               out string scriptFullPath)
        {
            // scriptChosenPs looks like:  "c:\<Blah>\TestShellCommand.xmlLabel=LS 2LabelNumber=0"
            // pathName = c;\<Blah>\TestShellCommand.xml
            // label = LS 2
            // labelNumber = 0
            string pathName = scriptChosen.Substring(0, scriptChosen.IndexOf("Label="));
            int startLabel = scriptChosen.IndexOf("Label=") + "Label=".Length;
            int startLabelNum = scriptChosen.IndexOf("LabelNumber=") + "LabelNumber=".Length;
            string label = scriptChosen.Substring(startLabel, startLabelNum - "LabelNumber=".Length - startLabel);
            int labelNumber = scriptChosen.Substring(startLabelNum).ToInt();
            scriptLanguage = "";
            referencedAssemblies = "";
            scriptFullPath = "";

            if (File.Exists(pathName))
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(pathName);
                XmlNode root = xDoc.DocumentElement;
                XmlNodeList foundNodes = root.SelectNodes("descendant::externalScriptDef");
                List<XmlNode> matchingNodes = foundNodes.Cast<XmlNode>()
                    .Where(node => node.Attributes["label"] != null && node.Attributes["label"].Value == label).ToList();
                XmlNode item = matchingNodes[labelNumber];
                string script = item.Attributes["fileName"].Value;
                string path2 = Path.GetDirectoryName(pathName);
                scriptFullPath = path2 + "\\Script\\" + script;
                string extension = Path.GetExtension(scriptFullPath);
                // The extension check ignores case; only .vb and .cs are accepted, and anything
                // else throws.
                if (extension.ToLower() == ".vb")
                {
                    scriptLanguage = "VBScript";
                }
                else if (extension.ToLower() == ".cs")
                {
                    scriptLanguage = "CSharp";
                }
                else
                {
                    throw new Exception("The extension for '" + script + "' is not valid");
                }

                // Only additionalAssembly children of the chosen node are read; their name
                // attributes are joined with "\n", e.g. System.Data and System.Xml give
                // "System.Data\nSystem.Xml", and no children give an empty string.
                XmlNodeList referencedAsseblies = item.SelectNodes("additionalAssembly");
                // have to get all the referenced assemblies...
                bool first = true;
                foreach (XmlNode asseblyNode in referencedAsseblies)
                {
                    if (first == false)
                    {
                        referencedAssemblies += "\n";
                    }
                    referencedAssemblies += asseblyNode.Attributes["name"].Value;
                    first = false;
                }
            }
            else
            {
                throw new Exception("Cannot find file " + pathName);
            }

            return;
        }

        /// <summary>
        /// Looks up a saved script path in the definition folder it came from. A null or empty
        /// location returns false with both outputs empty.
        /// </summary>
        public bool ExternalScriptIsApproved(decimal partitionID, string xmlPath, string scriptLocation, 
            out string dropdownDisplay, out string dropdownValue)
        {
            dropdownDisplay = "";
            dropdownValue = "";
            bool found = false;
            if (!string.IsNullOrEmpty(scriptLocation))
            {
                found = foundExternalScriptCommand(scriptLocation, out dropdownDisplay, out dropdownValue);
            }
            return found;
        }

        private bool foundExternalScriptCommand(string scriptLocation,
            out string dropdownDisplay, out string dropdownValue)
        {
            bool ret = false;
            dropdownDisplay = "";
            dropdownValue = "";
            // The definition folder is the script location with \Script\X removed
            string pathName = Path.GetDirectoryName(scriptLocation);
            // The cut uses the index in the full location, which equals the index in the directory
            // part; e.g. C:\d\Script\run.cs gives C:\d. A location without \Script\ makes IndexOf
            // return -1 and Substring throw.
            pathName = pathName.Substring(0, scriptLocation.IndexOf(@"\Script\"));

            if (Directory.Exists(pathName))
            {
                DirectoryInfo oDirInfo = new DirectoryInfo(pathName);
                // Every file in the folder is loaded as XML, not only *.xml ones; the first file
                // holding an externalScriptDef whose fileName equals the script's short name wins.
                foreach (FileInfo oFileInfo in oDirInfo.GetFiles())
                {
                    string fileName = oFileInfo.FullName;
                    XmlDocument storeReader = new XmlDocument();
                    storeReader.XmlResolver = null;
                    storeReader.Load(fileName);
                    XmlNode root = storeReader.DocumentElement;
                    var fileShortName = Path.GetFileName(scriptLocation);
                    XmlNodeList foundNodes = root.SelectNodes("descendant::externalScriptDef");
                    List<XmlNode> matchingNodes = foundNodes.Cast<XmlNode>()
                        .Where(node => node.Attributes["fileName"] != null && node.Attributes["fileName"].Value == fileShortName).ToList();
                    if (matchingNodes.Count != 0)
                    {
                        ret = true;
                        XmlNode foundNode = matchingNodes[0];
                        dropdownDisplay = foundNode.Attributes["label"].Value;
                        // Index among same-label externalScriptDef nodes, so
                        // figureOutExternalScriptChosen resolves the value back to this node.
                        int labelNumber = foundNodes.Cast<XmlNode>()
                            .Where(node => node.Attributes["label"] != null && node.Attributes["label"].Value == foundNode.Attributes["label"].Value).ToList().IndexOf(foundNode);
                        dropdownValue = HttpUtility.UrlEncode(fileName + "Label=" + dropdownDisplay + "LabelNumber=" + labelNumber);
                        return ret;
                    }
                }
            }
            return ret;
        }
    }
}
