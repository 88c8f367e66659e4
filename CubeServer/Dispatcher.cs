using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using CTMS.Constants;
using Newtonsoft.Json;

namespace CubeServer
{
    /// <summary>
    /// Takes POST /{Service}/{Action} with a JSON request, runs the operation of that name through its
    /// ExecuteOperation and answers its JSON response. The service and action are those of CTMS.Constants
    /// (Services with its *ServiceActions enums); the Cube's own actions (terminals, pay page, INVCHost) come
    /// under the service "Cube".
    /// </summary>
    public class Dispatcher : IHttpHandler
    {
        private static readonly Lazy<Dictionary<string, Type>> Operations = new Lazy<Dictionary<string, Type>>(FindOperations);

        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            var parts = context.Request.Path.Trim('/').Split('/');
            if (context.Request.HttpMethod != "POST" || parts.Length != 2)
            {
                Answer(context, 404, Error("POST /{Service}/{Action} is expected"));
                return;
            }

            string service = parts[0], action = parts[1];
            if (!IsKnownAction(service, action))
            {
                Answer(context, 404, Error($"Unknown service action {service}/{action}"));
                return;
            }

            var operationType = FindOperation(service, action);
            if (operationType == null)
            {
                Answer(context, 501, Error($"The operation of {service}/{action} is not available"));
                return;
            }

            var execute = operationType.GetMethod("ExecuteOperation");
            var requestType = execute.GetParameters()[0].ParameterType;
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
                body = reader.ReadToEnd();

            object request;
            try
            {
                request = JsonConvert.DeserializeObject(string.IsNullOrWhiteSpace(body) ? "{}" : body, requestType);
            }
            catch (JsonException e)
            {
                Answer(context, 400, Error("The request is not valid JSON: " + e.Message));
                return;
            }

            var operation = Activator.CreateInstance(operationType);
            object response;
            try
            {
                response = execute.Invoke(operation, new[] { request });
            }
            catch (TargetInvocationException e) // an operation that lets its failure out (MoMo services)
            {
                Answer(context, 500, Error(e.InnerException?.Message ?? e.Message));
                return;
            }
            Answer(context, 200, JsonConvert.SerializeObject(response, new WholeDecimalConverter()));
        }

        /// <summary>Checks the action against the service's actions enum when CTMS.Constants has one.</summary>
        private static bool IsKnownAction(string service, string action)
        {
            if (service == "Cube")
                return true;
            if (!Enum.TryParse(service, out Services _))
                return false;
            var actions = typeof(Services).Assembly.GetType($"CTMS.Constants.{service}ServiceActions")
                ?? typeof(Services).Assembly.GetType($"CTMS.Constants.{service}Actions");
            return actions == null || Enum.GetNames(actions).Contains(action);
        }

        /// <summary>
        /// The operation named {Action}{Service} (Bank/Search: SearchBank), else {Action} (User/UserLogin) or its singular
        /// (Dashboard/FetchActiveTerminals: FetchActiveTerminal), else {Action} followed by a shortening of the service's
        /// name (ConfParamater/Fetch: FetchConfParam).
        /// </summary>
        private static Type FindOperation(string service, string action)
        {
            var operations = Operations.Value;
            if (operations.TryGetValue(action + service, out var type) || operations.TryGetValue(action, out type)
                || (action.EndsWith("s") && operations.TryGetValue(action.Substring(0, action.Length - 1), out type)))
                return type;
            return operations.Where(o => o.Key.StartsWith(action) && o.Key.Length - action.Length >= 4
                                         && service.StartsWith(o.Key.Substring(action.Length)))
                             .Select(o => o.Value).FirstOrDefault();
        }

        /// <summary>The runnable operations: non-generic classes with a public ExecuteOperation(request).</summary>
        private static Dictionary<string, Type> FindOperations()
        {
            var result = new Dictionary<string, Type>();
            foreach (var type in typeof(Framework.Core.MWServer).Assembly.GetTypes())
            {
                if (type.IsAbstract || type.IsGenericTypeDefinition || !type.IsPublic || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var execute = type.GetMethod("ExecuteOperation", BindingFlags.Public | BindingFlags.Instance);
                if (execute == null || execute.GetParameters().Length != 1 || result.ContainsKey(type.Name))
                    continue;
                result.Add(type.Name, type);
            }
            return result;
        }

        private static string Error(string message) =>
            JsonConvert.SerializeObject(new { Success = Framework.Definitions.SuccessEnum.Failure, Errors = new[] { message } });

        private static void Answer(HttpContext context, int status, string json)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.Write(json);
        }
    }
}
