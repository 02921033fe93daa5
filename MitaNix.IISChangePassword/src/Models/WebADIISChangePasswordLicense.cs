namespace MitaNix.IISChangePassword.Models
{
	/// <summary>
	/// Defines a MitaNix - IISChangePassword license
	/// </summary>
	public class WebADIISChangePasswordLicense : MitaNix.Shared.Licensing.MitaNixLicense
	{
		public WebADIISChangePasswordLicense() : base() { }
	}
}
