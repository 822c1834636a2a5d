// The data layer (011 DataAccess, 013 context filters) through the platform's DataHelper on the SQL
// Server replacement: each test writes with the project's own providers and reads the result back.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.DataAccess.Categories.Commands;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.Procedures.SDProcedures;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.Models;
using ServiceDesk.Common.enums;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Each test calls the project's data providers directly, then checks the stored rows with
    /// plain SQL through Db. Every test works in a partition of its own from NewPartition.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>A fresh partition, so that a test sees only its own rows.</summary>
        private static decimal NewPartition() { return 1000 + Db.NewId() % 1000000000; }

        /// <summary>
        /// Inserts a desk straight into orgServDeskDefn with templateType 1 and returns its new id.
        /// It is internal so that other test classes can reuse it.
        /// </summary>
        internal static decimal AddDesk(decimal partitionId, string deskRef)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, templateType) VALUES (@id, @ref, @p, 1)",
                "@id", id, "@ref", deskRef, "@p", partitionId);
            return id;
        }

        /// <summary>
        /// Inserts a ticket stamped with GETDATE(). The archived flag defaults to "N". The grid
        /// test passes "Y" for a ticket that must not appear in the grid.
        /// </summary>
        internal static decimal AddTicket(decimal partitionId, decimal deskId, string incidentRef, string summary, string archived = "N", string submitter = "")
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.SDIncident (id, ref, partitionId, orgServDeskDefnFK, sdSummary, sdArchieveFlag, submitterName, creationDateTime) " +
                    "VALUES (@id, @ref, @p, @desk, @summary, @archived, @submitter, GETDATE())",
                "@id", id, "@ref", incidentRef, "@p", partitionId, "@desk", deskId, "@summary", summary, "@archived", archived, "@submitter", submitter);
            return id;
        }

        [Fact]
        public void AddedCategoryReadsBackWithItsFullPath()
        {
            decimal pid = NewPartition();
            decimal desk = AddDesk(pid, "Desk" + pid);
            decimal parent = Db.NewId(), child = Db.NewId();
            // The parent gets an empty parent ref. The child's parent ref is the parent's full
            // ref, and GetCategoryAllPaths follows that link to the parent.
            CategoriesDataProvider.AddCategory(parent, "Desk" + pid + "||Hardware", pid, 0, 0, "Hardware", "Hardware", desk, "");
            CategoriesDataProvider.AddCategory(child, "Desk" + pid + "||Hardware||Printer", pid, 0, 0, "Printer", "Printer", desk, "Desk" + pid + "||Hardware");

            // Single() fails unless exactly one path row comes back for the child.
            DataRecord path = CategoriesDataProvider.GetCategoryAllPaths(child, pid).DataRecord.Single();

            // The column spelled sdCategorkFK holds the parent's id. Level is 2 for a category one
            // step below the top.
            Assert.Equal(parent, path.FindValue<decimal>("sdCategorkFK"));
            Assert.Contains("Hardware", path.FindValue<string>("CategoryPath"));
            Assert.EndsWith("Printer", path.FindValue<string>("CategoryPath"));
            Assert.Equal(2, path.FindValue<int>("Level"));
        }

        [Fact]
        public void CategoryClashIsFoundAmongTheParentsChildrenOnly()
        {
            decimal pid = NewPartition();
            decimal desk = AddDesk(pid, "Desk" + pid);
            string top = "Desk" + pid + "||Software";
            CategoriesDataProvider.AddCategory(Db.NewId(), top, pid, 0, 0, "Software", "Software", desk, "");
            decimal email = Db.NewId();
            CategoriesDataProvider.AddCategory(email, top + "||Email", pid, 0, 0, "Email", "Email", desk, top);

            // The search looks for "Email" among the children of top. When the existing row's own
            // id is passed as the last argument, that row is left out, so a category keeping its
            // own code is not a clash.
            Assert.True(CategoriesDataProvider.DoesCategoryAlreadyExist("Email", pid, top));
            Assert.False(CategoriesDataProvider.DoesCategoryAlreadyExist("Email", pid, top, "", email));
            Assert.False(CategoriesDataProvider.DoesCategoryAlreadyExist("Browser", pid, top));
            // At the desk's top level the clash is an equal code, not one the new code is part of.
            Assert.True(CategoriesDataProvider.DoesCategoryAlreadyExist("software", pid, "", "Desk" + pid));
            // At the top level the lower-case "software" still matches "Software", while "Soft"
            // does not, even though it is part of "Software".
            Assert.False(CategoriesDataProvider.DoesCategoryAlreadyExist("Soft", pid, "", "Desk" + pid));
        }

        [Fact]
        public void CategoryClashIsFoundWhenAnotherPartitionHasTheSameParentRef()
        {
            decimal pid1 = NewPartition(), pid2 = NewPartition();
            string top = "Same" + pid1 + "||Software";
            CategoriesDataProvider.AddCategory(Db.NewId(), top, pid1, 0, 0, "Software", "Software", AddDesk(pid1, "Same" + pid1), "");
            // The second partition's desk uses the same ref as the first, so both partitions hold
            // a category with ref top. The check must still find "Email" under pid2's own parent.
            decimal desk = AddDesk(pid2, "Same" + pid1);
            CategoriesDataProvider.AddCategory(Db.NewId(), top, pid2, 0, 0, "Software", "Software", desk, "");
            CategoriesDataProvider.AddCategory(Db.NewId(), top + "||Email", pid2, 0, 0, "Email", "Email", desk, top);

            Assert.True(CategoriesDataProvider.DoesCategoryAlreadyExist("Email", pid2, top));
        }

        [Fact]
        public void DefaultIsInsertedThenUpdatedByOneBatch()
        {
            decimal pid = NewPartition();

            // All three calls use the same default. After the second call the value is "300". The
            // third call passes true and leaves it at "300", and the partition holds a single row
            // for that default.
            DefaultsDataProvider.AddEditDefault(pid, "250", defaults.MaxTicRequestsQueue);
            DefaultsDataProvider.AddEditDefault(pid, "300", defaults.MaxTicRequestsQueue);
            DefaultsDataProvider.AddEditDefault(pid, "400", defaults.MaxTicRequestsQueue, true);

            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.defaults WHERE partitionId = @p AND relatedObjectId = @r", "@p", pid, "@r", (int)defaults.MaxTicRequestsQueue));
            Assert.Equal("300", DefaultsDataProvider.GetDefault(pid, defaults.MaxTicRequestsQueue).FindValue<string>("value"));
        }

        [Fact]
        public void StoredProcedureHandsBackItsOutputParameter()
        {
            decimal pid = NewPartition();
            var node = new OldTreeNode { name = "Procedures", description = "root", partitionID = pid, treePresFK = 7, treeNodeTypeFK = 1,
                                         treeNodeIcon = "", treeNodeCategory = "", treeNodeRef1 = "", treeNodeRef2 = "" };

            // The id comes back through the stored procedure's output parameter. The row it names
            // in treePresNode must carry the node's name as its ref.
            decimal id = SDProceduresDataProvider.InsertIntoOldTree(node);

            Assert.True(id > 0);
            Assert.Equal("Procedures", Db.Scalar<string>("SELECT ref FROM dbo.treePresNode WHERE id = @id AND partitionId = @p", "@id", id, "@p", pid));
        }

        [Fact]
        public void QueuedCommandsRollBackTogetherOnAnError()
        {
            decimal pid = NewPartition();
            decimal desk = AddDesk(pid, "Desk" + pid);
            decimal category = Db.NewId();
            CategoriesDataProvider.AddCategory(category, "Desk" + pid + "||Network", pid, 0, 0, "Network", "Network", desk, "");
            var commands = new Queue<NonQueryCommand>();
            commands.Enqueue(DefaultsDataProvider.AddEditDefaultCommand(pid, "5", defaults.TIMEOUT_VALUE));
            // This command reuses the id of the category inserted above, so its insert fails with
            // SqlException. The default queued before it must then be rolled back, which is why
            // GetDefault returns null.
            commands.Enqueue(new AddCategory(category, "Desk" + pid + "||Again", pid, 0, 0, "Again", "Again", desk, ""));

            Assert.Throws<SqlException>(() => CommonFunctions.ProcessSqlCommandsInTransaction(commands));

            Assert.Null(DefaultsDataProvider.GetDefault(pid, defaults.TIMEOUT_VALUE));
        }

        [Fact]
        public void TicketGridPagesTheDesksOpenTicketsThroughTheContextFilter()
        {
            decimal pid = NewPartition();
            decimal desk = AddDesk(pid, "Grid" + pid), other = AddDesk(pid, "Other" + pid);
            AddTicket(pid, desk, "T1-" + pid, "printer jammed");
            AddTicket(pid, desk, "T2-" + pid, "mail down");
            AddTicket(pid, desk, "T3-" + pid, "printer offline");
            AddTicket(pid, desk, "T4-" + pid, "old printer", "Y");
            AddTicket(pid, other, "T5-" + pid, "printer elsewhere");
            // The request asks for page 1 of 2 rows sorted by IncidentRef ascending.
            var request = new DataRequest { pageNumber = 1, maxRows = 2, maxRowsSpecified = true,
                                            SortSpecification = new SortSpecification { sortField = "IncidentRef", sortOrder = KS_GLOBAL_SORT_ORDER.ASC } };
            request.Columns.Add(new GridColumn { columnName = "incidentref" });
            request.Columns.Add(new GridColumn { columnName = "sdsummary" });

            // Of the five tickets, T4 is archived and T5 is on the other desk. That leaves 3 as
            // totalRecords, and the first page holds T1 and T2.
            DataObject page = TicketsDataProvider.GetTicketGrid(request, "Grid" + pid, pid, 1, 2, "Master", 2, "1", 0, 0, "", 0, "Master", "0", false, "Master");

            Assert.Equal(3, page.totalRecords);
            Assert.Equal(new[] { "T1-" + pid, "T2-" + pid }, page.DataRecord.Select(r => r.FindValue<string>("IncidentRef")).ToArray());
        }

        /// <summary>
        /// Builds a first-page request for up to rows rows, sorted by incident ref and showing only
        /// that column.
        /// </summary>
        private static DataRequest FirstPage(int rows)
        {
            var request = new DataRequest { pageNumber = 1, maxRows = rows, maxRowsSpecified = true,
                                            SortSpecification = new SortSpecification { sortField = "IncidentRef", sortOrder = KS_GLOBAL_SORT_ORDER.ASC } };
            request.Columns.Add(new GridColumn { columnName = "incidentref" });
            return request;
        }

        [Fact]
        public void TicketGridSearchTextKeepsOnlyMatchingTickets()
        {
            decimal pid = NewPartition();
            decimal desk = AddDesk(pid, "Search" + pid);
            AddTicket(pid, desk, "S1-" + pid, "printer jammed");
            AddTicket(pid, desk, "S2-" + pid, "mail down");
            AddTicket(pid, desk, "S3-" + pid, "printer offline");

            // The search text carries LIKE wildcards. "%printer%" keeps S1 and S3, in ref order,
            // and drops "mail down".
            DataObject found = TicketsDataProvider.GetTicketGrid(FirstPage(10), "Search" + pid, pid, 1, 2, "Master", 2, "1", 0, 0, "%printer%", 0, "Master", "0", false, "Master");

            Assert.Equal(new[] { "S1-" + pid, "S3-" + pid }, found.DataRecord.Select(r => r.FindValue<string>("IncidentRef")).ToArray());
        }

        [Fact]
        public void TicketGridOfAScopeShowsOnlyDesksSharedWithIt()
        {
            decimal pid = NewPartition();
            decimal shared = AddDesk(pid, "Shared" + pid), unshared = AddDesk(pid, "Private" + pid);
            AddTicket(pid, shared, "P1-" + pid, "shared ticket");
            AddTicket(pid, unshared, "P2-" + pid, "private ticket");
            // The scope reaches the shared desk through an addon named after it, linked by
            // scopeToAdminScopeAddonMap, and through an orgIdMap row with orgId '*'. The private
            // desk has no addon.
            decimal scope = Db.NewId(), addon = Db.NewId();
            Db.Exec("INSERT INTO dbo.adminScope (id, ref, partitionId, internalCode) VALUES (@id, @ref, @p, 0)", "@id", scope, "@ref", "Help" + pid, "@p", pid);
            Db.Exec("INSERT INTO dbo.adminScopeAddons (id, name, partitionId) VALUES (@id, @name, @p)", "@id", addon, "@name", "Shared" + pid, "@p", pid);
            Db.Exec("INSERT INTO dbo.scopeToAdminScopeAddonMap (id, adminScopeFK, adminScopeAddonFK) VALUES (@id, @s, @a)", "@id", Db.NewId(), "@s", scope, "@a", addon);
            Db.Exec("INSERT INTO kasadmin.orgIdMap (id, adminScopeFK, orgId, partitionId) VALUES (@id, @s, '*', @p)", "@id", Db.NewId(), "@s", scope, "@p", pid);

            // Both grids are asked for under the scope's id and ref with the "Tech" role. Only the
            // desk linked to the scope returns its ticket.
            DataObject sharedGrid = TicketsDataProvider.GetTicketGrid(FirstPage(10), "Shared" + pid, pid, 1, scope, "Help" + pid, 5, "1", 0, 0, "", 0, "Tech", "0", false, "Tech");
            DataObject privateGrid = TicketsDataProvider.GetTicketGrid(FirstPage(10), "Private" + pid, pid, 1, scope, "Help" + pid, 5, "1", 0, 0, "", 0, "Tech", "0", false, "Tech");

            Assert.Equal("P1-" + pid, sharedGrid.DataRecord.Single().FindValue<string>("IncidentRef"));
            Assert.Empty(privateGrid.DataRecord);
        }

        [Fact]
        public void TicketGridOfAViewKeepsTicketsMatchingItsFilters()
        {
            decimal pid = NewPartition();
            decimal desk = AddDesk(pid, "View" + pid);
            AddTicket(pid, desk, "V1-" + pid, "one", submitter: "Alice");
            AddTicket(pid, desk, "V2-" + pid, "two", submitter: "Bob");
            decimal view = Db.NewId();
            // This view's filterValues XML keeps tickets whose submitterName equals the first
            // ticket's submitter. Its id is then passed to GetTicketGrid as the view argument.
            Db.Exec("INSERT INTO dbo.contextFilterInstance (id, ref, partitionId, contextFK, filterValues) VALUES (@id, 'Alice only', @p, 0, @filters)",
                "@id", view, "@p", pid, "@filters",
                "<Fields xmlns=\"http://www.pridavex.com/vsa/2008/09/PresentationServices\"><Field name=\"submitterName\" choice=\"EqualTo\" filterable=\"true\"><Value>Alice</Value></Field></Fields>");

            DataObject grid = TicketsDataProvider.GetTicketGrid(FirstPage(10), "View" + pid, pid, 1, 2, "Master", 2, "1", 0, view, "", 0, "Master", "0", false, "Master");

            Assert.Equal("V1-" + pid, grid.DataRecord.Single().FindValue<string>("IncidentRef"));
        }
    }
}
