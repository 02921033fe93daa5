using System.Web;

namespace MitaNix.IISCheckPasswordStatus
{
    // IMPORTANT:
    // To use this file as a web handler, which lets us keep resource strings in a .resx file, but use those 
    // strings to send back json or xml with local-language embedded strings we need the following array in the 
    // web.config file, under the : <system.web>\<httpHandlers> section:
    //
    //    <httpHandlers>
    //      <add verb="*" path="resourceHandler.ashx" type="MitaNix.IISCheckPasswordStatus.resourceHandler" />
    //    </httpHandlers>
    //
    public class resourceHandler : System.Web.IHttpHandler {
        public void ProcessRequest(System.Web.HttpContext context)
        {
            string qry = context.Request.QueryString["id"];

            if ( qry == string.Empty)
                return;

            string ret = string.Empty;
            
            context.Response.ContentType = @"text/plain";
            
            switch (qry)
            {
                case "JSEnterAValue":
                    {
                        ret = Resources.Views.JSEnterAValue;
                    }
                    break;
            }

            context.Response.Write(ret);
            return;
        }
        
        public bool IsReusable {
            get {
                return false;
            }
        }
    }
}
