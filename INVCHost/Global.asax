<%@ Application Inherits="INVCHost.Global" Language="C#" %>
