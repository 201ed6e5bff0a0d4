DROP TABLE IF EXISTS emp;
DROP TABLE IF EXISTS dept;
CREATE TABLE dept (id INT PRIMARY KEY, name VARCHAR(40) NOT NULL);
CREATE TABLE emp (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(40) NOT NULL, dept_id INT,
  FOREIGN KEY (dept_id) REFERENCES dept (id));
INSERT INTO dept VALUES (1, 'Sales'), (2, 'Research');
INSERT INTO emp (name, dept_id) VALUES ('Ann', 1), ('Bob', 1), ('Cid', 2), ('Dee', 2), ('Eve', 1),
  ('Fay', 2), ('Gus', 1), ('Hal', 2), ('Ivy', 1), ('Jon', 2), ('Kim', 1), ('Lou', 2);
