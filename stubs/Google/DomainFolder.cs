// Part of the stand-ins for Google's API packages (not served). The test domain lives in the
// folder the app setting GoogleDataFolder names, one folder per user:
//   <user>/mail/<label path>/<message id>.eml      Gmail: a label per folder, nested labels nested
//   <user>/contacts.json                           Contacts: the user's contacts, in the feed's shape
//   <user>/calendars/<calendar id>.json            Calendar: a calendar with its events, in the API's JSON
//   <user>/drive/<path>/<file>                     Drive: the user's files, folders as folders
using System;
using System.Configuration;
using System.IO;
using Newtonsoft.Json;

namespace Google.Standins
{
    internal static class DomainFolder
    {
        /// <summary>A user's folder of the test domain; it fails like the API for an unknown user.</summary>
        internal static string User(string userId)
        {
            string root = ConfigurationManager.AppSettings["GoogleDataFolder"];
            if (String.IsNullOrEmpty(root))
                throw new InvalidOperationException("The app setting GoogleDataFolder names no test domain.");
            string folder = Path.GetFullPath(Path.Combine(root, userId ?? ""));
            if (String.IsNullOrEmpty(userId) || !Directory.Exists(folder))
                throw new Google.GoogleApiException("Google", "Delegation denied for " + userId) { HttpStatusCode = System.Net.HttpStatusCode.Forbidden };
            return folder;
        }

        internal static T ReadJson<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
    }
}
