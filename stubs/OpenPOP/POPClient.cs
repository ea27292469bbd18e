// Stand-in (stubs/): a small replacement for the old OpenPOP POP3 client that EntityEmail calls,
// with only the members it uses; the work is handed on to MailKit's Pop3Client.
using System.IO;
using MailKit.Net.Pop3;
using MailKit.Security;
using OpenPOP.MIMEParser;

namespace OpenPOP.POP3
{
    /// <summary>
    /// POP3 client (OpenPOP API over MailKit)
    /// </summary>
    public class POPClient
    {
        private Pop3Client m_Client = new Pop3Client();

        /// <summary>
        /// Closes the connection without QUIT; harmless when not connected
        /// </summary>
        public void Disconnect()
        {
            if (m_Client.IsConnected) m_Client.Disconnect(false);
        }

        /// <summary>
        /// Connects in plain text (no TLS)
        /// </summary>
        public void Connect(string Host, int Port)
        {
            m_Client.Connect(Host, Port, SecureSocketOptions.None);
        }

        public void Authenticate(string UserName, string Password)
        {
            m_Client.Authenticate(UserName, Password);
        }

        public int GetMessageCount()
        {
            return m_Client.Count;
        }

        /// <summary>
        /// Reads one message
        /// </summary>
        /// <param name="Number">1 to GetMessageCount()</param>
        /// <param name="OnlyHeader">only the headers</param>
        public Message GetMessage(int Number, bool OnlyHeader)
        {
            MemoryStream Raw = new MemoryStream();
            using (Stream Stream = m_Client.GetStream(Number - 1, OnlyHeader))
                Stream.CopyTo(Raw);
            return new Message(Raw);
        }

        /// <summary>
        /// Marks every message for deletion; the server deletes them on QUIT
        /// </summary>
        public void DeleteAllMessages()
        {
            m_Client.DeleteAllMessages();
        }

        /// <summary>
        /// Sends QUIT and closes the connection
        /// </summary>
        public void QUIT()
        {
            m_Client.Disconnect(true);
        }
    }
}
