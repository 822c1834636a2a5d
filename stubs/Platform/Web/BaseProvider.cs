// Stand-in for the platform's web data providers (Pridavex.Web.Providers.Data.BaseProvider): an HTTP
// handler (registered in the web root's web.config) for one Ext.Direct provider. A GET answers the
// remoting descriptor under the provider's name; a POST is the browser's call, routed to the provider's
// [DirectMethod]s. A method first ensures the presentation session of the calling window; sign-in is not
// rebuilt, so no cookies are carried into the session: a window the platform does not know is refused.
using System;
using System.IO;
using System.Text;
using System.Web;
using Ext.Direct;
using Pridavex.WebFoundation.Session;

namespace Pridavex.Web.Providers.Data
{
    public abstract class BaseProvider : IHttpHandler
    {
        /// <summary>The name of the remoting descriptor the browser looks up.</summary>
        public abstract string ProviderName { get; }

        /// <summary>The client namespace of the provider's actions ("" for the top level).</summary>
        public abstract string Namespace { get; }

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            if (context.Request.HttpMethod == "GET")
            {
                context.Response.ContentType = "text/javascript";
                context.Response.Write(DirectRouter.Api(this, context.Request.Path, ProviderName, Namespace));
                return;
            }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            context.Response.ContentType = "application/json";
            context.Response.Write(DirectRouter.Route(this, body));
        }

        /// <summary>"" when the window has a presentation session; otherwise the message the caller returns.</summary>
        public string PersistCookiesAndEnsurePresentationSession(string windowId)
        {
            if (PresentationSessionManager.Instance.GetPresentationSession(windowId) != null)
                return "";
            return string.Format("Invalid presentation session: window '{0}' is not signed in.", windowId);
        }
    }
}
