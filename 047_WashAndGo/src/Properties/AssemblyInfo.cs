using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("WashAndGo.Tests")]
