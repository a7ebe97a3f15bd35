/*
 * Names HTTP authentication schemes, with Unknown first and so the default.
 */
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
