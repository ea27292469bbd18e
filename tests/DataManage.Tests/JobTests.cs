using System;
using System.Data;
using System.Xml;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.DBTEntity;
using SYRAVIO.VALBETOR.DataManage.Entity;
using Xunit;

namespace DataManage.Tests
{
    public class JobTests : DatabaseTest
    {
        private static string Job(int ID, string Name)
        {
            // Builds one job element. EnterpriseID is ID * 10, for example 101 gives 1010. The
            // "&amp;" in Description must be decoded to "&" on load.
            return "<job><ID>" + ID + "</ID><Name>" + Name + "</Name><EnterpriseName>公司" + ID + "</EnterpriseName><EnterpriseID>" + ID * 10
                + "</EnterpriseID><EnterpriseInfo>介绍</EnterpriseInfo><Type>软件</Type><Salary>面议</Salary><Scale>100人</Scale>"
                + "<Address>北京</Address><Degree>本科</Degree><OtherLanguage>英语</OtherLanguage><Description>写程序 &amp; 测试</Description>"
                + "<PubDate>2008-5-6</PubDate><TimeLimit>30天</TimeLimit><Experience>3年</Experience><AgeRequest>不限</AgeRequest>"
                + "<Amount>2</Amount><Status>1</Status></job>";
        }

        private static DataTable Jobs(int TaskID)
        {
            return EntityBaseID.GetTable("select * from Job where TaskID=" + TaskID + " order by JobID");
        }

        [Fact]
        public void SetJobTableAddsOnlyNewJobsOfTheTask()
        {
            // The XML follows a "^". Job IDs already stored for task 7 are not added again, but
            // the same JobID under task 8 is added.
            EntityJob.SetJobTable("head^<jobs>" + Job(101, "程序员") + Job(202, "测试员") + "</jobs>", 7, 1);
            EntityJob.SetJobTable("head^<jobs>" + Job(202, "测试员") + Job(303, "经理") + "</jobs>", 7, 2);
            EntityJob.SetJobTable("head^<jobs>" + Job(202, "测试员") + "</jobs>", 8, 1);
            // Input without "^" throws IndexOutOfRangeException and adds nothing.
            Assert.Throws<IndexOutOfRangeException>(() => EntityJob.SetJobTable("<jobs>" + Job(404, "无头") + "</jobs>", 7, 3));
            DataTable dt = Jobs(7);
            Assert.Equal(new object[] { 101, 202, 303 }, new object[] { Convert.ToInt32(dt.Rows[0]["JobID"]), Convert.ToInt32(dt.Rows[1]["JobID"]), Convert.ToInt32(dt.Rows[2]["JobID"]) });
            Assert.Single(Jobs(8).Rows);

            EntityJob Loaded = new EntityJob(Convert.ToInt32(dt.Rows[0]["ID"]));
            Assert.Equal(new object[] { "程序员", "介绍", "软件", "写程序 & 测试", "2008-5-6", "30天", 1 },
                new object[] { Loaded.TBName, Loaded.TBEnterpriseInfo, Loaded.TBType, Loaded.TBDescription, Loaded.TBPubDate, Loaded.TBTimeLimit, Loaded.TBStatus });

            // JobID 20 must be matched as a whole ID, not found inside 202. Rows are ordered by
            // JobID, so 20 comes first.
            EntityJob.SetJobTable("head^<jobs>" + Job(20, "助理") + "</jobs>", 7, 4); // 20 stands inside 202
            Assert.Equal(20, Convert.ToInt32(Jobs(7).Rows[0]["JobID"]));
        }

        [Fact]
        public void StatusIsMarkedForListedJobsAndOnlyRaised()
        {
            EntityJob.SetJobTable("head^<jobs>" + Job(101, "a") + Job(202, "b") + "</jobs>", 7, 1);
            EntityJob.SetJobTable("head^<jobs>" + Job(101, "a") + "</jobs>", 8, 1);
            // Sets Status 2 on the listed jobs of task 7 only. "x" is skipped without error, and
            // task 8's job 101 keeps 1.
            EntityJob.UpdateJobStatus("101,x", "7");
            Assert.Equal(new object[] { 2, 1, 1 }, new object[] { Convert.ToInt32(Jobs(7).Rows[0]["Status"]), Convert.ToInt32(Jobs(7).Rows[1]["Status"]), Convert.ToInt32(Jobs(8).Rows[0]["Status"]) });

            EntityDBTJob DBT = new InfoDataBase(EntityBase.DBO).DBTJob;
            // UpdateStatus only raises: 1 leaves 2 in place, while 3 replaces 1.
            DBT.UpdateStatus(101, 1);
            Assert.Equal(2, Convert.ToInt32(Jobs(7).Rows[0]["Status"]));
            DBT.UpdateStatus(202, 3);
            Assert.Equal(3, Convert.ToInt32(Jobs(7).Rows[1]["Status"]));
        }

        [Fact]
        public void MailXmlListsTheMailTasksAfterTheFirstAndTheSerialNumber()
        {
            // ResourceID 54 marks mail tasks. The first one is left out, and 'news' is not a mail
            // task.
            Insert("insert into Task(Name,ResourceID) values('first@a.com',54)");
            int Second = Insert("insert into Task(Name,ResourceID) values('second@a.com',54)");
            Insert("insert into Task(Name,ResourceID) values('news',1)");
            XmlDocument Xml = new XmlDocument();
            Xml.LoadXml(EntityJob.GetMaliXmlTable("<?xml version=\"1.0\"?><jobs><job id=\"1\"/></jobs>", "1", "ABCDEF"));
            XmlNodeList Mails = Xml.SelectNodes("/jobs/mail");
            Assert.Single(Mails);
            Assert.Equal(Second.ToString(), Mails[0].Attributes["id"].Value);
            Assert.Equal("second@a.com", Mails[0].Attributes["address"].Value);
            // The serial number ABCDEF is expected back as ABCdef.
            Assert.Equal("ABCdef", Xml.SelectSingleNode("/jobs/sn").Attributes["number"].Value);
        }
    }
}
