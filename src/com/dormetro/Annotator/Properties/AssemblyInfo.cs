using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Annotator.Tests")]
