namespace MitaNix.IISCheckPasswordStatus.Models
{
  using MitaNix.IISCheckPasswordStatus.Utils;
  using MitaNix.Shared.Licensing;

  /// <summary>
  /// Suplies the license server with the data the constructor requires to call the license server and validate the license.
  /// </summary>
  public class MitaNixLicenseContainer : ILicenseDataContainer
  {
    /// <summary>
    /// The _registration info
    /// </summary>
    private MitaNixLicenseRegistration _registrationInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="MitaNixLicenseContainer"/> class.
    /// </summary>
    public MitaNixLicenseContainer()
      : this((MitaNixLicenseRegistration)null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MitaNixLicenseContainer"/> class.
    /// </summary>
    /// <param name="orgName">Name of the org.</param>
    /// <param name="serialNumber">The serial number.</param>
    public MitaNixLicenseContainer(string orgName, string serialNumber)
      : this(new MitaNixLicenseRegistration(orgName, serialNumber))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MitaNixLicenseContainer"/> class.
    /// </summary>
    /// <param name="registrationData">The registration data.</param>
    private MitaNixLicenseContainer(MitaNixLicenseRegistration registrationData)
    {
      if (registrationData == null)
      {
        this.GetLicenseRegistrationData();
      }
      else
      {
        this._registrationInfo = registrationData;
      }
    }

    /// <summary>
    /// Gets the license registration info.
    /// </summary>
    /// <value>
    /// The license registration info.
    /// </value>
    public MitaNixLicenseRegistration RegistrationInfo { get { return _registrationInfo; } }

    /// <summary>
    /// Gets the license registration data.
    /// </summary>
    /// <returns>This object.</returns>
    public ILicenseDataContainer GetLicenseRegistrationData()
    {
      var appSettings = AppSettingsHelper.AppSettings;

      this._registrationInfo = new MitaNixLicenseRegistration(appSettings.MitaNixLicenseOrganizationName, appSettings.MitaNixLicenseSerialNumber);

      return this;
    }

    /// <summary>
    /// Saves the license registration data.
    /// </summary>
    public void SaveLicenseRegistrationData()
    {
      var appSettings = AppSettingsHelper.AppSettings;
      appSettings.MitaNixLicenseOrganizationName = this._registrationInfo.OrganizationName;
      appSettings.MitaNixLicenseSerialNumber = this._registrationInfo.SerialNumber;
      AppSettingsHelper.AppSettings = appSettings;
    }
  }
}
