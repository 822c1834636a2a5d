// Stand-in for the platform's web session (Pridavex.WebFoundation.Session): the presentation session of a
// browser window, found by the window's id. Sign-in is not rebuilt: the one window the platform knows is
// the signed-in user's of the settings (setting WindowId), whose session carries that user's header (with
// the master and SaaS admin flags) and the culture of its language (setting Languages). Any other window id
// has no session.
using System.Globalization;
using System.Linq;
using Hermes;
using Pridavex.AppFoundation;

namespace Pridavex.WebFoundation.Session
{
    /// <summary>The language of a session as the platform names it.</summary>
    public class LanguageCode
    {
        public string ObtuseLanguageCode { get; set; }
    }

    public class PresentationSession
    {
        public hermesHeader HermesHeader { get; set; }
        public bool IsMasterAdmin { get; set; }
        public CultureInfo CurrentCultureInfo { get; set; }
        public LanguageCode CurrentLanguageCode { get; set; }
    }

    public class PresentationSessionManager
    {
        private static readonly PresentationSessionManager instance = new PresentationSessionManager();

        public static PresentationSessionManager Instance { get { return instance; } }

        /// <summary>The session of the window, or null when the window has none.</summary>
        public PresentationSession GetPresentationSession(string windowId)
        {
            string signedIn = PlatformSettings.Get("WindowId");
            if (string.IsNullOrEmpty(windowId) || windowId != signedIn)
                return null;
            hermesHeader header = hermesHeader.FromSettings();
            header.WindowID = windowId;
            LangCode language = Globalization.Instance._LangCodes.FirstOrDefault(l => l.PridavexID == header.langId);
            CultureInfo culture = language == null ? CultureInfo.GetCultureInfo("en-US") : language.CultureInfo;
            return new PresentationSession
            {
                HermesHeader = header,
                IsMasterAdmin = header.IsMasterAdmin,
                CurrentCultureInfo = culture,
                CurrentLanguageCode = new LanguageCode { ObtuseLanguageCode = culture.Name },
            };
        }
    }
}
