using MitaNix.IISChangePassword.Utils;
using MitaNix.Shared.Licensing;

namespace MitaNix.IISChangePassword.Models
{
	/// <summary>
	/// A data container for registration data for the IIS change password software from various sources.
	/// </summary>
	public class MitaNixLicenseContainer : ILicenseDataContainer
	{
		/// <summary>
		/// Gets the registration data container.
		/// </summary>
		/// <value>
		/// The registration data.
		/// </value>
		private MitaNixLicenseRegistration _registrationInfo;
		public MitaNixLicenseRegistration RegistrationInfo { get { return _registrationInfo; } }

		/// <summary>
		/// Gets the license registration data from the data service.
		/// </summary>
		/// <returns></returns>
		public ILicenseDataContainer GetLicenseRegistrationData()
		{
			var appSettings = AppSettingsHelper.AppSettings;

			_registrationInfo = new MitaNixLicenseRegistration(appSettings.MitaNixLicenseOrganizationName, appSettings.MitaNixLicenseSerialNumber);

			return this;
		}

		/// <summary>
		/// Saves the license registration data to the data service.
		/// </summary>
		public void SaveLicenseRegistrationData()
		{
			var appSettings = AppSettingsHelper.AppSettings;

			appSettings.MitaNixLicenseOrganizationName = _registrationInfo.OrganizationName;
			appSettings.MitaNixLicenseSerialNumber = _registrationInfo.SerialNumber;

			AppSettingsHelper.AppSettings = appSettings;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MitaNixLicenseContainer"/> class.
		/// </summary>
		public MitaNixLicenseContainer() : this((MitaNixLicenseRegistration)null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="MitaNixLicenseContainer"/> class.
		/// </summary>
		/// <param name="orgName">Name of the org.</param>
		/// <param name="serialNumber">The serial number.</param>
		public MitaNixLicenseContainer(string orgName, string serialNumber) : this(new MitaNixLicenseRegistration(orgName, serialNumber)) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="MitaNixLicenseContainer"/> class.
		/// </summary>
		/// <param name="registrationData">The registration information.</param>
		private MitaNixLicenseContainer(MitaNixLicenseRegistration registrationData)
		{
			if (registrationData == null)
			{
				GetLicenseRegistrationData();
				return;
			}

			_registrationInfo = registrationData;
		}
	}
}
