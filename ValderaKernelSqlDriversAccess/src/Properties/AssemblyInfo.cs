using Valdera.Kernel.Sql.Drivers.Interface;

// Marks the assembly as a driver plug-in, which PrinoraSqlDriversManager looks for beside the kernel.
[assembly: PrinoraDriverAssembly]
