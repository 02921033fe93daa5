<%@ Application Inherits="MitaNix.IISCheckPasswordStatus.MvcApplication" Language="C#" %>
