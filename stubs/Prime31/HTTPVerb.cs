// Stand-in for Prime31's HTTPVerb: the method of a graph request (the scripts send GET only).
namespace Prime31
{
    public enum HTTPVerb { GET }
}
