using System;

namespace CommunicationHelper
{
    /// <summary>The CubeServer answered a call with a failure the response could not carry.</summary>
    public class CubeServerException : Exception
    {
        public CubeServerException(string service, string action, int statusCode, string answer)
            : base($"CubeServer {service}/{action} answered {statusCode}: {answer}")
        {
            Service = service;
            Action = action;
            StatusCode = statusCode;
        }

        public string Service { get; }

        public string Action { get; }

        public int StatusCode { get; }
    }
}
