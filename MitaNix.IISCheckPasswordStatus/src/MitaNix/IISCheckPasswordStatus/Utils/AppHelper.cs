/*
 * Runs the program at the configured success path and returns what it writes to standard output,
 * or builds a redirect to that same path. Both methods read AuthSuccessPath from one
 * AppSettingsData. InvokeApplication blocks until the child process exits, and any failure to
 * start it is logged, then rethrown as a MitaNixException carrying the original as its inner
 * exception.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;
using MitaNix.Shared.Core.Exceptions;
using MitaNix.Shared.Logging;
using MitaNix.IISCheckPasswordStatus.Models;

namespace MitaNix.IISCheckPasswordStatus.Utils
{
    internal static class AppHelper
    {
        /// <summary>
        /// Invokes the application at the configured authenticate success path and manages output processing.
        /// Returns the output from the invoked application, such as accepted or rejected, credential status and error
        /// </summary>
        /// <param name="appSettings"></param>
        /// <returns></returns>
        internal static string InvokeApplication(AppSettingsData appSettings)
        {
            using (Process process = new Process())
            {
                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(appSettings.AuthSuccessPath);
                    startInfo.CreateNoWindow = false;
                    // Redirecting standard output requires UseShellExecute to be false; otherwise
                    // Start throws.
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardOutput = true;

                    process.StartInfo = startInfo;

                    process.Start();
                    // Reading all output before WaitForExit matters: waiting first can deadlock
                    // once the child fills the output pipe and stalls.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    process.Close();

                    return output;
                }
                catch (InvalidOperationException ex)
                {
                    // Start raises InvalidOperationException when no file name is set, for example
                    // when AuthSuccessPath is null or empty.
                    string message = string.Format(Resources.Views.NoFileNameSpecified, appSettings.AuthSuccessPath);

                    LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, ex, message, -1);

                    throw new MitaNixException(message, ex);
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    // Win32Exception comes from the operating system failing to open or run the
                    // file, such as a missing path.
                    string message = string.Format(Resources.Views.ErrorOpeningFile, appSettings.AuthSuccessPath);

                    LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, ex, message, -1);

                    throw new MitaNixException(message, ex);
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and wrapped the same way, so callers only see
                    // MitaNixException.
                    string message = string.Format("Generic exception starting the process at {0}.", appSettings.AuthSuccessPath);

                    LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, ex, message, -1);

                    throw new MitaNixException(message, ex);
                }
            }
        }

        /// <summary>
        /// Gets the URI content
        /// </summary>
        /// <param name="appSettings"></param>
        internal static ActionResult GetUriContent(AppSettingsData appSettings)
        {
            // Null settings or an empty path go to the error page rather than redirecting to an
            // empty URL.
            if (appSettings != null && !string.IsNullOrEmpty(appSettings.AuthSuccessPath))
            {
                return new RedirectResult(appSettings.AuthSuccessPath);
            }
            else
            {
                // Go to the default error page
                return new RedirectResult("~/Shared/Error");
            }
        }
    }
}
