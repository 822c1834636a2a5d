/*
 * Converts a partition's stored procedures from the older flowchart form to the block form.
 * Initialize reads the partition ID from the transaction request data. Process then loads the
 * procedures of that partition, rewrites and saves those whose body holds flowchart nodes, and
 * logs failures. It finally records the HandleProcedureUpdates default for the partition.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Hermes;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Procedures;
using ServiceDesk.Common.DataAccess.Procedures.SDProcedures;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.enums;
using System.IO.Compression;
using ServiceDesk.Common.Models;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common
{
/// <summary>
/// This class is used to convert all the procedures to 6.2 from the original method of setting it up
/// </summary>
 public class HandleProcedureConversion : TransactionGenericBase
 {
   #region Transactional Items

   XNamespace ns =	"http://www.pridavex.com/vsa/2008/12/Scripting";
   XNamespace xps =	"http://www.pridavex.com/vsa/2008/09/PresentationServices";
   XNamespace ns1 = "http://www.w3.org/2001/XMLSchema-instance";
   decimal PartitionId;


    /// <summary>
    /// decimal.Parse throws a FormatException when the request data is not a plain number.
    /// </summary>
    public override bool Initialize()
        {
            //based on what is passed in the windows variables
            PartitionId = decimal.Parse(hermes.MTTransaction.Request.Data);
            return base.Initialize();
        }

    /// <summary>
    /// This wil process all the procedures.
    /// </summary>
    /// <returns></returns>
    public override bool Process()
    {

        try
        {
            DataObject theProcedures = SDProceduresDataProvider.GetProcedure(PartitionId);


            foreach (DataRecord dr in theProcedures.DataRecord)
            {
                string procBody = dr.FindValue<string>("procBody", "");
                // A missing id falls back to 0, and such rows are skipped by the check below; a
                // missing body falls back to an empty string, which holds no flowchart marker and
                // is left as is.
                decimal Id = dr.FindValue<decimal>("id", new decimal(0));
                if (Id != new decimal(0))
                {
                    bool bChanged = false;
                    //old 6.1 code did Flowchart
                    if (procBody.Contains("<FLOWCHART_PROCEDURE_NODES"))
                    {
                        bChanged = true;
                        procBody = CommonFunctions.convertFromFlowchartToBlock(procBody);
                    }
                    if (bChanged)
                    {
                        // A failed save is logged with the procedure ID, and the loop moves on to
                        // the next procedure. Any other failure, including a null procedure list,
                        // ends the loop and is logged once by the outer catch.
                        try
                        {
                            SDProceduresDataProvider.AddEditProcedure(Id, procBody);
                        }
                        catch (Exception fpe)
                        {
                            //log the inner exception 
                            string pName = "procId=" + Id.ToString() + ". ";
                            CommonFunctions.LogException(PartitionId, fpe, "HandleProcedureConversion: Error processing Procedure: " + pName);
                        }

                    }
                }
            }
        }
        catch (Exception ex)
        {
            //log the inner exception 
            CommonFunctions.LogException(PartitionId, ex, "HandleProcedureConversion: Error processing Procedures");
        }

        // This runs after the try/catch, so the default is written with value "0" even when
        // loading or converting failed; an exception here is not caught.
        DefaultsDataProvider.AddEditDefault(PartitionId, "0", defaults.HandleProcedureUpdates , "Handle Procedure Updates");


        return true;
   }


 
    #endregion
}
}
