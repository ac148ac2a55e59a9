using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MyKeyFinder2.Tests")]
