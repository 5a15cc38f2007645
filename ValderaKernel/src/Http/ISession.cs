/*
 * Read-only view of a session: its key, several descriptive strings and the login, its request
 * count and milliseconds per request, and its total and inactive durations. The client id is the
 * only settable member.
 */
using System;

namespace Valdera.Kernel.Http
{
	public interface ISession
	{
		string UniqClientId
		{
			get;
			set;
		}

		string SessionKey
		{
			get;
		}

		string OpCoCode
		{
			get;
		}

		string SiteName
		{
			get;
		}

		string Action
		{
			get;
		}

		string Navigator
		{
			get;
		}

		string Login
		{
			get;
		}

		long NbRequest
		{
			get;
		}

		int MsPerRequest
		{
			get;
		}

		TimeSpan Duration
		{
			get;
		}

		TimeSpan InactivityDuration
		{
			get;
		}
	}
}
