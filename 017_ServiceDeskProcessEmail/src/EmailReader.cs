/*
 * Holds one mailbox reader's settings. The record constructor defaults every missing column and
 * uses sentinel values so that optional IDs and the status time stay null. The file constructor
 * sets only the address, partition, ID and HTML flags. The parameterless constructor leaves
 * everything at its defaults. The class is Serializable and is carried inside EmlMessage.
 */
using System;
using Hermes.shared;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.ProcessEmail
{
    [Serializable]
    public class EmailReader
    {
        public EmailReader() { ReceiptId = null; DupId = null; CurrentStatus = null; }

        public EmailReader(DataRecord dr)
        {
            // A missing partitionID or ID defaults to 1.
            PartitionId = dr.FindValue("partitionID", 1m);
            Id = dr.FindValue("ID", 1m);
            HostLoginName = dr.FindValue("HOSTLOGINNAME", "");
            HostLoginPassword = dr.FindValue("HOSTLOGINPASSWORD", "");
            Ref = dr.FindValue("ref", "");

            //65.400 obfuscate the password
            if (HostLoginPassword.StartsWith("CoveredPwd::"))
            {
                // Only passwords with the 12-character prefix are changed. The rest of the string
                // and the login name go to MaskData.HashAndUnmaskDataString1, and its result
                // replaces the stored value; any other password is kept as read.
                HostLoginPassword = MaskData.HashAndUnmaskDataString1(HostLoginPassword.Substring(12), HostLoginName);
            }

            HostName = dr.FindValue("hostName", "");
            HostReply = dr.FindValue("hostReply", "");
            HostPort = dr.FindValue("HOSTPORT", 0);
            var temp = dr.FindValue("USESSLFLAG", "N");
            // "Y" in any letter case enables SSL, and a missing column reads as "N".
            UseSsl = temp.ToUpper().Equals("Y");
            // -9696 marks a missing column and leaves ReceiptId null, while any real value,
            // including 0, is kept. DupId below follows the same rule.
            var procReceiptMapFk = dr.FindValue("KPROCRECEIPTMAPFK", -9696m);
            if (procReceiptMapFk != -9696m)
            {
                ReceiptId = procReceiptMapFk;
            }
            var procReceiptDupFk = dr.FindValue("kProcReceiptDupFK", -9696m);
            if (procReceiptDupFk != -9696m)
            {
                DupId = procReceiptDupFk;
            }
            DefaultServiceDeskName = dr.FindValue("defaultServiceDeskName", "");

            // HTML parsing defaults to on when the column is missing, while StripHtml is always
            // set to true.
            temp = dr.FindValue("ParseHtmlFlag", "Y");
            ParseHtml = temp.ToUpper().Equals("Y");
            StripHtml = true;

            temp = dr.FindValue("hostType", "");
            // Any hostType other than IMAP in some letter case yields false, including an empty
            // value.
            IsIMAP = temp.ToUpper().Equals("IMAP");

            // DateTime.MinValue serves as the missing marker, so CurrentStatus stays null when the
            // column is absent.
            var currentStatus = dr.FindValue("currentStatus", DateTime.MinValue);
            if (currentStatus != DateTime.MinValue)
            {
                CurrentStatus = currentStatus;
            }
        }

        public EmailReader(string FileName, bool parseHtml, string addr, decimal partitionId, decimal id)
        {
            try
            {
                ParseHtml = parseHtml;
                StripHtml = true;
                HostLoginName = addr;
                PartitionId = partitionId;
                Id = id;
            }
            catch (Exception){}
        }

        public decimal PartitionId { get; set; }
        public decimal Id { get; set; }
        public string HostName { get; set; }
        public string Ref { get; set; }
        public string HostLoginName { get; set; }
        public string HostLoginPassword { get; set; }
        public string HostReply { get; set; }
        public int HostPort { get; set; }
        public bool UseSsl { get; set; }
        public decimal? ReceiptId { get; set; }
        public decimal? DupId { get; set; }
        public string DefaultServiceDeskName { get; set; }
        public bool ParseHtml { get; set; }
        public bool StripHtml { get; set; }
        public bool IsIMAP { get; set; }
        public DateTime? CurrentStatus { get; set; }
    }
}
