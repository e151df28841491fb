// Stand-in for the Google.Apis.Gmail.v1 package (not served): the members the project calls.
// A user's labels are the folders under <user>/mail of the test domain (nested labels nested,
// named "Parent/Child"), and a message is an .eml file in its label's folder, named <id>.eml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using Google.Standins;
using MimeKit;
using MessagePart = Google.Apis.Gmail.v1.Data.MessagePart;

namespace Google.Apis.Gmail.v1
{
    public class GmailService : IDisposable
    {
        public static class Scope
        {
            public const string MailGoogleCom = "https://mail.google.com/";
        }

        public GmailService(BaseClientService.Initializer initializer)
        {
            SignedInUser.Of(initializer);
            Users = new UsersResource();
        }

        public UsersResource Users { get; private set; }

        public void Dispose() { }
    }

    public class UsersResource
    {
        public LabelsResource Labels { get; } = new LabelsResource();
        public MessagesResource Messages { get; } = new MessagesResource();

        /// <summary>
        /// The userId is used as a folder name as it stands, so "me", which the real API reads as
        /// the signed-in user, names no user's folder here.
        /// </summary>
        internal static string MailFolder(string userId)
        {
            return Path.Combine(DomainFolder.User(userId), "mail");
        }

        public class LabelsResource
        {
            public ListRequest List(string userId) { return new ListRequest(userId); }

            public class ListRequest
            {
                private readonly string m_userId;
                internal ListRequest(string userId) { m_userId = userId; }

                public ListLabelsResponse Execute()
                {
                    string root = MailFolder(m_userId);
                    // A label's Id here is its name, whereas the real API gives user labels
                    // generated IDs. Type is "system" for any all-uppercase name.
                    List<Label> labels = Directory.GetDirectories(root, "*", SearchOption.AllDirectories)
                        .Select(d => d.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/'))
                        .OrderBy(n => n, StringComparer.Ordinal)
                        .Select(n => new Label
                        {
                            Id = n,
                            Name = n,
                            Type = n == n.ToUpperInvariant() ? "system" : "user",
                            LabelListVisibility = "labelShow",
                            MessageListVisibility = "show"
                        }).ToList();
                    return new ListLabelsResponse { Labels = labels };
                }
            }
        }

        public class MessagesResource
        {
            public ListRequest List(string userId) { return new ListRequest(userId); }
            public GetRequest Get(string userId, string id) { return new GetRequest(userId, id); }
            public AttachmentsResource Attachments { get; } = new AttachmentsResource();

            /// <summary>The .eml of a message, found in whichever label folder holds it.</summary>
            internal static string EmlPath(string userId, string id)
            {
                string path = Directory.GetFiles(MailFolder(userId), id + ".eml", SearchOption.AllDirectories).FirstOrDefault();
                if (path == null)
                    throw new GoogleApiException("Gmail", "Requested entity was not found: " + id) { HttpStatusCode = System.Net.HttpStatusCode.NotFound };
                return path;
            }

            /// <summary>
            /// Answers the search the project makes: label:NAME or label:"NAME", with after: and
            /// before: dates (yyyy/M/d) compared with the message's Date header.
            /// </summary>
            public class ListRequest
            {
                private readonly string m_userId;
                internal ListRequest(string userId) { m_userId = userId; }

                public string Q { get; set; }
                public string PageToken { get; set; }

                /// <summary>
                /// Only the label:, after: and before: terms of Q are read, and other terms are
                /// ignored. Without a label term nothing is returned, where the real API would list
                /// all mail. PageToken is ignored, and every match comes in one page with no
                /// NextPageToken, while the real API pages its results.
                /// </summary>
                public ListMessagesResponse Execute()
                {
                    string label = Term("label");
                    string after = Term("after"), before = Term("before");
                    string folder = Path.Combine(MailFolder(m_userId), (label ?? "").Replace('/', Path.DirectorySeparatorChar));
                    List<Message> messages = new List<Message>();
                    if (label != null && Directory.Exists(folder))
                    {
                        foreach (string eml in Directory.GetFiles(folder, "*.eml").OrderBy(f => f, StringComparer.Ordinal))
                        {
                            DateTime date = MimeMessage.Load(eml).Date.UtcDateTime.Date;
                            if ((after == null || date >= Day(after)) && (before == null || date < Day(before)))
                                messages.Add(new Message { Id = Path.GetFileNameWithoutExtension(eml) });
                        }
                    }
                    return new ListMessagesResponse { Messages = messages.Count == 0 ? null : messages };
                }

