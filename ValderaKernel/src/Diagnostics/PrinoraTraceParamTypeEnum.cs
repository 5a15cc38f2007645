/*
 * Kinds of trace parameter: an argument, a field, a literal, or all arguments.
 */
namespace Valdera.Kernel.Diagnostics
{
	public enum PrinoraTraceParamTypeEnum
	{
		Arg,
		Field,
		Literal,
		AllArg,
	}
}
