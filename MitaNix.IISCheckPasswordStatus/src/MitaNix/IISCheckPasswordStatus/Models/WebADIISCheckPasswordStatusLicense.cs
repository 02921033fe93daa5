namespace MitaNix.IISCheckPasswordStatus.Models
{
  using MitaNix.Shared.Licensing;

  /// <summary>
  /// Represents the licensing features for MitaNix IIS Check Password Status.
  /// </summary>
  public class WebADIISCheckPasswordStatusLicense : MitaNixLicense
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="WebADIISCheckPasswordStatusLicense"/> class.
    /// </summary>
    public WebADIISCheckPasswordStatusLicense()
    {
    }
  }
}
