/*
 * Registers the constant event source under the Application log when it is missing, returning 0 on
 * success and 2001 on any failure.
 */
using System.Diagnostics;

namespace MitaNix.IISChangePassword.Install
{
    public class Actions
    {
        public const string MitaNixEventSourceLogName = "Northwind Directory IISADMPWD Change Password";

        public int RegisterEventLogSource()
        {
            try
            {
                if (!EventLog.SourceExists(MitaNixEventSourceLogName))
                {
                    EventLog.CreateEventSource(MitaNixEventSourceLogName,"Application");
                }
            }
            catch
            {
                // Every exception from the check or the creation is swallowed, so callers see only
                // this code.
                return 2001;
            }

            return 0;
        }

    }
}
