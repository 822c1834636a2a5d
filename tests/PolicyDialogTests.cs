// 009's policy and hours covered dialogs through "Host interact": covered hours with a holiday, a
// policy measured against them, a procedure variable the policy sets, the policy assigned to a desk for an
// organization type; the hours cover weekdays 8:00 AM to 5:30 PM in a time zone, then all day; an end hour before the
// begin hour is refused. Then each is changed (the policy also renamed) and deleted, the assignment removed, through
// the change and delete dialogs.
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class PolicyDialogTests
    {
        /// <summary>
        /// The request carries no PartitionId, so it runs in the configured partition; Id looks
        /// rows up in partition 1, and the assertions need these to be the same. Any system error
        /// fails the test.
        /// </summary>
        private static void Save(string controller, string marked, params string[] fields)
        {
            Screens.Interact(Screens.Request("controller=\"" + controller + "\" commandType=\"SAVE\" eventName=\"Save\"", marked + Screens.Record(fields)));
        }

        private static decimal Id(string table, string name)
        {
            // The table name is concatenated into the SQL, so callers pass only literal table
            // names.
            return Db.Scalar<decimal>("SELECT id FROM kasadmin." + table + " WHERE ref = @ref AND partitionId = 1", "@ref", name);
        }

        [Fact]
        public void APolicyWithAVariableIsAssignedToADeskAndHoursCoveredGetAHoliday()
        {
            // The random name makes every ref in this test unique; the hours and org type names
            // are built from it.
            string name = "Po" + Db.NewId() % 100000000, hours = name + " hours", orgType = name + " customers";
            decimal desk = DeskJobTests.CreateDesk(name, DeskJobTests.Definition(name, name));
            Db.Exec("INSERT INTO kasadmin.OrgType (id, ref, partitionId) VALUES (@id, @ref, 1)", "@id", Db.NewId(), "@ref", orgType);

            Save("rAddHoursCoveredNew", "", "ref", hours, "desc", "Weekdays");
            Save("rAddHoursCoveredHolidaysNew", "", "hours_ref", hours, "date", "2031-12-25", "desc", name);
            // Days covered 1 from 8:00 AM to 5:30 PM, on the hours marked by ref.
            Save("rAddHoursCoveredDtlNew", Screens.Marked("vbo_SDHoursCovered_General", hours), "days_covered", "1", "hours_covered_radio", "input_coverage",
                "sdBegHourFormatted", "8:00 AM", "sdEndHourFormatted", "5:30 PM", "time_zone", "America/New_York");
            int exitCode;
            // The end comes before the begin. The out overload is used so the refusal can be
            // checked by its message below rather than failing here.
            InteractionResponse wrapped = Screens.Interact(Screens.Request("controller=\"rAddHoursCoveredDtlNew\" commandType=\"SAVE\" eventName=\"Save\"", Screens.Marked("vbo_SDHoursCovered_General", hours) +
                Screens.Record("days_covered", "2", "hours_covered_radio", "input_coverage", "sdBegHourFormatted", "5:00 PM", "sdEndHourFormatted", "9:00 AM", "time_zone", "America/New_York")), out exitCode);
            Save("rAddPolicyNew", "", "ref", name, "hours", hours, "time_measured", "Y");
            Save("rAddVariableNew", "", "ref", name + "Var", "value", "8");
            // The policy is marked by id and the variable is given by id. The value 4 here
            // replaces the variable's 8 for this policy.
            Save("rAddPolicyVariableNew", Screens.Marked("vbo_SDPolicies_List", Id("SDPolicy", name).ToString()), "variable", Id("KProcVar", name + "Var").ToString(), "value", "4");
            Save("rAssignPolicyNew", Screens.Marked("vbo_OrgServDeskDefns_General", name), "parent_ref", name, "policy", name, "type", "OrgType", "org_type", orgType);

            // 8:00 AM is 28800 seconds after midnight and 5:30 PM is 63000. New York is stored as
            // -18000, five hours behind UTC. The detail ref is the hours ref followed by ||1.
            Assert.Equal("Monday - Friday 28800-63000 -18000", Db.Scalar<string>("SELECT rowDesc + ' ' + CONVERT(varchar, SDBegHour) + '-' + CONVERT(varchar, SDEndHour) + ' ' + CONVERT(varchar, sdTimeZoneOffset) FROM kasadmin.SDHoursDtl WHERE ref = @ref AND SDHoursFK = @hours AND SDDaysCovered = '1'",
                "@ref", hours + "||1", "@hours", Id("SDHours", hours)));
            Assert.Equal("The End Hour needs to be Later than the Begin Hour.", wrapped.Response.message);
            // The refused save left no detail for days covered 2.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDHoursDtl WHERE SDHoursFK = @hours AND SDDaysCovered = '2'", "@hours", Id("SDHours", hours)));
            // Total coverage stores 0-0, and Tokyo is stored as 32400, nine hours ahead of UTC.
            Save("rChgHoursCoveredDtlNew", Screens.Marked("vbo_SDHoursCovered_Detail", hours + "||1"), "hours_covered_radio", "total_coverage", "time_zone", "Asia/Tokyo");
            Assert.Equal("0-0 32400", Db.Scalar<string>("SELECT CONVERT(varchar, SDBegHour) + '-' + CONVERT(varchar, SDEndHour) + ' ' + CONVERT(varchar, sdTimeZoneOffset) FROM kasadmin.SDHoursDtl WHERE ref = @ref", "@ref", hours + "||1"));
            // The holiday ref is its year followed by the description.
            Assert.Equal(Id("SDHours", hours), Db.Scalar<decimal>("SELECT SDHoursFK FROM kasadmin.SDHoursHoliday WHERE ref = @ref", "@ref", "2031" + name));
            Assert.Equal(Id("SDHours", hours), Db.Scalar<decimal>("SELECT SDHoursFK FROM kasadmin.SDPolicy WHERE id = @id", "@id", Id("SDPolicy", name)));
            Assert.Equal("N", Db.Scalar<string>("SELECT InternalFlag FROM kasadmin.KProcVar WHERE ref = @ref", "@ref", name + "Var"));
            // The variable's association ref joins the policy and variable refs with ||.
            Assert.Equal("4", Db.Scalar<string>("SELECT varValue FROM kasadmin.SDPolicyKVarAssoc WHERE ref = @ref", "@ref", name + "||" + name + "Var"));
            // The ref is desk||policy||org type; in this test the desk and the policy share the
            // name.
            Assert.Equal(desk, Db.Scalar<decimal>("SELECT orgServDeskDefnFK FROM kasadmin.SDPolicyAssoc WHERE ref = @ref AND sdPolicyFK = @policy",
                "@ref", name + "||" + name + "||" + orgType, "@policy", Id("SDPolicy", name)));

            // Changed, renamed, then deleted: each dialog on its marked row.
            string var = name + "||" + name + "Var", holiday = "2031" + name, policyId = Id("SDPolicy", name).ToString();
            // policyId was read before the rename, because Id finds the policy by its old ref.
            Save("rChgHoursCoveredNew", Screens.Marked("vbo_SDHoursCovered_General", hours), "desc", "Weekends");
            Save("rChgHoursCoveredHolidaysNew", Screens.Marked("vbo_SDHoursCovered_Holiday", holiday), "date", "2031-12-26");
            Save("rChgPolicyNew", Screens.Marked("vbo_SDPolicies_General", policyId), "desc", "Gold", "time_measured", "N");
            Save("rChgVariableNew", Screens.Marked("KProcVar", Id("KProcVar", name + "Var").ToString()), "value", "9");
            Save("rChgPolicyVariableNew", Screens.Marked("vbo_SDPolicies_Vars", var), "value", "6");
            Save("rRenamePolicy", Screens.Marked("vbo_SDPolicies_List", policyId), "ref", name + "R");
            // One query over the five changed rows checks every change at once; the policy is
            // found under its new ref.
            Assert.Equal("Weekends 2031-12-26 Gold N 9 6", Db.Scalar<string>("SELECT h.rowDesc + ' ' + CONVERT(varchar(10), o.holidayDate, 120) + ' ' + p.rowDesc + ' ' + p.timeMeasuredFlag + ' ' + v.defaultValue + ' ' + a.varValue " +
                "FROM kasadmin.SDHours h, kasadmin.SDHoursHoliday o, kasadmin.SDPolicy p, kasadmin.KProcVar v, kasadmin.SDPolicyKVarAssoc a WHERE h.ref = @hours AND o.ref = @holiday AND p.ref = @policy AND v.ref = @var AND a.ref = @assoc",
                "@hours", hours, "@holiday", holiday, "@policy", name + "R", "@var", name + "Var", "@assoc", var));
            // The desk assignment is marked by its id.
            Save("rRemovePolicyNew", Screens.Marked("SDPolicyAssoc", Db.Scalar<decimal>("SELECT id FROM kasadmin.SDPolicyAssoc WHERE orgServDeskDefnFK = @desk", "@desk", desk).ToString()));
            Save("rDelPolicyVariableNew", Screens.Marked("vbo_SDPolicies_Vars", var));
            Save("rDelVariableNew", Screens.Marked("KProcVar", Id("KProcVar", name + "Var").ToString()));
            Save("rDelPolicyNew", Screens.Marked("vbo_SDPolicies_List", policyId));
            // Deleting a detail needs both the hours and the detail marked.
            Save("rDelHoursCoveredDtlNew", Screens.Marked("vbo_SDHoursCovered_General", hours) + Screens.Marked("vbo_SDHoursCovered_Detail", hours + "||1"));
            Save("rDelHoursCoveredHolidaysNew", Screens.Marked("vbo_SDHoursCovered_Holiday", holiday));
            // Read before the hours are deleted, so the final count can still find holidays by
            // foreign key.
            decimal hoursId = Id("SDHours", hours);
            // Its ref differs from holiday, so only the SDHoursFK clause of the final count can
            // catch it.
            Save("rAddHoursCoveredHolidaysNew", "", "hours_ref", hours, "date", "2032-01-01", "desc", name); // goes with the hours
            Save("rDelHoursCoveredNew", Screens.Marked("vbo_SDHoursCovered_General", hours));
            // Seven counts summed: every row made above must be gone.
            Assert.Equal(0, Db.Scalar<int>("SELECT (SELECT COUNT(*) FROM kasadmin.SDPolicyAssoc WHERE orgServDeskDefnFK = @desk) + (SELECT COUNT(*) FROM kasadmin.SDPolicyKVarAssoc WHERE ref = @assoc) " +
                "+ (SELECT COUNT(*) FROM kasadmin.KProcVar WHERE ref = @var) + (SELECT COUNT(*) FROM kasadmin.SDPolicy WHERE ref = @policy) + (SELECT COUNT(*) FROM kasadmin.SDHoursDtl WHERE ref = @dtl) " +
                "+ (SELECT COUNT(*) FROM kasadmin.SDHoursHoliday WHERE ref = @holiday OR SDHoursFK = @hoursId) + (SELECT COUNT(*) FROM kasadmin.SDHours WHERE ref = @hours)",
                "@desk", desk, "@assoc", var, "@var", name + "Var", "@policy", name + "R", "@dtl", hours + "||1", "@holiday", holiday, "@hoursId", hoursId, "@hours", hours));
        }
    }
}
