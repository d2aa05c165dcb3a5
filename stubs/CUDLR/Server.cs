// Stands in for CUDLR's own Server: a small working replacement written from its callers. It
// listens on 127.0.0.1 and serves each request on the main thread, in Update, with the first
// [Route] static method whose patterns match the request's path and method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CUDLR
{
    public class Server : MonoBehaviour
    {
        public int Port = 55055;

        HttpListener listener;
        List<KeyValuePair<RouteAttribute, Action<RequestContext>>> routes;
        // Filled by the listener's thread, emptied by the main thread.
        readonly Queue<HttpListenerContext> requests = new Queue<HttpListenerContext>();

        void Start()
        {
            routes = FindRoutes();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            listener.BeginGetContext(OnRequest, listener);
        }

        /// <summary>
        /// The static methods that carry a [Route], in the loaded assemblies that can hold one: the
        /// route's own and those that refer to it.
        /// </summary>
        static List<KeyValuePair<RouteAttribute, Action<RequestContext>>> FindRoutes()
        {
            var found = new List<KeyValuePair<RouteAttribute, Action<RequestContext>>>();
            Assembly routeAssembly = typeof(RouteAttribute).Assembly;
            string routeAssemblyName = routeAssembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != routeAssembly && !assembly.GetReferencedAssemblies().Any(a => a.Name == routeAssemblyName))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (MethodInfo method in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                {
                    foreach (RouteAttribute route in method.GetCustomAttributes<RouteAttribute>())
                    {
                        var callback = (Action<RequestContext>)Delegate.CreateDelegate(typeof(Action<RequestContext>), method);
                        found.Add(new KeyValuePair<RouteAttribute, Action<RequestContext>>(route, callback));
                    }
                }
            }
            return found;
        }

        /// <summary>Runs on the listener's thread: queues the request and waits for the next.</summary>
        void OnRequest(IAsyncResult result)
        {
            var from = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = from.EndGetContext(result);
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return; // stopped
            }
            lock (requests)
            {
                requests.Enqueue(context);
            }
            from.BeginGetContext(OnRequest, from);
        }

        void Update()
        {
            while (true)
            {
                HttpListenerContext context;
                lock (requests)
                {
                    if (requests.Count == 0)
                    {
                        return;
                    }
                    context = requests.Dequeue();
                }
                Serve(new RequestContext(context));
            }
        }

        /// <summary>
        /// Hands the request to the matching routes in turn until one leaves context.pass unset;
        /// 404 when none is left. The response is closed in any case.
        /// </summary>
        void Serve(RequestContext context)
        {
            try
            {
                for (; context.currentRoute < routes.Count; context.currentRoute++)
                {
                    RouteAttribute route = routes[context.currentRoute].Key;
                    Match match = route.route.Match(context.path);
                    if (!match.Success || !route.methods.IsMatch(context.Request.HttpMethod))
                    {
                        continue;
                    }
                    context.match = match;
                    context.pass = false;
                    routes[context.currentRoute].Value(context);
                    if (!context.pass)
                    {
                        return;
                    }
                }
                context.Response.StatusCode = 404;
                context.Response.StatusDescription = "Not Found";
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                context.Response.StatusCode = 500;
                context.Response.StatusDescription = "Internal Server Error";
            }
            finally
            {
                context.Response.Close();
            }
        }

        void OnDestroy()
        {
            if (listener != null)
            {
                listener.Close();
            }
        }
    }
}
