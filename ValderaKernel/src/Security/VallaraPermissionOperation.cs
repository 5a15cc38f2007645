/*
 * Defines a per-instance permission condition delegate and the permission operations, where zero
 * is Unknown.
 */
namespace Valdera.Kernel.Security
{

	public delegate bool	VallaraPermissionConditionDelegate(object instance);

	public enum VallaraPermissionOperation{
		Unknown = 0,
		Execute = 1,
		Read    = 2,
		Write 	= 3,
		Create 	= 4,
		Delete 	= 5
	}
}
