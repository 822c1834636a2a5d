// The desk configuration dialogs of 014 through "Host interact": a custom field added with its list values
// (the values table gains its column, four Hermes events), edited, moved and deleted; a category tree built
// and renamed; every sub-category path listed and exported. Then the rules: the custom field's slot and
// place, a duplicate or reserved ID refused, the sub-category names refused.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Drives the desk configuration dialogs by sending request XML to Screens.Interact under a
    /// PartitionId setting, then checks the tables, sys.columns, hermes events and the files
    /// written. Multi-step dialogs chain their round trips through Next.
    /// </summary>
    public class DeskConfigurationDialogTests
    {
        /// <summary>
        /// Names of the interactive objects that carry the dialog's mode. The value "Add" puts a
        /// dialog into adding mode.
        /// </summary>
        private const string Mode = "ServiceDesk.DeskConfiguration.CustomField.Dialogs.EditCustomField_Mode";
        private const string CategoryMode = "ServiceDesk.DeskConfiguration.Category.Dialogs.EditCategory_Mode";

        /// <summary>The dialog's next request: the attributes given, and what the last response carries on (marked,
        /// interactive and meta-objects, the record with the fields given set), as the platform keeps them.</summary>
        private static string Next(InteractionResponse last, string attributes, params string[] fields)
        {
            // Starts from the given attributes, then copies the marked, interactive and
            // meta-objects of the last response, so the dialog's state survives from one round
            // trip to the next.
            InteractionRequest next = InteractionRequest.Read(Screens.Request(attributes));
            next.MarkedObjects = last.MarkedObjects;
            next.InteractiveObjects = last.InteractiveObjects;
            next.MetaObjects = last.MetaObjects;
            // Reuses the first record of the last response when there is one, so values entered
            // earlier stay set. Otherwise it starts from an empty record.
            next.RootDataRecord = last.RootDataObject == null ? new DataRecord() : last.RootDataObject.DataRecord[0];
            // The fields come as name and value pairs: "ref", "Color", "caption", "Colour" adds
            // two fields. An odd count makes fields[i + 1] throw.
            for (int i = 0; i < fields.Length; i += 2)
                next.RootDataRecord.Add(fields[i], fields[i + 1]);
            using (var text = new StringWriter())
            {
                // The request is serialized back to XML text, because Screens.Interact takes a
                // request as text.
                new XmlSerializer(typeof(InteractionRequest)).Serialize(text, next);
                return text.ToString();
            }
        }

        /// <summary>
        /// Attribute text for a named dialog event on the EditCustomField controller.
        /// </summary>
        private static string Event(string name)
        {
            return "controller=\"EditCustomField\" commandType=\"CMD_DIALOG_EVENT\" eventName=\"" + name + "\"";
        }

        /// <summary>
        /// Opens the add-custom-field dialog with the desk marked in the desk list.
        /// </summary>
        private static InteractionResponse OpenAdd(decimal pid, string deskRef)
        {
            return Screens.Interact(Screens.Request("controller=\"EditCustomField\" commandType=\"CMD_CONTROLLER_ACTION\" activeController=\"raddcustomfield\"",
                Screens.Marked("vbo_OrgServDeskDefns_List", deskRef)), "PartitionId", pid);
        }

        /// <summary>
        /// Sends Save of a new field in one request without opening the dialog first. The desk is
        /// named by desk_id in the record, while the marked object's key is just "Cf".
        /// </summary>
        private static string SaveNew(decimal desk, string id, string caption, string format)
        {
            return Screens.Request(Event("Save"), Screens.Marked("vbo_OrgServDeskDefns_List", "Cf") + Screens.Interactive(Mode, "Add") +
                Screens.Record("desk_id", desk.ToString(), "ref", id, "caption", caption, "field_format", format));
        }

        /// <summary>
        /// True when JALDETRO.CustomFieldsValues has exactly one column of that name, as listed in
        /// sys.columns.
        /// </summary>
        private static bool ValuesColumn(string name)
        {
            return Db.Scalar<int>("SELECT COUNT(*) FROM sys.columns WHERE object_id = OBJECT_ID('JALDETRO.CustomFieldsValues') AND name = @n", "@n", name) == 1;
        }

        /// <summary>
        /// Deletes the event instances before their events, because the instances are matched by
        /// EventID. Each test calls this in finally, so its custom field events are not counted by
        /// the other tests.
        /// </summary>
        private static void DropCustomFieldEvents()
        {
            Db.Exec("DELETE FROM hermes.EventInstance WHERE EventID IN (SELECT EventID FROM hermes.Event WHERE eventDesc LIKE '%Custom Field%'); " +
                    "DELETE FROM hermes.Event WHERE eventDesc LIKE '%Custom Field%'");
        }

        /// <summary>
        /// The column name is joined into the SQL text, so only fixed column names from these tests
        /// are passed in. A deleted field is expected to read back as null.
        /// </summary>
        private static string Field(decimal pid, string fieldRef, string column)
        {
            return Db.Scalar<string>("SELECT " + column + " FROM JALDETRO.CustomFields WHERE partitionId = @p AND ref = @r", "@p", pid, "@r", fieldRef);
        }

        [Fact]
        public void ACustomFieldWithListValuesIsAddedThroughTheDialog()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Cf" + pid);
            try
            {
                InteractionResponse opened = OpenAdd(pid, "Cf" + pid);
                // The format event switches the field to List. Each add_item sends its value in
                // sd_add_field_value and builds on the previous response, so Red and Blue are both
                // pending when Save is sent.
                InteractionResponse format = Screens.Interact(Next(opened, Event("field_format_type"), "field_format", "List"), "PartitionId", pid);
                InteractionResponse red = Screens.Interact(Next(format, Event("add_item"), "sd_add_field_value", "Red"), "PartitionId", pid);
                InteractionResponse blue = Screens.Interact(Next(red, Event("add_item"), "sd_add_field_value", "Blue"), "PartitionId", pid);
                InteractionResponse saved = Screens.Interact(Next(blue, Event("Save"), "ref", "Color", "caption", "Colour", "default_value_combobox", "Blue"), "PartitionId", pid);

                // endDialog being true shows that the save was accepted.
                Assert.True(saved.Response.endDialog);
                string fieldRef = "Cf" + pid + "||Color";
                Assert.Equal("List", Field(pid, fieldRef, "fieldFormat"));
                Assert.Equal("Blue", Field(pid, fieldRef, "defaultValue"));
                // The field's cfvRef names the column that the save added to the values table.
                Assert.True(ValuesColumn(Field(pid, fieldRef, "cfvRef")));
                // Each list value's ref is the field ref + "||" + value, and fieldOrder follows
                // the order in which the values were added.
                Assert.Equal(fieldRef + "||Red", Db.Scalar<string>("SELECT ref FROM JALDETRO.CustomFieldListValues WHERE partitionId = @p AND fieldOrder = 1", "@p", pid));
                Assert.Equal(fieldRef + "||Blue", Db.Scalar<string>("SELECT ref FROM JALDETRO.CustomFieldListValues WHERE partitionId = @p AND fieldOrder = 2", "@p", pid));
                // Exactly one event per endpoint, each carrying "partition|desk" as its data.
                foreach (string endpoint in new[] { "HandleTemplateFiles", "HandleContextScreens", "HandleTicketDataSetDefinition" })
                    Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.Event WHERE eventEndpoint = @e AND data = @d",
                        "@e", "ServiceDesk.ServiceDesk.Common." + endpoint, "@d", pid + "|" + desk));
                Assert.True(Db.Scalar<int>("SELECT COUNT(*) FROM hermes.Event WHERE eventEndpoint LIKE 'ReportRegistration.%' AND eventDesc LIKE '%Edit Custom Field'") > 0);
            }
            finally { DropCustomFieldEvents(); }
        }

        [Fact]
        public void EditingAListFieldRenamesItsIdAndChangesItsValues()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Cf" + pid);
            try
            {
                InteractionResponse opened = OpenAdd(pid, "Cf" + pid);
                // Here the format and the first value travel together in one add_item request.
                InteractionResponse red = Screens.Interact(Next(opened, Event("add_item"), "field_format", "List", "sd_add_field_value", "Red"), "PartitionId", pid);
                Screens.Interact(Next(red, Event("Save"), "ref", "Color", "caption", "Colour"), "PartitionId", pid);

                InteractionResponse edit = Screens.Interact(Screens.Request("controller=\"EditCustomField\" commandType=\"CMD_CONTROLLER_ACTION\" activeController=\"rchgcustomfield\"",
                    Screens.Marked("vbo_OrgServDeskDefns_DefnCustomFields", "Cf" + pid + "||Color")), "PartitionId", pid);
                // The value ids come from the valid values of the added_field_values field in the
                // single meta-object. Single() requires that only Red is listed.
                string redId = edit.MetaObjects.Single().Items.OfType<ConstrainedStringField>().Single(f => f.name == "added_field_values").FieldValidValue.Single().value;
                InteractionResponse removed = Screens.Interact(Next(edit, Event("delete_item"), "added_field_values", redId), "PartitionId", pid);
                InteractionResponse green = Screens.Interact(Next(removed, Event("add_item"), "sd_add_field_value", "Green"), "PartitionId", pid);
                // Saving with ref "Hue" changes the field's ID while its stored ref stays
                // "...||Color", and the list value refs take the new ID.
                Screens.Interact(Next(green, Event("Save"), "ref", "Hue"), "PartitionId", pid);

                Assert.Equal("Hue", Field(pid, "Cf" + pid + "||Color", "fieldNameRef"));
                Assert.Equal("Cf" + pid + "||Hue||Green", Db.Scalar<string>("SELECT ref FROM JALDETRO.CustomFieldListValues WHERE partitionId = @p", "@p", pid));
            }
            finally { DropCustomFieldEvents(); }
        }

        [Fact]
        public void ListValuesDeletedInTwoClicksAreBothDeletedOnSave()
        {
            decimal pid = Screens.NewPartition();
            Jobs.AddDesk(pid, "Cf" + pid);
            try
            {
                InteractionResponse red = Screens.Interact(Next(OpenAdd(pid, "Cf" + pid), Event("add_item"), "field_format", "List", "sd_add_field_value", "Red"), "PartitionId", pid);
                Screens.Interact(Next(Screens.Interact(Next(red, Event("add_item"), "sd_add_field_value", "Blue"), "PartitionId", pid), Event("Save"), "ref", "Color", "caption", "Colour"), "PartitionId", pid);

                InteractionResponse edit = Screens.Interact(Screens.Request("controller=\"EditCustomField\" commandType=\"CMD_CONTROLLER_ACTION\" activeController=\"rchgcustomfield\"",
                    Screens.Marked("vbo_OrgServDeskDefns_DefnCustomFields", "Cf" + pid + "||Color")), "PartitionId", pid);
                // Both value ids are read, then deleted in two separate requests. The second
                // request builds on the first's response, and both values must be gone after Save.
                string[] ids = edit.MetaObjects.Single().Items.OfType<ConstrainedStringField>().Single(f => f.name == "added_field_values").FieldValidValue.Select(v => v.value).ToArray();
                InteractionResponse first = Screens.Interact(Next(edit, Event("delete_item"), "added_field_values", ids[0]), "PartitionId", pid);
                Screens.Interact(Next(Screens.Interact(Next(first, Event("delete_item"), "added_field_values", ids[1]), "PartitionId", pid), Event("Save")), "PartitionId", pid);

                Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.CustomFieldListValues WHERE partitionId = @p", "@p", pid));
            }
            finally { DropCustomFieldEvents(); }
        }

        [Fact]
        public void ANewFieldTakesTheFirstFreeSlotOfItsFormatAndTheLastPlace()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Cf" + pid);
            try
            {
                // The date fields fill slots 1 and 3, and cfvRef is set to match each slot, like
                // "Date3". The String field only adds another place.
                foreach (int slot in new[] { 1, 3 })
                {
                    decimal id = Jobs.AddCustomField(pid, desk, "Cf" + pid, "Day" + slot, "Date", slot);
                    Db.Exec("UPDATE JALDETRO.CustomFields SET cfvDatePos = @s, cfvRef = @c WHERE id = @id", "@s", slot, "@c", "Date" + slot, "@id", id);
                }
                Jobs.AddCustomField(pid, desk, "Cf" + pid, "Site", "String", 3);

                Screens.Interact(SaveNew(desk, "Due", "Due", "Date"), "PartitionId", pid);

                // The new date field is expected in slot 2, the gap between 1 and 3, and at place
                // 4, after the three fields already there.
                Assert.Equal("Date2", Field(pid, "Cf" + pid + "||Due", "cfvRef"));
                Assert.Equal("2", Field(pid, "Cf" + pid + "||Due", "cfvDatePos"));
                Assert.Equal("4", Field(pid, "Cf" + pid + "||Due", "fieldOrder"));
                Assert.True(ValuesColumn("Date2"));
            }
            finally { DropCustomFieldEvents(); }
        }

        [Fact]
        public void ADuplicateReservedOrIncompleteIdIsRefusedWithItsMessage()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Cf" + pid);
            try
            {
                // This first "Asset" save must succeed, since the duplicate case below depends on
                // it.
                Screens.Interact(SaveNew(desk, "Asset", "Asset", "String"), "PartitionId", pid);

                // Each case is refused: a reused ID, the reserved "Status" in any case, and a
                // blank caption.
                foreach (Tuple<string, string> refused in new[]
                {
                    Tuple.Create(SaveNew(desk, "Asset", "Asset again", "String"), "The ID you inputted has already been used. Please input another ID."),
                    Tuple.Create(SaveNew(desk, "Status", "Status", "String"), "You cannot use 'status' (non-case sensitive) as an ID because it is a unique keyword."),
                    Tuple.Create(SaveNew(desk, "Size", "", "String"), "There are invalid values"),
                })
                {
                    InteractionResponse response = Screens.Interact(refused.Item1, "PartitionId", pid);
                    // The dialog stays open and carries exactly one message. Only the first field
                    // gets stored.
                    Assert.False(response.Response.endDialog);
                    Assert.Equal(refused.Item2, response.RootDataObject.DataObjectMessages.Single().text);
                }
                Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.CustomFields WHERE partitionId = @p", "@p", pid));
            }
            finally { DropCustomFieldEvents(); }
        }

        [Fact]
        public void CustomFieldsMoveUpAndDownAndAreDeleted()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Cf" + pid);
            string deskRef = "Cf" + pid;
            Jobs.AddCustomField(pid, desk, deskRef, "A", "String", 1);
            Jobs.AddCustomField(pid, desk, deskRef, "B", "String", 2);
            Jobs.AddCustomField(pid, desk, deskRef, "C", "String", 3);
            // The places are 1, 2, 3 and 5, leaving a gap before D.
            Jobs.AddCustomField(pid, desk, deskRef, "D", "String", 5);
            // Builds a REQUEST for the marked field. rDelCustomField goes to DeleteCustomField,
            // and the move events go to ChangeCustomFieldOrder.
            Func<string, string, string> act = (controllerEvent, field) => Screens.Request(
                "controller=\"" + (controllerEvent == "rDelCustomField" ? "DeleteCustomField" : "ChangeCustomFieldOrder") + "\" commandType=\"REQUEST\" eventName=\"" + controllerEvent + "\"",
                Screens.Marked("vbo_OrgServDeskDefns_DefnCustomFields", deskRef + "||" + field));
            // Renders the places as text: the starting state reads "A1,B2,C3,D5".
            Func<string> order = () => string.Join(",", new[] { "A", "B", "C", "D" }.Select(f => f + Field(pid, deskRef + "||" + f, "fieldOrder")));
            // The ticket form files written during the test are read back through xml.PathOf. This
            // using has no braces and wraps the try below.
            using (var xml = new TempXmlRoot())
            try
            {
                // Moving C up also closes the gap after it: D, the field following C, is renumbered.
                Screens.Interact(act("rChgCustomFieldMoveUp", "C"), "PartitionId", pid);
                // C swaps places with B, giving C2 and B3, and D goes from 5 to 4.
                Assert.Equal("A1,B3,C2,D4", order());
                Screens.Interact(act("rChgCustomFieldMoveDown", "A"), "PartitionId", pid);
                // Moving A down swaps it with C, the field now at place 2, giving A2 and C1.
                Assert.Equal("A2,B3,C1,D4", order());
                // Either move rebuilds the desk's ticket form in the new order.
                string form = File.ReadAllText(xml.PathOf(@"Form\ServiceDesk\EditingTemplates\" + pid + @"\" + deskRef + @"\Default Ticket Entry.xml"));
                // The form must list the fields in their new order, C then A then B. The form text
                // is shown if the check fails.
                Assert.True(form.IndexOf("\"cfC\"") < form.IndexOf("\"cfA\"") && form.IndexOf("\"cfA\"") < form.IndexOf("\"cfB\""), form);

                Screens.Interact(act("rDelCustomField", "B"), "PartitionId", pid);

                Assert.Null(Field(pid, deskRef + "||B", "id"));
                // Deleting B must record four "Delete Custom Field" events carrying
                // "partition|desk" as their data.
                Assert.Equal(4, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.Event WHERE data = @d AND eventDesc LIKE '%Delete Custom Field'", "@d", pid + "|" + desk));
            }
            finally { DropCustomFieldEvents(); }
        }

        /// <summary>
        /// Builds an EditCategory event in Add mode. The new name and a description of name + "
        /// issues" go in as interactive objects, and the record fields go in as name and value
        /// pairs.
        /// </summary>
        internal static string TreeEvent(string eventName, string type, string newName, params string[] fields)
        {
            return Screens.Request("controller=\"EditCategory\" commandType=\"" + type + "\" eventName=\"" + eventName + "\"",
                Screens.Interactive(CategoryMode, "Add") + Screens.Interactive("newCategoryFromForm", newName) + Screens.Interactive("newCategoryDescFromForm", newName + " issues") +
                Screens.Record(fields));
        }

        /// <summary>
        /// Reads a category's ref by its code within the partition.
        /// </summary>
        private static string CategoryRef(decimal pid, string name)
        {
            return Db.Scalar<string>("SELECT ref FROM kasadmin.SDCategory WHERE partitionId = @p AND codeRef = @n", "@p", pid, "@n", name);
        }

        [Fact]
        public void ACategoryTreeIsBuiltRenamedAndListedWithItsPaths()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Cat" + pid);
            string deskRef = "Cat" + pid;
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"EditCategory\" commandType=\"KS_ACMD_GetData\" activeController=\"raddcategory\"",
                Screens.Marked("vbo_OrgServDeskDefns_List", deskRef)), "PartitionId", pid);
            // Opening the dialog puts the desk's id into the record.
            Assert.Equal(desk.ToString(), opened.RootDataObject.DataRecord[0].FindValue<string>("deskID"));

            // The level-0 event adds the top-level Hardware. The level-1 event adds Printers under
            // the level-0 ref it is given, and chg_subcat_lvl1 renames Printers to Printing.
            Screens.Interact(TreeEvent("add_subcat_lvl0", "KS_ACMD_EventBack", "Hardware", "deskName", deskRef, "deskID", desk.ToString()), "PartitionId", pid);
            string hardware = CategoryRef(pid, "Hardware");
            Screens.Interact(TreeEvent("add_subcat_lvl1", "KS_ACMD_EventBack", "Printers", "deskName", deskRef, "deskID", desk.ToString(), "sub_category_lvl0", hardware), "PartitionId", pid);
            string printers = CategoryRef(pid, "Printers");
            Screens.Interact(TreeEvent("chg_subcat_lvl1", "KS_ACMD_EventBack", "Printing", "deskName", deskRef, "deskID", desk.ToString(),
                "sub_category_lvl0", hardware, "sub_category_lvl1", printers), "PartitionId", pid);
            // The document id names the folder under StoredDocuments/partition where the export is
            // written.
            Guid document = Guid.NewGuid();

            InteractionResponse paths = Screens.Interact(Screens.Request("controller=\"ViewAllSubCategories\" commandType=\"KS_CMD_INIT_SCREEN\"",
                Screens.Marked("vbo_OrgServDeskDefns_List", deskRef)), "PartitionId", pid);
            // The export selects every categoryInfo row and asks for the ID and CategoryPath
            // columns.
            Screens.Interact(Screens.Request("controller=\"ViewAllSubCategories\"",
                "<DataExportRequest objectName=\"categoryInfo\" documentId=\"" + document + "\">" + Screens.Marked("vbo_OrgServDeskDefns_List", deskRef) +
                "<MarkedObject objectName=\"categoryInfo\" selectionMode=\"selectAll\" />" +
                "<Columns><Column columnName=\"ID\" /><Column columnName=\"CategoryPath\" /></Columns></DataExportRequest>"), "PartitionId", pid);

            Assert.StartsWith(deskRef + "||", hardware);
            // The rename kept the ref, so the ref found by the code "Printing" is still the one
            // Printers had.
            Assert.Equal(printers, CategoryRef(pid, "Printing"));
            // The child's sdCategoryFK must hold the parent's id.
            Assert.Equal(Db.Scalar<decimal>("SELECT id FROM kasadmin.SDCategory WHERE ref = @r", "@r", hardware),
                Db.Scalar<decimal>("SELECT sdCategoryFK FROM kasadmin.SDCategory WHERE ref = @r", "@r", printers));
            DataObject info = paths.RootDataObject.DataRecord[0].DataObjects.Single(d => d.name == "categoryInfo");
            // Paths are joined with " > " and are compared after sorting.
            Assert.Equal(new[] { "Hardware", "Hardware > Printing" }, info.DataRecord.Select(r => r.FindValue<string>("CategoryPath")).OrderBy(p => p).ToArray());
            string csv = File.ReadAllText(Path.Combine(Hermes.Util.GetPathWebManagedFiles(), "StoredDocuments", pid.ToString(), document.ToString(), "Export Tickets.csv"));
            // Strips the byte-order mark and drops empty lines. The sort key is "" for the header,
            // so it comes first, and only the CategoryPath column is expected in the file.
            Assert.Equal(new[] { "CategoryPath", "Hardware", "Hardware > Printing" }, csv.Trim('\uFEFF').Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(l => l == "CategoryPath" ? "" : l).ToArray());
        }

        [Fact]
        public void ASubCategoryNameMustBeGivenAndUniqueOnItsLevel()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Cat" + pid);
            Screens.Interact(TreeEvent("add_subcat_lvl0", "KS_ACMD_EventBack", "Hardware", "deskName", "Cat" + pid, "deskID", desk.ToString()), "PartitionId", pid);
            // Saves a sub-category in Add mode with an empty parentCatRef, which is the top level,
            // where Hardware already exists.
            Func<string, string> save = name => Screens.Request("controller=\"AddEditCategorySub\" commandType=\"SAVE\" eventName=\"Save\"",
                Screens.Marked("vbo_OrgServDeskDefns_List", "Cat" + pid) + Screens.Interactive("ServiceDesk.DeskConfiguration.Category.Dialogs.AddEditCategorySub_Mode", "Add") +
                Screens.Record("catName", name, "parentCatRef", ""));

            // A single space counts as blank. Each case must return ERROR_RETRY with exactly one
            // message.
            foreach (Tuple<string, string> refused in new[]
            {
                Tuple.Create(" ", "Sub Category must not be blank"),
                Tuple.Create("Soft|ware", "Sub Category must not contain a pipe '|'"),
                Tuple.Create("Hardware", "There is already a category item with that name in this current level."),
            })
            {
                InteractionResponse response = Screens.Interact(save(refused.Item1), "PartitionId", pid);
                Assert.Equal(KS_RESPONSE_CODES.ERROR_RETRY, response.Response.code);
                Assert.Equal(refused.Item2, response.RootDataObject.DataObjectMessages.Single().text);
            }
            InteractionResponse named = Screens.Interact(save("Software"), "PartitionId", pid);
            // A new, unique name is accepted and comes back in newCategoryFromForm.
            Assert.Equal("Software", named.InteractiveObjects.FindValue<string>("newCategoryFromForm"));
        }
    }
}
