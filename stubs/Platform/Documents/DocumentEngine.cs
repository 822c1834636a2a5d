// Stand-in for the platform's document engine as the ticket print uses it: a DocumentRequest (the report
// definition to render, its parameters, the output folder, format, page size and expiry), the reporting
// configuration's logo URL, and the common CreateDocument dialog a print hands its request to. The renderer
// itself is not rebuilt: CreateDocument keeps the request in the output folder (<name>.request.xml) for a
// renderer to take, and answers with that file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.DocumentEngine
{
    public enum RenderOutputType
    {
        PDF = 0, Pdf = 0,
        HTML = 1, Html = 1,
        Excel = 2,
    }

    public enum PageSize { Letter = 0, Legal = 1, A4 = 2 }

    public class DocumentParameter
    {
        [XmlAttribute] public string name { get; set; }
        [XmlText] public string value { get; set; }
    }

    /// <summary>The parameters of a document request, in order.</summary>
    public class DocumentParameters : List<DocumentParameter>
    {
        public void Add(string name, string value) { Add(new DocumentParameter { name = name, value = value }); }
    }

    /// <summary>A request to render a report definition into a document.</summary>
    [XmlRoot("DocumentRequest")]
    public class DocumentRequest
    {
        public DocumentRequest() { Parameters = new DocumentParameters(); }

        public DocumentRequest(Uri source, string bodyText, string bodyItemType, DirectoryInfo outputDirectory, RenderOutputType outputType,
                               decimal partitionId, int langId, int adminId, string userName) : this()
        {
            Source = source.ToString();
            BodyText = bodyText;
            BodyItemType = bodyItemType;
            OutputDirectory = outputDirectory.FullName;
            OutputType = outputType;
            PartitionId = partitionId;
            LangId = langId;
            AdminId = adminId;
            UserName = userName;
        }

        public string Source { get; set; }
        public string BodyText { get; set; }
        public string BodyItemType { get; set; }
        public string OutputDirectory { get; set; }
        public RenderOutputType OutputType { get; set; }
        public decimal PartitionId { get; set; }
        public int LangId { get; set; }
        public int AdminId { get; set; }
        public string UserName { get; set; }
        public PageSize PageSize { get; set; }
        public DateTime ExpirationDate { get; set; }

        [XmlArray("Parameters"), XmlArrayItem("Parameter")]
        public DocumentParameters Parameters { get; set; }

        /// <summary>The request as XML (what it travels as).</summary>
        public override string ToString() { return Util.SerializeObject(this); }

        public static DocumentRequest Parse(string xml) { return (DocumentRequest)Util.DeSerializeObject(xml, typeof(DocumentRequest)); }
    }
}

namespace Pridavex.Reporting.Rendering.DataAccess
{
    /// <summary>The reporting configuration of a partition.</summary>
    public class ReportConfigProvider
    {
        /// <summary>The logo shown on the partition's reports (setting ReportLogoUrl, else the site's logo).</summary>
        public string LogoURL(decimal partitionId)
        {
            return PlatformSettings.Get("ReportLogoUrl", UtilData.GetVsaUrl() + "themes/default/images/logo.png");
        }
    }
}

namespace Pridavex.AppFoundation.CommonDialogs
{
    /// <summary>The common dialog that renders a document request (interactive object DocumentRequest).</summary>
    public class CreateDocument : WindowlessControllerDialog
    {
        protected override void Dialog_Start()
        {
            string text = InteractiveObjects.FindValue<string>("DocumentRequest");
            if (string.IsNullOrEmpty(text))
            {
                SetInteractionResponse(KS_RESPONSE_CODES.ERROR, "No document request.");
                return;
            }
            // A print plug-in may hand the request's text on as a serialized string.
            if (text.TrimStart().StartsWith("<string", StringComparison.Ordinal))
                text = (string)Util.DeSerializeObject(text, typeof(string));
            DocumentEngine.DocumentRequest request = DocumentEngine.DocumentRequest.Parse(text);
            Directory.CreateDirectory(request.OutputDirectory);
            string name = request.BodyText.Split(Path.GetInvalidFileNameChars()).Aggregate((a, b) => a + "_" + b);
            string path = Path.Combine(request.OutputDirectory, name + ".request.xml");
            File.WriteAllText(path, text);
            SetInteractionResponse(KS_RESPONSE_CODES.OK, true, false, path);
        }
    }
}

namespace Hermes
{
    public static partial class Util
    {
        /// <summary>The folder rendered reports go to (setting PathReports).</summary>
        public static string GetPathReports() { return PathSetting("PathReports", Path.Combine("work", "Reports")); }
    }

    public partial class hermesHeader
    {
        /// <summary>The session's private values, as text (the signed-in window's: setting PrivateSession, such as the
        /// desk the ticket form left, "||SD=desk").</summary>
        public string PrivateSession { get { return privateSession ?? PlatformSettings.Get("PrivateSession", ""); } set { privateSession = value; } }

        private string privateSession;
    }
}
