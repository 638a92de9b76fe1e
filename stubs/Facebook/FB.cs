// Stand-in for the Facebook SDK (sign-in service): skeleton.
namespace Facebook { public enum HttpMethod { GET, POST, DELETE } }
public class FBResult { }
