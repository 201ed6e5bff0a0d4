[assembly: System.Reflection.AssemblyDescription("Class library of the sample solution")]
