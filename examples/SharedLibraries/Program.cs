/*
 * Puts the shared libraries through their paces on four command-line arguments. The first argument
 * is encrypted with TripleDES, and the result, its decryption and its hash are printed. A message
 * and a caught exception are then logged to the file named by the second argument, and two trace
 * messages are written. Last, a licence is validated from the organisation and serial-number
 * arguments and its status is printed. With fewer than four arguments only the usage line is
 * printed, and the exit code is 1.
 */
using System;
using System.Diagnostics;
using MitaNix.Shared.Core;
using MitaNix.Shared.Licensing;
using MitaNix.Shared.Logging;

namespace MitaNix.Examples.SharedLibraries
{
    /// <summary>
    /// Uses the shared libraries on its arguments: TEXT LOGFILE ORGANISATION SERIALNUMBER
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// An empty subclass, passed to ValidateLicense as the licence instance.
        /// </summary>
        private class ExampleLicense : MitaNixLicense
        {
        }

        /// <summary>
        /// Holds the registration built in the constructor. GetLicenseRegistrationData hands back
        /// the container itself, and SaveLicenseRegistrationData does nothing, so no registration
        /// is read from or written to storage.
        /// </summary>
        private class ExampleLicenseContainer : ILicenseDataContainer
        {
            public ExampleLicenseContainer(string organizationName, string serialNumber)
            {
                RegistrationInfo = new MitaNixLicenseRegistration(organizationName, serialNumber);
            }

            public MitaNixLicenseRegistration RegistrationInfo { get; private set; }

            public ILicenseDataContainer GetLicenseRegistrationData()
            {
                return this;
            }

            public void SaveLicenseRegistrationData()
            {
            }
        }

        public static int Main(string[] args)
        {
            // Arguments are taken by position 0 to 3, so four are needed; any beyond those are
            // ignored.
            if (args.Length < 4)
            {
                Console.WriteLine("usage: SharedLibraries.exe TEXT LOGFILE ORGANISATION SERIALNUMBER");
                return 1;
            }

            // Encrypt and Decrypt use this one helper and its single key and vector, so the
            // decrypted line shows whether the round trip gives the first argument back.
            EncryptionHelper helper = new EncryptionHelper(EncryptionHelper.SymmProvEnum.TripleDES, "example key", "vector");
            string encrypted = helper.Encrypt(args[0]);
            Console.WriteLine("encrypted: {0}", encrypted);
            Console.WriteLine("decrypted: {0}", helper.Decrypt(encrypted));
            Console.WriteLine("MD5 hash (base 64): {0}", helper.HashBase64(args[0]));

            // The printout below reads the log file path, event log and event source back from
            // this configuration, rather than assuming them.
            LoggingConfigData logging = LoggingService.GetLoggingConfiguration("MitaNix Example", args[1]);
            LoggingService.LogMessage(logging, string.Format("Encrypted '{0}'.", args[0]), 1);
            try
            {
                // The exception is really thrown and caught, so LogException receives it with a
                // stack trace.
                throw new InvalidOperationException("An example exception.");
            }
            catch (Exception ex)
            {
                LoggingService.LogException(logging, ex, "Logging an example exception.", 2);
            }
            Console.WriteLine("logged a message and an exception to {0} and to the {1} event log as {2}", logging.LogFilePath, logging.EventLog, logging.EventLogSource);

            TracingService tracing = TracingService.GetTracingService();
            tracing.WriteTraceMessage("An info trace message.", TraceLevel.Info, 1);
            // This message is at Verbose; its text expects the trace switch to filter it out.
            tracing.WriteTraceMessage("A verbose trace message, above the switch's level.", TraceLevel.Verbose, 1);

            // The organisation and serial number reach the licence manager only through the
            // container's RegistrationInfo; the last three arguments are passed exactly as given.
            MitaNixLicenseStatus status = MitaNixLicenseManager.ValidateLicense(new ExampleLicense(),
                new ExampleLicenseContainer(args[2], args[3]), "support@vendor.example", "support",
                "SetElementDisplay", true, false, null);
            Console.WriteLine("licence valid: {0}", status.IsValidLicense);
            Console.WriteLine("status: {0}", status.StatusMessage);
            Console.WriteLine("errors: {0}", status.ErrorMessage);
            // Returns 0 even when the licence is invalid, so the exit code only says that enough
            // arguments were given.
            return 0;
        }
    }
}
