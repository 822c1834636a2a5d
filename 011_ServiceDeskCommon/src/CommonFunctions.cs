using System;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.DataAccess.Globals;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.enums;
using System.Collections.Generic;
using Hermes;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common
{
    /// <summary>
    /// Common functions that can be used in all classes
    /// </summary>
	public class CommonFunctions : TransactionPluginBase
    {
        /// <summary>
        /// Routes a message to the endpoints configured for the incident edit source endpoint
        /// </summary>
        /// <param name="h">Hermes header of the message</param>
        /// <param name="payload">Message payload</param>
        /// <param name="category">Event category</param>
        /// <param name="type">Event type</param>
         public void SDRouteMessage(hermesHeader h, string payload,
                                   string category, string type)
        {
            // Any failure, including the database lookup, is recorded as a system error and not
            // rethrown, so callers never see it. The error text names time tracking whatever the
            // category and type.
            try
            {
                hermes = new Hermes.hermes();
                hermes.HermesHeader = h;
                hermes.MTTransaction.Request = new request();
                
                DataManager dm = new DataManager("MessageSysCore", true);

                string sourceEndpoint = "MaintServDesk.MaintServDesk.rIncidentEdit";
                string sql = "select TargetEndpoint,eventCategory,eventType from hermes.routing where sourceEndpoint = '" + sourceEndpoint + "' ";

                // The header, request and routing rows are all assigned before RouteMessage is
                // called. sourceEndpoint is a fixed literal, so the query text never varies.
                RoutingTable = dm.ExecuteDataView(sql, System.Data.CommandType.Text);

                RouteMessage(payload, category, type);
            }
            catch (Exception outerx)
            {
                AddSystemError("Failed to send time tracking event : " + outerx, GetType().FullName);
            }
        }


        /// <summary>
        /// Adds a formatted system error through a new Endpoint
        /// </summary>
        /// <param name="message"></param>
        /// <param name="location"></param>
        /// <param name="args"></param>
        public static void InternalAddSystemError(string message, string location, params object[] args)
        {
            Pridavex.AppFoundation.Presentation.Endpoint ep = new Endpoint();
            // message is a format string here: a literal brace that is not doubled throws
            // FormatException. Use the two-argument overload for text that may contain braces.
            ep.AddSystemError(string.Format(message, args), location);
        }

        /// <summary>
        /// Adds a system error through a new Endpoint
        /// </summary>
        /// <param name="message"></param>
        /// <param name="location"></param>
        public static void InternalAddSystemError(string message, string location)
        {
            Pridavex.AppFoundation.Presentation.Endpoint ep = new Endpoint();
            ep.AddSystemError(message, location);
        }

        /// <summary>
        /// Log Debug message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        public static void LogDebug(decimal partitionId, string message)
        {
            SysLog.IfDebugThenLog(ServiceDeskLogs.Main, partitionId, message);
        }

        /// <summary>
        /// Log Debug message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogDebug(decimal partitionId, string message, params object[] args)
        {
            SysLog.IfDebugThenLogFormat(ServiceDeskLogs.Main, partitionId, message, args);
        }

        /// <summary>
        /// Log Debug message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        public static void LogDebug(ServiceDeskLogs logType, decimal partitionId, string message)
        {
            SysLog.IfDebugThenLog(logType, partitionId, message);
        }

        /// <summary>
        /// Log Debug message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogDebug(ServiceDeskLogs logType, decimal partitionId, string message, params object[] args)
        {
            SysLog.IfDebugThenLogFormat(logType, partitionId, message, args);
        }

        /// <summary>
        /// Log Info message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogInfo(decimal partitionId, string message, params object[] args)
        {
            SysLog.IfInfoThenLogFormat(ServiceDeskLogs.Main, partitionId, message, args);
        }

        /// <summary>
        /// Log Info message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        public static void LogInfo(decimal partitionId, string message)
        {
            SysLog.IfInfoThenLog(ServiceDeskLogs.Main, partitionId, message);
        }

        /// <summary>
        /// Log Info message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogInfo(ServiceDeskLogs logType, decimal partitionId, string message, params object[] args)
        {
            SysLog.IfInfoThenLogFormat(logType, partitionId, message, args);
        }

        /// <summary>
        /// Log Info message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        public static void LogInfo(ServiceDeskLogs logType, decimal partitionId, string message)
        {
            SysLog.IfInfoThenLog(logType, partitionId, message);
        }

        /// <summary>
        /// Log Warning message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogWarn(decimal partitionId, string message, params object[] args)
        {
            SysLog.IfWarnThenLogFormat(ServiceDeskLogs.Main, partitionId, message, args);
        }

        /// <summary>
        /// Log Warning message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        public static void LogWarn(decimal partitionId, string message)
        {
            SysLog.IfWarnThenLog(ServiceDeskLogs.Main, partitionId, message);
        }

        /// <summary>
        /// Log Warning message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogWarn(ServiceDeskLogs logType, decimal partitionId, string message, params object[] args)
        {
            SysLog.IfWarnThenLogFormat(logType, partitionId, message, args);
        }

        /// <summary>
        /// Log Warning message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        public static void LogWarn(ServiceDeskLogs logType, decimal partitionId, string message)
        {
            SysLog.IfWarnThenLog(logType, partitionId, message);
        }

        /// <summary>
        /// Log Exception message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="ex">Actual Exception</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogException(decimal partitionId, Exception ex, string message, params object[] args)
        {
            SysLog.IfErrorThenLogFormat(ServiceDeskLogs.Main, partitionId, message, ex, args);
        }

        /// <summary>
        /// Log Exception message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="ex">Actual Exception</param>
        /// <param name="message">Message to be logged</param>
        public static void LogException(decimal partitionId, Exception ex, string message)
        {
            SysLog.IfErrorThenLog(ServiceDeskLogs.Main, partitionId, message, ex);
        }

        /// <summary>
        /// Log Exception message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="ex">Actual Exception</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogException(ServiceDeskLogs logType, decimal partitionId, Exception ex, string message, params object[] args)
        {
            SysLog.IfErrorThenLogFormat(logType, partitionId, message, ex, args);
        }

        /// <summary>
        /// Log Exception message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="ex">Actual Exception</param>
        /// <param name="message">Message to be logged</param>
        public static void LogException(ServiceDeskLogs logType, decimal partitionId, Exception ex, string message)
        {
            SysLog.IfErrorThenLog(logType, partitionId, message, ex);
        }

        /// <summary>
        /// Log Error message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogError(decimal partitionId, string message, params object[] args)
        {
            SysLog.IfErrorThenLogFormat(ServiceDeskLogs.Main, partitionId, message, args);
        }

        /// <summary>
        /// Log Error message
        /// </summary>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        public static void LogError(decimal partitionId, string message)
        {
            SysLog.IfErrorThenLog(ServiceDeskLogs.Main, partitionId, message);
        }

        /// <summary>
        /// Log Error message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="args">Parameters from message</param>
        public static void LogError(ServiceDeskLogs logType, decimal partitionId, string message, params object[] args)
        {
            SysLog.IfErrorThenLogFormat(logType, partitionId, message, args);
        }

        /// <summary>
        /// Log Error message
        /// </summary>
        /// <param name="logType">Type of log used for logging</param>
        /// <param name="partitionId">Partition identifier</param>
        /// <param name="message">Message to be logged</param>
        public static void LogError(ServiceDeskLogs logType, decimal partitionId, string message)
        {
            SysLog.IfErrorThenLog(logType, partitionId, message);
        }


        /// <summary>
        /// Used for getting the language id that matches a culture LCID
        /// </summary>
        /// <param name="lcid">Culture LCID</param>
        /// <returns>Language id, 1 when no match is found</returns>
        public static int GetLangID(int lcid)
        {
            int langId = 1;
            // The first code whose culture LCID matches wins. 1 is returned when none match.
            foreach (LangCode code in Globalization.Instance._LangCodes)
            {
                if (code.CultureInfo.TextInfo.LCID == lcid)
                {
                    langId = code.PridavexID;
                    break;
                }
            }
            return langId;
        }

        public static decimal GetIdFromMarkedObject(MarkedObject mo)
        {
            decimal id = 0;
            if (mo != null && mo.ID.Count > 0)
            {
                // Only the first ID is used. TryParse leaves 0 on failure, so a null object, no
                // IDs or a non-numeric ID all give 0.
                decimal.TryParse(mo.ID[0], out id);
            }
            return id;
        }
        
        public static string GetIdFromMarkedObjectString(MarkedObject mo)
        {
            string id = "";
            if (mo != null && mo.ID.Count > 0)
            {
                id = mo.ID[0];
            }
            return id;
        }

        /// <summary>
        /// Checks if the fields listed are valid based n the metaobject definition
        /// </summary>
        /// <param name="metaObject">from *Server.getnew() call</param>
        /// <param name="rootDataRecord">from the _GetNew() method</param>
        /// <param name="fieldsToValidate">names of the fields to validate</param>
        /// <returns>true or false if the form passed validation</returns>
        public static bool isFormFieldsValid(MetaObjectType metaObject, DataRecord rootDataRecord, List<string> fieldsToValidate)
        {
            bool valid = true;
            DataField df = null;

            // lets step through the fields and validat them
            foreach (string fieldToValidate in fieldsToValidate)
            {
                try
                {
                    // A name missing from the metadata or from the record, or a match that is not
                    // a Field, throws and counts as invalid.
                    Field field = (Field) metaObject.Find(fieldToValidate);
                    df               = rootDataRecord.Find<DataField>(fieldToValidate);
                    // After the first failure the remaining fields still run IsValid, but the
                    // result can no longer return to true. An empty list yields true.
                    if (valid)
                        valid        = field.IsValid(ref df);
                    else
                        field.IsValid(ref df);
                }
                catch (Exception)
                {
                    valid = false;
                }
            }

            return valid;
        }

        public static void ProcessSqlCommandsInTransaction(Queue<NonQueryCommand> cmds)
        {
            DataHelper.ExecuteNonQuerys(cmds, CommonStrings.ApplicationName);
        }

        public static bool UseNewEmailParser(decimal partitionId)
        {
            bool useIt = true;

            DataRecord drDefault = DefaultsDataProvider.GetDefault(partitionId, defaults.EmailReader);

            if (drDefault != null)
            {
                // A missing value defaults to "1". Only an exact "1" keeps the new parser, so
                // "true" or " 1" turns it off. When there is no defaults record, the result is
                // true.
                string val = drDefault.FindValue<string>("value", "1");
                if (!val.Equals("1"))
                {
                    useIt = false;
                }
            }
            return useIt;
        }

        /// <summary>
        /// This will return if the email logging was on. 
        /// </summary>
        /// <param name="partitionId"></param>
        /// <returns></returns>
        public static bool IsEmailLogging(decimal partitionId)
        {
            bool log = false;

            DataRecord drDefault = DefaultsDataProvider.GetDefault(partitionId, defaults.EmailLogging);

            if (drDefault != null)
            {
                // The default here is the opposite: only an exact "1" turns logging on, and a
                // missing record or value means off.
                string val = drDefault.FindValue<string>("value", "0");
                if (val.Equals("1"))
                {
                    log = true;
                }
            }
            return log;
        }

        /// <summary>
        /// Decrypts the value that was encrypted using a key.
        /// </summary>
        /// <param name="val">string to be decrypted</param>
        /// <returns>decrypted value</returns>
        public static string decrypt(string val)
        {
            string decrypted = "";
            // null and "" both give "" without creating the crypto object; encrypt behaves the
            // same way. So an empty value stays empty both ways.
            if (!string.IsNullOrEmpty(val))
            {
                var crypto = new SimpleAESCrypto();
                decrypted = crypto.DecryptString(val);
                crypto = null;
            }
            return decrypted;
        }

        /// <summary>
        /// Encrypts the value using a key
        /// </summary>
        /// <param name="val">string to be encrypted</param>
        /// <returns>encrypted string</returns>
        public static string encrypt(string val)
        {
            string encrypted = "";
            if (!string.IsNullOrEmpty(val))
            {
                var crypto = new SimpleAESCrypto();
                encrypted = crypto.EncryptToString(val);
                crypto = null;
            }
            return encrypted;
        }

        /// <summary>
        /// Get's the controller that matches the controllerName passed
        /// </summary>
        /// <param name="metaObjectType">metaobject that contains the Control collection</param>
        /// <param name="controllerName">Name of the controller that we are looking for</param>
        /// <returns>The last matching controller, or null</returns>
        public static InteractionController GetInteractionController(MetaObjectType metaObjectType, string controllerName)
        {
            InteractionController control =  null;
            if (metaObjectType != null)
            {
                InteractionController rtnControl;
                // Every item must be an InteractionController, or the cast throws. There is no
                // break, so the last controller with a matching name wins. Names are compared
                // ordinally and case-sensitively.
                foreach (Controller c in metaObjectType.Items1)
                {
                    rtnControl = (InteractionController)c;
                    if (rtnControl.name == controllerName)
                    {
                        control = rtnControl;
                    }
                }
            }
            return control;
        }

        /// <summary>
        /// Marks the response as not dirty and returns that same response 
        /// </summary>
        /// <param name="resp"></param>
        /// <returns></returns>
        public static Response SetNotDirty(Response resp)
        {
            resp.isDirty = false;
            // Under the ...Specified convention used by XmlSerializer, isDirty is written only
            // when isDirtySpecified is true. Setting both lets the false value be sent. The same
            // instance is changed and returned.
            resp.isDirtySpecified = true;
            return resp;
        }

        public static string CleanseAttachment(TransactionPluginBase tBase, decimal partitionId, string AttachmentDir, string inputtedBody)
        {
            // The partition's attachment URL takes precedence. The VSA URL is used when it is null
            // or empty.
            string newServer = GlobalsDataProvider.SelectAttachmentUrl(partitionId);
            if (string.IsNullOrEmpty(newServer))
            {
                newServer = tBase.UtilData.GetVsaUrl();
            }

            // The trailing slash lets the paths appended below join as "srv/dir" and not "srvdir".
            if (!newServer.EndsWith("/"))
            {
                newServer = newServer + "/";
            }

            // replace links to attachment location
            string pathAndAttachment = newServer + AttachmentDir;
            string vsaLinkForImages = newServer + "vsapres/js/thirdparty/tinymce/jscripts/tiny_mce/plugins/emotions/img";

            string oldPathAndAttachement = @"../../../" + AttachmentDir;
            string oldVsaLinkForImages = "../../../vsapres/js/thirdparty/tinymce/jscripts/tiny_mce/plugins/emotions/img";
            // AttachmentDir becomes part of a regex, so its characters act as regex syntax. Each
            // '.' in "../../../" matches any character. Matching ignores case.
            Regex regex = new Regex(oldPathAndAttachement, RegexOptions.IgnoreCase);
            inputtedBody = regex.Replace(inputtedBody, pathAndAttachment);
            regex = new Regex(oldVsaLinkForImages, RegexOptions.IgnoreCase);
            inputtedBody = regex.Replace(inputtedBody, vsaLinkForImages);

            // See FB 7569
            // Replace onclick javascript:window.open statements with ahref
            // in the interests of security
            if (inputtedBody.Contains("<a onclick=\"javascript:window.open('Downloader.ashx?"))
            {
                string replacementStr = "<a href=\"" + newServer + "vsaPres/web20/core/Downloader.ashx?";
                regex = new Regex("<a onclick[=][\"]javascript:window.open[(][']Downloader.ashx[?]", RegexOptions.IgnoreCase);
                inputtedBody = regex.Replace(inputtedBody, replacementStr);

                // Turns the "}');\"" left over from the window.open call into "}\"", which closes
                // the href value opened above. It runs over the whole body, not only over the
                // rewritten anchors. This block runs only when the case-sensitive check above
                // matches, while the regexes themselves ignore case.
                regex = new Regex("[}]['][)][;][\"]", RegexOptions.IgnoreCase);
                inputtedBody = regex.Replace(inputtedBody, "}\"");

                // clean-up surplus stuff
                regex = new Regex("href[=][\"]javascript:void[(]0[)];[\"]", RegexOptions.IgnoreCase);
                // Both forms of the javascript:void(0) href, with and without the semicolon, are
                // removed everywhere in the body.
                inputtedBody = regex.Replace(inputtedBody, "");
                regex = new Regex("href[=][\"]javascript:void[(]0[)][\"]", RegexOptions.IgnoreCase);
                inputtedBody = regex.Replace(inputtedBody, "");
            }

            return inputtedBody;
        }


        public static string saveToAppLog(eAppLogEventId appEventId, decimal partitionID, int languageID, string adminName, string screenName, string name, LoggingActions changeType)
        {
            // Any logging failure is swallowed, and "" is returned in every case. The three values
            // are passed as screenName, name, changeType, in that order.
            try
            {
                AppLog.LogEvent(18
                                            , (int)appEventId
                                            , partitionID
                                            , languageID
                                            , adminName
                                            , new List<object> { screenName, name, changeType.ToString() });

                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string RemoveInvalidXMLChars(string text)
        {
            // null or empty input yields "".
            if (text.IsNullOrEmpty())
            {
                return "";
            }

            var re2 = new Regex(@"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|" +
                                       @"[\uD800-\uDBFF](?![\uDC00-\uDFFF])|" +
                                       @"[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]",
                                       RegexOptions.Compiled);
            
            return re2.Replace(text, "");
        }

        public static string LocateCategoryRefUsingFullPathWithPipes(string ServiceDeskName, decimal PartitionId, string Category)
        {
            string categoryRef = string.Empty;
            DataObject dataObject = CategoriesDataProvider.GetCategoryFullPathWithPipes(ServiceDeskName, PartitionId);
            if (dataObject != null)
            {
                List<CategoryFullPath> categoryList = CategoryFullPath.BuildCategoryFullPathList(dataObject);
                try
                {
                    // The first entry whose path matches wins; paths are compared
                    // case-insensitively in the current culture. Returns "" when nothing matches
                    // or no data comes back. An exception during the search is logged as a warning
                    // and also yields "".
                    CategoryFullPath item = categoryList.Find(x => x.CategoryPath.Equals(Category, StringComparison.CurrentCultureIgnoreCase));
                    if (item != null)
                        categoryRef = item.Ref;
                }
                catch
                {
                    LogWarn(ServiceDeskLogs.Main, PartitionId, "Error Locating Category : '{0}'.", Category);
                }

            }
            return categoryRef;

        }

        public static string LocateCategoryFullPathWithPipes(string ServiceDeskName, decimal PartitionId, decimal CategoryId)
        {
            string categoryPath = string.Empty;
            DataObject dataObject = CategoriesDataProvider.GetCategoryFullPathWithPipes(ServiceDeskName, PartitionId);
            if (dataObject != null)
            {
                List<CategoryFullPath> categoryList = CategoryFullPath.BuildCategoryFullPathList(dataObject);
                try
                {
                    // Matches on Id. Returns "" when nothing matches, no data comes back or the
                    // search throws.
                    CategoryFullPath item = categoryList.Find(x => x.Id == CategoryId);
                    if (item != null)
                        categoryPath = item.CategoryPath;
                }
                catch
                {
                    LogWarn(ServiceDeskLogs.Main, PartitionId, "Error Locating Category : '{0}'.", CategoryId);
                }

            }
            return categoryPath;

        }

        public static decimal LocateCategoryIdUsingFullPathWithPipes(string ServiceDeskName, decimal PartitionId, string Category)
        {
            decimal categoryId = 0;
            DataObject dataObject = CategoriesDataProvider.GetCategoryFullPathWithPipes(ServiceDeskName, PartitionId);
            if (dataObject != null)
            {
                List<CategoryFullPath> categoryList = CategoryFullPath.BuildCategoryFullPathList(dataObject);
                try
                {
                    // Uses the same path comparison as the ref lookup. Returns 0 when nothing is
                    // found or the search throws.
                    CategoryFullPath item = categoryList.Find(x => x.CategoryPath.Equals(Category, StringComparison.CurrentCultureIgnoreCase));
                    if (item != null)
                        categoryId = item.Id;
                }
                catch
                {
                    LogWarn(ServiceDeskLogs.Main, PartitionId, "Error Locating Category : '{0}'.", Category);
                }

            }
            return categoryId;

        }

        public static string CleanHtml(decimal partitionId, string htmlString)
        {
            // Runs before the plain-text conversion. Image and anchor tags get masked with
            // markers, so they come back as markup at the end instead of being stripped.
            removeAttachments(partitionId, ref htmlString, "<img ");
            removeAttachments(partitionId, ref htmlString, "<a ");

            ReplaceString(ref htmlString, "\r\n", "<br/>");
            ReplaceString(ref htmlString, "<br>", "<br/>");
            ReplaceString(ref htmlString, "<br />", "<br/>");
            ReplaceString(ref htmlString, "</p>", "</p><br/>");
            // The plain-text step drops all markup. Line breaks are therefore first normalized to
            // "<br/>" and then turned into a marker with no angle brackets, which survives and is
            // turned back afterwards. This line must stay after the four before it.
            ReplaceString(ref htmlString, "<br/>", "~KSDLINEBREAK~");
            htmlString = HtmlToPlainText(htmlString);
            ReplaceString(ref htmlString, "~KSDLINEBREAK~", "<br/>");

            ReplaceString(ref htmlString, "~KSDANCHORSTART~", "<a ");
            ReplaceString(ref htmlString, "~KSDANCHORENDFULL~", "</a>");
            ReplaceString(ref htmlString, "~KSDANCHOREND~", "/a>");
            ReplaceString(ref htmlString, "~KSDIMGSTART~", "<img ");
            ReplaceString(ref htmlString, "~KSDIMGEND~", "img/>");
            ReplaceString(ref htmlString, "~KSDSLASH~", "/>");
            return htmlString;
        }

        /// <summary>
        /// toReplace is used as a regex pattern, not as literal text, so callers must escape
        /// characters such as '.', '(' or '?'. Matching ignores case.
        /// </summary>
        public static void ReplaceString(ref string toModify, string toReplace, string replaceWith)
        {
            Regex regex = new Regex(toReplace, RegexOptions.IgnoreCase);
            toModify = regex.Replace(toModify, replaceWith);
        }

        private static int removeAttachments(decimal partitionId, ref string htmlString, string startingTag)
        {
            int count = 0;

            if (htmlString.Contains(startingTag))
            {


                // At most 50 passes for each tag type. Tags after the 50th stay unmasked, and the
                // warning below writes the whole body to the log.
                while (htmlString.Contains(startingTag) && count < 50)
                {

                    int startIndex = htmlString.IndexOf(startingTag);
                    int endIndex = startIndex + 100;

                    int newEndIndex = htmlString.IndexOf("/>", startIndex + 1);
                    int secondNewStart = htmlString.IndexOf("/img>", startIndex + 1);
                    int thirdNewEnd = htmlString.IndexOf("</a>", startIndex + 1);
                    int mult = 0;
                    // mult is the length of the closing text that was found: 4 for "</a>", 3 for
                    // the fallback "/a>". This puts endIndex just past it. Example: "</a>" at
                    // index 40 gives endIndex 44.
                    if (thirdNewEnd > 0)
                    {
                        mult = 4;
                    }
                    else
                    {

                        thirdNewEnd = htmlString.IndexOf("/a>", startIndex + 1);
                        mult = 3;
                    }

                    // The tag ends at whichever of "/>", "</a>" (or "/a>") and "/img>" comes first
                    // after the tag start. When none is found, endIndex stays at startIndex + 100
                    // and is clipped to the string length below.
                    if (newEndIndex > 0 && (newEndIndex < secondNewStart || secondNewStart == -1) && (newEndIndex < thirdNewEnd || thirdNewEnd == -1))
                    {
                        endIndex = newEndIndex + 2;

                    }
                    else if (thirdNewEnd > 0 && (thirdNewEnd < secondNewStart || secondNewStart == -1) && (thirdNewEnd < newEndIndex || newEndIndex == -1))
                    {
                        endIndex = thirdNewEnd + mult;

                    }
                    else if (secondNewStart > 0 && (secondNewStart < thirdNewEnd || thirdNewEnd == -1) && (secondNewStart < newEndIndex || newEndIndex == -1))
                    {
                        endIndex = secondNewStart + 5;
                    }
                    if (endIndex > htmlString.Length)
                    {
                        endIndex = htmlString.Length;
                    }
                    // FB5064 - lets not remove sections as it will be _very_ dangerous...
                    // mask the tags instead so IndexOf() in the next loop picks up the next one.
                    string sub = htmlString.Substring(startIndex, endIndex - startIndex);
                    // Tags are masked, not removed, so the text between them stays intact. "</a>"
                    // is masked before "/a>" because the shorter string is part of the longer one;
                    // swapping the two would leave "<~KSDANCHOREND~". Masking the opening tag
                    // inside sub lets the next IndexOf find the following tag, so every pass moves
                    // on. String.Replace changes every copy of sub, not only the one at
                    // startIndex.
                    htmlString = htmlString.Replace(sub, sub.Replace("<img", "~KSDIMGSTART~").Replace("</img", "~KSDIMGEND~").Replace(@"/>", "~KSDSLASH~").Replace("</a>", "~KSDANCHORENDFULL~").Replace("/a>", "~KSDANCHOREND~").Replace("<a ", "~KSDANCHORSTART~"));
                    count++;
                }
                if (count == 50)
                {
                    LogWarn(partitionId, "CleanHtml Over 50 Attachments found. {0}", htmlString);
                }
            }
            return count;
        }

        public static string HtmlToPlainText(string htmlString)
        {
            HtmlAgilityPack.HtmlDocument hap = new HtmlAgilityPack.HtmlDocument();
            hap.LoadHtml(htmlString);
            // InnerText keeps only the text nodes, dropping every tag and its attributes.
            return hap.DocumentNode.InnerText;
        }
        #region PrintXML

        /// <summary>
        /// Takes the XML and will add spaces, line breaks, indentions, etc to make it more readable.
        /// Only meant for displaying the XML; when it cannot be parsed it is returned unchanged.
        /// </summary>
        /// <param name="XML">XML to be formated as a string</param>
        /// <returns>Readable XML</returns>
        public static string PrintXML(string XML)
        {
            string result = "";

            MemoryStream mStream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(mStream, Encoding.Unicode);
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the document are not
            // fetched.
            document.XmlResolver = null;

            try
            {
                document.LoadXml(XML);
                writer.Formatting = Formatting.Indented;

                document.WriteContentTo(writer);
                // The writer is flushed before the stream is rewound. Otherwise text still
                // buffered in the writer would be missing from what is read back.
                writer.Flush();
                mStream.Flush();

                // Have to rewind the MemoryStream in order to read
                // its contents.
                mStream.Position = 0;

                // Read MemoryStream contents into a StreamReader.
                StreamReader sReader = new StreamReader(mStream);

                // Extract the text from the StreamReader.
                string FormattedXML = sReader.ReadToEnd();

                result = FormattedXML;
            }
            catch (XmlException)
            {
                // On a parse error the input is returned exactly as given.
                return XML;
            }

            mStream.Close();
            writer.Close();

            return result;
        }
        #endregion

        public static string convertFromFlowchartToBlock(string xml)
        {
            // Throws on malformed input; unlike PrintXML there is no fallback. The root is renamed
            // before the passes below, so it can never match a wrapper name; a match on the root
            // would have no parent to receive its children. The new root name has no namespace.
            XDocument _xd = XDocument.Parse(xml);
            XNamespace pns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";
            XNamespace sns = "http://www.pridavex.com/vsa/2008/12/Scripting";
            XNamespace xns = "http://www.w3.org/2001/XMLSchema-instance";

            //Root has to be changed as the start for conversion.
            _xd.Root.Name = "Block";

            // Remove Parameters from the Flowchart to the RuntimeParameters which we save to the database.
            XElement[] elements = _xd.Descendants().Where(node => node.Name.LocalName.Equals("FLOWCHART_PARAMETER_LIST_ITEMS_")).ToArray();
            // Each wrapper is detached and its child elements are appended to the end of its
            // former parent, so they lose their place among the parent's other children. Adding
            // children that still have a parent makes copies. Going backwards handles inner
            // wrappers before outer ones of the same name; otherwise an inner wrapper inside an
            // already removed outer one would only change the detached original.
            for (int i = elements.Count() - 1; i >= 0; i--)
            {
                XElement parent = elements[i].Parent;
                elements[i].Remove();
                if (elements[i].HasElements)
                    parent.Add(elements[i].Elements());
            }
            // Queried again after each pass, so the copies made by the previous pass are found
            // too. Names are matched by local name only, whatever their namespace.
            elements = _xd.Descendants().Where(node => node.Name.LocalName.Equals("FLOWCHART_PARAMETER_")).ToArray();
            for (int i = elements.Count() - 1; i >= 0; i--)
            {
                XElement parent = elements[i].Parent;
                elements[i].Remove();
                if (elements[i].HasElements)
                    parent.Add(elements[i].Elements());
            }
            elements = _xd.Descendants().Where(node => node.Name.LocalName.Equals("FLOWCHART_PARAMETERS_")).ToArray();
            for (int i = elements.Count() - 1; i >= 0; i--)
            {
                XElement parent = elements[i].Parent;
                elements[i].Remove();
                if (elements[i].HasElements)
                    parent.Add(elements[i].Elements());
            }

            // Remove Nodes from the Flowchart to the Procedure which we save to the database.
            elements = _xd.Descendants().Where(node => node.Name.LocalName.Equals("FLOWCHART_PROCEDURE_NODE")).ToArray();
            for (int i = elements.Count() - 1; i >= 0; i--)
            {
                XElement parent = elements[i].Parent;
                elements[i].Remove();
                if (elements[i].HasElements)
                    parent.Add(elements[i].Elements());
            }
            elements = _xd.Descendants().Where(node => node.Name.LocalName.Equals("FLOWCHART_PROCEDURE_NODES_")).ToArray();
            for (int i = elements.Count() - 1; i >= 0; i--)
            {
                XElement parent = elements[i].Parent;
                elements[i].Remove();
                if (elements[i].HasElements)
                    parent.Add(elements[i].Elements());
            }

            // Need to change the Name and remove the namespace from all flowchart elements
            foreach (XElement x in _xd.Descendants())
            {
                // Only elements in the presentation namespace with these local names are renamed;
                // all others keep their names. Renaming and removing attributes change no parent
                // or child links, which the enumeration walks. Descendants of a document includes
                // the root.
                if (x.Name.Equals(pns + "FLOWCHART_STEP_"))
                {
                    x.Name = sns + "Statement";
                }
                else if (x.Name.Equals(pns + "FLOWCHART_BOOLEAN_PARAMETER_"))
                {
                    x.Name = sns + "Parameter";
                    x.SetAttributeValue(xns + "type", "BooleanParameter");
                }
                else if (x.Name.Equals(pns + "FLOWCHART_STRING_PARAMETER_"))
                {
                    x.Name = sns + "Parameter";
                    x.SetAttributeValue(xns + "type", "StringParameter");
                }
                else if (x.Name.Equals(pns + "FLOWCHART_LIST_PARAMETER_"))
                {
                    x.Name = sns + "Parameter";
                    x.SetAttributeValue(xns + "type", "ListParameter");
                }
                else if (x.Name.Equals(pns + "FLOWCHART_MULTI_LINE_STRING_PARAMETER_"))
                {
                    x.Name = sns + "Parameter";
                    x.SetAttributeValue(xns + "type", "MultiLineStringParameter");
                }
                else if (x.Name.Equals(pns + "FLOWCHART_IF_"))
                {
                    x.Name = sns + "If";
                }
                else if (x.Name.Equals(pns + "FLOWCHART_CONDITION_"))
                {
                    x.Name = sns + "Condition";
                }
                else if (x.Name.Equals(pns + "FLOWCHART_THEN_"))
                {
                    x.Name = sns + "Then";
                }
                else if (x.Name.Equals(pns + "FLOWCHART_ELSE_"))
                {
                    x.Name = sns + "Else";
                }
                // Only the unprefixed default-namespace declaration is removed; prefixed
                // declarations stay. The renamed elements carry the scripting namespace in their
                // names, so the writer emits the declarations they need.
                if (x.Attribute("xmlns") != null)
                {
                    x.Attribute("xmlns").Remove();
                }
                if (x.Attribute("isDirty") != null)
                {
                    x.Attribute("isDirty").Remove();
                }
            }
            // StringWriter reports UTF-16, so the saved declaration names utf-16 whatever the
            // input declared.
            using (var writer = new StringWriter())
            {
                    _xd.Save(writer);
                    return writer.ToString();
            }
        }      
  }
}
