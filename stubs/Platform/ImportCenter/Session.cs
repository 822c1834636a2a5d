// Stand-in for what the platform hands an Import Center plug-in: the signed-in session (State, with its Hermes
// header), a form field's choices, a grid search's kind (a date or text), and the Hermes root a plug-in's host
// points the platform at.
using System.Xml.Serialization;
using Hermes;

namespace Pridavex.Model.Interaction
{
    /// <summary>The signed-in session: its header, partition, scope, session and admin.</summary>
    public class State
    {
        public State(hermesHeader header) { HermesHeader = header; }

        public hermesHeader HermesHeader { get; private set; }

        public hermesHeader GetHeader() { return HermesHeader; }

        public string PartitionId { get { return HermesHeader.PartitionId; } }

        public decimal ScopeId { get { return HermesHeader.ScopeID; } }

        /// <summary>The session id ("0" when there is none).</summary>
        public string SessionId { get { return string.IsNullOrEmpty(HermesHeader.AppSessionId) ? "0" : HermesHeader.AppSessionId; } }

        /// <summary>The signed-in admin's id; empty for a user who is no admin.</summary>
        public string AdminId { get { return HermesHeader.AdminID > 0 ? HermesHeader.AdminID.ToString() : ""; } }
    }

    public partial class DataField
    {
        /// <summary>The choices of a list field.</summary>
        [XmlIgnore]
        public FieldValidValueCollection FieldValidValue
        {
            get { return validValues ?? (validValues = new FieldValidValueCollection()); }
            set { validValues = value; }
        }

        private FieldValidValueCollection validValues;
    }

    public partial class FilterSpecification
    {
        /// <summary>The kind of the searched column: "date", or text.</summary>
        [XmlAttribute]
        public string filterType { get; set; }
    }
}

namespace Hermes
{
    public static partial class Util
    {
        /// <summary>The Hermes folder a plug-in's host runs with.</summary>
        public static string devHermesPath;

        /// <summary>The platform's Hermes folder (setting PathHermesRoot).</summary>
        public static string GetPathHermesRoot() { return PathSetting("PathHermesRoot", System.IO.Path.Combine("work", "Hermes")); }
    }
}
