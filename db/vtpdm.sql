-- Schema for the site's SQL Server database (vtpdm), in T-SQL with SQL Server types,
-- and the rows of a fresh install. The SQL Server stand-in (stubs/SqlServer) creates
-- the database from this file on first start.
-- Every table and column below is one that the code's SQL, grids or readers use
-- (parts 001-013). The trial/licence tables (trial, vtpdm) live in the Access file
-- the licence checks read, not here.

-- Users. passWord holds DESHelper.EncryptDES(password, LDBcon.crppwd).
-- state: 1 active, 0 paused. approverYes: may check/approve.
CREATE TABLE vtUser (
  uid int IDENTITY(1,1) PRIMARY KEY,
  loginId nvarchar(50) NULL,
  passWord nvarchar(200) NULL,
  workno nvarchar(50) NULL,
  roleid int NULL,
  roleName nvarchar(50) NULL,
  uname nvarchar(50) NULL,
  company nvarchar(100) NULL,
  dept nvarchar(100) NULL,
  duty nvarchar(100) NULL,
  email nvarchar(200) NULL,
  phone nvarchar(50) NULL,
  mobile nvarchar(50) NULL,
  udate datetime NULL DEFAULT (getdate()),
  fpath nvarchar(500) NULL,
  state bit NULL DEFAULT (1),
  approverYes bit NULL DEFAULT (0),
  pspace int NULL,
  remindM float NULL,
  password_question nvarchar(200) NULL,
  password_answer nvarchar(200) NULL
);

-- Roles and their system rights (document.checkRight(loginid, "vtRole", right) tests right=1).
CREATE TABLE vtrole (
  roleid int IDENTITY(1,1) PRIMARY KEY,
  rolename nvarchar(50) NULL,
  roleType nvarchar(50) NULL,
  sys bit NULL DEFAULT (0),
  sysMgt bit NULL DEFAULT (0),
  folderMgt bit NULL DEFAULT (0),
  ftpMgt bit NULL DEFAULT (0),
  userRoleMgt bit NULL DEFAULT (0),
  othersMgt bit NULL DEFAULT (0),
  filemove bit NULL DEFAULT (0)
);

-- Document categories. The top node has fatherTreeName 'K0'. intnum is the zero-padded
-- running number of the category's file numbers (kept as text, its width matters).
CREATE TABLE vttree (
  treeid int IDENTITY(1,1) PRIMARY KEY,
  treeName nvarchar(100) NULL,
  fatherTreeName nvarchar(100) NULL,
  fatherTreeid int NULL,
  orderid int NULL DEFAULT (0),
  adder nvarchar(50) NULL,
  fileAdministrator nvarchar(50) NULL,
  fc nvarchar(50) NULL,
  fs nvarchar(50) NULL,
  intnum nvarchar(50) NULL,
  ftpPath nvarchar(500) NULL,
  fPath nvarchar(500) NULL,
  saveWay nvarchar(20) NULL,
  checker nvarchar(50) NULL,
  approver nvarchar(50) NULL,
  sender nvarchar(50) NULL,
  lendapprover nvarchar(50) NULL,
  updateapprover nvarchar(50) NULL,
  delapprover nvarchar(50) NULL
);

-- A role's rights on one category (read with Boolean.Parse, so bit).
CREATE TABLE vtfile_power (
  id int IDENTITY(1,1) PRIMARY KEY,
  roleid int NULL,
  treeid int NULL,
  adds bit NULL DEFAULT (0),
  reads bit NULL DEFAULT (0),
  lends bit NULL DEFAULT (0),
  download bit NULL DEFAULT (0),
  prints bit NULL DEFAULT (0),
  deletes bit NULL DEFAULT (0),
  attris bit NULL DEFAULT (0),
  attAdds bit NULL DEFAULT (0),
  attReads bit NULL DEFAULT (0),
  attdownload bit NULL DEFAULT (0),
  attPrints bit NULL DEFAULT (0),
  attDels bit NULL DEFAULT (0),
  verAdds bit NULL DEFAULT (0),
  verReads bit NULL DEFAULT (0),
  verdownload bit NULL DEFAULT (0),
  verPrints bit NULL DEFAULT (0),
  verDels bit NULL DEFAULT (0),
  relatedAdds bit NULL DEFAULT (0),
  relatedDels bit NULL DEFAULT (0),
  mapAdds bit NULL DEFAULT (0),
  mapDels bit NULL DEFAULT (0),
  editOffice bit NULL DEFAULT (0)
);

