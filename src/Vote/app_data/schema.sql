-- Database of the voting site (T-SQL).
create table users_users(
uid int identity(1,1) primary key,
username nvarchar(50),
password nvarchar(50),
displayname nvarchar(50),
office nvarchar(50),
fax nvarchar(50),
tel nvarchar(50),
email nvarchar(100),
department nvarchar(50),
avtor nvarchar(200),
sex nvarchar(10),
title nvarchar(50),
staffcode nvarchar(50),
createdate datetime,
lastlogin datetime,
ip nvarchar(50),
intro ntext,
logintimes int default 0,
ismgr int default 0,
issec int default 0,
isstaff int default 0
)
GO
create view v_users as select users_users.*, users_users.department as deptname from users_users
GO
create table users_roles(id int identity(1,1) primary key, rolename nvarchar(50), issystem int default 0, roletype nvarchar(50))
GO
insert into users_roles(rolename, issystem, roletype) values('administrators', 1, 'system')
GO
create table users_usersinroles(uid int, rolename nvarchar(50))
GO
create table users_dept(id int identity(1,1) primary key, catname nvarchar(50), orderid int default 0)
GO
create table users_getpwd(uid int, display int, adddate datetime default getdate())
GO
create table users_releation(mgrid int, secid int)
GO
create table vote_category(id int identity(1,1) primary key, name nvarchar(50), orderid int default 0)
GO
create table vote_subject(id int identity(1,1) primary key, catid int, votename nvarchar(100), iscurrent int default 0, commset int default 0)
GO
create table vote_candidate(
id int identity(1,1) primary key,
username nvarchar(50),
staffcode nvarchar(50),
dept nvarchar(50),
intro ntext,
image_small nvarchar(200),
image_big nvarchar(200),
orderid int default 0,
sid int,
polling int default 0
)
GO
create table vote_users(id int identity(1,1) primary key, username nvarchar(50), staffcode nvarchar(50), dept nvarchar(50), pwd nvarchar(50))
GO
create table po_comm(
id int identity(1,1) primary key,
uid int,
ip nvarchar(50),
ipaddress nvarchar(100),
createdate datetime,
contents ntext,
nickname nvarchar(50),
ispass int default 0
)
GO
create view po_staff as select * from vote_candidate
GO
create view po_config as select * from vote_subject
GO
