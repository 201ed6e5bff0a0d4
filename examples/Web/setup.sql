-- The example site's data: run after Devart.Data.MySql.Web/WebTables.sql in the database web_site.
CREATE TABLE products (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(60) NOT NULL,
  price DECIMAL(10,2) NOT NULL
);
INSERT INTO products (name, price) VALUES
  ('Anchor', 12.50), ('Bucket', 4.20), ('Compass', 31.00), ('Deck brush', 9.90), ('Echo sounder', 189.00),
  ('Flag', 15.00), ('Gloves', 7.75), ('Hammock', 42.00), ('Inflatable', 640.00), ('Jib sheet', 23.40),
  ('Knife', 18.60), ('Lantern', 27.30), ('Mooring line', 35.10), ('Nautical chart', 14.90), ('Oar', 56.00),
  ('Paddle', 38.50), ('Quick link', 3.10), ('Rope', 21.00), ('Sail bag', 25.80), ('Tiller', 74.00),
  ('Umbrella', 19.90), ('VHF radio', 149.00), ('Winch handle', 33.00);
INSERT INTO aspnet_sitemap (nodeid, applicationname, parentnodeid, url, name, description, roles) VALUES
  (1, '/', NULL, '~/Default.aspx', 'Products', NULL, NULL),
  (2, '/', 1, '~/Cache.aspx', 'Cached summary', 'Product summary kept in the cache until the table changes', NULL),
  (3, '/', 1, '~/About.aspx', 'About', 'What this site shows', '*'),
  (4, '/', 3, '~/About.aspx?part=sitemap', 'Site map', 'How the menu is built', NULL),
  (5, '/', 1, '~/Admin.aspx', 'Administration', 'Only for administrators', 'Administrators');
