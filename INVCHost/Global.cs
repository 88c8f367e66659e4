using System;
using System.Reflection;
using System.Web;

namespace INVCHost
{
    /// <summary>
    /// Starts the invoice host. The resource classes (Resources.ErrorMessages, Resources.Currency) load their
    /// strings from the assembly "App_GlobalResources"; here the .resx files are embedded in this assembly under
    /// the same names, so that name resolves to it.
    /// </summary>
    public class Global : HttpApplication
    {
        /// <summary>
        /// Must match the assembly name the resource classes ask for; AssemblyName compares only
        /// the simple name, so version or culture in the request doesn't matter.
        /// </summary>
        private const string GlobalResourcesAssembly = "App_GlobalResources";

        protected void Application_Start(object sender, EventArgs e)
        {
            // Registered once at start so every later failed load of that assembly falls back to
            // this one.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveGlobalResources;
        }

        private static Assembly ResolveGlobalResources(object sender, ResolveEventArgs args)
        {
            // Only called after normal probing fails; any other name returns null and the load
            // fails as usual.
            return new AssemblyName(args.Name).Name == GlobalResourcesAssembly ? typeof(Global).Assembly : null;
        }
    }
}
