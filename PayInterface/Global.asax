<%@ Application Inherits="PayInterface.MvcApplication" Language="C#" %>
