namespace Eai.Shell.Adaptor
{
	/// <summary>
	/// Options set on the adaptor manager before its adaptors are used (e.g. "launchArgs": the
	/// arguments the program is started with).
	/// </summary>
	public interface IEaiOptionSet
	{
		void SetOption(string name, string value);
	}
}
