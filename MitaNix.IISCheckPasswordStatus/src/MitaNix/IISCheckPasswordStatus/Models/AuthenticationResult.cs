/*
 * Chooses how a passed password check continues: run an application or load a URL.
 */
namespace MitaNix.IISCheckPasswordStatus.Models
{
    public enum AuthenticationResult
    {
        InvokeApplication,
        InvokeUrl
    }
}
