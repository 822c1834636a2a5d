/*
 * Deletes a service desk stage, refusing two cases before the base save: a Begin stage, and the
 * only End stage of its desk. For an End stage, the desk is looked up by the stage's base_ref
 * within the partition, and its SDStage rows with stageTranType End are then counted.
 */
using System;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model.CoreModels;
using System.Data;
using System.Data.SqlClient;

namespace MaintServDesk
{
    public class rDelStageNew : WindowlessBase
    {

        #region "Constructor"

        public rDelStageNew() : base(@"rDelStage.xml")
        {
        }
        #endregion

        #region "SaveData"

        protected override int SaveData()
        {
            DataRow dataRow = GetDataRow(hermes, "SDStage", "kasadmin.vbo_OrgServDeskDefns_StdStage", "vbo_OrgServDeskDefns_StdStage");
            string org_serv_deskstage = dataRow["org_serv_deskstage_type"].ToString();
            string base_ref = dataRow["base_ref"].ToString();

            // The exception stops the save, so this method refuses to delete any Begin stage.
            if (org_serv_deskstage.Equals("Begin"))
            {
                throw new ApplicationException(string.Format("Cannot Delete Begin Stage"));
            }

            if (org_serv_deskstage.Equals("End"))
            {
                var dataProvider = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                dataProvider.AddParameter("@ServDeskRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, base_ref);
                dataProvider.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                // The desk must exist, since Rows[0] is read without a check.
                DataSet orgSD = dataProvider.ExecuteDataSet("SELECT * FROM kasadmin.OrgServDeskDefn WHERE ref=@ServDeskRef AND PartitionID=@PartitionID", CommandType.Text);
                DataTable orgSDList = orgSD.Tables[0];
                DataRow orgSDRow = orgSDList.Rows[0];
                string org_serv_desk = orgSDRow["id"].ToString();
                // The second query reuses the same DataManager with its own parameters added after
                // the first query ran.
                dataProvider.AddParameter("@ServDeskID", SqlDbType.NVarChar, ParameterDirection.Input, 100, org_serv_desk);
                dataProvider.AddParameter("@StageTranType", SqlDbType.NVarChar, ParameterDirection.Input, 100, "End");
                DataSet stage = dataProvider.ExecuteDataSet("SELECT * FROM kasadmin.SDStage WHERE orgServDeskDefnFK=@ServDeskID AND stageTranType=@StageTranType", CommandType.Text);
                DataTable stageList = stage.Tables[0];
                // Exactly one End stage stops the delete. With zero, or with more than one, the
                // save proceeds.
                if (stageList.Rows.Count.Equals(1))
                {
                    throw new ApplicationException(string.Format("Cannot Delete the Only End Stage"));
                }
            }
            return base.SaveData();
        }
        #endregion
    }
}
