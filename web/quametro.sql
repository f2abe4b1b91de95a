create table admins (adminid int identity(1,1) primary key, adminuser nvarchar(50), adminpass nvarchar(50), adminroles int);
create table users (userid int identity(1,1) primary key, username nvarchar(50), userpass nvarchar(50), useremail nvarchar(100), usersite nvarchar(255), userurl nvarchar(255), usershow ntext, userip nvarchar(50));
create table types (typeid int identity(1,1) primary key, typename nvarchar(50), typeorder int default 0);
create table blogs (blogid int identity(1,1) primary key, blogtitle nvarchar(255), blogtypeid int, bloginfo ntext, blogupfile nvarchar(255) default '', bloguser nvarchar(50), bloghot int default 0, blogreplysum int default 0, blogtime datetime default getdate(), blogor int default 0);
create table replys (replyid int identity(1,1) primary key, replyinfo ntext, replyblogid int, replyuser nvarchar(50), replytime datetime default getdate());
create table sums (sumid int identity(1,1) primary key, sumuser int default 0, sumblog int default 0, sumreply int default 0, sumip int default 0);
create table urls (urlsite nvarchar(255), urltime datetime default getdate());