-- Audit log (BelveTia.insertvtLog).
CREATE TABLE vtLog (
  logid int IDENTITY(1,1) PRIMARY KEY,
  uname nvarchar(50) NULL,
  ip nvarchar(50) NULL,
  logContent nvarchar(max) NULL,
  logObject nvarchar(200) NULL,
  logDate datetime NULL DEFAULT (getdate())
);

-- Controlled documents. nvarchar1..8, date1, date2 are the custom fields of user_adds.
-- saveWay is database (fcontents), ftp (ftppath) or folder (fpath). del=1 when destroyed.
CREATE TABLE vtFile (
  id int IDENTITY(1,1) PRIMARY KEY,
  loginid nvarchar(50) NULL,
  fileno nvarchar(100) NULL,
  fname nvarchar(300) NULL,
  ffname nvarchar(300) NULL,
  treeid int NULL,
  treename nvarchar(100) NULL,
  sector nvarchar(100) NULL,
  people nvarchar(50) NULL,
  checker nvarchar(500) NULL,
  approver nvarchar(500) NULL,
  sender nvarchar(50) NULL,
  lendapprover nvarchar(50) NULL,
  updateapprover nvarchar(50) NULL,
  delapprover nvarchar(50) NULL,
  filestate nvarchar(20) NULL,
  version nvarchar(20) NULL,
  ftype nvarchar(20) NULL,
  bytes float NULL,
  cdate datetime NULL DEFAULT (getdate()),
  keywords nvarchar(500) NULL,
  note nvarchar(max) NULL,
  nvarchar1 nvarchar(500) NULL,
  nvarchar2 nvarchar(500) NULL,
  nvarchar3 nvarchar(500) NULL,
  nvarchar4 nvarchar(500) NULL,
  nvarchar5 nvarchar(500) NULL,
  nvarchar6 nvarchar(500) NULL,
  nvarchar7 nvarchar(500) NULL,
  nvarchar8 nvarchar(500) NULL,
  date1 datetime NULL,
  date2 datetime NULL,
  saveWay nvarchar(20) NULL,
  fcontents image NULL,
  ftppath nvarchar(500) NULL,
  fpath nvarchar(500) NULL,
  orderid int NULL DEFAULT (0),
  del bit NULL DEFAULT (0),
  delDate datetime NULL
);

-- Old versions of a document.
CREATE TABLE oldversion (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  fname nvarchar(300) NULL,
  ffname nvarchar(300) NULL,
  version nvarchar(20) NULL,
  ftype nvarchar(20) NULL,
  bytes float NULL,
  cdate datetime NULL DEFAULT (getdate()),
  udate datetime NULL,
  people nvarchar(50) NULL,
  people2 nvarchar(50) NULL,
  memo nvarchar(max) NULL,
  saveWay nvarchar(20) NULL,
  fcontents image NULL,
  ftppath nvarchar(500) NULL,
  fpath nvarchar(500) NULL
);

-- Attachments of a document.
CREATE TABLE attfile (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  attfname nvarchar(300) NULL,
  attffname nvarchar(300) NULL,
  ftype nvarchar(20) NULL,
  bytes float NULL,
  adder nvarchar(50) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  saveWay nvarchar(20) NULL,
  fcontents image NULL,
  ftppath nvarchar(500) NULL,
  fpath nvarchar(500) NULL
);

-- BOM file of a document.
CREATE TABLE bom (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  bname nvarchar(300) NULL,
  adder nvarchar(50) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  saveWay nvarchar(20) NULL,
  ftype nvarchar(20) NULL,
  bytes float NULL,
  fcontents image NULL
);

-- Related documents.
CREATE TABLE related (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  fname nvarchar(300) NULL,
  rfileno nvarchar(100) NULL,
  rfname nvarchar(300) NULL,
  adder nvarchar(50) NULL,
  cdate datetime NULL DEFAULT (getdate())
);

