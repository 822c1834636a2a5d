/*
 * Deletes every SDCategory row whose id is returned by fn_GetCategoryChildrenByRef for the ref in
 * category_ref and the current partition, then continues with the base save.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using System;
using System.Data;

namespace MaintServDesk
{
    public class rDelCategoryNew : WindowlessBase
    {
	public rDelCategoryNew()
        	: base(@"rDelCategory.xml")
		{
		}

        protected override int SaveData()
        {
            string categoryRef = GetValueFromUpdatedFieldCollection(@"category_ref");
            // The delete runs on its own DataManager, built from the connection string in the
            // hermes header.
            DataManager dataManager = new DataManager(hermes.HermesHeader.ConnString);
            dataManager.AddParameter(@"@ref", SqlDbType.NVarChar, ParameterDirection.Input, 100, categoryRef);
            dataManager.AddParameter(@"@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            string sqlQuery = @"delete from kasadmin.SDCategory where id in (select id from kasadmin.fn_GetCategoryChildrenByRef(@ref, @partitionID))";
            dataManager.ExecuteNonQuery(sqlQuery, CommandType.Text);
            return base.SaveData();
        }
    }
}
