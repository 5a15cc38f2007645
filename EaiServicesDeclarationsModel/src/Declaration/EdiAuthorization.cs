/*
 * Declares the contract for an authorization record: thirteen read-write members on top of
 * whatever IEdiDeclTransactable requires, mostly strings plus a VallaraTimestamp and an
 * AuthenticationMethod. Every implementation must provide both a getter and a setter for each
 * member.
 */
using Valdera.Kernel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;

using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// Summary description for EdiAuthorization.
	/// </summary>
	public interface EdiAuthorization : IEdiDeclTransactable
	{
		string SBMId
		{
			get;
			set;
		}
		VallaraTimestamp DeclarationStamp
		{
			get;
			set;
		}
		string PortalLogin
		{
			get;
			set;
		}
		string PortalName
		{
			get;
			set;
		}
		string MD5Key
		{
			get;
			set;
		}
		AuthenticationMethod AuthenticationMethod
		{
			get;
			set;
		}
		string OperationKey
		{
			get;
			set;
		}
		string Seed
		{
			get;
			set;
		}
		string DeclarationUrl
		{
			get;
			set;
		}
		string TrackingUrl
		{
			get;
			set;
		}
		/// <summary>
		/// This is separate from SBMId, and nothing in the interface ties the two values together.
		/// </summary>
		string DeclarationSBMId
		{
			get;
			set;
		}
		string CustomerCode
		{
			get;
			set;
		}
		string Pseudo
		{
			get;
			set;
		}
	}
}