-- A document mapped into more categories.
CREATE TABLE toTree (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  fname nvarchar(300) NULL,
  adder nvarchar(50) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  toTreeid int NULL,
  totreename nvarchar(100) NULL
);

-- Users denied one document.
CREATE TABLE noRightFile (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  forbidLoginid nvarchar(50) NULL,
  adder nvarchar(50) NULL,
  cdate datetime NULL DEFAULT (getdate())
);

-- Review and approval queue. state: 待审, 待批, 审核同意, 批准同意, 审核退回, 批准退回,
-- 审核转他人, 批准转他人, 中止. from_bit/from_id: passed on from row from_id.
CREATE TABLE toapproveFile (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  leaderid nvarchar(50) NULL,
  state nvarchar(20) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  udate datetime NULL,
  leaderword nvarchar(max) NULL,
  from_bit bit NULL DEFAULT (0),
  from_id int NULL
);

-- Modification (lenderState 修改) and destruction (lenderState 销毁) requests.
CREATE TABLE fileapp (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  fname nvarchar(300) NULL,
  lenderid nvarchar(50) NULL,
  approverid nvarchar(50) NULL,
  state nvarchar(20) NULL,
  lenderState nvarchar(20) NULL,
  lendReason nvarchar(max) NULL,
  leaderReason nvarchar(max) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  adate datetime NULL,
  from_bit bit NULL DEFAULT (0),
  from_id int NULL
);

-- Borrow requests.
CREATE TABLE lentfile (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  fname nvarchar(300) NULL,
  lenderId nvarchar(50) NULL,
  approverId nvarchar(50) NULL,
  state nvarchar(20) NULL,
  returned bit NULL DEFAULT (0),
  lendReason nvarchar(max) NULL,
  leaderReason nvarchar(max) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  adate datetime NULL,
  edate datetime NULL,
  prints bit NULL DEFAULT (0),
  downloads bit NULL DEFAULT (0),
  del bit NULL DEFAULT (0),
  from_bit bit NULL DEFAULT (0),
  from_id int NULL
);

-- Documents sent to users. reads is the text 未读 or 已读.
CREATE TABLE sentfile (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  fname nvarchar(300) NULL,
  sender nvarchar(50) NULL,
  senderName nvarchar(50) NULL,
  senderword nvarchar(max) NULL,
  receiver nvarchar(50) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  reads nvarchar(10) NULL,
  eDate datetime NULL,
  prints bit NULL DEFAULT (0),
  downloads bit NULL DEFAULT (0),
  withDrawal bit NULL DEFAULT (0)
);

-- Send groups (dictionary 文件发送组别 names the groups).
CREATE TABLE sendGroup (
  id int IDENTITY(1,1) PRIMARY KEY,
  groupName nvarchar(100) NULL,
  loginid nvarchar(50) NULL
);

-- Internal mail. urgent, reads, toDo and del are read with Convert.ToBoolean.
CREATE TABLE msg (
  id int IDENTITY(1,1) PRIMARY KEY,
  receiverid nvarchar(50) NULL,
  senderid nvarchar(50) NULL,
  topic nvarchar(300) NULL,
  contents nvarchar(max) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  urgent bit NULL DEFAULT (0),
  attId int NULL,
  toDo bit NULL DEFAULT (0),
  reads bit NULL DEFAULT (0),
  del bit NULL DEFAULT (0)
);

-- Mail attachments, always kept in the database (openDoc.aspx?from=msgAttachs reads saveWay).
-- The site stores the content in fcontents, the briledor and eltenor libraries in attachs.
CREATE TABLE msgAttachs (
  id int IDENTITY(1,1) PRIMARY KEY,
  attName nvarchar(300) NULL,
  ftype nvarchar(20) NULL,
  saveWay nvarchar(20) NULL DEFAULT ('database'),
  fcontents image NULL,
  attachs image NULL
);

-- A user's outside mailbox settings.
CREATE TABLE emailAddr (
  id int IDENTITY(1,1) PRIMARY KEY,
  loginid nvarchar(50) NULL,
  email nvarchar(200) NULL,
  smtp nvarchar(200) NULL,
  pop3 nvarchar(200) NULL,
  userid nvarchar(200) NULL,
  password nvarchar(200) NULL
);

