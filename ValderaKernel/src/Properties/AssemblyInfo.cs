// The page engine (012) overrides and reads the kernel's internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Valdaza.Kernel.Core")]
