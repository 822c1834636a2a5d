using System.Collections.Generic;

namespace ServiceDesk.Common
{
    /// <summary>
    /// Names, defaults and paths shared by every part of the service desk.
    /// </summary>
    public static class CommonStrings
    {
        /// <summary>
        /// Application name the data calls run under; it is also the app the service desk's Hermes
        /// messages are addressed to ("ServiceDesk", "ServiceDesk.Common", "HandleContextScreens").
        /// </summary>
        public const string ApplicationName = "ServiceDesk";

        #region Defaults
        /// <summary>
        /// Email reader id sent to HandleEmlReader to read the MailLog\Incoming folder instead of a
        /// mailbox; real reader ids are positive.
        /// </summary>
        public const int PROCESSEMAIL_INCOMING = -1;

        /// <summary>
        /// Ticket requests taken per run when the partition has no MaxTicRequests* default.
        /// </summary>
        public const int Default_MaxTicRequests = 100;

        /// <summary>
        /// Minutes between grid refreshes when the user has no preference (the UserPreference
        /// default).
        /// </summary>
        public const int Default_RefreshInterval = 10;

        /// <summary>
        /// Days after closing before a new desk's tickets are archived (the DailySchedule default).
        /// </summary>
        public const int Default_AutoArchiveTime = 90;

        /// <summary>
        /// Sender display name of desk emails when the desk sets none (as Workflow's SendEmail).
        /// </summary>
        public const string Default_EmailDisplayName = "Support_Desk";

        /// <summary>
        /// Rich text length limit used when the partition has no RTELengthAllowed default.
        /// </summary>
        public const string RTEMaxLengthAllowed = "1000000";
        #endregion

        #region Text
        /// <summary>
        /// Description of the Hermes event that polls the email readers; the event is found again
        /// by this text (as the archiver's 'ServiceDesk Daily Archiver').
        /// </summary>
        public const string EmailReaderDescription = "ServiceDesk Email Reader";

        /// <summary>
        /// Matches a whole email address.
        /// </summary>
        public const string EmailValidationRegularExpression = @"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$";

        /// <summary>
        /// Full-text noise words removed from search text (lower case). The search operators
        /// "and", "or" and "not" are not among them.
        /// </summary>
        public static readonly List<string> SqlStopWords = new List<string>
        {
            "$", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9",
            "a", "about", "after", "all", "also", "an", "another", "any", "are", "as", "at",
            "b", "be", "because", "been", "before", "being", "between", "both", "but", "by",
            "c", "came", "can", "come", "could", "d", "did", "do", "does", "e", "each", "else",
            "f", "for", "from", "g", "get", "got", "h", "had", "has", "have", "he", "her", "here",
            "him", "himself", "his", "how", "i", "if", "in", "into", "is", "it", "its", "j", "just",
            "k", "l", "like", "m", "make", "many", "me", "might", "more", "most", "much", "must", "my",
            "n", "never", "no", "now", "o", "of", "on", "only", "other", "our", "out", "over",
            "p", "q", "r", "re", "s", "said", "same", "see", "should", "since", "so", "some", "still",
            "such", "t", "take", "than", "that", "the", "their", "them", "then", "there", "these",
            "they", "this", "those", "through", "to", "too", "u", "under", "up", "use", "v", "very",
            "w", "want", "was", "way", "we", "well", "were", "what", "when", "where", "which", "while",
            "who", "will", "with", "would", "x", "y", "you", "your", "z"
        };

        /// <summary>
        /// Ref of the desk whose presence marks the desk templates as set up.
        /// </summary>
        public const string TemplateName = "Demo";
        #endregion

        #region Paths (relative to the platform's XML folder)
        /// <summary>
        /// Folder of the base editing templates that every desk's templates are built from.
        /// </summary>
        public const string BaseEditingTemplatesKey = @"Form\ServiceDesk\EditingTemplates\Base";

        /// <summary>
        /// Folder of one partition's custom editing templates; {0} partition id.
        /// </summary>
        public const string CustomEditingTemplates_Dir = @"Form\ServiceDesk\EditingTemplates\Custom\{0}";

        /// <summary>
        /// Folder of one desk's editing templates; {0} partition id, {1} desk ref.
        /// </summary>
        public const string EditingTemplates_Dir = @"Form\ServiceDesk\EditingTemplates\{0}\{1}";

        /// <summary>
        /// One desk's editing template file; {0} partition id, {1} desk ref, {2} template file name.
        /// </summary>
        public const string EditingTemplates_Key = EditingTemplates_Dir + @"\{2}";

        /// <summary>
        /// One desk's template in the new entry form layout (the base templates' New folder,
        /// carried over by HandleTemplateFiles); {0} partition id, {1} desk ref, {2} template file name.
        /// </summary>
        public const string EditingTemplates_KeyNew = EditingTemplates_Dir + @"\New\{2}";

        /// <summary>
        /// Base tickets context screen the per desk and role screens are built from.
        /// </summary>
        public const string TicketsContextScreenKey = @"Form\ServiceDesk\Operations\Tickets\ContextScreens\xml\TicketsContextScreen.xml";

        /// <summary>
        /// Folder of one partition's generated tickets context screens; {0} partition id.
        /// </summary>
        public const string TicketsContextScreenDir = @"Form\ServiceDesk\Operations\Tickets\ContextScreens\xml\{0}";
        #endregion
    }
}
