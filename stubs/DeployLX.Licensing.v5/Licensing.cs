// Stand-in for the commercial DeployLX.Licensing.v5 library, which no registry serves here. It plays
// a licence server that always refuses: Validate throws NoLicenseException whose validation records
// are worked out from the request. No key, date, setting or switch makes it grant a licence.
using System;
using System.Collections.Generic;

namespace DeployLX.Licensing.v5
{
    public static class SecureLicenseManager
    {
        /// <summary>
        /// Refuses every request: one record for the licensed type, with a sub-record telling
        /// whether a serial number was missing or not valid.
        /// </summary>
        public static SecureLicense Validate(object instance, Type type, LicenseValidationRequestInfo requestInfo)
        {
            Type licensedType = type ?? (instance == null ? null : instance.GetType());
            bool hasSerialNumber = requestInfo != null && requestInfo.SerialNumbers != null &&
                Array.Exists(requestInfo.SerialNumbers, s => !string.IsNullOrEmpty(s));

            ValidationRecord serialRecord = hasSerialNumber
                ? new ValidationRecord("E_InvalidSerialNumber", "The serial number is not valid for this product.")
                : new ValidationRecord("E_MissingSerialNumber", "No serial number was given.");
            ValidationRecord record = new ValidationRecord("E_NoLicense",
                string.Format("No valid license could be found for {0}.", licensedType == null ? "the product" : licensedType.FullName));
            record.SubRecords.Add(serialRecord);

            throw new NoLicenseException(new[] { record });
        }

        /// <summary>
        /// Nothing is ever cached, since nothing is ever granted.
        /// </summary>
        public static void ResetCache()
        {
        }
    }

    public class LicenseValidationRequestInfo
    {
        public LicenseValidationRequestInfo()
        {
            RegistrationInfo = new Dictionary<string, string>();
        }

        public bool DeveloperMode { get; set; }

        public DateTime TestDate { get; set; }

        public string[] SerialNumbers { get; set; }

        public IDictionary<string, string> RegistrationInfo { get; private set; }
    }

    /// <summary>
    /// A granted licence; the stand-in never makes one.
    /// </summary>
    public sealed class SecureLicense : IDisposable
    {
        private SecureLicense()
        {
        }

        public bool IsTrial { get; private set; }

        public bool IsUnlocked { get; private set; }

        public string SerialNumber { get; private set; }

        public TimeMonitor GetTimeMonitor()
        {
            return null;
        }

        public bool GetFlag(string flagName)
        {
            return false;
        }

        public void Dispose()
        {
        }
    }

    public class TimeMonitor
    {
        public TimeSpan TimeRemaining { get; set; }

        public TimeLimit TimeLimit { get; set; }
    }

    public class TimeLimit
    {
        public bool IsSubscription { get; set; }
    }

    public class ValidationRecord
    {
        public ValidationRecord(string errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
            SubRecords = new List<ValidationRecord>();
        }

        public string ErrorCode { get; private set; }

        public string Message { get; private set; }

        public IList<ValidationRecord> SubRecords { get; private set; }
    }

    public class SecureLicenseException : Exception
    {
        public SecureLicenseException(string message)
            : base(message)
        {
        }
    }

    public class NoLicenseException : SecureLicenseException
    {
        public NoLicenseException(IEnumerable<ValidationRecord> validationRecords)
            : base("No valid license could be found.")
        {
            ValidationRecords = new List<ValidationRecord>(validationRecords);
        }

        public IList<ValidationRecord> ValidationRecords { get; private set; }
    }
}
