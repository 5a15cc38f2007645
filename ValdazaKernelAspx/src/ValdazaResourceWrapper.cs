/*
 * Declares a public class that defines no fields, properties or methods.
 */
namespace Valdaza.Kernel.Aspx {
    public class ValdazaResourceWrapper {
    }
}
