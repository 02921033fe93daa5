namespace MitaNix.IISCheckPasswordStatus.Models
{
  using System.DirectoryServices.AccountManagement;

  /// <summary>
  /// Represents a strongly typed application configuration settings.
  /// </summary>
  public sealed class AppSettingsData
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AppSettingsData"/> class.
    /// </summary>
    public AppSettingsData()
    {
      this.ApplicationName = string.Empty;
      this.ChangePasswordUrl = string.Empty;
      this.AuthResult = AuthenticationResult.InvokeUrl;
      this.AuthSuccessPath = string.Empty;
      this.ContextType = ContextType.Domain;
      this.BindPath = string.Empty;
      this.Container = string.Empty;
      this.ADServiceAccountName = string.Empty;
      this.ADServiceAccountPassword = string.Empty;
      this.MitaNixLicenseOrganizationName = string.Empty;
      this.MitaNixLicenseSerialNumber = string.Empty;
    }

    /// <summary>
    /// Gets or sets the name of the application.
    /// </summary>
    /// <value>
    /// The name of the application.
    /// </value>
    public string ApplicationName { get; set; }

    /// <summary>
    /// Gets or sets the change password URL.
    /// </summary>
    /// <value>
    /// The change password URL.
    /// </value>
    /// <remarks>Used with the AuthenticationResult.InvokeUrl option.</remarks>
    public string ChangePasswordUrl { get; set; }

    /// <summary>
    /// Gets or sets the authentication result object.
    /// </summary>
    /// <value>
    /// The authentication result.
    /// </value>
    public AuthenticationResult AuthResult { get; set; }

    /// <summary>
    /// Gets or sets the authentication success path.
    /// </summary>
    /// <value>
    /// The authentication success path.
    /// </value>
    /// <remarks>Used with the AuthenticationResult.RedirectToSuccess option.</remarks>
    public string AuthSuccessPath { get; set; }

    /// <summary>
    /// Gets or sets the directory context type.
    /// </summary>
    /// <value>
    /// The context type.
    /// </value>
    public ContextType ContextType { get; set; }

    /// <summary>
    /// Gets or sets the bind path.
    /// </summary>
    /// <value>
    /// The bind path.
    /// </value>
    /// <remarks>Used with ContextTye.Machine option.</remarks>
    public string BindPath { get; set; }

    /// <summary>
    /// Gets or sets the container.
    /// </summary>
    /// <value>
    /// The container.
    /// </value>
    public string Container { get; set; }

    /// <summary>
    /// Gets or sets the Active Directory service account name.
    /// </summary>
    /// <value>
    /// The AD service account name.
    /// </value>
    public string ADServiceAccountName { get; set; }

    /// <summary>
    /// Gets or sets the Active Directory service account password.
    /// </summary>
    /// <value>
    /// The password.
    /// </value>
    public string ADServiceAccountPassword { get; set; }

    /// <summary>
    /// Gets or sets the name of the MitaNix license organization.
    /// </summary>
    /// <value>
    /// The name of the MitaNix license organization.
    /// </value>
    public string MitaNixLicenseOrganizationName { get; set; }

    /// <summary>
    /// Gets or sets the MitaNix license serial number.
    /// </summary>
    /// <value>
    /// The MitaNix license serial number.
    /// </value>
    public string MitaNixLicenseSerialNumber { get; set; }
  }
}
