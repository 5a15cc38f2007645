namespace Valdera.Kernel.Sql.Drivers.Interface
{
	/// <summary>
	/// What a driver without an ADO.NET connection (Azure) hangs on a VallaraSqlConnection in
	/// place of the connection (see IPrinoraDriverForAzure.CreateConnectionExtender).
	/// </summary>
	public interface IPrinoraConnectionExtender
	{
	}
}
