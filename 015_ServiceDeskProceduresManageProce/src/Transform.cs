/*
 * Converts a service desk procedure between a nested XML block tree (Block holding If, Statement
 * and Comment nodes, each If holding Condition, Then and Else) and the flat, depth-indented list
 * of ProcedureLine objects used by the editor. KProcToFlash walks the XML recursively through
 * AddIf, AddStatement, AddComments and AddElse, resolving names against the editor catalogue.
 * FlashToKProc reads the lines in order, rebuilds the nesting from depths using a list of open Ifs
 * and a buffer of pending comments, then serializes the Block and patches the text. SQL, shell and
 * scriptlet statements pass role and approval checks, and both directions share instance fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridavex.AppFoundation.Common;
using System.Xml;
using ServiceDesk.Procedures.Model;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Procedures;
using ServiceDesk.Common.DataAccess.Procedures.SubProcedures;
using Pridavex.Model.Interaction;
using System.Xml.Serialization;
using System.IO;
using Pridavex.Model;
using ServiceDesk.Common.DataAccess.ProcedureSql;
using System.Web;
using Pridavex.AppFoundation.Presentation;
using Pridavex.WebFoundation.Session;
using ServiceDesk.Common.DataAccess;
using System.Text.RegularExpressions;

namespace ServiceDesk.Procedures.ManageProcedures
{
    /// <summary>
    /// Keeps conversion state in fields rather than passing it along. FlashToKProc resets block,
    /// IfList and CommentList on each call, while valuesForXRef and listsThatShouldBeString keep
    /// growing across calls on the same instance.
    /// </summary>
    public class Transform
    {
        /// <summary>
        /// Filters FindStatement's matches by their UseWithProcedureType list; KProcToFlash sets it
        /// from treePresFK before any lookup, so in that path the initial value is replaced.
        /// </summary>
        private ProcedureType procType = ProcedureType.AutomaticMaintenance;
        /// <summary>
        /// Catalogue of editor statements (Statements plus DynamicStatements) searched by
        /// FindStatement and FindStatementByID; each public entry point assigns it before
        /// converting anything.
        /// </summary>
        private GetProcedureEditorInitializationDataResponse _initData;
        /// <summary>
        /// Session looked up in FlashToKProc from the request's window id; createStatement reads
        /// its partition for the sub-procedure lookup.
        /// </summary>
        private PresentationSession ps;
        /// <summary>
        /// Collects the comma-joined strings built in createStatement and returned by FlashToKProc;
        /// nothing clears it between calls.
        /// </summary>
        private List<string> valuesForXRef = new List<string>();
        /// <summary>
        /// Partition passed to every approval check in AddStatement; it starts at 1 and only
        /// KProcToFlash replaces it.
        /// </summary>
        private decimal _partitionID = 1;

        /// <summary>
        /// Transaction context used in AddStatement for the role checks and in KProcToFlash to
        /// translate the access message.
        /// </summary>
        private Hermes.TransactionGenericBase tBasePtr = null;
        /// <summary>
        /// RefIds whose String parameters SDXSIType always emits as StringParameter, even when the
        /// catalogue gives restricted values.
        /// </summary>
        private List<string> listsThatShouldBeString = new List<string>();
        /// <summary>
        /// Root element that FlashToKProc builds and serializes; top-level Ifs, statements and
        /// comments go straight into its Elements.
        /// </summary>
        private Block block;
        /// <summary>
        /// Ifs still open while lines are read, at most one per depth, because every new If or
        /// statement first removes those at its own depth or deeper; the one at depth d-1 is the
        /// parent of a line at depth d.
        /// </summary>
        private List<If> IfList;
        /// <summary>
        /// Comment lines read but not yet placed; they are flushed into whichever container
        /// receives the next If, statement or Else, so they stay ahead of that element.
        /// </summary>
        private List<Comment> CommentList;

        public class TagLevel
        {
            public string Tag;
            public int Depth;

            public TagLevel(string tag, int depth)
            {
                Tag = tag;
                Depth = depth;
            }
        }

        /// <summary>
        /// Builds a GetProcedureResponse whose Lines are the XML procedure flattened in document
        /// order, each line carrying its nesting depth. After logging, it returns null for any
        /// failure, except an access failure from AddStatement, which yields a single explanatory
        /// comment line instead of the procedure. Example: a Block holding one Statement named X
        /// gives one Statement line at depth 0 whose RefId is X's catalogue Id.
        /// </summary>
        public GetProcedureResponse KProcToFlash(Hermes.TransactionGenericBase tBase, string procID, string procName, string description, int treePresFK, string xml, GetProcedureEditorInitializationDataResponse initData, decimal PartitionId)
        {
            try
            {
                _partitionID = PartitionId;
                _initData = initData;
                tBasePtr = tBase;
                GetProcedureResponse response = new GetProcedureResponse();
                response.Proc = new Procedure();
                response.Proc.Id = procID.ToString();
                response.Proc.Name = procName;
                response.Proc.Description = description;
                response.Proc.ReadOnly = false;
                // The type must be set before the walk, since FindStatement only accepts catalogue
                // entries allowed for this procedure type.
                response.Proc.Type = getProcType(treePresFK);
                procType = response.Proc.Type;
                List<ProcedureLine> procedureLines = new List<ProcedureLine>();

                // Flowchart XML is turned into the block form first, so the walk below only has to
                // understand Block, If, Statement and Comment.
                if (xml.Contains("<FLOWCHART_PROCEDURE_NODES"))
                    xml = CommonFunctions.convertFromFlowchartToBlock(xml);

                try
                {
                    XmlDocument doc = new XmlDocument();
                    // Malformed XML throws here; the inner catch rethrows it and the outer catch
                    // logs it and returns null.
                    doc.LoadXml(xml);

                    // Top-level nodes are always at depth 0; only AddIf raises depth for its
                    // children.
                    int depth = 0;
                    // On an XmlDocument this matches only a root element named Block; any other
                    // root yields a procedure with no lines.
                    foreach (XmlNode blockNode in doc.SelectNodes("Block"))
                    {
                        foreach (XmlNode childNode in blockNode.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "If":
                                    // A non-blank description on an If becomes comment lines
                                    // placed just above the If line, at the same depth.
                                    if (childNode.Attributes["description"] != null && !string.IsNullOrEmpty(childNode.Attributes["description"].Value.Trim()))
                                    {
                                        AddComments(childNode.Attributes["description"].Value.Trim(), depth, procedureLines);
                                    }
                                    // AddIf gets the same depth and raises it only for the If's
                                    // body.
                                    AddIf(childNode, depth, procedureLines);
                                    break;
                                case "Statement":
                                    // Statements emit their own description comments inside
                                    // AddStatement.
                                    AddStatement(childNode, depth, procedureLines);
                                    break;
                                case "Comment":
                                    // Comment nodes carry their own depth attribute and ignore the
                                    // walking depth; without the attribute they land at depth 0.
                                    int commentDepth = 0;
                                    if (childNode.Attributes["depth"] != null)
                                    {
                                        commentDepth = childNode.Attributes["depth"].Value.ToInt();
                                    }
                                    if (childNode.Attributes["description"] != null)
                                    {
                                        string value = childNode.Attributes["description"].Value.Trim();
                                        AddComments(value, commentDepth, procedureLines);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Matches the message AddStatement throws for a restricted statement;
                    // everything collected so far is discarded, so no part of the procedure is
                    // shown.
                    if (ex.Message.Equals("NoAccessToSql"))
                    {
                        procedureLines.Clear();
                        ProcedureLine pl = new ProcedureLine();
                        // Partition 1 gets the Master wording and any other partition the
                        // SaasAdmin wording; both go through Translate.
                        if (PartitionId != 1)
                            pl.ComparisonValue = tBasePtr.Translate("This procedure requires a SaasAdmin or SD Admin Role to View or Edit."); 
                        else pl.ComparisonValue = tBasePtr.Translate("This procedure requires a Master or SD Admin Role to View or Edit.");
                        pl.Depth = 0;
                        pl.RefId = "101";
                        pl.Type = ProcedureLineType.Comment;
                        procedureLines.Add(pl);
                    }
                    else
                    {
                        // Any other failure falls to the outer catch, which logs it and returns
                        // null.
                        throw ex;
                    }
                }

                // A walk that found nothing yields an empty Lines array rather than null.
                response.Proc.Lines = procedureLines.ToArray();
                return response;
            }
            catch (Exception ex)
            {
                // Callers see a null response rather than an exception, so they must check for
                // null.
                CommonFunctions.LogException(PartitionId, ex, "Error transforming procedure");
                return null;
            }
        }

        /// <summary>
        /// Maps the tree presentation key to a procedure type: 10 gives DispatchEvent up through 15
        /// giving ManualMaintenance, while 16 and every other value, such as 0, fall to
        /// EmailProcessing.
        /// </summary>
        private ProcedureType getProcType(int treePresFK)
        {
            switch (treePresFK)
            {
                case 10:
                    return ProcedureType.DispatchEvent;
                case 11:
                    return ProcedureType.TicketStatus;
                case 12:
                    return ProcedureType.UnderMaintenance;
                case 13:
                    return ProcedureType.TicketService;
                case 14:
                    return ProcedureType.AutomaticMaintenance;
                case 15:
                    return ProcedureType.ManualMaintenance;
                case 16:
                default:
                    return ProcedureType.EmailProcessing;
            }
        }

        /// <summary>
        /// Appends the If line, then the lines of its body one level deeper, recursing for nested
        /// Ifs. The Condition child must come first, because depth is raised only after it and
        /// children before it would share the If's depth. Example: an If at depth 0 with one Then
        /// statement and one Else statement gives If(0), Statement(1), Else(0), Statement(1).
        /// </summary>
        private void AddIf(XmlNode ifNode, int depth, List<ProcedureLine> lines)
        {
            ProcedureLine pl = new ProcedureLine();

            int originalDepth = depth;

            pl.Type = ProcedureLineType.If;
            pl.Depth = depth;

            foreach (XmlNode node in ifNode.ChildNodes)
            {
                if (node.Name == "Condition")
                {
                    // The condition name is trimmed and looked up as a ConditionEditor entry; its
                    // catalogue Id becomes the line's RefId.
                    ProcedureEditorStatement statement = FindStatement((node.Attributes["name"].Value.Trim()), ProcedureStatementType.ConditionEditor);

                    pl.RefId = statement.Id;

                    List<ParameterValue> parameters = new List<ParameterValue>();
                    foreach (XmlNode pnode in node.ChildNodes)
                    {
                        if (pnode.Name == "Parameter")
                        {
                            // Each Parameter needs xsi:type and name attributes, since the indexer
                            // returns null for a missing attribute and reading Value from null
                            // throws.
                            string initType = pnode.Attributes["xsi:type"].Value;
                            string pName = pnode.Attributes["name"].Value;

                            string value = string.Empty;
                            XmlNode valueNode = pnode.Attributes["value"];
                            if (valueNode != null)
                                value = valueNode.Value;

                            // Parameters named Condition and Value are lifted onto Operator and
                            // ComparisonValue; the rest stay in document order. Example: Number=1,
                            // Condition=">", Value=50 gives ParameterValues [Number=1], Operator
                            // ">" and ComparisonValue "50".
                            if (pName == "Condition")
                                pl.Operator = value;
                            else if (pName == "Value")
                                pl.ComparisonValue = value;
                            else
                            {
                                ParameterValue pv = new ParameterValue();
                                pv.Name = pName;
                                pv.Value = value;
                                if (initType == "BooleanParameter")			// FLASH uses "true" and "false"
                                {
                                    // Only "Y" is rewritten to "true"; every other value, "false"
                                    // included, is kept as read.
                                    if (value == "Y")
                                        pv.Value = "true";
                                    else if (value == "false")
                                        pv.Value = "false";
                                }
                                parameters.Add(pv);
                            }
                        }
                    }

                    // With no ordinary parameters, ParameterValues is left unassigned rather than
                    // set to an empty array.
                    if (parameters.Count > 0)
                        pl.ParameterValues = parameters.ToArray();

                    // The If line is added before any body line, and the depth increment puts
                    // every later child one level deeper.
                    lines.Add(pl);
                    depth++;
                }
                else if (node.Name == "Then")
                {
                    // A Then body may hold nested Ifs, comments, statements and an Else, which are
                    // emitted in document order.
                    foreach (XmlNode ifNodes in node.ChildNodes)
                    {
                        if (ifNodes.Name == "If")
                        {
                            if (ifNodes.Attributes["description"] != null && !string.IsNullOrEmpty(ifNodes.Attributes["description"].Value.Trim()))
                            {
                                AddComments(ifNodes.Attributes["description"].Value.Trim(), depth, lines);
                            }
                            AddIf(ifNodes, depth, lines);
                        }
                        else if (ifNodes.Name == "Comment")
                        {
                            int commentDepth = 0;
                            if (ifNodes.Attributes["depth"] != null)
                            {
                                commentDepth = ifNodes.Attributes["depth"].Value.ToInt();
                            }

                            if (ifNodes.Attributes["description"] != null)
                            {
                                string value = ifNodes.Attributes["description"].Value.Trim();
                                AddComments(value, commentDepth, lines);
                            }
                        }
                        else if (ifNodes.Name == "Statement")
                        {
                            AddStatement(ifNodes, depth, lines);
                        }
                        else if (ifNodes.Name == "Else" && ifNodes.HasChildNodes)
                        {
                            // The Else line sits at the If's own depth, one less than the body,
                            // and depth is raised again for the Else branch.
                            depth--;
                            AddElse(depth, lines);
                            depth++;
                            foreach (XmlNode elseNodes in ifNodes.ChildNodes)
                            {
                                if (elseNodes.Name == "If")
                                {
                                    if (elseNodes.Attributes["description"] != null && !string.IsNullOrEmpty(elseNodes.Attributes["description"].Value.Trim()))
                                    {
                                        AddComments(elseNodes.Attributes["description"].Value.Trim(), depth, lines);
                                    }
                                    AddIf(elseNodes, depth, lines);
                                }
                                else if (elseNodes.Name == "Statement")
                                {
                                    AddStatement(elseNodes, depth, lines);
                                }
                            }
                        }

                    }
                }
                else if (node.Name == "Else")
                {
                    // An Else may also be a direct sibling of Then; an empty Else node produces no
                    // Else line.
                    if (node.HasChildNodes)
                    {
                        depth--;
                        AddElse(depth, lines);
                        depth++;
                        foreach (XmlNode elseNodes in node.ChildNodes)
                        {
                            if (elseNodes.Name == "If")
                            {
                                if (elseNodes.Attributes["description"] != null && !string.IsNullOrEmpty(elseNodes.Attributes["description"].Value.Trim()))
                                {
                                    AddComments(elseNodes.Attributes["description"].Value.Trim(), depth, lines);
                                }
                                AddIf(elseNodes, depth, lines);
                            }
                            else if (elseNodes.Name == "Comment")
                            {
                                int commentDepth = 0;
                                if (elseNodes.Attributes["depth"] != null)
                                {
                                    commentDepth = elseNodes.Attributes["depth"].Value.ToInt();
                                }

                                if (elseNodes.Attributes["description"] != null)
                                {
                                    string value = elseNodes.Attributes["description"].Value.Trim();
                                    AddComments(value, commentDepth, lines);
                                }
                            }
                            else if (elseNodes.Name == "Statement")
                            {
                                AddStatement(elseNodes, depth, lines);
                            }
                        }
                    }
                }
                else if (node.Name == "If")
                {
                    // If, Statement and Comment nodes placed directly under the If, outside Then,
                    // are emitted the same way at the body depth.
                    if (node.Attributes["description"] != null && !string.IsNullOrEmpty(node.Attributes["description"].Value.Trim()))
                    {
                        AddComments(node.Attributes["description"].Value.Trim(), depth, lines);
                    }
                    AddIf(node, depth, lines);
                }
                else if (node.Name == "Statement")
                {
                    AddStatement(node, depth, lines);
                }
                else if (node.Name == "Comment")
                {
                    int commentDepth = 0;
                    if (node.Attributes["depth"] != null)
                    {
                        commentDepth = node.Attributes["depth"].Value.ToInt();
                    }
                    if (node.Attributes["description"] != null)
                    {
                        string value = node.Attributes["description"].Value.Trim();
                        AddComments(value, commentDepth, lines);
                    }
                }
            }

            depth = originalDepth;
        }

        private void AddElse(int depth, List<ProcedureLine> lines)
        {
            // Builds a bare Else line with the fixed RefId "102" and no parameters; the caller
            // supplies the If's own depth.
            ProcedureLine pl = new ProcedureLine();

            pl.Depth = depth;
            pl.RefId = "102";
            pl.Type = ProcedureLineType.Else;

            lines.Add(pl);
        }

        /// <summary>
        /// Turns a description into one Comment line per text line, all at the given depth with
        /// RefId "101". The text is split on the platform newline and empty entries are dropped, so
        /// "a\r\n\r\nb" on Windows gives two lines, "a" and "b".
        /// </summary>
        private void AddComments(string description, int depth, List<ProcedureLine> lines)
        {
            if (!description.IsNullOrEmpty())
            {
                string[] lineValuesArray = description.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string desc in lineValuesArray)
                {
                    ProcedureLine pl = new ProcedureLine();
                    pl.ComparisonValue = desc;
                    pl.Depth = depth;
                    pl.RefId = "101";
                    pl.Type = ProcedureLineType.Comment;
                    lines.Add(pl);
                }
            }
        }

        /// <summary>
        /// Appends one Statement line, preceded by any description comments and, for rejected SQL,
        /// shell or scriptlet content, a marker comment. Parameters follow the catalogue's
        /// FunctionParameters order rather than the XML order, so the list lines up with what
        /// createStatement reads back by position. Unknown statement names throw, which makes
        /// KProcToFlash log and return null.
        /// </summary>
        private void AddStatement(XmlNode statementNode, int depth, List<ProcedureLine> lines)
        {
            if (statementNode.Attributes["description"] != null && !string.IsNullOrEmpty(statementNode.Attributes["description"].Value.Trim()))
            {
                AddComments(statementNode.Attributes["description"].Value.Trim(), depth, lines);
            }

            string name = statementNode.Attributes["name"].Value.Trim();
            ProcedureEditorStatement editorStatement = FindStatement(name, ProcedureStatementType.BlockEditor);
            if (editorStatement == null)
                throw new Exception("Procedure contains unknown statements.");

            // Users who are not master admin or SaaS admin and whose role name is not exactly "SD
            // Admin" may not load the four statements below; KProcToFlash catches the
            // NoAccessToSql message and replaces the whole procedure.
            if (!tBasePtr.hermes.HermesHeader.IsMasterAdmin
                && !tBasePtr.hermes.HermesHeader.IsSaaSAdmin
                && !tBasePtr.hermes.HermesHeader.RoleName.Equals("SD Admin"))
            {

                if (name.Equals("ExecuteSqlQuery", StringComparison.CurrentCultureIgnoreCase) ||
                    name.Equals("ExecuteSqlNonQuery", StringComparison.CurrentCultureIgnoreCase) ||
                    name.Equals("ExecuteShellCommandEx", StringComparison.CurrentCultureIgnoreCase) ||
                    name.Equals("ExecuteScriptlet", StringComparison.CurrentCultureIgnoreCase))
                {
                    throw new Exception("NoAccessToSql");
                }
            }

            ProcedureLine pl = new ProcedureLine();
            pl.Type = ProcedureLineType.Statement;
            pl.RefId = editorStatement.Id;
            pl.Depth = depth;

            // Defaults to "false" when the node has no continueOnFail attribute; otherwise the
            // attribute text is copied as is.
            string continueOnFail = "false";
            if (statementNode.Attributes["continueOnFail"] != null)
            {
                continueOnFail = statementNode.Attributes["continueOnFail"].Value;
            }

            List<ParameterValue> parameters = new List<ParameterValue>();

            if (editorStatement.FunctionParameters != null)
            {
                bool useSql = false;        // C# procedures can have sql or source code strings inside quotes containing linefeed characters and tabs
                bool shellSql = false;		// since the shell command expects embedded linefeed characters encoded as "\n" or "\x0a" and tabs encoded as "\t" or "\x09",
                // it needs its own special handling
                bool scriptLets = false;
                // Names are compared case-insensitively to pick at most one special path; every
                // other statement uses the generic matching below.
                if ((name.Equals("ExecuteSqlQuery", StringComparison.CurrentCultureIgnoreCase)) || (name.Equals("ExecuteSqlNonQuery", StringComparison.CurrentCultureIgnoreCase)))
                {
                    useSql = true;
                }
                else if (name.Equals("ExecuteShellCommandEx", StringComparison.CurrentCultureIgnoreCase))
                {
                    shellSql = true;
                }
                else if (name.Equals("ExecuteScriptlet", StringComparison.CurrentCultureIgnoreCase))
                {
                    scriptLets = true;
                }

                foreach (ProcedureEditorParameter param in editorStatement.FunctionParameters)
                {
                    string pName = param.Name;

                    if (shellSql)
                    {
                        // Now from the old JALDETRO SQL-like format, extract FLASH parms.
                        string k_Command = statementNode.ChildNodes[0].Attributes["value"].Value;
                        // The shell path reads the first five child nodes by position rather than
                        // by name, so the XML must list command, wait, redirect, output file and
                        // output variable in that order.
                        string k_Wait = statementNode.ChildNodes[1].Attributes["value"].Value;
                        string k_Redirect = statementNode.ChildNodes[2].Attributes["value"].Value;
                        string k_OutputFile = statementNode.ChildNodes[3].Attributes["value"].Value;
                        string k_OutputVariable = statementNode.ChildNodes[4].Attributes["value"].Value;
                        string f_Details = "";
                        string f_Command = "";

                        ProcedureSecurityDataProvider psdp = new ProcedureSecurityDataProvider();
                        // The approval check returns details and a combined command; only the
                        // combined command is kept, and an unapproved one is blanked behind a
                        // marker comment.
                        bool approved = psdp.ShellIsApproved(_partitionID, Hermes.Util.GetPathXML(), k_OutputVariable, k_OutputFile, k_Redirect, k_Wait, k_Command,
                                                                            out f_Details, out f_Command);
                        psdp = null;
                        if (!approved)
                        {
                            AddComments("(Unapproved. Will NOT save.) " + k_Command, depth, lines);
                            ParameterValue pv2 = new ParameterValue();  // invalid, blank command out the procedure step in flash
                            pv2.Value = "";
                            pv2.Name = "Command";
                            parameters.Add(pv2);
                        }
                        else
                        {
                            ParameterValue pv2 = new ParameterValue();
                            pv2.Value = f_Command;
                            pv2.Name = "Command";
                            parameters.Add(pv2);
                        }
                        ParameterValue pv3 = new ParameterValue();
                        pv3.Value = continueOnFail;
                        pv3.Name = "CONTINUEONFAIL";
                        parameters.Add(pv3);
                        // The break ends the catalogue loop after its first pass, so a shell
                        // statement always carries exactly two values, Command and CONTINUEONFAIL.
                        break;
                    }
                    if (scriptLets)
                    {
                        // Only the fourth child node is read, as the script language; on approval,
                        // the value returned in f_url is stored under ScriptText.
                        string k_lang = statementNode.ChildNodes[3].Attributes["value"].Value;
                        string f_lang = "";
                        string f_url = "";
                        ProcedureSecurityDataProvider psdp = new ProcedureSecurityDataProvider();
                        bool approved = psdp.ExternalScriptIsApproved(_partitionID, Hermes.Util.GetPathXML(), k_lang, out f_lang, out f_url);
                        psdp = null;
                        if (!approved)
                        {
                            AddComments("(Unapproved. Will NOT save.) " + k_lang, depth, lines);
                            ParameterValue pv2 = new ParameterValue();  // invalid, blank command out the procedure step in flash
                            pv2.Value = "";
                            pv2.Name = "ScriptText";
                            parameters.Add(pv2);
                        }
                        else
                        {
                            ParameterValue pv2 = new ParameterValue();
                            pv2.Value = f_url;
                            pv2.Name = "ScriptText";
                            parameters.Add(pv2);
                        }
                        ParameterValue pv3 = new ParameterValue();
                        pv3.Value = continueOnFail;
                        pv3.Name = "CONTINUEONFAIL";
                        parameters.Add(pv3);
                        // As on the shell path, this break leaves the statement with just
                        // ScriptText and CONTINUEONFAIL.
                        break;
                    }

                    bool found = false;

                    // The first child whose name attribute equals the catalogue name exactly, case
                    // included, supplies the value; every child is expected to have a name
                    // attribute.
                    foreach (XmlNode pNode in statementNode.ChildNodes)
                    {
                        if (pNode.Attributes["name"].Value == pName)
                        {
                            string initType = pNode.Attributes["xsi:type"].Value;
                            string fieldName = pNode.Attributes["name"].Value;

                            string value = string.Empty;
                            XmlNode valueNode = pNode.Attributes["value"];
                            if (valueNode != null)
                                value = valueNode.Value;

                            if (useSql)
                            {
                                // Only the sql parameter, matched in any case, goes through the
                                // approval check; a non-query statement is checked with isQuery
                                // set to false.
                                if (fieldName.ToLower() == "sql")
                                {
                                    ProcedureSecurityDataProvider psdp = new ProcedureSecurityDataProvider();
                                    bool isQuery = true;
                                    if (name.Equals("ExecuteSqlNonQuery", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        isQuery = false;
                                    }
                                    bool passed = psdp.SqlIsApproved(value, _partitionID, isQuery, Hermes.Util.GetPathXML());
                                    psdp = null;

                                    // Rejected SQL appears only inside the marker comment and the
                                    // parameter is blanked; FlashToKProc skips that marker on
                                    // save, so the statement comes back with an empty sql value.
                                    if (!passed)
                                    {
                                        AddComments("(Unapproved. Will NOT save.) " + value, depth, lines);
                                        value = "";
                                    }
                                    else
                                    {
                                        // Approved SQL is URL-encoded, which keeps its line breaks
                                        // and tabs as escapes; createStatement decodes sql values
                                        // for RefIds S3 and S4 on save.
                                        value = HttpUtility.UrlEncode(value);
                                    }
                                }
                            }

                            if (initType == "BooleanParameter")			// FLASH uses "true" and "false"
                            {
                                // Same rule as in AddIf: "Y" becomes "true" and other values pass
                                // through.
                                if (value == "Y")
                                    value = "true";
                                else if (value == "false")
                                    value = "false";
                            }

                            ParameterValue pv = new ParameterValue();
                            pv.Value = value;
                            pv.Name = fieldName;
                            parameters.Add(pv);

                            found = true;

                            break;
                        }
                    }

                    // A catalogue parameter with no matching child still gets an entry.
                    // CONTINUEONFAIL takes the statement attribute and anything else an empty
                    // string, so this path adds one value per catalogue parameter.
                    if (!found)
                    {
                        if (pName.ToUpper() == "CONTINUEONFAIL")
                        {
                            ParameterValue pv = new ParameterValue();
                            pv.Value = continueOnFail;
                            pv.Name = "CONTINUEONFAIL";
                            parameters.Add(pv);
                        }
                        else
                        {
                            ParameterValue pv = new ParameterValue();
                            pv.Value = "";
                            pv.Name = pName;
                            parameters.Add(pv);
                        }
                    }
                }
            }

            if (parameters.Count > 0)
                pl.ParameterValues = parameters.ToArray();

            lines.Add(pl);
        }

        /// <summary>
        /// Resolves a statement name to a catalogue entry of the given type, searching Statements
        /// first and DynamicStatements only when nothing matched. A match needs the same name
        /// ignoring case, the same type, and either no UseWithProcedureType list or one naming the
        /// current procType exactly. Returns null when nothing matches.
        /// </summary>
        private ProcedureEditorStatement FindStatement(string functionID, ProcedureStatementType pType)
        {
            ProcedureEditorStatement s = Array.Find(_initData.Statements, delegate(ProcedureEditorStatement x)
            {
                return x.FunctionId.Equals(functionID, StringComparison.CurrentCultureIgnoreCase)
                && x.Type == pType
                && x.FunctionId.ToUpper() == functionID.ToUpper()
                && (x.UseWithProcedureType == null
                || x.UseWithProcedureType.Length == 0
                || x.UseWithProcedureType.Contains(procType.ToString()));
            });

            if (s == null)
            {
                s = Array.Find(_initData.DynamicStatements, delegate(ProcedureEditorStatement x)
                {
                    return x.FunctionId.Equals(functionID, StringComparison.CurrentCultureIgnoreCase)
                    && x.Type == pType
                    && x.FunctionId.ToUpper() == functionID.ToUpper()
                    && (x.UseWithProcedureType == null
                    || x.UseWithProcedureType.Length == 0
                    || x.UseWithProcedureType.Contains(procType.ToString()));
                });
            }

            return s;
        }

        /// <summary>
        /// Rebuilds the XML procedure from the editor's line list and returns the cross-reference
        /// strings gathered for T7 lines, writing the XML through xmlString. Lines must arrive in
        /// display order with consistent depths. Each If or statement attaches to the open If one
        /// level above it, or to the Block at depth 0, and comments wait in CommentList until the
        /// next element is placed. Failures are rethrown.
        /// </summary>
        public List<string> FlashToKProc(SaveProcedureRequest req, GetProcedureEditorInitializationDataResponse initData, out string xmlString)
        {
            try
            {
                _initData = initData;

                // The session supplies the partition used later by the sub-procedure lookup in
                // createStatement.
                ps = PresentationSessionManager.Instance.GetPresentationSession(req.WebWindowId);

                decimal pid = ps.HermesHeader.PartitionId.ToDecimal();

                // default is: labellistbox = no translation of values. text input = translation of values.
                // label listbox one from flash:  listValue=key + "," + item.label
                listsThatShouldBeString.Add("T2");	// FLASH name: Check for Pending Approveal labelListBox. It contains embedded commas.
                listsThatShouldBeString.Add("T5");	// FLASH name: Remove Wait Approval Status labelListBox. It contains embedded commas.
                listsThatShouldBeString.Add("T12");	// FLASH name: Remove/Replace Text in Ticket field. It contains equal signs

                string procID = req.ProcedureToSave.Id;
                string procName = req.ProcedureToSave.Name;
                string description = req.ProcedureToSave.Description;

                Procedure p = req.ProcedureToSave;
                // Fresh containers for each call; createIfAndConditions and createStatement read
                // and extend them while the loop runs.
                block = new Block();
                IfList = new List<If>();
                CommentList = new List<Comment>();

                foreach (ProcedureLine line in p.Lines)
                {
                    foreach (ParameterValue pv in line.ParameterValues)
                    {
                        pv.Value = pv.Value;
                    }
                    switch (line.Type)
                    {
                        case ProcedureLineType.Comment:
                            // A case-insensitive search for their text drops the marker comments
                            // that AddStatement writes for rejected content.
                            if (line.ComparisonValue.ToLower().Contains("(unapproved. will not save.)"))
                            {
                                // these are things that got rejected for security reasons. Don't allow them to save back.
                                continue;
                            }
                            // Comments are only buffered here; the next element placed decides
                            // which container they join.
                            CommentList.Add(new Comment() { depth = line.Depth, description = line.ComparisonValue });
                            break;
                        case ProcedureLineType.Else:
                            // At most one open If exists per depth, so SingleOrDefault finds the
                            // If this Else belongs to; an Else with no open If at that depth is
                            // ignored.
                            If x = IfList.Where(item => (item.depth == line.Depth)).SingleOrDefault();
                            if (x != null)
                            {
                                // Pending comments still belong to the Then branch, so they are
                                // flushed there before the If switches to its Else.
                                if (CommentList.Count > 0)
                                {
                                    foreach (Comment c in CommentList)
                                    {
                                        x.ThenElement.Elements.Add(c);
                                    }
                                    CommentList.Clear();
                                }
                                // From here on, createIfAndConditions and createStatement add
                                // children of this If to ElseElement.
                                x.InElse = true;
                                x.ElseElement = new Else();
                                x.ElseElement.depth = line.Depth;
                            }
                            break;
                        case ProcedureLineType.If:
                            createIfAndConditions(line);
                            break;
                        case ProcedureLineType.Statement:
                            createStatement(line);
                            break;
                        default:
                            break;
                    }
                }
                // Comments left after the last element are appended to the Block at top level,
                // whatever depth they had.
                if (CommentList.Count > 0)
                {
                    foreach (Comment comment in CommentList)
                    {
                        comment.SetBlockNamespace();
                        block.Elements.Add(comment);
                    }
                    CommentList.Clear();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // The serialized Block is patched as text: Elements wrapper tags are removed in any
            // letter case, the xsitype and xIzzo attribute names become xsi:type and xmlns, and
            // each newline becomes the &#10; reference.
            XmlElement el = SerializeBlock(block);
            xmlString = el.OuterXml;
            // weird pattern -- legacy stupidity
            xmlString = (new Regex("<Elements>", RegexOptions.IgnoreCase)).Replace(xmlString, "");
            xmlString = (new Regex("<Elements />", RegexOptions.IgnoreCase)).Replace(xmlString, "");
            xmlString = (new Regex("</Elements>", RegexOptions.IgnoreCase)).Replace(xmlString, "");
            xmlString = (new Regex("xsitype=", RegexOptions.IgnoreCase)).Replace(xmlString, "xsi:type=");
            xmlString = (new Regex("xIzzo=", RegexOptions.IgnoreCase)).Replace(xmlString, "xmlns=");
            // Newlines are written as character references so that line breaks inside attribute
            // values survive a later parse, which would otherwise normalize them to spaces.
            xmlString = (new Regex("\n", RegexOptions.IgnoreCase)).Replace(xmlString, "&#10;");

            // Only T7 lines add entries, each a treepresnodefk value and a type code joined by a
            // comma.
            return valuesForXRef;
        }

        /// <summary>
        /// Creates an If for the line, closes every open If at the same or a deeper depth, and
        /// attaches the new If to its parent. Example: lines If(0), Statement(1), If(1),
        /// Statement(2), Statement(1) give an outer If whose Then holds a statement and an inner
        /// If. The inner If holds Statement(2), and the last statement returns to the outer Then
        /// because it closes the inner If.
        /// </summary>
        private void createIfAndConditions(ProcedureLine line)
        {
            If currentIf = new If();
            currentIf.depth = line.Depth;
            // Removing Ifs at this depth or deeper keeps one open If per depth, which the
            // SingleOrDefault lookups rely on.
            List<If> remove = IfList.Where(item => (item.depth >= line.Depth)).ToList();
            foreach (If r in remove)
            {
                IfList.Remove(r);
            }

            // The parent is the open If exactly one level up; if there is none, the If belongs at
            // top level.
            If parentIf = IfList.Where(item => (item.depth + 1) == line.Depth).SingleOrDefault();

            IfList.Add(currentIf);

            // The RefId resolves to a ConditionEditor catalogue entry regardless of procedure
            // type; its FunctionId becomes the Condition name.
            ProcedureEditorStatement source = FindStatementByID(line.RefId, ProcedureStatementType.ConditionEditor);
            string functionID = source.FunctionId;

            currentIf.Condition = new Condition();
            currentIf.Condition.name = functionID;

            //
            //  If Ticket was > 50.
            //  name = If Ticket Number (function)
            //  parameter   xsitype  "TicketNumberParameter", name = "Number", value = "1"     # name is the return value of the command. ALWAYS "Number" though???
            //              xsitype  "ListParameter",          name = "Condition", value = ">"  # was the ">" // operator of NOT EQUAL
            //              xsitype  "IntegerParameter",       name = "Value", value = "50"
            //  element
            //
            if (line.ParameterValues.Length > 0)
            {
                // A single parameter is the shape KProcToFlash produces after lifting Condition
                // and Value out, so those two are added back after it. Example: Number=1, Operator
                // ">", ComparisonValue "50" gives Number, Condition ">" and Value "50".
                if (line.ParameterValues.Length == 1)
                {
                    ParameterValue pv2 = line.ParameterValues[0];
                    string t2 = SDXSIType(source.FunctionParameters[0].Type, line.RefId, source.FunctionParameters[0]);
                    string v = pv2.Value;
                    // Booleans are written back as "Y", except a value of exactly "false", which
                    // stays.
                    if (source.FunctionParameters[0].Type == ProcedureParameterType.Boolean)
                    {
                        if (pv2.Value == "false")
                            v = "false";
                        else v = "Y";
                    }
                    string n = pv2.Name;
                    Parameter parm = new Parameter();
                    parm.xsitype = t2;
                    parm.name = n;
                    parm.value = v;
                    currentIf.Condition.Parameter.Add(parm);

                    // operator is parameter 2 -- code will or will not provide this (server procs such as trygetflagvalue, targetFolderExists)
                    t2 = "ListParameter";
                    n = "Condition";
                    v = line.Operator;

                    parm = new Parameter();
                    parm.xsitype = "ListParameter";
                    parm.name = "Condition";
                    parm.value = line.Operator;

                    currentIf.Condition.Parameter.Add(parm);

                    // not every call has a third parameter (TargetComputerIsMissingScripts (false/true result won't differ anyway)
                    t2 = SDXSIType(source.ComparisonValue.Type, line.RefId);
                    n = "Value";
                    v = line.ComparisonValue;

                    parm = new Parameter();
                    parm.xsitype = t2;
                    parm.name = n;
                    parm.value = v;
                    currentIf.Condition.Parameter.Add(parm);
                }
                else
                {
                    // With several parameters, each is typed by its position in the catalogue list
                    // and no operator or Value is added; with none, the Condition has no
                    // parameters.
                    for (int i = 0; i < line.ParameterValues.Length; i++)
                    {
                        ParameterValue pv2 = line.ParameterValues[i];
                        string t2 = SDXSIType(source.FunctionParameters[i].Type, line.RefId, source.FunctionParameters[i]);
                        string v = pv2.Value;
                        if (source.FunctionParameters[i].Type == ProcedureParameterType.Boolean)
                        {
                            if (pv2.Value == "false")
                                v = "false";
                            else v = "Y";
                        }
                        string n = pv2.Name;
                        Parameter parm = new Parameter();
                        parm.xsitype = t2;
                        parm.name = n;
                        parm.value = v;
                        currentIf.Condition.Parameter.Add(parm);
                    }
                }
            }
            // The Then container exists before any child arrives, since later lines append to it.
            currentIf.ThenElement = new Then();
            currentIf.ThenElement.depth = line.Depth;

            // Pending comments are flushed into the same container as the If, just ahead of it;
            // only top-level comments get SetBlockNamespace.
            if (parentIf != null)
            {
                if (parentIf.InElse)
                {
                    if (CommentList.Count > 0)
                    {
                        foreach (Comment c in CommentList)
                        {
                            parentIf.ElseElement.Elements.Add(c);
                        }
                        CommentList.Clear();
                    }
                    parentIf.ElseElement.Elements.Add(currentIf);
                }
                else
                {
                    if (CommentList.Count > 0)
                    {
                        foreach (Comment c in CommentList)
                        {
                            parentIf.ThenElement.Elements.Add(c);
                        }
                        CommentList.Clear();
                    }
                    parentIf.ThenElement.Elements.Add(currentIf);
                }
            }
            else
            {
                if (CommentList.Count > 0)
                {
                    foreach (Comment c in CommentList)
                    {
                        c.SetBlockNamespace();
                        block.Elements.Add(c);
                    }
                    CommentList.Clear();
                }
                block.Elements.Add(currentIf);
            }
        }

        /// <summary>
        /// Builds a Statement from the line and places it the way createIfAndConditions places an
        /// If. Open Ifs at this depth or deeper are closed, and the statement joins the Then or
        /// Else of the If one level up, or the Block at depth 0. Parameters are matched to
        /// catalogue parameters by their position in ParameterValues.
        /// </summary>
        private void createStatement(ProcedureLine line)
        {
            Statement state = new Statement();

            List<If> remove = IfList.Where(item => (item.depth >= line.Depth)).ToList();
            foreach (If r in remove)
            {
                IfList.Remove(r);
            }

            If parentIf = IfList.Where(item => (item.depth + 1) == line.Depth).SingleOrDefault();

            state.depth = line.Depth;

            ProcedureEditorStatement source = FindStatementByID(line.RefId, ProcedureStatementType.BlockEditor);
            state.name = source.FunctionId;

            string continue_on_fail = "false";
            // The last CONTINUEONFAIL entry, matched in any case, wins; an empty value counts as
            // false.
            foreach (ParameterValue p in line.ParameterValues)
            {
                if (!string.IsNullOrEmpty(p.Name) && p.Name.ToUpper() == "CONTINUEONFAIL")
                {
                    continue_on_fail = (string.IsNullOrEmpty(p.Value) ? "false" : p.Value);
                }
            }
            // Convert.ToBoolean accepts only true or false in any case, so other text throws here
            // and FlashToKProc rethrows it.
            state.continueOnFail = Convert.ToBoolean(continue_on_fail);

            if (line.ParameterValues.Length > 0)
            {
                // numDone tracks the position in ParameterValues, counting CONTINUEONFAIL and
                // unnamed entries too, so entries must be in catalogue order, as AddStatement
                // emits them.
                int numDone = 0;
                foreach (ParameterValue pv2 in line.ParameterValues)
                {
                    if (!string.IsNullOrEmpty(pv2.Name) && pv2.Name.ToUpper() != "CONTINUEONFAIL")
                    {
                        string strType = SDXSIType(source.FunctionParameters[numDone].Type, line.RefId, source.FunctionParameters[numDone]);
                        string strValue = pv2.Value;
                        if ((line.RefId == "S3") || (line.RefId == "S4"))   // C# procedures can have source code strings inside quotes containing linefeed characters and tabs
                        {
                            // The sql parameter is URL-decoded and trimmed, undoing the encoding
                            // AddStatement gives approved SQL.
                            if (pv2.Name.ToLower() == "sql")
                            {
                                // The flash version has em's in it
                                strValue = HttpUtility.UrlDecode(pv2.Value);
                                strValue = strValue.Trim();
                            }
                        }
                        else if (line.RefId == "S2") // execute shell command -- remap spreadsheet format to something flash can use.
                        {
                            string s_shellcommand = HttpUtility.UrlDecode(pv2.Value);       // The flash version has em's in it
                            string f_outputvariable = "";
                            string f_outputfile = "";
                            string f_redirecttolog = "";
                            string f_waitforcompletion = "";
                            string f_command = "";
                            // The decoded command is split into five parts, written as five fixed
                            // parameters whose types ignore the catalogue; continue skips the
                            // generic add below.
                            ProcedureSecurityDataProvider.figureOutShellCommandChosen(s_shellcommand, out f_outputvariable, out f_outputfile, out f_redirecttolog, out f_waitforcompletion, out f_command);

                            if (state.Parameter == null)
                                state.Parameter = new List<Parameter>();

                            Parameter parm = new Parameter();
                            parm.name = "Command";
                            parm.value = f_command;
                            parm.xsitype = "StringParameter";
                            state.Parameter.Add(parm);

                            parm = new Parameter();
                            parm.name = "WaitForCompletion";
                            parm.value = f_waitforcompletion;
                            parm.xsitype = "BooleanParameter";
                            state.Parameter.Add(parm);

                            parm = new Parameter();
                            parm.name = "RedirectToLog";
                            parm.value = f_redirecttolog;
                            parm.xsitype = "BooleanParameter";
                            state.Parameter.Add(parm);

                            parm = new Parameter();
                            parm.name = "OutputFile";
                            parm.value = f_outputfile;
                            parm.xsitype = "StringParameter";
                            state.Parameter.Add(parm);

                            parm = new Parameter();
                            parm.name = "OutputVariable";
                            parm.value = f_outputvariable;
                            parm.xsitype = "StringParameter";
                            state.Parameter.Add(parm);

                            numDone++;
                            continue;
                        }
                        else
                            if (line.RefId == "S1") // same with exececute external scriptlet - we just need to push it into flashland)
                            {
                                string s_extscriplet = HttpUtility.UrlDecode(pv2.Value);       // The flash version has em's in it
                                string f_scriptlanguage = "";
                                string f_scripttext = "";
                                string f_scriptlocation = "";
                                // The decoded text is split into language, text and location; the
                                // text goes under ReferencedAssemblies and ScriptText is always
                                // written empty.
                                ProcedureSecurityDataProvider.figureOutExternalScriptChosen(s_extscriplet, out f_scriptlanguage, out f_scripttext, out f_scriptlocation);

                                if (state.Parameter == null)
                                    state.Parameter = new List<Parameter>();

                                Parameter parm = new Parameter();
                                parm.name = "ScriptLanguage";
                                parm.value = f_scriptlanguage;
                                parm.xsitype = "ListParameter";
                                state.Parameter.Add(parm);

                                parm = new Parameter();
                                parm.name = "ReferencedAssemblies";
                                parm.value = f_scripttext;
                                parm.xsitype = "MultiLineStringParameter";
                                state.Parameter.Add(parm);

                                parm = new Parameter();
                                parm.name = "ScriptText";
                                parm.value = "";
                                parm.xsitype = "StringParameter";
                                state.Parameter.Add(parm);

                                parm = new Parameter();
                                parm.name = "ScriptLocation";
                                parm.value = f_scriptlocation;
                                parm.xsitype = "MultiLineStringParameter";
                                state.Parameter.Add(parm);

                                numDone++;
                                continue;
                            }

                        // Only "true" becomes "Y"; other Boolean values, "false" included, pass
                        // through unchanged.
                        if (source.FunctionParameters[numDone].Type == ProcedureParameterType.Boolean)
                        {
                            if (pv2.Value == "true")
                                strValue = "Y";
                            else if (pv2.Value == "false")
                                strValue = "false";
                        }
                        string strName = pv2.Name;

                        // The parameter list is created only when the first parameter is added.
                        if (state.Parameter == null)
                            state.Parameter = new List<Parameter>();

                        {
                            Parameter parm = new Parameter();
                            parm.name = strName;
                            parm.value = strValue;
                            parm.xsitype = strType;
                            state.Parameter.Add(parm);
                        }
                    }
                    numDone++;
                }
            }

            // Placement follows the same rule as for an If, with pending comments first.
            if (parentIf != null)
            {
                if (parentIf.InElse)
                {
                    if (CommentList.Count > 0)
                    {
                        foreach (Comment c in CommentList)
                        {
                            parentIf.ElseElement.Elements.Add(c);
                        }
                        CommentList.Clear();
                    }
                    parentIf.ElseElement.Elements.Add(state);
                }
                else
                {
                    if (CommentList.Count > 0)
                    {
                        foreach (Comment c in CommentList)
                        {
                            parentIf.ThenElement.Elements.Add(c);
                        }
                        CommentList.Clear();
                    }
                    parentIf.ThenElement.Elements.Add(state);
                }
            }
            else
            {
                if (CommentList.Count > 0)
                {
                    foreach (Comment c in CommentList)
                    {
                        c.SetBlockNamespace();
                        block.Elements.Add(c);
                    }
                    CommentList.Clear();
                }
                block.Elements.Add(state);
            }

            // get additional ValuesForXRef fields for this proc, so that flash can reject page 2 of the procedure wizard dialog on a "save"
            if ((line.RefId == "T7") || (line.RefId == "S12"))      // set ticket owner, folder delete
            {
                // The type code is 16 for T7 and 3 otherwise; only T7 performs a lookup, so S12
                // lines add nothing to valuesForXRef.
                int valuesForXRefType = (line.RefId == "T7" ? 16 : 3);
                decimal matchWithPolicyID = 0;
                if (line.RefId == "T7")		// only look up the workspace
                {
                    // The first parameter value is looked up as a sub-procedure in the session's
                    // partition. When a record comes back, its treepresnodefk (read with a default
                    // of 0) is stored with the type code, for example "123,16".
                    ParameterValue pv2 = line.ParameterValues[0];
                    DataRecord drSubProcWS = SubProceduresDataProvider.GetSubProcedures(pv2.Value, ps.HermesHeader.PartitionId.ToDecimal());
                    if (drSubProcWS != null)
                    {
                        matchWithPolicyID = drSubProcWS.FindValue("treepresnodefk", (decimal)0);
                        valuesForXRef.Add(matchWithPolicyID + "," + valuesForXRefType);		// add to valuesForXRef for a referential integrity check
                    }
                }
            }
        }

        /// <summary>
        /// Maps a catalogue parameter type to the xsi:type name written into the XML. A String
        /// parameter becomes ListParameter only when a catalogue entry with RestrictedValues is
        /// given and the RefId is not in listsThatShouldBeString; otherwise it becomes
        /// StringParameter. Types without a case map to an empty string.
        /// </summary>
        private string SDXSIType(ProcedureParameterType type, string initializeID, ProcedureEditorParameter parm = null)
        {
            switch (type)
            {
                case ProcedureParameterType.Boolean:
                    return "BooleanParameter";
                case ProcedureParameterType.File:
                    return "FileParameter";
                case ProcedureParameterType.Integer:
                    return "IntegerParameter";
                case ProcedureParameterType.MultiLineString:
                    return "MultiLineStringParameter";
                case ProcedureParameterType.Procedure:
                    return "ProcedureParameter";
                case ProcedureParameterType.String:
                    if (listsThatShouldBeString.Contains(initializeID)) // label listbox but with no translations called for
                        return "StringParameter";
                    if (parm != null)
                    {
                        if (parm.RestrictedValues != null)
                        {
                            return "ListParameter";
                        }
                        return "StringParameter";
                    }
                    return "StringParameter";
                case ProcedureParameterType.VariableDefinition:
                    return "VariableDefinitionParameter";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Serializes the Block with its XmlSerializer into a fresh XmlDocument and returns the
        /// root element, which FlashToKProc then patches as text.
        /// </summary>
        private XmlElement SerializeBlock(Block block)
        {
            //Create document with the defined root doc element name
            XmlSerializer xmlSerializer = typeof(Block).GetXmlSerializer();
            XmlDocument tempDoc = new XmlDocument();
            XmlNodeWriter newWriter = new XmlNodeWriter(tempDoc, false);
            xmlSerializer.Serialize(newWriter, block);

            XmlElement node = tempDoc.DocumentElement;
            return node;
        }

        /// <summary>
        /// Resolves a RefId to a catalogue entry of the given type, matching the Id ignoring case,
        /// with Statements searched first and DynamicStatements as the fallback. Unlike
        /// FindStatement it ignores procType. Returns null when nothing matches.
        /// </summary>
        private ProcedureEditorStatement FindStatementByID(string id, ProcedureStatementType pType)
        {
            ProcedureEditorStatement s = Array.Find(_initData.Statements, delegate(ProcedureEditorStatement x)
            {
                return x.Id.Equals(id, StringComparison.CurrentCultureIgnoreCase)
                && x.Type == pType;
            });

            if (s == null)
            {
                s = Array.Find(_initData.DynamicStatements, delegate(ProcedureEditorStatement x)
                {
                    return x.Id.Equals(id, StringComparison.CurrentCultureIgnoreCase)
                    && x.Type == pType;
                });
            }

            return s;
        }
    }

}