-- Only emptied by the system initialisation.
CREATE TABLE email (
  id int IDENTITY(1,1) PRIMARY KEY
);

CREATE TABLE emailAttachment (
  id int IDENTITY(1,1) PRIMARY KEY
);

-- Data dictionaries and their values. mapDataName/mapNameValue map a value to a value
-- of another dictionary (部门代码 -> 部门, 公司代码 -> 公司).
CREATE TABLE dataDic (
  dataid int IDENTITY(1,1) PRIMARY KEY,
  dataname nvarchar(100) NULL,
  datadescription nvarchar(500) NULL
);

CREATE TABLE dataDetails (
  id int IDENTITY(1,1) PRIMARY KEY,
  dataname nvarchar(100) NULL,
  nameValue nvarchar(200) NULL,
  orderid int NULL DEFAULT (0),
  mapDataName nvarchar(100) NULL,
  mapNameValue nvarchar(200) NULL
);

-- Custom document fields: vtfile_name is nvarchar1..8, date1 or date2 of vtFile.
CREATE TABLE user_adds (
  id int IDENTITY(1,1) PRIMARY KEY,
  vtfile_name nvarchar(50) NULL,
  show_name nvarchar(100) NULL,
  ntype nvarchar(20) NULL,
  drop_yes bit NULL DEFAULT (0),
  dataDic_name nvarchar(100) NULL,
  default_value nvarchar(200) NULL,
  adder nvarchar(50) NULL,
  cdate datetime NULL DEFAULT (getdate())
);

-- Personal folders. The top folder of a user has tops=1.
CREATE TABLE pFolder (
  folderid int IDENTITY(1,1) PRIMARY KEY,
  folderName nvarchar(200) NULL,
  fatherFolderId int NULL DEFAULT (0),
  ownerloginid nvarchar(50) NULL,
  fPath nvarchar(500) NULL,
  ftpPath nvarchar(500) NULL,
  saveWay nvarchar(20) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  tops int NULL DEFAULT (0)
);

-- Personal files (folderno is pFolder.folderid).
CREATE TABLE pfile (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  fname nvarchar(300) NULL,
  folderno int NULL,
  ftype nvarchar(20) NULL,
  bytes float NULL,
  version nvarchar(20) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  saveWay nvarchar(20) NULL,
  fcontents image NULL,
  fPath nvarchar(500) NULL,
  ftpPath nvarchar(500) NULL
);

-- Personal folders shared with other users.
CREATE TABLE pFolderPower (
  id int IDENTITY(1,1) PRIMARY KEY,
  folderid int NULL,
  ownerloginid nvarchar(50) NULL,
  loginid nvarchar(50) NULL
);

-- Comments on personal files.
CREATE TABLE pl_pfile (
  id int IDENTITY(1,1) PRIMARY KEY,
  fileno nvarchar(100) NULL,
  loginid nvarchar(50) NULL,
  views nvarchar(max) NULL,
  cdate datetime NULL DEFAULT (getdate())
);

-- Notices.
CREATE TABLE notice (
  id int IDENTITY(1,1) PRIMARY KEY,
  theme nvarchar(300) NULL,
  person nvarchar(50) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  udate datetime NULL,
  edate datetime NULL,
  contents nvarchar(max) NULL
);

-- FTP servers. ftpDefault=1 marks the one in use.
CREATE TABLE ftplogin (
  id int IDENTITY(1,1) PRIMARY KEY,
  ftpname nvarchar(100) NULL,
  ftppath nvarchar(500) NULL,
  ftplogin nvarchar(100) NULL,
  ftppwd nvarchar(200) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  cloginid nvarchar(50) NULL,
  ftpDefault bit NULL DEFAULT (0)
);

-- FTP folders.
CREATE TABLE ftp (
  id int IDENTITY(1,1) PRIMARY KEY,
  ftpName nvarchar(200) NULL,
  fatherid int NULL DEFAULT (0),
  ftpPath nvarchar(500) NULL,
  cdate datetime NULL DEFAULT (getdate()),
  cloginid nvarchar(50) NULL,
  tops int NULL DEFAULT (0)
);

