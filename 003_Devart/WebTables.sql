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
