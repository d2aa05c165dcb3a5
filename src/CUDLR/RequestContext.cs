/*
 * Wraps one HttpListenerContext with the route-matching state for its request: the decoded path,
 * with the bare root mapped to /index.html, plus a match, a pass flag and a route index, all
 * starting cleared.
 */
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CUDLR
{
    public class RequestContext
    {
        public RequestContext(HttpListenerContext ctx)
        {
            context = ctx;
            match = null;
            pass = false;

            // Percent-escapes are decoded, and only the exact path "/" is rewritten.
            path = WWW.UnEscapeURL(context.Request.Url.AbsolutePath);
            if (path == "/")
                path = "/index.html";

            currentRoute = 0;
        }

        public HttpListenerRequest Request { get { return context.Request; } }
        public HttpListenerResponse Response { get { return context.Response; } }

        public HttpListenerContext context;
        public Match match;
        public bool pass;
        public string path;
        public int currentRoute;
    }
}
