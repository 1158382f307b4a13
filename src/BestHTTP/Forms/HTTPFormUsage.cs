/*
 * Chooses how form data is encoded, with Automatic as the zero default value.
 */
namespace BestHTTP.Forms
{
    public enum HTTPFormUsage
    {
        Automatic,
        UrlEncoded,
        Multipart,
        Unity
    }
}
