using System.Runtime.CompilerServices;

// The build sets GenerateAssemblyInfo to false, so the csproj's InternalsVisibleTo item is not emitted.
[assembly: InternalsVisibleTo("Elnenor.Forms.Tests")]
