DROP TABLE IF EXISTS product;
DROP TABLE IF EXISTS supplier;
CREATE TABLE supplier (id INT PRIMARY KEY, name VARCHAR(40) NOT NULL);
CREATE TABLE product (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(40) NOT NULL, price DECIMAL(8,2) NOT NULL,
  supplier_id INT, FOREIGN KEY (supplier_id) REFERENCES supplier (id));
INSERT INTO supplier VALUES (1, 'Leaf & Bean'), (2, 'Orchard');
INSERT INTO product (name, price, supplier_id) VALUES ('Tea', 4.50, 1), ('Coffee', 7.20, 1), ('Cocoa', 5.10, 1), ('Juice', 3.80, 2);
