// Stand-in for the platform's web-side Hermes client (Pridavex.WebFoundation.HermesProvider): submits a
// request from a browser window to a message target (application, class, plug-in namespace or assembly)
// under the header of the window's presentation session, on the in-process bus, and returns the message
// with the target's response.
using Hermes;
using Pridavex.WebFoundation.Session;

namespace Pridavex.WebFoundation
{
    public class HermesProvider
    {
        private static readonly HermesProvider instance = new HermesProvider();

        public static HermesProvider Instance { get { return instance; } }

        /// <summary>The response of the target; an error on it when the window has no session.</summary>
        public hermes SubmitRequest(string windowId, string data, string application, string className, string plugin)
        {
            PresentationSession session = PresentationSessionManager.Instance.GetPresentationSession(windowId);
            if (session == null)
            {
                hermes refused = MessageBus.Create(null, data, application, plugin, className);
                refused.MTTransaction.Response.errors = new errors { SysError = new SysError { Message = "No presentation session for window " + windowId, Location = "HermesProvider" } };
                return refused;
            }
            return MessageBus.Send(MessageBus.Create(session.HermesHeader, data, application, plugin, className));
        }
    }
}
