// Stand-in for the client library's Azure AD sign-in: the report program builds these objects,
// but no sign-in is made and no token is asked for, since no Azure AD can be reached here.
namespace Microsoft.WindowsAzure.MediaServices.Client
{
    public static class AzureEnvironments
    {
        public const string AzureCloudEnvironment = "AzureCloud";
    }

    public class AzureAdTokenCredentials
    {
        public AzureAdTokenCredentials(string tenant, string environment)
        {
        }
    }

    public class AzureAdTokenProvider
    {
        public AzureAdTokenProvider(AzureAdTokenCredentials credentials)
        {
        }
    }
}
