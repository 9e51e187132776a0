using System.Reflection;

[assembly: AssemblyVersion("3.0.5.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SelbeNo.Tests")]
