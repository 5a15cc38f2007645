using System;

namespace Eai.Shell.Adaptor
{
	/// <summary>
	/// What every adaptor tells about itself; each adaptor's own interface derives from this one and
	/// carries the GUID the manager finds it by.
	/// </summary>
	public interface IEaiAdaptor
	{
		string Name { get; }
		string LocalizedName { get; }
		string Description { get; }
		Version Version { get; }
	}
}