                private string Term(string name)
                {
                    Match match = Regex.Match(Q ?? "", name + ":(\"(?<v>[^\"]*)\"|(?<v>\\S+))");
                    return match.Success ? match.Groups["v"].Value : null;
                }

                private static DateTime Day(string value)
                {
                    return DateTime.ParseExact(value, "yyyy/M/d", System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            public class GetRequest
            {
                public enum FormatEnum { Full, Metadata, Minimal, Raw }

                private readonly string m_userId, m_id;
                internal GetRequest(string userId, string id) { m_userId = userId; m_id = id; }

                public FormatEnum? Format { get; set; }

                /// <summary>
                /// Raw: the whole .eml, base64url-encoded; otherwise the payload's parts, an
                /// attachment's ID being its place among the message's attachments.
                /// </summary>
                public Message Execute()
                {
                    string path = EmlPath(m_userId, m_id);
                    if (Format == FormatEnum.Raw)
                        return new Message { Id = m_id, Raw = Base64Url(File.ReadAllBytes(path)) };
                    List<MimeEntity> attachments = MimeMessage.Load(path).Attachments.ToList();
                    // Metadata and Minimal are answered like Full. The payload carries only one
                    // part per attachment, with no headers, MIME types or bodies, unlike the real
                    // API's full part tree.
                    return new Message
                    {
                        Id = m_id,
                        Payload = new MessagePart
                        {
                            Parts = attachments.Select((a, i) => new MessagePart
                            {
                                Filename = (a as MimePart)?.FileName ?? "",
                                Body = new MessagePartBody { AttachmentId = i.ToString() }
                            }).ToList()
                        }
                    };
                }
            }

            public class AttachmentsResource
            {
                public GetRequest Get(string userId, string messageId, string id) { return new GetRequest(userId, messageId, id); }

                public class GetRequest
                {
                    private readonly string m_userId, m_messageId, m_id;
                    internal GetRequest(string userId, string messageId, string id) { m_userId = userId; m_messageId = messageId; m_id = id; }

                    /// <summary>The attachment's content, base64url-encoded.</summary>
                    public MessagePartBody Execute()
                    {
                        MimePart part = (MimePart)MimeMessage.Load(EmlPath(m_userId, m_messageId)).Attachments.ElementAt(int.Parse(m_id));
                        using (MemoryStream content = new MemoryStream())
                        {
                            part.Content.DecodeTo(content);
                            return new MessagePartBody { AttachmentId = m_id, Data = Base64Url(content.ToArray()) };
                        }
                    }
                }
            }

            private static string Base64Url(byte[] data)
            {
                return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    public class Label
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string LabelListVisibility { get; set; }
        public string MessageListVisibility { get; set; }
    }

    public class ListLabelsResponse
    {
        public IList<Label> Labels { get; set; }
    }

    public class Message
    {
        public string Id { get; set; }
        public string Raw { get; set; }
        public MessagePart Payload { get; set; }
    }

    public class MessagePart
    {
        public string Filename { get; set; }
        public MessagePartBody Body { get; set; }
        public IList<MessagePart> Parts { get; set; }
    }

    public class MessagePartBody
    {
        public string AttachmentId { get; set; }
        public string Data { get; set; }
    }

    public class ListMessagesResponse
    {
        public IList<Message> Messages { get; set; }
        public string NextPageToken { get; set; }
    }
}
