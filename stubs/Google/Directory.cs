// Stand-in for the Google.Apis.Admin.Directory.directory_v1 package (not served): the members the
// project calls. The domain's users are the users' folders of the test domain.
using System.IO;
using Google.Apis.Services;
using Google.Standins;

namespace Google.Apis.Admin.Directory.directory_v1
{
    public class DirectoryService
    {
        public static class Scope
        {
            public const string AdminDirectoryUserReadonly = "https://www.googleapis.com/auth/admin.directory.user.readonly";
        }

        public DirectoryService(BaseClientService.Initializer initializer)
        {
            SignedInUser.Of(initializer);
            Users = new UsersResource();
        }

        public UsersResource Users { get; private set; }
    }

    public class UsersResource
    {
        public GetRequest Get(string userKey) { return new GetRequest(userKey); }

        public class GetRequest
        {
            private readonly string m_userKey;
            internal GetRequest(string userKey) { m_userKey = userKey; }

            /// <summary>The user, or the API's "not found" for an address the domain has no user for.</summary>
            public Data.User Execute()
            {
                DomainFolder.User(m_userKey);
                return new Data.User { PrimaryEmail = m_userKey };
            }
        }
    }
}

namespace Google.Apis.Admin.Directory.directory_v1.Data
{
    public class User
    {
        public string PrimaryEmail { get; set; }
    }
}
