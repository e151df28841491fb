// Part of the stand-ins for Google's API packages (not served): whom a service acts for.
using System;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;

namespace Google.Standins
{
    internal static class SignedInUser
    {
        /// <summary>
        /// The user a service's credential acts for: the user a service account impersonates,
        /// after it got its access token from the token server, or the user who signed in.
        /// </summary>
        internal static string Of(BaseClientService.Initializer initializer)
        {
            ServiceAccountCredential serviceAccount = initializer.HttpClientInitializer as ServiceAccountCredential;
            if (serviceAccount != null)
            {
                serviceAccount.GetAccessTokenForRequestAsync().Wait();
                return serviceAccount.User;
            }
            UserCredential user = initializer.HttpClientInitializer as UserCredential;
            if (user != null)
                return user.UserId;
            throw new InvalidOperationException("The service has no credential.");
        }
    }
}
