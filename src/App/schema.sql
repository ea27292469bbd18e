-- 数据库结构（SQLite），新数据库上执行一次
create table [Resource] (
    [ID] integer primary key autoincrement,
    [Name] varchar(50) default '',
    [Type] int default 0,
    [DataTableName] varchar(50) default 'TaskData'
);
create table [Task] (
    [ID] integer primary key autoincrement,
    [Name] varchar(255) default '',
    [ResourceID] int default 0,
    [Condition] text default '',
    [AutoSearch] varchar(255) default '',
    [AutoDispose] varchar(50) default '',
    [AutoSave] varchar(255) default '',
    [ParentID] int default 0,
    [SearchIndex] int default 0,
    [LastExecuteTime] datetime
);
create table [TaskWebSite] (
    [ID] integer primary key autoincrement,
    [TaskID] int default 0,
    [WebSiteID] int default 0
);
create table [TaskData] (
    [ID] integer primary key autoincrement,
    [TaskID] int default 0,
    [Title] varchar(255) default '',
    [URL] varchar(255) default '',
    [Desc] text default '',
    [Content] text default '',
    [CreateTime] datetime default (datetime('now','localtime')),
    [Author] varchar(255) default '',
    [Source] text default '',
    [SourceReleaseTime] varchar(50) default '',
    [Image] varchar(255) default '',
    [SourceFile] varchar(255) default '',
    [IsChangeText] bit default 0,
    [Keywords] text default '',
    [Status] int default 0,
    [IsSaved] bit default 0,
    [Score] float default 0,
    [DisposeStatus] int default 0,
    [hashcode] int default 0,
    [SearchIndex] int default 0,
    [LastSearchIndex] int default 0,
    [ReadSign] int default 0,
    [KeywordScore] float default 0,
    [RedundanceKeys] text default ''
);
create table [Directory] (
    [ID] integer primary key autoincrement,
    [Name] varchar(255) default '',
    [Desc] text default '',
    [ParentID] int default 0,
    [TagType] int default 0
);
create table [DataTable] (
    [ID] integer primary key autoincrement,
    [Title] varchar(255) default '',
    [URL] varchar(255) default '',
    [Desc] text default '',
    [Content] text default '',
    [CreateTime] datetime default (datetime('now','localtime')),
    [Author] varchar(255) default '',
    [Source] varchar(255) default '',
    [SourceReleaseTime] varchar(50) default '',
    [Image] varchar(255) default '',
    [SourceFile] varchar(255) default '',
    [IsChangeText] bit default 0,
    [DirectoryID] int default 0,
    [BrowseTimes] int default 0,
    [TagType] int default 0,
    [Upload] int default 0,
    [ResourceID] int default 0
);
create table [Tags] (
    [ID] integer primary key autoincrement,
    [Name] varchar(255) default '',
    [Initial] varchar(50) default ''
);
create table [DataTags] (
    [ID] integer primary key autoincrement,
    [DataTableID] int default 0,
    [TagsID] int default 0
);
create table [WebSite] (
    [ID] integer primary key autoincrement,
    [Name] varchar(255) default '',
    [Url] varchar(255) default '',
    [OtherInfo] text default '',
    [ParentID] int default 0
);
create table [LWebSite] (
    [ID] integer primary key autoincrement,
    [Name] varchar(255) default '',
    [Url] varchar(255) default '',
    [OtherInfo] text default '',
    [ParentID] int default 0
);
create table [SiteGroup] (
    [ID] integer primary key autoincrement,
    [Name] varchar(255) default '',
    [Desc] text default '',
    [ParentID] int default 0,
    [charge] int default 0
);
create table [Rule] (
    [ID] integer primary key autoincrement,
    [GroupID] int default 0
);
create table [Job] (
    [ID] integer primary key autoincrement,
    [TaskID] int default 0,
    [JobID] int default 0,
    [Name] varchar(255) default '',
    [EnterpriseName] varchar(255) default '',
    [EnterpriseID] varchar(50) default '',
    [EnterpriseInfo] text default '',
    [Type] varchar(255) default '',
    [Salary] varchar(255) default '',
    [Scale] varchar(255) default '',
    [Address] varchar(255) default '',
    [Degree] varchar(255) default '',
    [Language] varchar(255) default '',
    [OtherLanguage] varchar(255) default '',
    [Description] text default '',
    [PubDate] varchar(50) default '',
    [TimeLimit] varchar(50) default '',
    [Position] varchar(255) default '',
    [Experience] varchar(255) default '',
    [AgeRequest] varchar(255) default '',
    [Amount] varchar(50) default '',
    [Status] int default 0,
    [SearchIndex] int default 0,
    [LastSearchIndex] int default 0,
    [Score] int default 0
);
create table [Email] (
    [ID] integer primary key autoincrement,
    [Name] varchar(255) default '',
    [Addresser] varchar(255) default '',
    [Recipients] varchar(255) default '',
    [Time] datetime default (datetime('now','localtime')),
    [Content] text default '',
    [Slave] text default '',
    [TaskID] int default 0,
    [Type] int default 0,
    [Max] int default 0,
    [ReadState] int default 0,
    [SearchIndex] int default 0
);
create table [DownloadHistory] (
    [ID] integer primary key autoincrement,
    [Url] varchar(255) default '',
    [LastModify] varchar(50) default '',
    [Encoding] varchar(50) default ''
);
create table [TaskDownloadHistory] (
    [ID] integer primary key autoincrement,
    [TaskID] int default 0,
    [DownloadID] int default 0
);
-- 删除数据时同时删除其标签关联
create trigger [DataTableDelete] after delete on [DataTable]
begin
    delete from [DataTags] where [DataTableID]=old.[ID];
end;
