// Stand-in for the Google.Apis.Drive.v2 package (not served): the members the project calls.
// A user's Drive is the folder <user>/drive of the test domain: a file's ID is its path there,
// the root's ID is "root", and its download address (www.googleapis.com/drive/v2/files/ID?alt=media)
// is served from that file by the service's HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Services;
using Google.Standins;

namespace Google.Apis.Drive.v2
{
    public class DriveService : IDisposable
    {
        public static class Scope
        {
            public const string Drive = "https://www.googleapis.com/auth/drive";
            public const string DriveReadonly = "https://www.googleapis.com/auth/drive.readonly";
        }

        public DriveService(BaseClientService.Initializer initializer)
        {
            Files = new FilesResource(Path.Combine(DomainFolder.User(SignedInUser.Of(initializer)), "drive"));
            HttpClient = new HttpClient(new DownloadHandler(Files));
        }

        public FilesResource Files { get; private set; }
        public HttpClient HttpClient { get; private set; }

        public void Dispose() { HttpClient.Dispose(); }

        /// <summary>Serves the download addresses of the user's files.</summary>
        private class DownloadHandler : HttpMessageHandler
        {
            private readonly FilesResource m_files;
            internal DownloadHandler(FilesResource files) { m_files = files; }

            /// <summary>
            /// Unlike the real service's HttpClient, which sends requests over the network, this
            /// handler ignores the host, query, method and cancellation token. It unescapes the
            /// path after /drive/v2/files/ and reads it as a file ID. A file there gives 200 with
            /// its bytes, and anything else, a folder included, gives 404.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                string path = m_files.PathOf(Uri.UnescapeDataString(request.RequestUri.AbsolutePath.Substring(FilesResource.DownloadPath.Length)));
                HttpResponseMessage response = System.IO.File.Exists(path)
                    ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(System.IO.File.ReadAllBytes(path)) }
                    : new HttpResponseMessage(HttpStatusCode.NotFound);
                return Task.FromResult(response);
            }
        }
    }

    public class FilesResource
    {
        internal const string DownloadPath = "/drive/v2/files/";
        private readonly string m_root;
        internal FilesResource(string root) { m_root = root; }

        public ListRequest List() { return new ListRequest(this); }
        public GetRequest Get(string fileId) { return new GetRequest(this, fileId); }

        /// <summary>The Drive item at a path of the user's folder, with its parent folder.</summary>
        internal Data.File Item(string path)
        {
            bool isFolder = Directory.Exists(path);
            if (!isFolder && !System.IO.File.Exists(path))
                throw new GoogleApiException("Drive", "File not found: " + path) { HttpStatusCode = HttpStatusCode.NotFound };
            string id = path == m_root ? "root" : path.Substring(m_root.Length + 1);
            string parent = Path.GetDirectoryName(path);
            Data.File item = new Data.File
            {
                Id = id,
                Title = id == "root" ? "My Drive" : Path.GetFileName(path),
                MimeType = isFolder ? "application/vnd.google-apps.folder" : System.Web.MimeMapping.GetMimeMapping(path),
                Parents = id == "root" ? new List<ParentReference>()
                    : new List<ParentReference> { new ParentReference { Id = parent == m_root ? "root" : parent.Substring(m_root.Length + 1), IsRoot = parent == m_root } }
            };
            if (!isFolder)
            {
                item.FileExtension = Path.GetExtension(path).TrimStart('.');
                item.FileSize = new FileInfo(path).Length;
                item.DownloadUrl = "https://www.googleapis.com" + DownloadPath + Uri.EscapeDataString(id) + "?alt=media";
            }
            return item;
        }

        internal string PathOf(string fileId)
        {
            return fileId == "root" ? m_root : Path.Combine(m_root, fileId);
        }

        /// <summary>Every item of the user's Drive, folders included, a page of MaxResults at a time.</summary>
        public class ListRequest
        {
            private readonly FilesResource m_files;
            internal ListRequest(FilesResource files) { m_files = files; }

            public int? MaxResults { get; set; }
            public string PageToken { get; set; }

            public FileList Execute()
            {
                List<string> paths = Directory.Exists(m_files.m_root)
                    ? Directory.GetFileSystemEntries(m_files.m_root, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal).ToList()
                    : new List<string>();
                // Page tokens here are plain decimal offsets into the sorted entry list, and
                // int.Parse throws on any other string, whereas the real API's page tokens are
                // opaque.
                int start = String.IsNullOrEmpty(PageToken) ? 0 : int.Parse(PageToken);
                int count = Math.Min(MaxResults ?? 100, paths.Count - start);
                return new FileList
                {
                    Items = paths.Skip(start).Take(count).Select(m_files.Item).ToList(),
                    NextPageToken = start + count < paths.Count ? (start + count).ToString() : null
                };
            }
        }

        public class GetRequest
        {
            private readonly FilesResource m_files;
            private readonly string m_fileId;
            internal GetRequest(FilesResource files, string fileId) { m_files = files; m_fileId = fileId; }

            public Data.File Execute()
            {
                return m_files.Item(m_files.PathOf(m_fileId));
            }

            public Task<Data.File> ExecuteAsync()
            {
                return Task.Run(() => Execute());
            }
        }
    }
}

namespace Google.Apis.Drive.v2.Data
{
    public class File
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string MimeType { get; set; }
        public string FileExtension { get; set; }
        public long? FileSize { get; set; }
        public string DownloadUrl { get; set; }
        public IDictionary<string, string> ExportLinks { get; set; }
        public IList<ParentReference> Parents { get; set; }
    }

    public class ParentReference
    {
        public string Id { get; set; }
        public bool? IsRoot { get; set; }
    }

    public class FileList
    {
        public IList<File> Items { get; set; }
        public string NextPageToken { get; set; }
    }
}
