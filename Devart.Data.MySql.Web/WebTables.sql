-- Tables the web providers of Devart.Data.MySql.Web read and write.
CREATE TABLE aspnet_sitemap (
  nodeid INT NOT NULL PRIMARY KEY,
  applicationname VARCHAR(255) NOT NULL,
  parentnodeid INT NULL,
  url VARCHAR(255) NULL,
  name VARCHAR(255) NULL,
  description TEXT NULL,
  roles TEXT NULL,
  KEY ix_aspnet_sitemap_parent (applicationname, parentnodeid)
);
CREATE TABLE aspnet_personalization_shared (
  applicationname VARCHAR(255) NOT NULL,
  path VARCHAR(255) NOT NULL,
  pagesettings LONGBLOB NOT NULL,
  lastupdateddate DATETIME NOT NULL,
  PRIMARY KEY (applicationname, path)
);
CREATE TABLE aspnet_personalization_user (
  applicationname VARCHAR(255) NOT NULL,
  path VARCHAR(255) NOT NULL,
  username VARCHAR(255) NOT NULL,
  pagesettings LONGBLOB NOT NULL,
  lastupdateddate DATETIME NOT NULL,
  PRIMARY KEY (applicationname, path, username)
);
CREATE TABLE aspnet_webevent_events (
  eventid CHAR(32) NOT NULL PRIMARY KEY,
  eventtimeutc DATETIME NOT NULL,
  eventtime DATETIME NOT NULL,
  eventtype VARCHAR(255) NOT NULL,
  eventsequence DECIMAL(19,0) NOT NULL,
  eventoccurrence DECIMAL(19,0) NOT NULL,
  eventcode INT NOT NULL,
  eventdetailcode INT NOT NULL,
  message VARCHAR(1024) NULL,
  applicationpath VARCHAR(255) NULL,
  applicationvirtualpath VARCHAR(255) NULL,
  machinename VARCHAR(255) NOT NULL,
  requesturl VARCHAR(1024) NULL,
  exceptiontype VARCHAR(255) NULL,
  details LONGTEXT NULL
);
