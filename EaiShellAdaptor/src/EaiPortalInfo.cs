using System;

namespace Eai.Shell.Adaptor
{
	/// <summary>
	/// The portal account the calling application posts with, as the adaptors hand it to the
	/// program's agents (by value); an empty Login leaves the program to its own portal login.
	/// </summary>
	[Serializable]
	public class EaiPortalInfo
	{
		public string PortalName { get; set; }
		public string Login { get; set; }
		public string Password { get; set; }
		public string EMail { get; set; }
		public string Phone { get; set; }
	}
}
