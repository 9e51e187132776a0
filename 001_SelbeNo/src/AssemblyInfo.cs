using System.Reflection;

[assembly: AssemblyVersion("3.0.5.0")]
