using System;

namespace MitaNix.Examples.Installer
{
    /// <summary>
    /// Does the installer's part: registers the event log source of the product named by the
    /// first argument ("check" or "change") and exits with the action's code (0 or 2001).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string product = args.Length > 0 ? args[0] : "check";
            int code;
            if (product == "change")
            {
                code = new MitaNix.IISChangePassword.Install.Actions().RegisterEventLogSource();
                Console.WriteLine("RegisterEventLogSource({0}) returned {1}", MitaNix.IISChangePassword.Install.Actions.MitaNixEventSourceLogName, code);
            }
            else
            {
                code = new MitaNix.IISCheckPassword.Install.Actions().RegisterEventLogSource();
                Console.WriteLine("RegisterEventLogSource({0}) returned {1}", MitaNix.IISCheckPassword.Install.Actions.MitaNixEventSourceLogName, code);
            }

            return code;
        }
    }
}
