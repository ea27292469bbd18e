/*
 * Maps rows of the Email table onto an entity and fills that table from a POP3 mailbox.
 * GetMailContent decodes the task's connection settings with untie, walks the mailbox from the
 * highest message number down, skips mails IsRepeat finds already stored, saves attachments under
 * a per-task folder and inserts each new mail with AddEntity. Progress goes out through
 * IMailProgress, and stopping is polled through DelIsStop before each message. DeleteSlave later
 * removes the folder holding a mail's attachments.
 */
using System;
using System.Data;
using OpenPOP;
using System.Text;
using System.IO;
using OpenPOP.POP3;
using OpenPOP.MIMEParser;
using System.Collections.Generic;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Comm;



namespace SYRAVIO.VALBETOR.DataManage.Entity {
    public class EntityEmail : EntityBaseIDName {
        private string addresser, recipients;
        private DateTime time;
        private string content;
        private int taskID;
        private int type;
        /// <summary>
        /// Starts empty rather than null, since attachment paths are appended to it and DeleteSlave
        /// compares it with the empty string.
        /// </summary>
        private string slave = "";
        private long max;
        private int readState;
        private int searchIndex;

        public EntityEmail() { }
        public EntityEmail(int id) : base(id) { }

        #region 属性
        public string TBAddresser {
            get { return addresser; }
            set { addresser = value; }
        }
        public string TBRecipients {
            get { return recipients; }
            set { recipients = value; }
        }
        public DateTime TBTime {
            get { return time; }
            set { time = value; }
        }
        public string TBContent {
            get { return content; }
            set { content = value; }
        }
        public string TBSlave {
            get { return slave; }
            set { slave = value; }
        }
        public int TBTaskID {
            get { return taskID; }
            set { taskID = value; }
        }
        public int TBType {
            get { return type; }
            set { type = value; }
        }
        public long TBMax {
            get { return max; }
            set { max = value; }
        }
        public int TBReadState {
            get { return readState; }
            set { readState = value; }
        }
        public int TBSearchIndex {
            get { return searchIndex; }
            set { searchIndex = value; }
        }



        #endregion

