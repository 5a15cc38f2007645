/*
 * A SQL dialect whose only member returns an IPrinoraDriver.
 */
namespace Valdera.Kernel.Sql.Drivers.Interface
{
	public interface IPrinoraDialect {
		IPrinoraDriver					Driver { get; }
	}


}
