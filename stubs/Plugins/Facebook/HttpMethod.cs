// Stand-in for the Facebook SDK: the HTTP method of a Graph API call.
namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
