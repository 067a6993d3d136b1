using System.Runtime.CompilerServices;

// The tests use internal parts such as PalmUsb.
[assembly: InternalsVisibleTo("Tests")]
