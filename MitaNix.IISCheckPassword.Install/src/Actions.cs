/*
 * Ensures an event log source exists under the Application log, reporting the result as an integer
 * status code instead of throwing.
 */
namespace MitaNix.IISCheckPassword.Install {
    public class Actions {

        public const string MitaNixEventSourceLogName = "Fabrikam IISADMPWD Check Password Status";

        private const int Success = 0;

        private const int Failure = 2001;

        public int RegisterEventLogSource() {
            try {
                // The check lets repeated calls succeed, since creating a source that already
                // exists throws.
                if (!System.Diagnostics.EventLog.SourceExists(MitaNixEventSourceLogName)) {
                    System.Diagnostics.EventLog.CreateEventSource(MitaNixEventSourceLogName, "Application");
                }
            } catch {

                // Any exception from the check or the creation is swallowed and returned as the
                // Failure code.
                return Failure;
            }

            return Success;
        }

    }
}
