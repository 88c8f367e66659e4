<%@ Application Inherits="CubeServer.Global" Language="C#" %>
