// The procedure editor (015, 016): the dialog that opens it, the endpoints as Hermes reaches them (request
// JSON in, response JSON out), the provider the browser calls, Transform both ways, and the admin filter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using Hermes;
using Newtonsoft.Json;
using Pridavex.Model.Interaction;
using ServiceDesk.Procedures.ManageProcedures;
using ServiceDesk.Procedures.Model;
using ServiceDesk.Procedures.Provider;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Most tests run inside a Signed scope, so the endpoints see a signed-in window with a fresh
    /// partition. The settings are put back when the scope ends.
    /// </summary>
    public class ProcedureEditorTests
    {
        /// <summary>
        /// This window id is set by Signed and sent in every request's WebWindowId. A request from
        /// another window, such as "999", is refused.
        /// </summary>
        private const string Window = "1001";

        /// <summary>Sets the settings given as key, value pairs (a fresh partition unless given) until disposed.</summary>
        private sealed class Signed : IDisposable
        {
            /// <summary>
            /// Holds each key's value from before its first Set, so Dispose restores the state from
            /// before the scope.
            /// </summary>
            private readonly Dictionary<string, string> saved = new Dictionary<string, string>();
            public readonly decimal Partition;

            /// <summary>
            /// The defaults are set first and the given pairs after them, so a pair such as
            /// "IsMasterAdmin", "false" replaces a default. The loop reads settings[i + 1], so the
            /// arguments come in key, value pairs.
            /// </summary>
            public Signed(params string[] settings)
            {
                Partition = Screens.NewPartition();
                Set("PartitionId", Partition.ToString());
                Set("WindowId", Window);
                Set("IsMasterAdmin", "true");
                Set("RoleName", "Master");
                for (int i = 0; i < settings.Length; i += 2)
                    Set(settings[i], settings[i + 1]);
            }

            private void Set(string key, string value)
            {
                // Only the first Set of a key records its old value. If a key is set twice,
                // Dispose restores the value from before the scope, not the default.
                if (!saved.ContainsKey(key))
                    saved[key] = PlatformSettings.Get(key, null);
                PlatformSettings.Set(key, value);
            }

            public void Dispose()
            {
                // Every saved key is restored, including those whose earlier value was null.
                foreach (KeyValuePair<string, string> setting in saved)
                    PlatformSettings.Set(setting.Key, setting.Value);
            }
        }

        /// <summary>The endpoint's response data for the request, as the Hermes message reaches it from the host.</summary>
        private static T Call<T>(string endpoint, object request)
        {
            // The request object is serialized to JSON and sent as a message to the named
            // endpoint, with a header built from the current settings.
            hermes reply = MessageBus.Send(MessageBus.Create(hermesHeader.FromSettings(), JsonConvert.SerializeObject(request),
                "MaintServDesk", "ServiceDesk.Procedures.ManageProcedures", endpoint));
            errors errors = reply.MTTransaction.Response.errors;
            // A system error fails the test with its message; other errors in the response do not.
            Assert.True(errors == null || errors.SysError == null, errors == null ? null : errors.SysError.Message);
            // The response's Data string is deserialized as the endpoint's response type.
            return JsonConvert.DeserializeObject<T>(reply.MTTransaction.Response.Data);
        }

        private static ParameterValue[] Values(params string[] pairs)
        {
            // The strings are read in pairs, and integer division drops a last unpaired string.
            // For example, Values("a", "1", "b", "2") gives a=1 and b=2.
            return Enumerable.Range(0, pairs.Length / 2).Select(i => new ParameterValue { Name = pairs[2 * i], Value = pairs[2 * i + 1] }).ToArray();
        }

        private static ProcedureLine Line(ProcedureLineType type, int depth, string refId, ParameterValue[] values = null, string op = null, string comparison = null)
        {
            // A missing value list becomes an empty array, so every built line has a non-null
            // ParameterValues.
            return new ProcedureLine { Type = type, Depth = depth, RefId = refId, ParameterValues = values ?? new ParameterValue[0], Operator = op, ComparisonValue = comparison };
        }

        private static ParameterValue[] Note(string text, string hidden, string continueOnFail = "false")
        {
            // The order is fixed, so ParameterValues[1] is NoteText, which a later test changes by
            // index.
            return Values("NoteTemplate", "", "NoteText", text, "Hidden", hidden, "CONTINUEONFAIL", continueOnFail);
        }

        /// <summary>If Status = Open: a note; Else: a comment and a hidden note.</summary>
        private static Procedure StageProcedure(string name, string note)
        {
            // The If and Else are at depth 0, and their contents at depth 1.
            return new Procedure
            {
                Id = "", Name = name, Description = "Notes the stage entry", ParentFolderId = "14", Type = ProcedureType.StageEntryExit,
                Lines = new[]
                {
                    Line(ProcedureLineType.If, 0, "C1", Values("PropertyName", "Status"), "Equal", "Open"),
                    Line(ProcedureLineType.Statement, 1, "A1", Note(note, "false")),
                    Line(ProcedureLineType.Else, 0, "102"),
                    Line(ProcedureLineType.Comment, 1, "101", comparison: "not open yet"),
                    Line(ProcedureLineType.Statement, 1, "A1", Note("Entered the stage", "true", "true")),
                },
            };
        }

        private static string Lines(Procedure procedure)
        {
            // Reduces each line to its type, depth, ids, operator, comparison and "name=value"
            // strings. Lines can then be compared as JSON text, with a null value list read as
            // empty.
            return JsonConvert.SerializeObject(procedure.Lines.Select(l => new { l.Type, l.Depth, l.RefId, l.Operator, l.ComparisonValue, Values = (l.ParameterValues ?? new ParameterValue[0]).Select(v => v.Name + "=" + v.Value) }));
        }

        private static Procedure[] Procedures(ProcedureFolder root, string branch)
        {
            // Finds the single top-level folder with the branch id and gathers procedures from its
            // sub-folders only. A sub-folder with no procedures counts as none.
            return root.Folders.Single(f => f.Id == branch).Folders.SelectMany(f => f.Procedures ?? new Procedure[0]).ToArray();
        }

        [Fact]
        public void EditorOpensOnTheMarkedProcedureWithTheProviderTypeAndIds()
        {
            const string mode = "ServiceDesk.Procedures.ManageProcedures.ProceduresDefinition.Dialogs.AddEditSDProcedure_Mode";
            InteractionResponse edit = Screens.Interact(Screens.Request("controller=\"AddEditSDProcedure\" commandType=\"KS_CMD_INIT_SCREEN\" activeController=\"edit\"",
                Screens.Marked("sbo_treePresFieldMapProcedures_List", "5001") + Screens.Interactive(mode, "Edit")));
            string vars = edit.Controls.OfType<ViewFlashContainer>().Single(c => c.name == "AddEditSDProcedure").flashVars;
            Assert.Contains("serverUrl:'/vsapres/Web20/providers/ServiceDeskProcedureProvider.ashx'", vars);
            Assert.Contains("initSDType:'" + ProcedureType.SHARED_CS + "'", vars);
            // When editing, the node id is filled in and the parent folder is left empty.
            Assert.Contains("parentFolderId:'', nodeId : '5001'", vars);

            InteractionResponse add = Screens.Interact(Screens.Request("controller=\"AddEditSDProcedure\" commandType=\"KS_CMD_INIT_SCREEN\" activeController=\"new\"",
                Screens.Marked("sbo_treePresNoteProcedures_List", "15")));
            vars = add.Controls.OfType<ViewFlashContainer>().Single().flashVars;
            Assert.Contains("initSDType:'" + ProcedureType.SHARED_DS + "'", vars);
            // For an add it is the reverse: the parent folder is filled in and the node id is
            // empty.
            Assert.Contains("parentFolderId:'15', nodeId : ''", vars);
        }

        [Fact]
        public void EditorReadsItsSetupTheTreeTheVariablesAndTheDynamicLists()
        {
            using (new Signed())
            {
                var sub = new Procedure { Id = "", Name = "Shared note", ParentFolderId = "16", Type = ProcedureType.SubProcedure,
                    Lines = new[] { Line(ProcedureLineType.Statement, 0, "A1", Note("shared", "false")) } };
                // A sub-procedure is saved in folder 16 first, so the tree and the SubProcedures
                // list below have an entry to show.
                Assert.True(Call<SaveProcedureResponse>("SaveProcedureEndpoint", new SaveProcedureRequest { WebWindowId = Window, ProcedureToSave = sub }).Success);

                var setup = Call<GetProcedureEditorInitializationDataResponse>("GetProcedureInitializationDataEndpoint", new GetProcedureEditorInitializationDataRequest { WebWindowId = Window });
                Assert.Contains(setup.Statements, s => s.Id == "C1" && s.FunctionId == "TestIncidentProperty" && s.Type == ProcedureStatementType.ConditionEditor);
                Assert.Contains(setup.StatementLists, l => l.ListId == "ConditionOperators");
                Assert.Contains("Shared note", Procedures(setup.ProceduresRootFolder, "16").Select(p => p.Name));
                Assert.NotEmpty(setup.Variables);

                // Parts the client holds at the current id are left out.
                var current = Call<GetProcedureEditorInitializationDataResponse>("GetProcedureInitializationDataEndpoint",
                    new GetProcedureEditorInitializationDataRequest { WebWindowId = Window, StatementsId = setup.StatementsId, StatementListsId = "0" });
                // StatementsId matches what the client holds, so statements are omitted.
                // StatementListsId "0" does not match, so the lists come back.
                Assert.Null(current.Statements);
                Assert.NotNull(current.StatementLists);

                var tree = Call<GetProcedureListResponse>("GetProcedureListEndpoint", new GetProcedureListRequest { WebWindowId = Window });
                // The top-level folders are checked in exactly this order.
                Assert.Equal(new[] { "14", "15", "10", "11", "13", "12", "16" }, tree.ProceduresRootFolder.Folders.Select(f => f.Id));
                Assert.Equal("Shared note", Procedures(tree.ProceduresRootFolder, "16").Single().Name);

                var variables = Call<GetProcedureVariablesListResponse>("GetProcedureVariablesListEndpoint", new GetProcedureVariablesListRequest { WebWindowId = Window });
                Assert.Contains(variables.Variables, v => v.VariableString == "Subject" && v.ProcedureTypes.Contains("TICKET_DEDUP"));

                var lists = Call<GetListByKeyResponse>("GetDyanmicListsEndpoint", new GetListByKeyRequest { WebWindowId = Window, ListKeys = new[] { "SubProcedures", "NOTETEMPLATES" } });
                // The SubProcedures list starts with an empty key before the saved sub-procedure.
                Assert.Equal(new[] { "", "Shared note" }, lists.StatementLists.Single(l => l.ListId == "SubProcedures").ListValues.Select(v => v.Key));
                // With no note templates in the partition, the list holds only its "-- Select --"
                // prompt.
                Assert.Equal("-- Select --", lists.StatementLists.Single(l => l.ListId == "NOTETEMPLATES").ListValues.Single().Prompt);
            }
        }

        [Fact]
        public void SavedProcedureIsListedComesBackWithItsLinesAndIsRenamedOnChange()
        {
            using (var signed = new Signed())
            {
                Procedure procedure = StageProcedure("Stage note", "Entered while open");
                var saved = Call<SaveProcedureResponse>("SaveProcedureEndpoint", new SaveProcedureRequest { WebWindowId = Window, ProcedureToSave = procedure });
                Assert.True(saved.Success, saved.ErrorString);

                Procedure listed = Procedures(Call<GetProcedureListResponse>("GetProcedureListEndpoint", new GetProcedureListRequest { WebWindowId = Window }).ProceduresRootFolder, "14").Single();
                Assert.Equal("Stage note", listed.Name);
                // The KProc row's treePresFK is 14, the ParentFolderId the procedure was saved
                // with.
                Assert.Equal(14m, Db.Scalar<decimal>("SELECT treePresFK FROM kasadmin.KProc WHERE id = @id", "@id", decimal.Parse(saved.Id)));
                Assert.Contains("Entered while open", Db.Scalar<string>("SELECT procedureText FROM JALDETRO.Procedures WHERE id = @id AND partitionID = @p", "@id", decimal.Parse(saved.Id), "@p", signed.Partition));

                // By the tree node the list gives (the editor's nodeId) and by the procedure's id.
                var byNode = Call<GetProcedureResponse>("GetProcedureEndpoint", new GetProcedureRequest { WebWindowId = Window, Id = listed.Id, IdType = ProcedureIdType.Guid });
                // The id from the node lookup equals the id the save returned.
                Assert.Equal(saved.Id, byNode.Proc.Id);
                // The lines come back matching the saved procedure.
                Assert.Equal(Lines(procedure), Lines(byNode.Proc));

                byNode.Proc.Name = "Stage entry note";
                // The parent folder is cleared before the resave. The test still finds the
                // procedure in branch 14 afterwards, so an empty parent keeps its place.
                byNode.Proc.ParentFolderId = "";
                byNode.Proc.Lines[1].ParameterValues[1].Value = "Entered, open";
                var changed = Call<SaveProcedureResponse>("SaveProcedureEndpoint", new SaveProcedureRequest { WebWindowId = Window, ProcedureToSave = byNode.Proc });
                Assert.True(changed.Success, changed.ErrorString);
                // Saving a procedure that has an id updates that procedure under the same id.
                Assert.Equal(saved.Id, changed.Id);

                Assert.Equal("Stage entry note", Procedures(Call<GetProcedureListResponse>("GetProcedureListEndpoint", new GetProcedureListRequest { WebWindowId = Window }).ProceduresRootFolder, "14").Single().Name);
                // The second fetch uses the numeric id with IdType Id.
                var again = Call<GetProcedureResponse>("GetProcedureEndpoint", new GetProcedureRequest { WebWindowId = Window, Id = saved.Id, IdType = ProcedureIdType.Id });
                Assert.Equal("Stage entry note", again.Proc.Name);
                Assert.Equal("Entered, open", again.Proc.Lines[1].ParameterValues[1].Value);
                Assert.Contains("Entered, open", Db.Scalar<string>("SELECT procedureText FROM JALDETRO.Procedures WHERE id = @id", "@id", decimal.Parse(saved.Id)));
                // The partition still has one KProc row, so the change did not add a second
                // procedure.
                Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.KProc WHERE partitionId = @p", "@p", signed.Partition));
            }
        }

        [Fact]
        public void ProviderForwardsTheBrowsersCallAndRefusesAnUnknownWindow()
        {
            using (new Signed())
            {
                var provider = new ServiceDeskProcedureProvider();
                // The provider takes URL-encoded JSON and answers with URL-encoded JSON, so the
                // reply is decoded before it is read.
                string answer = provider.GetProcedureList(WebUtility.UrlEncode("{\"WebWindowId\":\"" + Window + "\"}"));
                var tree = JsonConvert.DeserializeObject<GetProcedureListResponse>(WebUtility.UrlDecode(answer));
                // The root folder of the tree has the id "-1".
                Assert.Equal("-1", tree.ProceduresRootFolder.Id);

                // The request names window 999, which is not the signed-in window 1001.
                string refused = provider.SaveProcedure(JsonConvert.SerializeObject(new SaveProcedureRequest { WebWindowId = "999", ProcedureToSave = StageProcedure("Refused", "x") }));
                Assert.Equal("Invalid presentation session: window '999' is not signed in.", refused);
                // No procedure named Refused was written.
                Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.KProc WHERE ref = 'Refused'"));
            }
        }

        [Fact]
        public void TransformKeepsNestingAndEveryLineTypeBothWays()
        {
            using (new Signed())
            {
                // The lines mix every type and three depths. Each If's contents are at one depth
                // more, and an Else at the If's depth begins its other branch.
                var procedure = new Procedure
                {
                    Id = "", Name = "Nested", Lines = new[]
                    {
                        Line(ProcedureLineType.Comment, 0, "101", comparison: "first"),
                        Line(ProcedureLineType.If, 0, "C1", Values("PropertyName", "Status"), "Equal", "Open"),
                        Line(ProcedureLineType.If, 1, "C2", Values("PropertyName", "Region"), "NotEqual", "East"),
                        Line(ProcedureLineType.Statement, 2, "A1", Note("inner", "true")),
                        Line(ProcedureLineType.Else, 1, "102"),
                        Line(ProcedureLineType.Statement, 2, "A8", Values("TimeValue", "4", "TimeInterval", "Hours", "CONTINUEONFAIL", "true")),
                        Line(ProcedureLineType.Statement, 1, "A7", Values("CONTINUEONFAIL", "false")),
                        Line(ProcedureLineType.Else, 0, "102"),
                        Line(ProcedureLineType.If, 1, "C3"),
                        Line(ProcedureLineType.Statement, 2, "A11", Values("CONTINUEONFAIL", "false")),
                        Line(ProcedureLineType.Statement, 0, "A1", Note("last", "false")),
                    },
                };
                // Transform needs the editor setup, which the endpoint supplies.
                var setup = Call<GetProcedureEditorInitializationDataResponse>("GetProcedureInitializationDataEndpoint", new GetProcedureEditorInitializationDataRequest { WebWindowId = Window });
                string xml;
                // The lines are turned into the procedure XML, which comes out through xml.
                new Transform().FlashToKProc(new SaveProcedureRequest { WebWindowId = Window, ProcedureToSave = procedure }, setup, out xml);

                var document = new XmlDocument();
                document.LoadXml(xml);
                var ns = new XmlNamespaceManager(document.NameTable);
                ns.AddNamespace("s", "http://www.pridavex.com/vsa/2008/12/Scripting");
                // Only depth-0 lines become children of Block. The Else at depth 0 goes inside the
                // If, leaving Comment, If and Statement.
                Assert.Equal(new[] { "Comment", "If", "Statement" }, document.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.LocalName));
                // The depth-1 If sits in the Then of the outer If.
                XmlNode inner = document.SelectSingleNode("/Block/s:If/s:Then/s:If", ns);
                // C2 becomes the TestCustomField condition.
                Assert.Equal("TestCustomField", inner.SelectSingleNode("s:Condition/@name", ns).Value);
                // The note's Hidden value "true" is written as "Y".
                Assert.Equal("Y", inner.SelectSingleNode("s:Then/s:Statement[@name='AddNote']/s:Parameter[@name='Hidden']/@value", ns).Value);
                // A8 becomes SetGoalTime, and its CONTINUEONFAIL value moves into the
                // continueOnFail attribute.
                Assert.Equal("true", inner.SelectSingleNode("s:Else/s:Statement[@name='SetGoalTime']/@continueOnFail", ns).Value);
                // C3 becomes IsInCoverageSchedule, and A11 becomes PauseStageGoal inside its Then.
                Assert.NotNull(document.SelectSingleNode("/Block/s:If/s:Else/s:If[s:Condition/@name='IsInCoverageSchedule']/s:Then/s:Statement[@name='PauseStageGoal']", ns));

                // The same XML is read back with the folder 14 and the other values passed here.
                GetProcedureResponse back = new Transform().KProcToFlash(new GetProcedureListEndpoint(), "7", "Nested", "", 14, xml, setup, 1);
                Assert.Equal(Lines(procedure), Lines(back.Proc));
                // The procedure was built with no type, and it comes back as StageEntryExit.
                Assert.Equal(ProcedureType.StageEntryExit, back.Proc.Type);
            }
        }

        [Fact]
        public void OnlyAdminsGetTheSqlShellAndScriptStatements()
        {
            // Each call reads the dynamic statement names under whatever settings are in force at
            // that moment.
            Func<string[]> dynamic = () => Call<GetProcedureEditorInitializationDataResponse>("GetProcedureInitializationDataEndpoint",
                new GetProcedureEditorInitializationDataRequest { WebWindowId = Window }).DynamicStatements.Select(s => s.FunctionName).ToArray();
            var all = new[] { "executeExternalScript", "executeShellCommand", "executeSqlQuery", "executeSqlNonQuery" };
            // The master admin gets all four statements, in this order.
            using (new Signed())
                Assert.Equal(all, dynamic());
            // The SD Admin role gets them too.
            using (new Signed("IsMasterAdmin", "false", "RoleName", "SD Admin"))
                Assert.Equal(all, dynamic());
            // A SaaS admin with the Technician role gets them too.
            using (new Signed("IsMasterAdmin", "false", "IsSaaSAdmin", "true", "RoleName", "Technician"))
                Assert.Equal(all, dynamic());
            using (var signed = new Signed("IsMasterAdmin", "false", "RoleName", "Technician"))
            {
                // A Technician who is neither admin gets no dynamic statements.
                Assert.Empty(dynamic());

                // A procedure that runs SQL opens for such a user as a notice only.
                decimal procId = ProcedureJobTests.AddProcedure(signed.Partition,
                    "<Block><Statement xmlns=\"http://www.pridavex.com/vsa/2008/12/Scripting\" name=\"ExecuteSqlQuery\" continueOnFail=\"false\"><Parameter name=\"sql\" value=\"select 1\" /></Statement></Block>");
                // No IdType is set, and the request is made with the procedure's id as text.
                Procedure opened = Call<GetProcedureResponse>("GetProcedureEndpoint", new GetProcedureRequest { WebWindowId = Window, Id = procId.ToString() }).Proc;
                Assert.Equal(ProcedureLineType.Comment, opened.Lines.Single().Type);
                // The whole procedure comes back as a single comment line holding the notice.
                Assert.Contains("requires a", opened.Lines.Single().ComparisonValue);
            }
        }
    }
}
