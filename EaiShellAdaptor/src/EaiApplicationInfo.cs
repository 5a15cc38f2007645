using System;

namespace Eai.Shell.Adaptor
{
	/// <summary>
	/// The calling application, as the adaptors hand it to the program's agents (by value).
	/// </summary>
	[Serializable]
	public class EaiApplicationInfo
	{
		public string ProductId { get; set; }
		public string Version { get; set; }
		public string Name { get; set; }
		public string SerialNumber { get; set; }
	}
}
