namespace Valdera.Kernel.Http
{
	/// <summary>
	/// The content of an uploaded document. Uploads are not handled yet:
	/// VallaraHttpContext.UploadArg always returns null.
	/// </summary>
	public sealed class VallaraUploadData
	{
	}
}
