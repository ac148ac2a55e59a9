using System;
using System.IO;
using System.Net.Mail;
using System.Text;

namespace GreetingCardMaker.Utils
{
    /// <summary>
    /// Writes a mail message as an .eml file, which the user's mail program opens.
    /// </summary>
    public static class MailUtility
    {
        /// <summary>
        /// The body and each attachment go as base64 parts. With addUnsentHeader the file carries "X-Unsent: 1", so
        /// mail programs open it as a draft to send rather than as a received mail.
        /// </summary>
        public static void Save(MailMessage message, string fileName, bool addUnsentHeader)
        {
            string boundary = "part_" + Guid.NewGuid().ToString("N");
            var eml = new StringBuilder();
            if (addUnsentHeader)
            {
                eml.Append("X-Unsent: 1\r\n");
            }
            eml.Append("From: " + message.From + "\r\n");
            if (message.To.Count > 0)
            {
                eml.Append("To: " + message.To + "\r\n");
            }
            eml.Append("Subject: " + message.Subject + "\r\nMIME-Version: 1.0\r\n");
            eml.Append("Content-Type: multipart/mixed; boundary=\"" + boundary + "\"\r\n\r\n");
            AppendPart(eml, boundary, (message.IsBodyHtml ? "text/html" : "text/plain") + "; charset=utf-8", null, Encoding.UTF8.GetBytes(message.Body ?? string.Empty));
            foreach (Attachment attachment in message.Attachments)
            {
                using (var data = new MemoryStream())
                {
                    attachment.ContentStream.CopyTo(data);
                    AppendPart(eml, boundary, attachment.ContentType.MediaType + "; name=\"" + attachment.Name + "\"", attachment.Name, data.ToArray());
                }
            }
            eml.Append("--" + boundary + "--\r\n");
            File.WriteAllText(fileName, eml.ToString());
        }

        private static void AppendPart(StringBuilder eml, string boundary, string contentType, string attachmentName, byte[] content)
        {
            eml.Append("--" + boundary + "\r\nContent-Type: " + contentType + "\r\nContent-Transfer-Encoding: base64\r\n");
            if (attachmentName != null)
            {
                eml.Append("Content-Disposition: attachment; filename=\"" + attachmentName + "\"\r\n");
            }
            eml.Append("\r\n" + Convert.ToBase64String(content, Base64FormattingOptions.InsertLineBreaks) + "\r\n");
        }
    }
}
