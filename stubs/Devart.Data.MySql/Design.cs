// Stand-in for the MySQL data provider runtime: the product name the license wizard shows.
[assembly: System.Reflection.AssemblyProduct("MySQL Data Provider")]
