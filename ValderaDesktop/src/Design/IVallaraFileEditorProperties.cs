namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Implemented by the grid that owns a property edited with VallaraFileEditor: it gives the
	/// file dialog's settings for a property and may rewrite the chosen file name.
	/// </summary>
	public interface IVallaraFileEditorProperties
	{
		VallaraFileEditorProperties GetFileEditorProperties(string propertyName, object instance);
		string CheckFileName(string propertyName, string fileName);
	}
}
