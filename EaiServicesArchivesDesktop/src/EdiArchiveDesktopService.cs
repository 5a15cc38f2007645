using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;

using Eai.Shell.Adaptor;
using Eai.Shell.Desktop.Services;
using Eai.Shell.Model.Shared;

using Eai.Services.Archives.Model.Archive;
using Eai.Services.Archives.Protocol;

namespace Eai.Services.Archives.Desktop
{
	/// <summary>
	/// The archives service of the program: serves the archive adaptor's agent, and posts the
	/// archives that it receives to the archive portal.
	/// </summary>
	public class EdiArchiveDesktopService : EaiDesktopService
	{
		private EaiApplicationInfo _applicationInfo;
		private EaiPortalInfo _portalInfo;

		public EdiArchiveDesktopService(EaiDesktopManager desktopManager) :
			base(desktopManager)
		{
		}

		public override string Name
		{
			get {return "EdiArchive";}
		}

		public override string Version
		{
			get {return "1.0";}
		}

		public override string Description
		{
			get {return "Legal archives";}
		}

		public override void RegisterUI()
		{
			ArchivesAdaptorAgent.Register(this);
		}

		/// <summary>
		/// Called by the adaptor before each call, with the calling application's and portal's info.
		/// </summary>
		public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo)
		{
			_applicationInfo = applicationInfo;
			_portalInfo = portalInfo;
		}

		/// <summary>
		/// Logs in to the archive portal with the caller's login (portal info) when it gives one, else
		/// with the login saved for the archive portal, which stays as it is (its post data to
		/// AuthorizationArchivePortalUrl, which answers with the archive page), posts the archive to
		/// that page, and records it in the event log; a failure is recorded, then thrown.
		/// </summary>
		public void PostArchive(string idAppelant, ArchivesInfo archive)
		{
			EdiArchiveCapabilities capabilities = (EdiArchiveCapabilities)VallaraCapabilitiesManager.GetCapabilities(typeof(EdiArchiveCapabilities));
			try
			{
				EaiLogin login = SharedManager.GetLoginByServiceName(capabilities.AuthorizationPortalArchiveName);
				CookieContainer session = new CookieContainer();
				string postData = _portalInfo != null && !string.IsNullOrEmpty(_portalInfo.Login) ? capabilities.GetAuthorizationPostData(_portalInfo.Login, _portalInfo.Password)
					: capabilities.GetAuthorizationPostData(login == null ? "" : login.Login, login == null ? "" : login.DecryptPassword);
				Uri archivePage;
				using (HttpWebResponse response = _post(new Uri(capabilities.AuthorizationArchivePortalUrl), postData, session))
					archivePage = response.ResponseUri;

				StringWriter xml = new StringWriter();
				new XmlSerializer(typeof(ArchivesInfo)).Serialize(xml, archive);
				string answer;
				using (HttpWebResponse response = _post(archivePage, "IDAPPELANT=" + VallaraString.UrlEncode(idAppelant) + "&ARCHIVE=" + VallaraString.UrlEncode(xml.ToString()), session))
				using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
					answer = reader.ReadToEnd();
				SharedManager.LogEvent("PostArchive", idAppelant, Name, EaiEventLogSeverityEnum.ArchiveInformation, answer, null, new VallaraTimestamp());
			}
			catch (Exception e)
			{
				VallaraLog.Exception(e);
				SharedManager.LogEvent("PostArchive", idAppelant, Name, EaiEventLogSeverityEnum.ArchiveError, capabilities.ConnectionTestProductFailed, e.Message, new VallaraTimestamp());
				throw;
			}
		}

		/// <summary>Posts a form in the portal session; the portal's redirections are followed.</summary>
		private static HttpWebResponse _post(Uri url, string postData, CookieContainer session)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.CookieContainer = session;
			byte[] data = Encoding.UTF8.GetBytes(postData);
			using (Stream stream = request.GetRequestStream())
				stream.Write(data, 0, data.Length);
			return (HttpWebResponse)request.GetResponse();
		}
	}
}
