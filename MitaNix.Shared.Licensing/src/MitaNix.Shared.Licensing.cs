using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using DeployLX.Licensing.v5;

namespace MitaNix.Shared.Licensing
{
    /// <summary>
    /// Defines methods that assist with storing, retrieving, and validating license status for MitaNix products.
    /// </summary>
    [LicenseProvider(typeof (SecureLicenseManager))]
    public static class MitaNixLicenseManager
    {
        // Create constants for validating license parameters.
        private const string ORG_NAME_PARAM_NAME = "organizationName";
        
        /// <summary>
        /// Gets the license validation request info from the specified license data container.
        /// </summary>
        /// <param name="licenseDataContainer">The license data container.</param>
        /// <param name="isDeveloperMode">
        /// if set to <c>true</c> the license manager will pass that it is in developer mode.
        /// </param>
        /// <param name="testDate">An optional test date to use in place of the current system time.</param>
        /// <returns>The license validation request info.</returns>
        private static LicenseValidationRequestInfo GetLicenseValidationRequestInfo(ILicenseDataContainer licenseDataContainer,
                                                                                    bool isDeveloperMode,
                                                                                    DateTime? testDate)
        {
            // Setup license validation request info.
            LicenseValidationRequestInfo requestInfo = new LicenseValidationRequestInfo();

            // Setup the developer mode flag.
            requestInfo.DeveloperMode = isDeveloperMode;

            // Check if the test time was specified.
            if (testDate != null && testDate.Value > DateTime.Now)
            {
                // Setup the test time.
                requestInfo.TestDate = testDate.Value;
            }

            // Setup the serial number and organization name to validate.
            if (licenseDataContainer != null && licenseDataContainer.RegistrationInfo != null)
            {
                // Setup the request info.
                requestInfo.SerialNumbers = new[] { licenseDataContainer.RegistrationInfo.SerialNumber };
                // The organization name goes into the registration info under the
                // "organizationName" key; the licence's validation reads it by that name.
                requestInfo.RegistrationInfo[ORG_NAME_PARAM_NAME] = licenseDataContainer.RegistrationInfo.OrganizationName;
            }
   
            // Return the request information.
            return requestInfo;
        }

