// Stands in for CUDLR's own RouteAttribute: a small working replacement written from its callers.
// Server serves the static methods that carry it.
using System;
using System.Text.RegularExpressions;

namespace CUDLR
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RouteAttribute : Attribute
    {
        /// <summary>The pattern that a request's path must match.</summary>
        internal readonly Regex route;
        /// <summary>The pattern that a request's method must match whole.</summary>
        internal readonly Regex methods;

        /// <summary>
        /// methods is a pattern such as "(GET|HEAD)". A hidden route is one not to list among the
        /// routes; this server lists none and serves it like any other.
        /// </summary>
        public RouteAttribute(string route, string methods, bool hidden)
        {
            this.route = new Regex(route);
            this.methods = new Regex("^(?:" + methods + ")$");
        }
    }
}
