/*
 * Plain data holder for one received email and the incident it is linked to, by object, reference
 * and key. Each decimal key field is paired with a Specified flag, the pattern XmlSerializer uses
 * to tell an unset value from zero.
 */
using System;

namespace ServiceDesk.ProcessEmail
{
  public class Receipt
  {
    public decimal PartitionID;
    public string REF;
    public string SubmitterName;
    public string SubmitterEmailAddr;
    public string TargetEmailAddr;
    public string SDSubj;
    public string SDBody;
    public string SDSourceRef1;
    public string SDSourceRef2;
    public string AssocMachineId;
    public string AssocMachineGroupId;
    public string SDReceiptRef;
    public Pridavex.Model.ServiceDesk.Incident Incident;
    public string SDIncidentRef;
    public Decimal SDIncidentFK;
    public bool SDIncidentFKSpecified;
    public Boolean ForceNewIncidentFlag;
    public Boolean ReceiptTempFlag;
    public Boolean FirstFlag;
    public DateTime SDTimeStamp;
    public string SDSourceType;
    public bool HiddenFlag;
    public Decimal SDEmailConfigureFK;
    public bool SDEmailConfigureFKSpecified;
    public Decimal KProcReceiptMapFK;
    public bool KProcReceiptMapFKSpecified;
    public Decimal KProcReceiptDupFK;
    public bool KProcReceiptDupFKSpecified;
    public Pridavex.Model.ServiceDesk.Attachment[] Attachments;
    public string CCEmailAddr;
    public string RawEml;
    public string EmailHeaders;
    public string EmailPriority;
    public string ReplyToAddr;
    public bool bExceededMaxChars;
    public string ReuseIncidentId;

    /// <summary>
    /// bExceededMaxChars is set to false explicitly; every other field keeps its type default.
    /// </summary>
    public Receipt ()
    {
      bExceededMaxChars = false;
    }
  }
}
