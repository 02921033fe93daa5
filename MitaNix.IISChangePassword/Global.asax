<%@ Application Inherits="MitaNix.IISChangePassword.MvcApplication" Language="C#" %>
