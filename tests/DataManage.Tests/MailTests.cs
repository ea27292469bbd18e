/*
 * Runs EntityEmail.GetMailContent against a local POP3 server whose Maildir the tests fill and
 * empty directly. It then checks the Email rows, the saved attachments and what stays on the
 * server. The class is its own IMailProgress and records each progress call as "index:sum". The
 * constructor clears the mailbox, Deliver drops messages into it, and MailTask creates a mail
 * resource and a task whose condition holds the encrypted connection fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using MimeKit;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Entity;
using Xunit;

namespace DataManage.Tests
{
    /// <summary>
    /// Against the POP3 server that tests/pop3/start.sh starts on 127.0.0.1:11110
    /// </summary>
    public class MailTests : DatabaseTest, EntityEmail.IMailProgress
    {
        private const string Maildir = "/tmp/datamanage-pop3/tester/Maildir/";
        private List<string> Progress = new List<string>();

        public void TaskProgressChanged(int NowIndex, int Sum)
        {
            Progress.Add(NowIndex + ":" + Sum);
        }

        public MailTests()
        {
            // xUnit builds a new instance for each test, so every test starts with empty new and
            // cur folders.
            foreach (string Box in new[] { "new", "cur" })
                foreach (string File in Directory.GetFiles(Maildir + Box)) System.IO.File.Delete(File);
        }

        private static void Deliver(string Name, MimeMessage Message)
        {
            Message.From.Add(new MailboxAddress("张三", "zhang@a.com"));
            Message.To.Add(new MailboxAddress("", "tester@localhost"));
            Message.Date = new DateTimeOffset(2026, 12, 1, 9, 30, 0, TimeSpan.Zero);
            // The message is written under tmp and then moved into new, so the server never lists
            // a half-written file.
            Message.WriteTo(Maildir + "tmp/" + Name);
            File.Move(Maildir + "tmp/" + Name, Maildir + "new/" + Name);
        }

        private static int MailboxCount()
        {
            // Counts the messages the server still holds, read or unread.
            return Directory.GetFiles(Maildir + "new").Length + Directory.GetFiles(Maildir + "cur").Length;
        }

        private GatherTask MailTask(string AutoDispose)
        {
            EntityResource Resource = new EntityResource(Insert("insert into Resource(Name,Type,DataTableName) values('邮件',5,'Email')"));
            GatherTask Task = new GatherTask(Resource);
            Task.TBName = "收信";
            // Six comma-separated fields, each non-empty one passed through EntityEmail.encrypt;
            // the port 11110 matches the server's.
            Task.TBCondition = string.Join(",", EntityEmail.encrypt("127.0.0.1"), "", EntityEmail.encrypt("tester"),
                EntityEmail.encrypt("secret"), "", EntityEmail.encrypt("11110|0"));
            // The tests show that "True" keeps the mail on the server and "False" empties the
            // mailbox after reading.
            Task.TBAutoDispose = AutoDispose;
            Task.Update();
            Task.Searched();
            return Task;
        }

        [Fact]
        public void MailboxIsReadIntoEmailRowsWithAttachmentsOnce()
        {
            MimeMessage Plain = new MimeMessage();
            Plain.Subject = "你好";
            Plain.Body = new TextPart("plain") { Text = "第一封信" };
            Deliver("1.eml", Plain);
            BodyBuilder Builder = new BodyBuilder();
            Builder.TextBody = "报告见附件";
            Builder.HtmlBody = "<p>报告见附件</p>";
            ((MimePart)Builder.Attachments.Add("报告.txt", System.Text.Encoding.UTF8.GetBytes("附件内容"))).FileName = "../报告.txt";
            MimeMessage WithFile = new MimeMessage();
            WithFile.Subject = "报告";
            WithFile.Body = Builder.ToMessageBody();
            Deliver("2.eml", WithFile);

            GatherTask Task = MailTask("True");
            // The stop callback returns false, so every message is read.
            EntityEmail.GetMailContent(Task, this, () => false);
            DataTable Rows = EntityBaseID.GetTable("select ID from Email order by Name");
            Assert.Equal(2, Rows.Rows.Count);
            // Fixes the exact sequence of progress calls for two messages.
            Assert.Equal(new[] { "-10:3", "-10:-1", "-10:-1", "-10:-1" }, Progress);

            EntityEmail Report = new EntityEmail(Convert.ToInt32(Rows.Rows[1]["ID"]));
            EntityEmail Hello = new EntityEmail(Convert.ToInt32(Rows.Rows[0]["ID"]));
            // TBAddresser is the quoted display name followed by the address in angle brackets; a
            // mail without attachments has an empty TBSlave, and TBSearchIndex is 1.
            Assert.Equal(new object[] { "你好", "\"张三\"<zhang@a.com>", "tester@localhost", "第一封信", "", Task.TBID, 1 },
                new object[] { Hello.TBName, Hello.TBAddresser, Hello.TBRecipients, Hello.TBContent.TrimEnd(), Hello.TBSlave, Hello.TBTaskID, Hello.TBSearchIndex });
            Assert.True(Hello.TBMax > 0);
            // The stored time, turned back to UTC, equals the Date header.
            Assert.Equal(new DateTime(2026, 12, 1, 9, 30, 0), Hello.TBTime.ToUniversalTime());
            // With both a text and an html body, the html one is stored.
            Assert.Equal("<p>报告见附件</p>", Report.TBContent.TrimEnd());
            Assert.StartsWith("sourcefile/sourceMail/" + Task.TBID + "/", Report.TBSlave);
            Assert.EndsWith("/报告.txt", Report.TBSlave);
            // The attachment's file name "../报告.txt" is cut to its last part, so the file lands
            // under sourcefile/sourceMail/ and the task ID.
            Assert.DoesNotContain("..", Report.TBSlave); // saved in the mail's own folder
            Assert.Equal("附件内容", File.ReadAllText(Folder + Report.TBSlave));

            // A mail is a repeat when name, time, size and task ID all match; under another task
            // ID the result is 0.
            Assert.Equal(Report.TBID, EntityEmail.IsRepeat(Report.TBName, Report.TBTime, Report.TBMax, Task.TBID));
            Assert.Equal(0, EntityEmail.IsRepeat(Report.TBName, Report.TBTime, Report.TBMax, Task.TBID + 1));

            // A second run adds no rows, and with "True" both mails stay on the server.
            EntityEmail.GetMailContent(Task, this, () => false);
            Assert.Equal(2, EntityBase.DBO.SelectCount("Email", "1=1"));
            Assert.Equal(2, MailboxCount());

            // DeleteSlave removes the file and the folder it was in.
            Report.DeleteSlave();
            Assert.False(File.Exists(Folder + Report.TBSlave));
            Assert.False(Directory.Exists(Path.GetDirectoryName(Folder + Report.TBSlave)));
        }

        [Fact]
        public void MailboxIsEmptiedWhenNotKeptButNotWhenStopped()
        {
            MimeMessage Message = new MimeMessage();
            Message.Subject = "一";
            Message.Body = new TextPart("html") { Text = "<b>一</b>" };
            Deliver("1.eml", Message);
            GatherTask Task = MailTask("False");
            // A stop callback that returns true saves nothing and leaves the mail on the server.
            EntityEmail.GetMailContent(Task, this, () => true);
            Assert.Equal(0, EntityBase.DBO.SelectCount("Email", "1=1"));
            Assert.Equal(1, MailboxCount());
            // Run to the end with "False", the mail is saved and the server's mailbox is emptied.
            EntityEmail.GetMailContent(Task, this, () => false);
            Assert.Equal(1, EntityBase.DBO.SelectCount("Email", "1=1"));
            Assert.Equal(0, MailboxCount());
        }

        [Fact]
        public void EncryptAndUntieRoundTrip()
        {
            // Chinese text with a space and dots survives the round trip.
            Assert.Equal("邮箱 pop.163.com", EntityEmail.untie(EntityEmail.encrypt("邮箱 pop.163.com")));
            // untie ignores a trailing &KEYWORD= after the encrypted text.
            Assert.Equal("110", EntityEmail.untie(EntityEmail.encrypt("110") + "&KEYWORD="));
            Assert.Equal("", EntityEmail.encrypt(""));
        }
    }
}