        /// <summary>
        /// Validates the license.
        /// </summary>
        /// <param name="mitaNixLicense">The mitanix license.</param>
        /// <param name="mitaNixLicenseContainer">The license data container.</param>
        /// <param name="supportContactEmailAddress">The support contact email address.</param>
        /// <param name="supportContactName">Name of the support contact.</param>
        /// <param name="toggleVisibilityScriptFunctionName">Name of the toggle visibility script function.</param>
        /// <param name="resetCache">if set to <c>true</c>resets the license manager's memory cache.</param>
        /// <param name="isDeveloperMode">
        /// if set to <c>true</c> the license manager will pass that it is in developer mode.
        /// </param>
        /// <param name="testDate">An optional test date to use in place of the current system time.</param>
        /// <returns>The license status for the specified license.</returns>
        public static MitaNixLicenseStatus ValidateLicense(MitaNixLicense mitaNixLicense,
                                                         ILicenseDataContainer mitaNixLicenseContainer,
                                                         string supportContactEmailAddress,
                                                         string supportContactName,
                                                         string toggleVisibilityScriptFunctionName,
                                                         bool resetCache,
                                                         bool isDeveloperMode,
                                                         DateTime? testDate)
        {
            // Setup the base markup for a license support contact message.
            string licenseSupportContactMessageBaseMarkup =
                string.Format("<a href=\"mailto:{0}\">contact {1}</a>", supportContactEmailAddress, supportContactName);

            // Setup the license validation request info for our license validation requests.
            LicenseValidationRequestInfo xheoValidationRequest =
                GetLicenseValidationRequestInfo(mitaNixLicenseContainer, isDeveloperMode, testDate);

            // Setup our serial number registration info.
            MitaNixLicenseRegistration registrationInfo = new MitaNixLicenseRegistration(mitaNixLicenseContainer.RegistrationInfo.OrganizationName,
                                                                                     mitaNixLicenseContainer.RegistrationInfo.SerialNumber);

            // Create our license status for our validation result.
            MitaNixLicenseStatus licenseStatus = new MitaNixLicenseStatus(registrationInfo);

            // Try to validate the license and set the valid license flag accordingly.
            try
            {
                // Check if we should reset the cached information of the Xheo license manager.
                if (resetCache)
                {
                    // The cache is cleared before GetLicense, so this validation reads licence
                    // state again rather than reusing cached results.
                    SecureLicenseManager.ResetCache();
                }

                // Get the pertinent license information for the specified license manager.
                using (SecureLicense license = mitaNixLicense.GetLicense(xheoValidationRequest))
                {
                    // Check if a license was retrieved.
                    if (license != null)
                    {
                        // Setup the license status flags.
                        licenseStatus.IsEvaluationVersion = license.IsTrial;
                        // A serial number counts as registered only when it is non-null and
                        // non-empty.
                        licenseStatus.IsSerialNumberRegistered = license.SerialNumber != null && license.SerialNumber.Length > 0;
                        // Validity is taken from the unlocked state, not from the format of the
                        // serial number.
                        licenseStatus.IsSerialNumberValid = license.IsUnlocked;

                        // Associate the license with the current mitaNix license.
                        mitaNixLicense.AssociateXheoLicense(license);

                        // Attach the mitaNix license.
                        licenseStatus.AttachMitaNixLicense(mitaNixLicense);

                        // Check if this is an evaluation license.
                        if (license.IsTrial)
                        {
                            // Setup a default evaluation expiration date.
                            DateTime licenseExpirationDate = DateTime.Now;
                            // Both branches below assign this, so the message is always definitely
                            // assigned when it is formatted.
                            string evaluationExpirationMessage;

                            // Retrieve the time monitor for the license and set the expiration appropriately.
                            TimeMonitor timeMonitor = license.GetTimeMonitor();
                            // Without a time monitor the expiration stays at "now". IsValidLicense
                            // is still set to true, and the message asks the user to contact
                            // support.
                            if (timeMonitor != null)
                            {
                                // Override the default evaluation date.
                                licenseExpirationDate = DateTime.Now.Add(timeMonitor.TimeRemaining);

                                // Setup the license expiration message.
                                evaluationExpirationMessage =
                                    string.Format("Your evaluation expires on {0}. ",
                                                  licenseExpirationDate.ToString("f"));
                            }
                            else
                            {
                                // Notify the user that the time monitor could not be retrieved and evaluation expiration date
                                // must be calculated first.
                                evaluationExpirationMessage =
                                    string.Format(
                                        "The licensing system could not find a valid license time monitor to use to calculate the evaluation expiration date. Please {0} for assistance resolving this issue.",
                                        licenseSupportContactMessageBaseMarkup);
                            }

                            // The license status is valid.
                            licenseStatus.StatusMessage =
                                string.Format("You currently are running an evaluation version of the software. {0}",
                                              evaluationExpirationMessage);

                            // Setup the expiration date.
                            licenseStatus.EvaluationExpirationDate = licenseExpirationDate;
                            // A trial that has not expired counts as a valid licence, so callers
                            // must check IsEvaluationVersion to tell it apart from a registered
                            // one.
                            licenseStatus.IsValidLicense = true;
                        }
                        else if (license.IsUnlocked)
                        {
                            // This stays empty for non-subscription licences, so the format below
                            // inserts nothing between the two sentences.
                            string licenseExpirationWarning = string.Empty;
                            // Check if the license is a subscription with a time limit.
                            TimeMonitor timeMonitor = license.GetTimeMonitor();
                            // Only subscription time limits produce an expiry notice. Other
                            // unlocked licences are reported with no end date.
                            if (timeMonitor != null &&
                                timeMonitor.TimeLimit != null &&
                                timeMonitor.TimeLimit.IsSubscription)
                            {
                                // The end date is the current local time plus the remaining time;
                                // for example, 10 days remaining at noon gives noon ten days
                                // later, shown in the "f" full date/short time format.
                                licenseExpirationWarning =
                                    string.Format("This subscription license expires on {0}. ",
                                                  DateTime.Now.Add(timeMonitor.TimeRemaining).ToString("f"));
                            }

                            // The license is unlocked and valid.
                            licenseStatus.StatusMessage =
                                string.Format("The serial number is valid and the software is properly licensed. {0}Thank you for choosing Northwind Portal.",
                                              licenseExpirationWarning);

                            // Setup the expiration date.
                            licenseStatus.EvaluationExpirationDate = DateTime.MaxValue;
                            // Unlocked licences get MaxValue as the expiration, even a
                            // subscription that has a stated end date.
                            licenseStatus.IsValidLicense = true;
                        }
                        else
                        {
                            // Notify the user that the license was valid but that an unknown problem occurred determining the
                            // validity of the license.
                            licenseStatus.StatusMessage =
                                string.Format("The system located a valid license but the license status could not be determined. Please {0} for assistance troubleshooting the license.<br />",
                                              licenseSupportContactMessageBaseMarkup);

                            // Setup the expiration won't have a value to show in the status.
                            licenseStatus.EvaluationExpirationDate = DateTime.MinValue;
                            // Reached when the licence is neither a trial nor unlocked. The status
                            // flags copied from the licence above are kept, but the licence is
                            // still reported as invalid.
                            licenseStatus.IsValidLicense = false;
                        }
                    }
                    else
                    {
                        // Notify the user that no license could be located.
                        licenseStatus.StatusMessage =
                            string.Format("The system could not located a valid license. Please {0} for assistance troubleshooting the license.<br />",
                                          licenseSupportContactMessageBaseMarkup);

                        // Setup the status to say that the license was invalid.
                        licenseStatus.IsEvaluationVersion = false;
                        // When no licence is returned, every status flag is reset explicitly, so
                        // the result does not rely on the constructor defaults.
                        licenseStatus.EvaluationExpirationDate = DateTime.MinValue;
                        licenseStatus.IsSerialNumberRegistered = false;
                        licenseStatus.IsSerialNumberValid = false;
                        licenseStatus.IsValidLicense = false;
                    }
                }
            }
            catch (NoLicenseException noLicenseException)
            {
                // Setup a user friendly error message.
                licenseStatus.StatusMessage = string.Format("No valid license could be located for the software. Please {0} for assistance obtaining a valid software license.<br />",
                                                            licenseSupportContactMessageBaseMarkup);

                // No valid license was found.
                licenseStatus.IsValidLicense = false;

                // Setup some flags to indicate why the license failed.
                bool isEvaluationLicenseExpired = false;
                // These two flags start true and are only ever cleared, so a true value means no
                // sub-record reported the matching error code. The expired flag works the other
                // way: it starts false and is only ever set.
                bool isSerialNumberValid = true;
                // If the exception has no sub-records with E_MissingSerialNumber, this stays true
                // and the status property keeps its constructor default of false.
                bool isSerialNumberRegistered = true;

                // Add in a details-visibility link and setup the exception information.
                StringBuilder exceptionInformationHtml = new StringBuilder();
                // The link calls a client-side function named by the caller with the literal id
                // 'ErrorInfo'. That id must match the div opened next, and the caller's page must
                // define the function.
                exceptionInformationHtml.Append(
                    string.Format(@"<br /><a href=""#""
                    onclick=""{0}('ErrorInfo');"">View detailed license validation messages</a>",
                                  toggleVisibilityScriptFunctionName));
                // The div starts hidden and holds the validation records. The header and list
                // appended after the closing div below therefore stay visible.
                exceptionInformationHtml.Append("<div id=\"ErrorInfo\" style=\"display:none;\">");

                // Get the sub information validation records.
                foreach (ValidationRecord validationRecord in noLicenseException.ValidationRecords)
                {
                    // Determine which error occurred.
                    if (validationRecord.SubRecords != null)
                    {
                        // Loop through the sub-records and find the error.
                        foreach (ValidationRecord subRecord in validationRecord.SubRecords)
                        {
                            // Make sure this isn't set previously.
                            if (!isEvaluationLicenseExpired &&
                                subRecord.ErrorCode.Equals("E_TrialExpired", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // The evaluation has expired.
                                isEvaluationLicenseExpired = true;
                            }
                            // Each flag is tested before the string comparison, so once a
                            // condition is found, later sub-records skip that comparison. A
                            // duplicate error code therefore has no further effect.
                            if (isSerialNumberRegistered &&
                                subRecord.ErrorCode.Equals("E_MissingSerialNumber", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // No valid serial number was registered yet.
                                isSerialNumberRegistered = false;
                            }
                            if (isSerialNumberValid &&
                                subRecord.ErrorCode.Equals("E_InvalidSerialNumber", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // The serial number is bogus.
                                isSerialNumberValid = false;
                            }
                        }
                    }

                    // Only top-level records are written into the details div, one line each;
                    // sub-record codes and messages affect the flags but never appear in the
                    // markup.
                    exceptionInformationHtml.Append(
                        string.Format("Validation Information--Error code: {0}; Message: {1}<br />",
                                      validationRecord.ErrorCode, validationRecord.Message));
                }
                // The div is closed before the list is added, so the numbered messages sit outside
                // the toggled details.
                exceptionInformationHtml.Append("</div>");

                // Keep track of if the header has been inserted in case other error conditions later occur.
                bool isMessageHeaderAdded = false;

                // Check if the evaluation license is expired.
                if (isEvaluationLicenseExpired)
                {
                    // Make sure the status messages are set appropriately.
                    licenseStatus.IsEvaluationVersion = true;
                    // MinValue marks the expired-trial case; callers can tell it apart from an
                    // unlocked licence, which gets MaxValue.
                    licenseStatus.EvaluationExpirationDate = DateTime.MinValue;

                    // Add in the message header if this is the first message of this type.
                    exceptionInformationHtml.Append(AppendMessageHeader(ref isMessageHeaderAdded));

                    // Add a message for the error.
                    exceptionInformationHtml.Append(
                        string.Format("<li>This is an evaluation version that has expired. Please enter a valid serial number to register the software or {0} to obtain an extension for your evaluation.</li>",
                                      licenseSupportContactMessageBaseMarkup));
                }

                // Check if we need to add a message about the serial number being invalid or not being registered.
                if (!isSerialNumberRegistered)
                {
                    // Make sure the status messages are set appropriately.
                    licenseStatus.IsSerialNumberRegistered = false;

                    // Add in the message header if this is the first message of this type.
                    exceptionInformationHtml.Append(AppendMessageHeader(ref isMessageHeaderAdded));

                    // Add a message for the error.
                    exceptionInformationHtml.Append("<li>This software has no serial number registered. Please enter a valid serial number to register the software.</li>");
                }
                // This check runs independently of the previous one, so an unregistered serial
                // number and an invalid one can both be listed.
                if (!isSerialNumberValid)
                {
                    // Make sure the status messages are set appropriately.
                    licenseStatus.IsSerialNumberValid = false;

                    // Add in the message header if this is the first message of this type.
                    exceptionInformationHtml.Append(AppendMessageHeader(ref isMessageHeaderAdded));

                    // Add a message for the error.
                    exceptionInformationHtml.Append("<li>This software has an invalid serial number. Please enter a valid serial number to register the software.</li>");
                }

                // Check if we need to close the ordered list tag.
                if (isMessageHeaderAdded)
                {
                    // The header opens an ordered list, so this closing tag is emitted only when
                    // at least one list item was written. With no matching codes, the error markup
                    // has neither a header nor a list.
                    exceptionInformationHtml.Append("</ol>");
                }

                // Provide the markup to the user.
                licenseStatus.ErrorMessage = exceptionInformationHtml.ToString();
            }
            catch (SecureLicenseException secureLicenseException)
            {
                // Setup a user friendly error message.
                licenseStatus.StatusMessage = string.Format("A license validation error occurred while attempting to determine if the software is properly registered. Please {0} for assistance obtaining a valid license.<br />",
                                                            licenseSupportContactMessageBaseMarkup);

                // Setup the error information.
                licenseStatus.ErrorMessage = secureLicenseException.ToString();
            }
            catch (Exception exception)
            {
                // Setup a user friendly error message.
                licenseStatus.StatusMessage = string.Format("An exception occurred while trying to validate the license. Please ensure that your organization is properly licensed for this software and you may enter a valid serial number to register the software. You may also {0} for assistance obtaining proper licensing for this software.<br />",
                                                            licenseSupportContactMessageBaseMarkup);

                // Setup the error information.
                licenseStatus.ErrorMessage = exception.ToString();
            }

            // Return the license status.
            return licenseStatus;
        }

        /// <summary>
        /// Adds a message to the top of the html body of the specified page.
        /// </summary>
        /// <param name="page">The page where the message should be added.</param>
        /// <param name="message">The message to add to the top of the html body of the specified page.</param>
        /// <param name="cssClassName">Name of the CSS class to use to style the message.</param>
        /// <returns>The wrapped and escaped message markup.</returns>
        public static string AddMessageToPageTop(Page page, string message, string cssClassName)
        {
            // Setup the append to body function name.
            string appendHtmlToBodyFunctionName = "AddHtmlAfterBodyControl";

            // Make sure the functions are hooked.
            AddScriptForHtmlBodyMessageControl(page, appendHtmlToBodyFunctionName);

            // Encode the message.
            message = string.Format(@"<span{0}>{1}</span>",
                                    (cssClassName != null && cssClassName.Length > 0)
                                        ? string.Format(@" class=""{0}""", cssClassName)
                                        : string.Empty, message);
            // The message is placed inside a single-quoted JavaScript string literal in the
            // startup script, so single quotes are backslash-escaped here. Only single quotes are
            // escaped: backslashes, line breaks and the closing script tag pass through unchanged.
            // The escaped text is also what gets returned to the caller.
            message = message.Replace("'", @"\'");

            // Register the startup script that adds the message to the page.
            page.ClientScript.RegisterStartupScript(page.GetType(),
                                                    "AppendHtmlMessage",
                                                    string.Format("{0}('{1}');\r\n", appendHtmlToBodyFunctionName, message),
                                                    true);

            // Return the message.
            return message;
        }

        /// <summary>
        /// Adds a function that is used to locate the first element of the document body and add a message to it as the next element.
        /// </summary>
        /// <param name="page">The page to add the script to.</param>
        /// <param name="functionName">Name of the function.</param>
        private static void AddScriptForHtmlBodyMessageControl(Page page, string functionName)
        {
            // Make sure we have a valid page and non-empty function name.
            if (page != null && functionName != null && functionName.Length > 0)
            {
                // Setup script to get add a message node after the body of the document.
                page.ClientScript.RegisterClientScriptBlock(
                    page.GetType(),
                    functionName,
                    string.Format("function {0}", functionName) +
                    @"(htmlMarkup)
                {
                    // Get a hook to the document body.
                    var root = document.body;
                    if (root == null ||
                        root.childNodes == null)
                        return;

                    // Create a span element to add to the body.
                    var messageNode = document.createElement('span');
                    messageNode.innerHTML = htmlMarkup;

                    // Try to add the message before the first child node in the body.
                    // If there are no child nodes available, append the message to the body.
                    if (root.childNodes.length > 0)
                    {
                        var firstChildNode = root.childNodes[0];
                        if (firstChildNode == null)
                            return;

                        // Create a span element and add the node to the body.
                        root.insertBefore(messageNode, firstChildNode);
                    }
                    else
                        root.appendChild(messageNode);
                }",
                    true);
            }
        }

        /// <summary>
        /// Appends a license error message.
        /// </summary>
        /// <param name="isMessageHeaderAdded">
        /// if set to <c>true</c> the message header is added.
        /// </param>
        /// <returns>The message header only if it has not been added yet; otherwise, an empty string.</returns>
        private static string AppendMessageHeader(ref bool isMessageHeaderAdded)
        {
            // Check if we should add the message header.
            string messageHeader = string.Empty;
            // The header is added only once however many conditions match. The ref flag carries
            // that state across the three calls and decides whether the list gets closed.
            if (!isMessageHeaderAdded)
            {
                isMessageHeaderAdded = true;
                // Any markup returned here opens an ol element that the caller must close.
                messageHeader = "<h4>License Validation Messages</h4><ol>";
            }

            // Return the message header.
            return messageHeader;
        }
    }

    /// <summary>
    /// Defines license registration information used to identify the software owner and serial number used for registration.
    /// </summary>
    public class MitaNixLicenseRegistration
    {
        #region Private Variables

        // Store the organization name and serial number for the registration.
        private string _organizationName;
        private string _serialNumber;
        #endregion

        #region Accessors

        /// <summary>
        /// Gets or sets the name of the organization associated with the registration.
        /// </summary>
        /// <value>The organization's name.</value>
        public string OrganizationName
        {
            get { return _organizationName; }
            set { _organizationName = value; }
        }

        /// <summary>
        /// Gets or sets the serial number for the license registration.
        /// </summary>
        /// <value>The license serial number.</value>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MitaNixLicenseRegistration"/> class.
        /// </summary>
        public MitaNixLicenseRegistration()
            : this(string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MitaNixLicenseRegistration"/> class.
        /// </summary>
        /// <param name="organizationName">Name of the organization associated with the registration.</param>
        /// <param name="serialNumber">The license serial number.</param>
        public MitaNixLicenseRegistration(string organizationName, string serialNumber)
        {
            // Associate the registration information.
            _organizationName = organizationName;
            // Values are stored as given; nulls are not replaced with empty strings.
            _serialNumber = serialNumber;
        }
        #endregion
    }

    #region MitaNixLicenseStatus class

    /// <summary>
    /// Defines license status information used to define license state, license status message, and registration information.
    /// </summary>
    public class MitaNixLicenseStatus
    {
        #region Private Variables

        private MitaNixLicense _license;

        // Store the license status properties.
        private string _statusMessage;
        private bool _isCriticalErrorDuringLicenseCheck;
        private string _errorMessage;
        private bool _isEvaluationVersion;
        private DateTime _evaluationExpirationDate;
        private bool _isSerialNumberValid;
        private bool _isSerialNumberRegistered;
        private bool _isValidLicense;
        private MitaNixLicenseRegistration _registrationInfo;
        #endregion

        #region Accessors

        /// <summary>
        /// Gets or sets the license status message.
        /// </summary>
        /// <value>The license status message.</value>
        public string StatusMessage
        {
            get { return _statusMessage; }
            set { _statusMessage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a critical error occurred during the license check.
        /// </summary>
        /// <value>
        /// <c>true</c> if a critical error occurred during the license check; otherwise, <c>false</c>.
        /// </value>
        public bool IsCriticalErrorDuringLicenseCheck
        {
            get { return _isCriticalErrorDuringLicenseCheck; }
            set { _isCriticalErrorDuringLicenseCheck = value; }
        }

        /// <summary>
        /// Gets or sets the critical error message that occurred.
        /// </summary>
        /// <value>The critical error message.</value>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is an evaluation version of the software.
        /// </summary>
        /// <value>
        /// <c>true</c> if this is an evaluation version of the software; otherwise, <c>false</c>.
        /// </value>
        public bool IsEvaluationVersion
        {
            get { return _isEvaluationVersion; }
            set { _isEvaluationVersion = value; }
        }

        /// <summary>
        /// Gets or sets the evaluation expiration date (if the software is evaluation software).
        /// </summary>
        /// <value>The evaluation expiration date.</value>
        public DateTime EvaluationExpirationDate
        {
            get { return _evaluationExpirationDate; }
            set { _evaluationExpirationDate = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the serial number is valid.
        /// </summary>
        /// <value><c>true</c> if the serial number is valid; otherwise, <c>false</c>.</value>
        public bool IsSerialNumberValid
        {
            get { return _isSerialNumberValid; }
            set { _isSerialNumberValid = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the serial number has been registered.
        /// </summary>
        /// <value>
        /// <c>true</c> if the serial number has been registered; otherwise, <c>false</c>.
        /// </value>
        public bool IsSerialNumberRegistered
        {
            get { return _isSerialNumberRegistered; }
            set { _isSerialNumberRegistered = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the license is valid.
        /// </summary>
        /// <value><c>true</c> if a valid license; otherwise, <c>false</c>.</value>
        public bool IsValidLicense
        {
            get { return _isValidLicense; }
            set { _isValidLicense = value; }
        }

        /// <summary>
        /// Gets or sets the organization name and serial number used to register the software.
        /// </summary>
        /// <value>The serial number and organization name used to register the software.</value>
        public MitaNixLicenseRegistration RegistrationInfo
        {
            get { return _registrationInfo; }
            set { _registrationInfo = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MitaNixLicenseStatus"/> class.
        /// </summary>
        public MitaNixLicenseStatus()
            : this(new MitaNixLicenseRegistration())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MitaNixLicenseStatus"/> class.
        /// </summary>
        /// <param name="registrationInfo">The license registration info.</param>
        public MitaNixLicenseStatus(MitaNixLicenseRegistration registrationInfo)
        {
            // Setup our license status properties.
            _statusMessage = string.Empty;
            // Nothing in ValidateLicense sets this flag, so it stays false in every outcome.
            _isCriticalErrorDuringLicenseCheck = false;
            _errorMessage = string.Empty;
            _isEvaluationVersion = false;
            // The expiration defaults to construction time. Paths that never assign it, such as
            // the exception handlers, leave this value in place.
            _evaluationExpirationDate = DateTime.Now;
            _isSerialNumberRegistered = false;
            _isSerialNumberValid = false;
            _isValidLicense = false;
            // The registration object is kept by reference, not copied.
            _registrationInfo = registrationInfo;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Stores a reference to the mitaNix license.
        /// </summary>
        /// <param name="license">The mitaNix license reference.</param>
        internal void AttachMitaNixLicense(MitaNixLicense license)
        {
            // Attached only when validation returned a licence; in the other paths, flag lookups
            // return null.
            _license = license;
        }

        /// <summary>
        /// Looks up the specified flag name defined in the license which is set when the license is deployed
        /// to the MitaNix site.
        /// </summary>
        /// <param name="flagName">Name of the flag.</param>
        /// <returns>A <c>Boolean?</c> value defining a <c>true</c> or <c>false</c> flag setting value; 
        /// otherwise, a <c>null</c> value indicating the flagName wasn't found or wasn't assigned a true
        /// or false value.</returns>
        public bool? IsLicenseFlagSet(string flagName)
        {
            // Check if the target should be based on the flag settings in the license.
            if (_license != null)
            {
                // Without an attached licence, the result is null rather than false, so callers
                // can tell "unknown" from "not set".
                return _license.GetFlagValue(flagName);
            }

            // There is no target to return.
            return null;
        }
        #endregion
    }
    #endregion

    #region MitaNixLicense class

    /// <summary>
    /// Defines methods used to validate a MitaNix product license.
    /// </summary>
    public abstract class MitaNixLicense
    {
        #region Private Variables

        private SecureLicense _license;
        #endregion

        #region Methods

        /// <summary>
        /// Stores a copy of the MitaNix Xheo license.
        /// </summary>
        /// <param name="license">The Xheo license reference.</param>
        internal void AssociateXheoLicense(SecureLicense license)
        {
            // The reference is stored while ValidateLicense disposes the licence when its using
            // block ends. Flag reads after that use a disposed object.
            _license = license;
        }
        #endregion

        /// <summary>
        /// The licence object itself is passed to Validate as the type being licensed, so the
        /// subclass type decides which licence is looked up.
        /// </summary>
        internal SecureLicense GetLicense(LicenseValidationRequestInfo licenseValidationRequestInfo)
        {
            return SecureLicenseManager.Validate(this, null, licenseValidationRequestInfo);
        }

        internal bool? GetFlagValue(string flagName)
        {
            // Returns null until a licence has been associated; after that, the result is always
            // true or false.
            return _license == null ? null : new bool?(_license.GetFlag(flagName));
        }
    }

    #endregion

    #region ILicenseDataContainer interface

    /// <summary>
    /// Defines methods for validating license information for MitaNix products.
    /// </summary>
    public interface ILicenseDataContainer
    {
        /// <summary>
        /// Gets the license information from the license datastore.
        /// </summary>
        /// <value>The license information that has been stored for this product.</value>
        MitaNixLicenseRegistration RegistrationInfo { get;}

        /// <summary>
        /// Gets the license information from the license datastore.
        /// </summary>
        /// <returns>The license information read from the datastore.</returns>
        ILicenseDataContainer GetLicenseRegistrationData();

        /// <summary>
        /// Saves the license registration information to the datastore.
        /// </summary>
        void SaveLicenseRegistrationData();
    }
    #endregion
}
