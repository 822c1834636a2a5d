// The editing templates (HandleTemplateFiles, HandleCustomTemplatesFix, HandleMoveCustomTemplates) and
// the tickets context screens (HandleContextScreens), written under the platform's XML folder (here a
// temporary copy of the repo's Xml/).
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.enums;
using Xunit;

namespace ServiceDesk.Tests
{
    public class TemplateJobTests
    {
        /// <summary>
        /// Every element the tests build or query is in this namespace. Descendants matches on the
        /// full name, so a lookup without Ps would find nothing.
        /// </summary>
        private static readonly XNamespace Ps = "http://www.pridavex.com/vsa/2008/09/PresentationServices";

        /// <summary>
        /// Builds the path of a desk's template under the partition's folder and then the desk's
        /// folder. For example, partition 42, desk "Tpl42" and "a.xml" give
        /// Form\ServiceDesk\EditingTemplates\42\Tpl42\a.xml under the temporary root.
        /// </summary>
        private static string DeskTemplate(TempXmlRoot xml, decimal pid, string deskRef, string file)
        {
            return xml.PathOf(@"Form\ServiceDesk\EditingTemplates\" + pid + @"\" + deskRef + @"\" + file);
        }

        /// <summary>
        /// Adds a desk with two custom fields: Site as a String in order 1 and Notes as a
        /// MultiLineString in order 2. The tests expect them in the templates as cfSite and
        /// cfNotes.
        /// </summary>
        private static decimal DeskWithFields(decimal pid, string deskRef)
        {
            decimal desk = Jobs.AddDesk(pid, deskRef);
            Jobs.AddCustomField(pid, desk, deskRef, "Site", "String", 1);
            Jobs.AddCustomField(pid, desk, deskRef, "Notes", "MultiLineString", 2);
            return desk;
        }

        [Fact]
        public void TemplateFilesBuildOneDesksTemplatesWithItsCustomFields()
        {
            using (var xml = new TempXmlRoot())
            {
                decimal pid = Jobs.NewPartition();
                string deskRef = "Tpl" + pid;
                decimal desk = DeskWithFields(pid, deskRef);

                // "pid|desk" builds the templates of that one desk, while "All" builds every
                // desk's templates.
                Jobs.Send("HandleTemplateFiles", pid + "|" + desk);

                XDocument template = XDocument.Load(DeskTemplate(xml, pid, deskRef, "Default Ticket Entry.xml"));
                XElement[] sections = template.Descendants(Ps + "Section").ToArray();
                // The single-line field is expected in column colFields1, the multi-line one in
                // section secFields, and cfSite also as a data field. A copy must exist under New.
                Assert.Contains(sections.Single(s => (string)s.Attribute("containerName") == "colFields1").Elements(), e => (string)e.Attribute("fieldName") == "cfSite");
                Assert.Contains(sections.Single(s => (string)s.Attribute("containerName") == "secFields").Elements(), e => (string)e.Attribute("fieldName") == "cfNotes");
                Assert.Contains(template.Descendants(Ps + "DataField"), e => (string)e.Attribute("name") == "cfSite");
                Assert.True(File.Exists(DeskTemplate(xml, pid, deskRef, @"New\Default Ticket Entry.xml")));
                // The base template is left as it was.
                Assert.DoesNotContain("cfSite", File.ReadAllText(xml.PathOf(@"Form\ServiceDesk\EditingTemplates\Base\Default Ticket Entry.xml")));
            }
        }

        [Fact]
        public void TemplateFilesForAllBuildEveryDesksTemplates()
        {
            using (var xml = new TempXmlRoot())
            {
                decimal pid1 = Jobs.NewPartition(), pid2 = Jobs.NewPartition();
                DeskWithFields(pid1, "All" + pid1);
                DeskWithFields(pid2, "All" + pid2);

                Jobs.Send("HandleTemplateFiles", "All");

                Assert.Contains("cfSite", File.ReadAllText(DeskTemplate(xml, pid1, "All" + pid1, "Default Ticket Entry.xml")));
                Assert.Contains("cfSite", File.ReadAllText(DeskTemplate(xml, pid2, "All" + pid2, "Default Ticket Entry.xml")));
            }
        }

        [Fact]
        public void CustomTemplatesFixRepairsTheOldControllersOfADesksTemplates()
        {
            using (var xml = new TempXmlRoot())
            {
                decimal pid = Jobs.NewPartition();
                string deskRef = "Fix" + pid;
                decimal desk = Jobs.AddDesk(pid, deskRef);
                // A hand-built old template holds a lookup controller with its old conduit, plugin
                // and class, plus a deleteNote controller with no validate attribute.
                string path = DeskTemplate(xml, pid, deskRef, "Old Layout.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XDocument(new XElement(Ps + "MetaForm",
                    new XElement(Ps + "MetaObject", new XAttribute("name", "unnamed"),
                        new XElement(Ps + "InteractionController", new XAttribute("name", "lookup"), new XAttribute("conduit", "MaintServDesk"),
                            new XAttribute("plugin", "MaintServDesk"), new XAttribute("className", "rLookupContact"))),
                    new XElement(Ps + "MetaObject", new XAttribute("name", "noteGrid"),
                        new XElement(Ps + "InteractionController", new XAttribute("name", "deleteNote"))))).Save(path);

                // Afterwards the lookup is expected to point at ServiceDesk, ServiceDesk.Common
                // and OrgLookup, and deleteNote to carry validate="false".
                Jobs.Send("HandleCustomTemplatesFix", pid + "|" + desk);

                XDocument fixedDoc = XDocument.Load(path);
                XElement lookup = fixedDoc.Descendants(Ps + "InteractionController").Single(e => (string)e.Attribute("name") == "lookup");
                Assert.Equal("ServiceDesk", (string)lookup.Attribute("conduit"));
                Assert.Equal("ServiceDesk.Common", (string)lookup.Attribute("plugin"));
                Assert.Equal("OrgLookup", (string)lookup.Attribute("className"));
                Assert.Equal("false", (string)fixedDoc.Descendants(Ps + "InteractionController").Single(e => (string)e.Attribute("name") == "deleteNote").Attribute("validate"));
            }
        }

