/*
 * A delegate that turns location template arguments into a string.
 */
namespace Valdera.Kernel.VFile
{
	public delegate string PrinoraVFileLocationTemplateDelegate(PrinoraVFileLocationTemplateArgs e);
}
