/*
 * Holds the settings for a master instance: the constructor fixes the key, the local and URL
 * bases, the main file, the event callback and the prefix-directory flag, and only the client id
 * can change afterward. The class is serializable, but the callback field is excluded, so a
 * deserialized copy returns null from EventCB. ToString prints the path settings for debugging.
 */
namespace Valdaza.Kernel.Core.Server
{
	using System;
	using System.Text;
	using System.Runtime.ConstrainedExecution;
	using Valdaza.Kernel.Core.Core;

	/// <summary>
	/// Informations de configuration pour ValdazaMaster (class sérialisable)
	/// </summary>
	[Serializable()]
	public class ValdazaMasterInfo
	{
		private string			_masterKey;
		private string			_localBase;
		private string			_urlBase;
		private string			_mainFile;
		[NonSerialized()]private MasterEventCB	_eventCB;
		private bool			_usrPrefixDir;
		/// <summary>
		/// The constructor does not set this, so it stays null until assigned through UniqClientId.
		/// </summary>
		private string			_uniqClientId;

		public ValdazaMasterInfo(string masterKey, string localBase, string urlBase, string mainFile, MasterEventCB eventCB, bool usePrefixDir)
		{
			_masterKey = masterKey;
			_localBase = localBase;
			_urlBase  = urlBase;
			_mainFile = mainFile;
			_eventCB = eventCB;
			_usrPrefixDir = usePrefixDir;
		}

		public string MasterKey
		{
			get{return(_masterKey);}
		}

		public string LocalBase
		{
			get{return(_localBase);}
		}

		public string UrlBase
		{
			get{return(_urlBase);}
		}

		public string MainFile
		{
			get{return(_mainFile);}
		}

		public bool UsePrefixDir
		{
			get{return(_usrPrefixDir);}
		}

		public MasterEventCB EventCB
		{
			get{return(_eventCB);}
		}

		public string UniqClientId
		{
			get{return(_uniqClientId);}
			set{_uniqClientId = value;}
		}

		/// <summary>
		/// The output begins and ends with two line breaks and leaves out the callback, the prefix
		/// flag and the client id.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\n");
			sb.Append("\n");
			sb.Append("masteKeyr : " + _masterKey);
			sb.Append("\n");
			sb.Append("localBase : " + _localBase);
			sb.Append("\n");
			sb.Append("urlBase : " + _urlBase);
			sb.Append("\n");
			sb.Append("mainFile : " + _mainFile);
			sb.Append("\n");
			sb.Append("\n");
			return(sb.ToString());
		}
	}
}
