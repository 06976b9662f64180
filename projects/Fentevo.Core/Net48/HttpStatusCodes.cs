// HTTP status codes that .NET Framework's System.Net.HttpStatusCode lacks (added in .NET 5), for the
// net48 (Mono) build of Fentevo.Core: 025's cloud registration reads 424 Failed Dependency.
internal static class HttpStatusCodesNet48
{
    extension(System.Net.HttpStatusCode)
    {
        public static System.Net.HttpStatusCode FailedDependency => (System.Net.HttpStatusCode)424;
    }
}
