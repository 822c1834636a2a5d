/*
 * Serializable bundle that ties an .eml file name to the reader and partition defaults used to
 * process it.
 */
using System;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.ProcessEmail
{
    [Serializable]
    public class EmlMessage
    {
        public PartitionDefaults partitionDefaults;
        public EmailReader emailReader;
        public string EmlFileName;
        public bool FromReader;
    }
}
