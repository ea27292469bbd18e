// Stand-in (stubs/): the parts of the old OpenPOP MIME message that EntityEmail reads,
// parsed by MimeKit.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace OpenPOP.MIMEParser
{
    /// <summary>
    /// An attachment of a message
    /// </summary>
    public class Attachment
    {
        internal MimePart Part;

        internal Attachment(MimePart Part)
        {
            this.Part = Part;
        }
    }

    /// <summary>
    /// A mail message read from the server
    /// </summary>
    public class Message
    {
        private MimeMessage m_Message;
        private List<MimePart> m_Attachments;
        private long m_ContentLength;

        internal Message(MemoryStream Raw)
        {
            m_ContentLength = Raw.Length;
            Raw.Position = 0;
            m_Message = MimeMessage.Load(Raw);
            m_Attachments = m_Message.Attachments.OfType<MimePart>().ToList();
        }

        public string Subject
        {
            get { return m_Message.Subject ?? ""; }
        }

        /// <summary>
        /// The Date header as it was sent
        /// </summary>
        public string Date
        {
            get { return m_Message.Headers[HeaderId.Date] ?? ""; }
        }

        /// <summary>
        /// Size of the raw message in bytes
        /// </summary>
        public long ContentLength
        {
            get { return m_ContentLength; }
        }

        /// <summary>
        /// Display name of the sender
        /// </summary>
        public string From
        {
            get { return m_Message.From.Mailboxes.Select(m => m.Name).FirstOrDefault() ?? ""; }
        }

        public string FromEmail
        {
            get { return m_Message.From.Mailboxes.Select(m => m.Address).FirstOrDefault() ?? ""; }
        }

        public string[] TO
        {
            get { return m_Message.To.Select(a => a.ToString()).ToArray(); }
        }

        /// <summary>
        /// The bodies as strings: the text one, then the html one
        /// </summary>
        public ArrayList MessageBody
        {
            get
            {
                ArrayList Bodies = new ArrayList();
                if (m_Message.TextBody != null) Bodies.Add(m_Message.TextBody);
                if (m_Message.HtmlBody != null) Bodies.Add(m_Message.HtmlBody);
                return Bodies;
            }
        }

        public int AttachmentCount
        {
            get { return m_Attachments.Count; }
        }

        public Attachment GetAttachment(int Index)
        {
            return new Attachment(m_Attachments[Index]);
        }

        public string GetAttachmentFileName(Attachment Attachment)
        {
            return Attachment.Part.FileName ?? "";
        }

        /// <summary>
        /// Decodes the attachment into a file
        /// </summary>
        public void SaveAttachment(Attachment Attachment, string FileName)
        {
            using (FileStream File = new FileStream(FileName, FileMode.Create))
                Attachment.Part.Content.DecodeTo(File);
        }
    }
}
