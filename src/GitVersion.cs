using System.Reflection;

[assembly: AssemblyVersion("1.0.0")]
[assembly: AssemblyFileVersion("1.0.0")]
[assembly: AssemblyInformationalVersion("1.0.0-[branchname]00006-build285-Sha.0cbadebc4387fb674b40bda662e2d9877c6db51c")]
[assembly: AssemblyProduct("CALREZO Clubapp 3.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SybeDex.Tests")]