        /// <summary>
        /// An empty or non-numeric value in any of the numeric or time columns makes Convert throw
        /// here.
        /// </summary>
        protected override bool SetEntity(DataRow dr) {
            if (base.SetEntity(dr)) {
                addresser = dr["addresser"].ToString();
                recipients = dr["recipients"].ToString();
                time = Convert.ToDateTime(dr["time"].ToString());
                content = dr["content"].ToString();
                slave = dr["slave"].ToString();
                taskID = Convert.ToInt32(dr["taskID"].ToString());
                type = Convert.ToInt32(dr["type"].ToString());
                max = Convert.ToInt64(dr["max"].ToString());
                readState = Convert.ToInt32(dr["readState"].ToString());
                searchIndex = Convert.ToInt32(dr["SearchIndex"].ToString());
                return true;
            }
            else return false;
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        public void DeleteSlave() {
            if (TBSlave != "") {
                // Takes the first stored path and cuts out the folder segment between its last two
                // slashes, e.g. "sourcefile/sourceMail/7/20010101000000/a.doc" gives
                // "/20010101000000"; that folder is then deleted with everything in it.
                int prev = TBSlave.Split(',')[0].LastIndexOf("/"),
                    next = TBSlave.Split(',')[0].LastIndexOf("/", prev - 1);
                string dir = ReadWriteConfig.ApplicationPath + "sourcefile/sourceMail/" + TBTaskID + "/" + TBSlave.Split(',')[0].Substring(next, prev - next);
                // 如果文件夹存在 删除带文件夹
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
        /// <summary>
        /// 取邮件内容
        /// </summary>
        /// <param name="task"></param>
        /// <param name="imp"></param>
        /// <param name="dis"></param>
        public static void GetMailContent(EntityTask task, IMailProgress imp, DelIsStop dis) {
            string condition = task.TBCondition;
            // TBCondition holds comma-separated Base64 fields: 0 is the server, 2 the user name
            // and 3 the password; only with exactly six fields does field 5 give the port, taken
            // before any '|', otherwise port 110 is used.
            string address = untie(condition.Split(',')[0]), username = untie(condition.Split(',')[2]),
                password = untie(condition.Split(',')[3]), port = "110";
            if (condition.Split(',').Length == 6)
                port = untie(condition.Split(',')[5]).Split('|')[0];
            POPClient pop = new POPClient();
            pop.Disconnect();
            pop.Connect(address, Convert.ToInt32(port));
            pop.Authenticate(username, password);
            int count = pop.GetMessageCount();
            // The first call passes the total as count + 1: one step per message plus a final one
            // after QUIT.
            imp.TaskProgressChanged(-10, count + 1);
            string fileaddress = ReadWriteConfig.ApplicationPath + "sourcefile/sourceMail/" + task.TBID;
            bool stopped = false;
            // Counts down from the highest message number; once stopping is requested the loop
            // keeps running only to advance progress, and the stopped flag later prevents deleting
            // mail from the server.
            for (int i = count; i >= 1; i--) {
                imp.TaskProgressChanged(-10, -1);
                if (dis()) {
                    stopped = true;
                    continue;
                }
                Message message = pop.GetMessage(i, false);
                if (message != null) {
                    EntityEmail em = new EntityEmail();
                    em.TBName = message.Subject;
                    try {
                        em.TBTime = Convert.ToDateTime(message.Date.Trim());
                    }
                    catch {
                        // A date that cannot be parsed falls back to 2001-01-01, and that value
                        // still feeds the duplicate check.
                        em.TBTime = Convert.ToDateTime("2001-1-1");
                    }
                    em.TBMax = message.ContentLength;    //大小
                    // Subject, date and size together within one task identify a mail already
                    // stored; only unseen mails are built and inserted.
                    if (IsRepeat(em.TBName, em.TBTime, em.TBMax, task.TBID) == 0) {
                        em.TBAddresser = "\"" + message.From + "\"<" + message.FromEmail + ">";
                        if (message.TO.Length > 0) em.TBRecipients = message.TO[0];
                        else em.TBRecipients = "";
                        em.TBContent = message.MessageBody.Count > 0 ? (string)message.MessageBody[0] : "";
                        // A second body part, when present, replaces the first.
                        em.TBContent = message.MessageBody.Count > 1 ? (string)message.MessageBody[1] : em.TBContent;
                        // A body beginning with "t-size:12px'>" gets "<font style='fon" put in
                        // front, so it starts with "<font style='font-size:12px'>".
                        if (em.TBContent.IndexOf("t-size:12px'>") == 0) {
                            em.TBContent = "<font style='fon" + em.TBContent;
                        }
                        em.TBTaskID = task.TBID;
                        em.TBType = 0;
                        em.TBSearchIndex = task.TBSearchIndex;
                        for (int n = 0; n < message.AttachmentCount; n++) {
                            Attachment attachment = message.GetAttachment(n);
                            string filename = Path.GetFileName(message.GetAttachmentFileName(attachment));
                            if (filename.ToLower() != "body.htm") {
                                // Attachments go into a folder named after the mail's time with
                                // spaces, colons and slashes taken out, so the name depends on the
                                // culture's date format.
                                string newfile = fileaddress + "/" + em.TBTime.ToString().Replace(" ", "").Replace(":", "").Replace("/", "");
                                if (!Directory.Exists(newfile)) Directory.CreateDirectory(newfile);
                                message.SaveAttachment(attachment, newfile + "/" + filename);
                                // The Replace here applies only to the comma literal, so each full
                                // path is appended with a trailing comma; the application prefix
                                // is stripped after the loop.
                                em.TBSlave = em.TBSlave + newfile + "/" + filename + ",".Replace(fileaddress, "");
                            }
                        }
                        // Drops the last comma and makes every path relative to ApplicationPath.
                        if (em.TBSlave != "") em.TBSlave = em.TBSlave.Remove(em.TBSlave.LastIndexOf(","), 1).Replace(ReadWriteConfig.ApplicationPath, "");
                        em.AddEntity("TBName,TBAddresser,TBRecipients,TBTime,TBContent,TBTaskID,TBType,TBSlave,TBMax,TBSearchIndex");
                    }
                }
            }
            // Mail is deleted from the server only when there was some, the loop was not stopped
            // and the task's TBAutoDispose is false.
            if (count > 0 && !stopped && !Convert.ToBoolean(task.TBAutoDispose)) pop.DeleteAllMessages();
            pop.QUIT();
            imp.TaskProgressChanged(-10, -1);
        }

        /// <summary>
        /// 判断邮件标题和时间是否重复
        /// </summary>
        /// <param name="name"></param>
        /// <param name="time"></param>
        /// <returns>0-未重复 其它为已重复</returns>
        public static int IsRepeat(string name, DateTime time, long mailmax, int taskid) {
            // Name, time and size go in as parameters, while the integer task ID is joined into
            // the text; the result is the first matching ID, or 0 when none matches.
            string sql = "select ID from [Email] where name=@name and time=@time and max=@max and taskid=" + taskid;
            string[] str = { "@name", "@time", "@max" };
            object[] obj = { name, time, mailmax };
            DataTable dt = GetTable(sql, str, obj);
            if (dt.Rows.Count > 0) return Convert.ToInt32(dt.Rows[0][0]);
            else return 0;
        }

        /// <summary>
        /// Encodes the string's UTF-16LE bytes as Base64, e.g. "A" becomes "QQA="; an empty string
        /// is returned unchanged.
        /// </summary>
        public static string encrypt(string str) {
            if (str == "") return str;
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(str));
        }
        public static string untie(string str) {
            if (str == "") return str;
            // Reverses encrypt after removing any "&KEYWORD=" marker; input that is not valid
            // Base64 throws FormatException.
            return Encoding.Unicode.GetString(Convert.FromBase64String(str.Replace("&KEYWORD=", "")));
        }

        public interface IMailProgress {
            void TaskProgressChanged(int NowIndex, int Sum);
        }
        public delegate bool DelIsStop();
    }
}
