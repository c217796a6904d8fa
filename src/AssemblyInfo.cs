using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("FenbeNia")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("FenbeNia.Tests")]
