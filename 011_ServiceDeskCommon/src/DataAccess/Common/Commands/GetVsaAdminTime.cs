/*
 * Converts a time for a given admin through fn_DateTimeToStringForAdminId, then casts the
 * resulting string back to datetime.
 */
using System;

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{							   
	public class GetVSAAdminTime : SelectCommand
	{
		#region Constructors

        public GetVSAAdminTime(DateTime dtToConvert, decimal adminId) : base()
        {
		    baseCommand.Parameters.AddWithValue("@dtToConvert", dtToConvert);
		    baseCommand.Parameters.AddWithValue("@adminId", adminId);
        }

		#endregion

		protected override void Initialize()
		{
		    // ISNULL returns the input unchanged when the function yields NULL; a string that
		    // fails the cast raises an error instead.
		    BaseSqlStatement = "select ISNULL(CAST([dbo].[fn_DateTimeToStringForAdminId] (@dtToConvert, @adminId) as datetime), @dtToConvert) as dtConverted";
		    base.Initialize();
		}

    }
}
