// Test helper: what the host gives the web apps. A copy of the site's App_Data under a temporary
// application folder, Mono's event log kept in it, and HttpContext.Current for each request.
using System;
using System.DirectoryServices;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;

namespace MitaNix.Tests
{
    public static class TestSite
    {
        public const string Directory = "LDAP://127.0.0.1:3890/";
        public const string Users = "ou=Users,dc=example,dc=test";

        public static string Root { get; private set; }

        public static string SiteFolder { get; private set; }

        public static string Repository
        {
            get
            {
                string dir = Path.GetDirectoryName(typeof(TestSite).Assembly.Location);
                while (!File.Exists(Path.Combine(dir, "Security.slnx")))
                {
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                }
                return dir;
            }
        }

        /// <summary>
        /// Sets up the application folder for the site once for the test run.
        /// </summary>
        public static void Create(string site)
        {
            if (Root != null)
            {
                NewRequest("");
                return;
            }
            SiteFolder = Path.Combine(Repository, site);
            Root = Path.Combine(Path.GetTempPath(), "mitanix-tests", site) + "/";
            if (System.IO.Directory.Exists(Root))
            {
                System.IO.Directory.Delete(Root, true);
            }
            System.IO.Directory.CreateDirectory(Root + "App_Data");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Root + "eventlog");
            AppDomain.CurrentDomain.SetData(".appPath", Root);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            NewRequest("");
        }

        /// <summary>
        /// The host hands each application instance the request it serves.
        /// </summary>
        public static void HandTo(HttpApplication application)
        {
            typeof(HttpApplication).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(application, HttpContext.Current);
        }

        public static string SettingsFile
        {
            get { return Root + "App_Data/AppSettingsData.xml"; }
        }

        /// <summary>
        /// Puts the site's shipped settings back.
        /// </summary>
        public static void ResetSettings()
        {
            File.Copy(Path.Combine(SiteFolder, "App_Data/AppSettingsData.xml"), SettingsFile, true);
        }

        /// <summary>
        /// Changes one element of the settings file.
        /// </summary>
        public static void SetSetting(string name, string value)
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(SettingsFile);
            doc.DocumentElement[name].InnerText = value;
            doc.Save(SettingsFile);
        }

        public static HttpContext NewRequest(string query, string acceptLanguage = null, string verb = "GET")
        {
            HttpContext.Current = new HttpContext(new Request(Root, query, acceptLanguage, verb));
            return HttpContext.Current;
        }

        /// <summary>
        /// Gives the controller the request context MVC would, with custom errors on as in Web.config.
        /// </summary>
        public static T Controller<T>(T controller, string query = "", string verb = "GET") where T : Controller
        {
            var context = new CustomErrorsOn(NewRequest(query, null, verb));
            var routeData = new RouteData();
            routeData.Values["controller"] = typeof(T).Name.Replace("Controller", "");
            routeData.Values["action"] = "Index";
            controller.ControllerContext = new ControllerContext(context, routeData, controller);
            controller.Url = new UrlHelper(new RequestContext(context, routeData));
            return controller;
        }

        /// <summary>
        /// Whether the password binds for the account in the directory stand-in.
        /// </summary>
        public static bool Binds(string account, string password)
        {
            string dn = "cn=" + account + "," + Users;
            var entry = new DirectoryEntry(Directory + dn, dn, password);
            try
            {
                entry.RefreshCache();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Close(entry);
            }
        }

        /// <summary>
        /// An attribute of the account in the directory stand-in; null when there is no such account.
        /// </summary>
        public static string Read(string account, string attribute)
        {
            var entry = new DirectoryEntry(Directory + "cn=" + account + "," + Users, "cn=svc," + Users, "Svc-Pa55word");
            try
            {
                return Convert.ToString(entry.Properties[attribute].Value);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                Close(entry);
            }
        }

        // Mono's LDAP client can throw NullReferenceException from Disconnect when the server has
        // closed the connection first; it is closed all the same.
        private static void Close(DirectoryEntry entry)
        {
            try
            {
                entry.Dispose();
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Runs an action the way MVC's invoker does, filters included, and keeps its result
        /// instead of rendering it.
        /// </summary>
        public static ActionResult Invoke(Controller controller, string action)
        {
            var invoker = new ResultKeepingInvoker();
            invoker.InvokeAction(controller.ControllerContext, action);
            return invoker.Result;
        }

        private class ResultKeepingInvoker : ControllerActionInvoker
        {
            public ActionResult Result { get; private set; }

            protected override void InvokeActionResult(ControllerContext controllerContext, ActionResult actionResult)
            {
                Result = actionResult;
            }
        }

        /// <summary>
        /// A GET, or a POST of the form, to a site the README's start command serves, without
        /// following redirects: the status, the redirect's location and the body.
        /// </summary>
        public static Tuple<int, string, string> Get(string url, string form = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowAutoRedirect = false;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (var writer = new StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(form);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return Tuple.Create((int)response.StatusCode, response.Headers["Location"], reader.ReadToEnd());
            }
        }

        private class Request : SimpleWorkerRequest
        {
            private readonly string root;
            private readonly string acceptLanguage;
            private readonly string verb;

            public Request(string root, string query, string acceptLanguage, string verb)
                : base("/", root, "", query, new StringWriter())
            {
                this.root = root;
                this.acceptLanguage = acceptLanguage;
                this.verb = verb;
            }

            public override string GetHttpVerbName()
            {
                return verb;
            }

            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderAcceptLanguage ? acceptLanguage : base.GetKnownRequestHeader(index);
            }

            public override string MapPath(string virtualPath)
            {
                return Path.Combine(root, virtualPath.TrimStart('/'));
            }
        }

        private class CustomErrorsOn : HttpContextWrapper
        {
            public CustomErrorsOn(HttpContext context)
                : base(context)
            {
            }

            public override bool IsCustomErrorEnabled
            {
                get { return true; }
            }
        }
    }
}
