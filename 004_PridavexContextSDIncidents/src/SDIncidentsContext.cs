/*
 * Declares two enumerations for the service desk incident context: a bit-flag mask of submitter
 * and assignee notification events, and an internal set of day-coverage codes. Neither type has
 * behaviour here. Their numeric values are what callers store and compare.
 */
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common;
using System;
using System.Data.SqlClient;


namespace Pridavex.Context.SDIncidents
{
	/// <summary>
	/// Each member is a distinct power of two, so any mix of events fits in one int. For example,
	/// SubmitterNewTicket | AssigneeNewTicket is 2 + 2048 = 2050.
	/// </summary>
	[Flags]
    public enum ChangeMask
    {
		SubmitterAutoRespond = 1,
		SubmitterNewTicket = 2,
		SubmitterChangeAny = 4,
		SubmitterChangeAssignee = 8,
		SubmitterChangeStage = 16,
	    SubmitterChangeStatus = 32,
	    SubmitterSummary = 64,
	    SubmitterAddNote = 128,
	    SubmitterChangeNote = 256,
	    SubmitterResolve = 512,
		AssigneeEmailReceived = 1024,
	    AssigneeNewTicket = 2048,
	    AssigneeChangeAny = 4096,
	    AssigneeChangeAssignee = 8192,
	    AssigneeChangeStage = 16384,
	    AssigneeChangeStatus = 32768,
	    AssigneeSummary = 65536,
	    AssigneeAddNote = 131072,
	    AssigneeChangeNote = 262144,
	    AssigneeEscalate = 524288,
	    AssigneeGoalExceeded = 1048576,
	    AssigneeResolve = 2097152
	}

    /// <summary>
    /// Not a flags type. Holiday is 5, the same number as MtoF | Holidays (1 | 4), and the weekday
    /// codes run consecutively from 11 to 17.
    /// </summary>
    internal enum DaysCovered
    {
		MtoF = 1,
		Weekend = 2,
		Holidays = 4,
		Holiday = 5,
		Monday = 11,
		Tuesday = 12,
		Wednesday = 13,
		Thursday = 14,
		Friday = 15,
		Saturday = 16,
		Sunday = 17
	}
}