-- File extension -> open method (0-直接打开, 1-Office控件打开, 2-浏览控件打开).
CREATE TABLE ftype (
  id int IDENTITY(1,1) PRIMARY KEY,
  ftype nvarchar(20) NULL,
  openWay nvarchar(50) NULL
);

-- Backup settings (one row).
CREATE TABLE b_data (
  id int IDENTITY(1,1) PRIMARY KEY,
  b_path nvarchar(500) NULL,
  b_period nvarchar(50) NULL,
  b_days int NULL,
  b_auto bit NULL DEFAULT (0),
  adder nvarchar(50) NULL,
  ftp_path nvarchar(500) NULL,
  folder_path nvarchar(500) NULL
);

-- Personal-file FTP settings read by the eltenor control.
CREATE TABLE sys (
  id int IDENTITY(1,1) PRIMARY KEY,
  pfileFtp nvarchar(500) NULL,
  pfileFtpAdmin nvarchar(100) NULL,
  pfileFtpPwd nvarchar(200) NULL
);

-- Fresh install.
-- The db_owner role (roleid 1) with every system right.
INSERT INTO vtrole (rolename, roleType, sys, sysMgt, folderMgt, ftpMgt, userRoleMgt, othersMgt, filemove) VALUES (N'db_owner', N'系统角色', 1, 1, 1, 1, 1, 1, 1);
-- The default FTP server (start.sh's, serving the site folder web/) and the top category (treeid 1,
-- father 'K0') with the FTP path and folder that sysFtp.aspx sets for a default server.
INSERT INTO ftplogin (ftpname, ftppath, ftplogin, ftppwd, cloginid, ftpDefault) VALUES (N'local', N'ftp://127.0.0.1:2121', N'vtftp', N'vtftp', N'admin', 1);
INSERT INTO vttree (treeName, fatherTreeName, fatherTreeid, orderid, adder, fileAdministrator, ftpPath, fPath) VALUES (N'文件类别', N'K0', 0, 0, N'admin', N'admin', N'ftp://127.0.0.1:2121/ftpFiles', N'../folderFiles');
-- User admin, password admin: passWord = DESHelper.EncryptDES("admin", LDBcon.crppwd).
INSERT INTO vtUser (loginId, passWord, workno, roleid, roleName, uname, fpath, state, approverYes, pspace) VALUES (N'admin', N'Ed0Q/ZO+9mM=', N'admin', 1, N'db_owner', N'admin', N'../users/admin', 1, 1, 100);
-- admin's top personal folder, as addUser makes it for a new user.
INSERT INTO pFolder (folderName, fatherFolderId, ownerloginid, fPath, saveWay, tops) VALUES (N'admin的文件夹', 0, N'admin', N'../users/admin', N'folder', 1);
-- db_owner's rights on the top category (the row sysInitial keeps).
INSERT INTO vtfile_power (roleid, treeid, adds, reads, lends, download, prints, deletes, attris, attAdds, attReads, attdownload, attPrints, attDels, verAdds, verReads, verdownload, verPrints, verDels, relatedAdds, relatedDels, mapAdds, mapDels, editOffice) VALUES (1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
-- The dictionaries the code reads by these fixed names (values are added on the dictionary pages).
INSERT INTO dataDic (dataname, datadescription) VALUES (N'公司', N'公司名称');
INSERT INTO dataDic (dataname, datadescription) VALUES (N'部门', N'部门名称');
INSERT INTO dataDic (dataname, datadescription) VALUES (N'职务', N'职务名称');
INSERT INTO dataDic (dataname, datadescription) VALUES (N'公司代码', N'公司的文件编号代码');
INSERT INTO dataDic (dataname, datadescription) VALUES (N'部门代码', N'部门的文件编号代码');
INSERT INTO dataDic (dataname, datadescription) VALUES (N'文件发送组别', N'文件发送组');
-- system management, part 2
INSERT INTO ftp (ftpName, fatherid, ftpPath, cloginid, tops) VALUES (N'ftp根目录', 0, N'ftp://127.0.0.1:2121/', N'admin', 1);
