using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using INVCHost.Services;
using Newtonsoft.Json;

namespace INVCHost
{
    /// <summary>
    /// One endpoint per service (a ServiceBase&lt;T, R&gt;): POST /{path} with the JSON request runs the service
    /// whose class name is the path's last segment, with or without its "Service" ending (FetchBiller: FetchBillerService,
    /// SendOrderReminder: SendOrderReminder), and answers its JSON response. The service itself checks the request's
    /// hmac (ServiceBase refuses one that does not match the secret shared with the Cube).
    /// </summary>
    public class Dispatcher : IHttpHandler
    {
        private const string ServiceSuffix = "Service";
        /// <summary>
        /// Built once, on the first request, and shared by all requests; Lazy's default mode lets
        /// only one thread run FindServices.
        /// </summary>
        private static readonly Lazy<Dictionary<string, Type>> Services = new Lazy<Dictionary<string, Type>>(FindServices);

        /// <summary>
        /// Reusable because the handler keeps no per-request state.
        /// </summary>
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            // "/api/FetchBiller/" yields "FetchBiller". A bare "/" yields an empty name, which is
            // answered 404.
            string path = context.Request.Path.Trim('/');
            string name = path.Split('/').Last();
            if (context.Request.HttpMethod != "POST" || name.Length == 0)
            {
                Answer(context, 404, Error("POST /{Service} is expected"));
                return;
            }

            if (!Services.Value.TryGetValue(name, out Type serviceType))
            {
                Answer(context, 404, Error($"Unknown service {name}"));
                return;
            }

            // The first parameter's type decides what the JSON body is deserialized into.
            var execute = serviceType.GetMethod("ExecuteOperation");
            var requestType = execute.GetParameters()[0].ParameterType;
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
                body = reader.ReadToEnd();

            object request;
            try
            {
                // An empty body is read as "{}", so the service gets a default request rather than
                // null.
                request = JsonConvert.DeserializeObject(string.IsNullOrWhiteSpace(body) ? "{}" : body, requestType);
            }
            catch (JsonException e)
            {
                Answer(context, 400, Error("The request is not valid JSON: " + e.Message));
                return;
            }

            var service = Activator.CreateInstance(serviceType);
            // Exceptions thrown by the service come out wrapped in TargetInvocationException and
            // are not caught here.
            var response = execute.Invoke(service, new[] { request });
            Answer(context, 200, JsonConvert.SerializeObject(response));
        }

        /// <summary>The runnable services by class name and by that name without "Service" (case-insensitive).</summary>
        private static Dictionary<string, Type> FindServices()
        {
            var result = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (var type in typeof(Dispatcher).Assembly.GetTypes())
            {
                // The parameterless constructor is required because Activator.CreateInstance
                // builds the service.
                if (type.IsAbstract || type.IsGenericTypeDefinition || !type.IsPublic || type.GetConstructor(Type.EmptyTypes) == null || !IsService(type))
                    continue;
                // Later registrations overwrite earlier ones. For example, classes "Fetch" and
                // "FetchService" both claim the key "Fetch".
                result[type.Name] = type;
                // The length check stops a class named just "Service" from registering an empty
                // key.
                if (type.Name.EndsWith(ServiceSuffix) && type.Name.Length > ServiceSuffix.Length)
                    result[type.Name.Substring(0, type.Name.Length - ServiceSuffix.Length)] = type;
            }
            return result;
        }

        private static bool IsService(Type type)
        {
            // Walks the whole base chain, because ServiceBase may be an indirect ancestor.
            for (var t = type.BaseType; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ServiceBase<,>))
                    return true;
            return false;
        }

        private static string Error(string message) =>
            JsonConvert.SerializeObject(new { Success = false, Message = message });

        private static void Answer(HttpContext context, int status, string json)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.Write(json);
        }
    }
}