        [Fact]
        public void CustomTemplatesFixForAllGoesOnPastADeskWithoutATemplateFolder()
        {
            using (var xml = new TempXmlRoot())
            {
                decimal pid = Jobs.NewPartition();
                string deskRef = "FixAll" + pid;
                Jobs.AddDesk(pid, deskRef);
                // Desks are walked by partition, highest first: this one has no template folder yet.
                Jobs.AddDesk(pid + 1, "New" + pid);
                // Only this partition's desk gets a folder and a template. The job must still
                // reach it after the desk in pid + 1, which has no folder.
                string path = DeskTemplate(xml, pid, deskRef, "Old Layout.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XDocument(new XElement(Ps + "MetaForm",
                    new XElement(Ps + "MetaObject", new XAttribute("name", "noteGrid"),
                        new XElement(Ps + "InteractionController", new XAttribute("name", "deleteNote"))))).Save(path);

                Jobs.Send("HandleCustomTemplatesFix", "All");

                Assert.Equal("false", (string)XDocument.Load(path).Descendants(Ps + "InteractionController").Single().Attribute("validate"));
            }
        }

        [Fact]
        public void MoveCustomTemplatesConvertsOldEntryTemplatesAndRedoesThemWhenRegenerationIsAsked()
        {
            using (var xml = new TempXmlRoot())
            {
                // The old entry template sits under ServDeskEntry\Custom. It holds a cboCategory
                // combobox and a rich text 150 high.
                string source = xml.PathOf(@"Form\ServDeskEntry\Custom\Site Entry.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(source));
                new XDocument(new XElement(Ps + "MetaForm",
                    new XElement(Ps + "RootDataObject", new XAttribute("name", "unnamed"),
                        new XElement(Ps + "DataRecord", new XElement(Ps + "DataField", new XAttribute("name", "summary")))),
                    new XElement(Ps + "Form", new XAttribute("objectName", "unnamed"), new XAttribute("width", "600"),
                        new XElement(Ps + "Combobox", new XAttribute("fieldName", "cboCategory"), new XAttribute("height", "20")),
                        new XElement(Ps + "RichText", new XAttribute("fieldName", "description"), new XAttribute("height", "150"))))).Save(source);
                // The converted file keeps the same name but goes under
                // EditingTemplates\Base\Custom.
                string converted = xml.PathOf(@"Form\ServiceDesk\EditingTemplates\Base\Custom\Site Entry.xml");

                Jobs.Send("HandleMoveCustomTemplates", "All");

                XDocument result = XDocument.Load(converted);
                // cboCategory gives way to one chained container holding five chained comboboxes,
                // a cboServiceDesk combobox appears, and the rich text grows from 150 to 200.
                Assert.Single(result.Descendants(Ps + "ChainedComboboxContainer"));
                Assert.Equal(5, result.Descendants(Ps + "ChainedCombobox").Count());
                Assert.DoesNotContain(result.Descendants(Ps + "Combobox"), e => (string)e.Attribute("fieldName") == "cboCategory");
                Assert.Contains(result.Descendants(Ps + "Combobox"), e => (string)e.Attribute("fieldName") == "cboServiceDesk");
                Assert.Equal("200", (string)result.Descendants(Ps + "RichText").Single().Attribute("height"));
                // The source is kept only as a backup with the ".jaldetro" suffix, and partition
                // 1's regeneration flag is left at "0".
                Assert.False(File.Exists(source));
                Assert.True(File.Exists(source + ".jaldetro"));
                Assert.Equal("0", DefaultsDataProvider.GetDefault(1, defaults.CustomEditingRegenNeeded).FindValue<string>("value"));

                // Asked to regenerate, the job puts the backup back and converts it again.
                File.Delete(converted);
                // A flag of "1" in partition 1 asks for the backup to be converted again.
                DefaultsDataProvider.AddEditDefault(1, "1", defaults.CustomEditingRegenNeeded, "test");
                Jobs.Send("HandleMoveCustomTemplates", "All");

                Assert.True(File.Exists(converted));
                Assert.True(File.Exists(source + ".jaldetro"));
                // After regeneration the source folder holds only the backup; the restored .xml
                // does not stay behind.
                Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(source)).Where(f => !f.EndsWith(".xml.jaldetro")));
                Assert.Equal("0", DefaultsDataProvider.GetDefault(1, defaults.CustomEditingRegenNeeded).FindValue<string>("value"));
            }
        }

        private static int AddRole(decimal pid, string name)
        {
            // Taking the new id modulo 1,000,000,000 keeps the value below that bound, well within
            // int's maximum of 2,147,483,647, so the cast cannot overflow. The role has type 2.
            int roleId = (int)(Db.NewId() % 1000000000);
            Db.Exec("INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, adminGroupType, internalCode, partitionId) VALUES (@id, @name, 2, 0, @p)",
                "@id", roleId, "@name", name, "@p", pid);
            return roleId;
        }

        private static string ContextScreen(TempXmlRoot xml, decimal pid, string deskRef, int roleId)
        {
            // Builds the context screen's path: file ContextScreen_<desk ref>_<role id>.xml in the
            // partition's folder. For example, partition 42, desk "Ctx42" and role 123 give
            // ...\42\ContextScreen_Ctx42_123.xml.
            return xml.PathOf(@"Form\ServiceDesk\Operations\Tickets\ContextScreens\xml\" + pid + @"\ContextScreen_" + deskRef + "_" + roleId + ".xml");
        }

        [Fact]
        public void ContextScreensForOneDeskAndRoleLeaveOutTheRolesHiddenFields()
        {
            using (var xml = new TempXmlRoot())
            {
                decimal pid = Jobs.NewPartition();
                string deskRef = "Ctx" + pid;
                decimal desk = DeskWithFields(pid, deskRef);
                // Only the first role gets a permission on the desk. Sent for that role alone, the
                // job must write no file for the other role.
                int role = AddRole(pid, "Tech" + pid), otherRole = AddRole(pid, "Other" + pid);
                decimal permission = Db.NewId();
                // The permission links the role to the desk. Field permissions of access type 2 on
                // Site and machineid are what the test expects to remove those fields from the
                // screen.
                Db.Exec("INSERT INTO kasadmin.SDRolePermission (id, ref, partitionId, adminGroupId, orgServDeskDefnFK) VALUES (@id, @ref, @p, @role, @desk)",
                    "@id", permission, "@ref", deskRef + "||Tech", "@p", pid, "@role", role, "@desk", desk);
                foreach (string hidden in new[] { "Site", "machineid" })
                    Db.Exec("INSERT INTO kasadmin.SDFieldPermission (id, ref, partitionId, accessType, codeRef, sdRolePermissionFK) VALUES (@id, @ref, @p, 2, @code, @perm)",
                        "@id", Db.NewId(), "@ref", deskRef + "||" + hidden, "@p", pid, "@code", hidden, "@perm", permission);

                // "pid|desk|role" limits the job to one desk and one role; "All" covers every
                // partition.
                Jobs.Send("HandleContextScreens", pid + "|" + desk + "|" + role);

                // The screen holds one meta object. Notes stays in it but is marked hidden, while
                // Site, machine and online are left out, and the InteractionController comes last.
                XElement list = XDocument.Load(ContextScreen(xml, pid, deskRef, role)).Descendants(Ps + "MetaObject").Single();
                string[] names = list.Elements().Select(e => (string)e.Attribute("name")).ToArray();
                Assert.Contains("Notes", names);
                Assert.Equal("true", (string)list.Elements().Single(e => (string)e.Attribute("name") == "Notes").Attribute("hidden"));
                Assert.DoesNotContain("Site", names);
                Assert.DoesNotContain("machine", names);
                Assert.DoesNotContain("online", names);
                Assert.Equal("InteractionController", list.Elements().Last().Name.LocalName);
                Assert.False(File.Exists(ContextScreen(xml, pid, deskRef, otherRole)));
            }
        }

        [Fact]
        public void ContextScreensForAllCoverEveryPartitionsDesksAndRoles()
        {
            using (var xml = new TempXmlRoot())
            {
                decimal pid1 = Jobs.NewPartition(), pid2 = Jobs.NewPartition();
                DeskWithFields(pid1, "CtxA" + pid1);
                DeskWithFields(pid2, "CtxB" + pid2);
                // Partition 2 has two roles, and none of the roles has permissions. Each desk and
                // role pair gets a screen, and with nothing hidden, role2b's screen still lists
                // Site.
                int role1 = AddRole(pid1, "R" + pid1), role2a = AddRole(pid2, "Ra" + pid2), role2b = AddRole(pid2, "Rb" + pid2);

                Jobs.Send("HandleContextScreens", "All");

                Assert.True(File.Exists(ContextScreen(xml, pid1, "CtxA" + pid1, role1)));
                Assert.True(File.Exists(ContextScreen(xml, pid2, "CtxB" + pid2, role2a)));
                Assert.Contains("Site", File.ReadAllText(ContextScreen(xml, pid2, "CtxB" + pid2, role2b)));
            }
        }
    }
}
