using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Valdera.Kernel.Core;
using Eai.Shell.Adaptor;
using Eai.Services.Declarations.Protocol;
using Eai.Services.Declarations.Model.Declaration;
using EdiPortal = Eai.Shell.Model.EdiPortal;

namespace Eai.Services.Declarations.Bizlog.Declaration.Files
{
	/// <summary>
	/// The files of a declaration, in "&lt;common data folder&gt;\Declaration documents\yyyy-MM\":
	/// its document "yyyy-MM-dd-&lt;SBMId&gt;.xml" (".txt" when it is not XML) and its result
	/// (bilan) "yyyy-MM-dd-&lt;SBMId&gt;.pdf", or the result file of its type.
	/// </summary>
	public class EaiDeclarationFile
	{
		private readonly IEdiDeclarationManager _manager;
		private readonly EdiDeclaration _declaration;

		protected EaiDeclarationFile(IEdiDeclarationManager manager, EdiDeclaration declaration)
		{
			_manager = manager;
			_declaration = declaration;
		}

		/// <summary>The file of the declaration's type.</summary>
		public static EaiDeclarationFile Create(IEdiDeclarationManager manager, EdiDeclaration declaration)
		{
			switch (declaration.Type)
			{
				case EdiDeclarationDeclarationTypeEnum.EdiRibToIban:
					return new EaiRibToIbanDeclarationFile(manager, declaration);
				case EdiDeclarationDeclarationTypeEnum.EdiRequete:
					return new EaiEdiRequeteDeclarationFile(manager, declaration);
				case EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur:
					return new EaiAttestationEmployeurDeclarationFile(manager, declaration);
				default:
					return new EaiDeclarationFile(manager, declaration);
			}
		}

		/// <summary>
		/// Runs before a declaration posted by an outside program is created: a declaration without
		/// a document is not created.
		/// </summary>
		public static void OnBeforeCreateDeclaration(IEdiDeclarationManager manager, EdiDeclarationDeclarationTypeEnum type, BeforeCreateDeclarationEventArgs e)
		{
			if (string.IsNullOrEmpty(e.Body))
				e.Canceled = BeforeCreateDeclarationEventArgsState.Canceled;
		}

		protected EdiDeclaration Declaration { get { return _declaration; } }

		/// <summary>The folder of the declaration's files, created when missing (callers write into it).</summary>
		public string ParentDirectory
		{
			get
			{
				string folder = Path.Combine(VallaraApplicationData.CommonFolder, "Declaration documents", _declaration.CreationStamp.Format("yyyy-MM", CultureInfo.InvariantCulture));
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		/// <summary>"yyyy-MM-dd-&lt;SBMId&gt;": the start of the declaration's file names.</summary>
		public string shortBilanFileNameWildcardWithoutExt
		{
			get { return _declaration.CreationStamp.Format("yyyy-MM-dd-", CultureInfo.InvariantCulture) + _declaration.SBMId; }
		}

		public string FileName
		{
			get { return Path.Combine(ParentDirectory, shortBilanFileNameWildcardWithoutExt + (_declaration.IsXmlFormat ? ".xml" : ".txt")); }
		}

		public virtual string ShortBilanFileName
		{
			get { return shortBilanFileNameWildcardWithoutExt + ".pdf"; }
		}

		public string BilanFileName
		{
			get { return Path.Combine(ParentDirectory, ShortBilanFileName); }
		}

		/// <summary>The document's text: XML in UTF-8, other documents in ISO 8859-1.</summary>
		public string ReadDocument()
		{
			byte[] data = File.ReadAllBytes(FileName);
			return _isXml(data) ? new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF') : VallaraCore.EncodingIso88591.GetString(data);
		}

		private static bool _isXml(byte[] data)
		{
			foreach (byte b in data)
			{
				if (b == 0xEF || b == 0xBB || b == 0xBF || char.IsWhiteSpace((char)b))
					continue;
				return b == '<';
			}
			return false;
		}

		/// <summary>Writes the document file (its folder is created when missing).</summary>
		public virtual void WriteDocument(string document)
		{
			Directory.CreateDirectory(ParentDirectory);
			bool xml = document.TrimStart().StartsWith("<", StringComparison.Ordinal);
			File.WriteAllText(FileName, document, xml ? new UTF8Encoding(false) : VallaraCore.EncodingIso88591);
		}

		/// <summary>The MD5 of the document file, in hexadecimal.</summary>
		public string ComputeChecksum()
		{
			using (MD5 md5 = MD5.Create())
			using (FileStream fs = File.OpenRead(FileName))
			{
				StringBuilder hex = new StringBuilder();
				foreach (byte b in md5.ComputeHash(fs))
					hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
				return hex.ToString();
			}
		}

		/// <summary>
		/// Writes the result document that the portal returned with a status: an XML document as it
		/// is, a text node as base 64 (gzip-compressed for the zipped formats).
		/// </summary>
		public virtual void WriteResult(EdiPortal.DeclarationStatusInfo status)
		{
			XmlNode document = status.Document;
			if (document == null)
				return;
			Directory.CreateDirectory(ParentDirectory);
			XmlNode element = document.NodeType == XmlNodeType.Document ? ((XmlDocument)document).DocumentElement : document;
			bool hasElements = false;
			foreach (XmlNode child in element.ChildNodes)
				hasElements |= child.NodeType == XmlNodeType.Element;
			if (hasElements)
			{
				// The portal client hands the answer's own root element, or the Document element around it.
				File.WriteAllText(BilanFileName, element.LocalName == "Document" ? element.InnerXml : element.OuterXml, new UTF8Encoding(false));
				return;
			}
			byte[] data = Convert.FromBase64String(element.InnerText.Trim());
			if (status.DocumentFormat == EdiPortal.DocumentFormatEnum.ZipXml || status.DocumentFormat == EdiPortal.DocumentFormatEnum.ZipEdi)
			{
				using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
				using (MemoryStream clear = new MemoryStream())
				{
					zip.CopyTo(clear);
					data = clear.ToArray();
				}
			}
			File.WriteAllBytes(BilanFileName, data);
		}
	}

	/// <summary>
	/// RIB to IBAN request: an XML document; its result is "yyyy-MM-dd-&lt;SBMId&gt;_iban.xml".
	/// </summary>
	public class EaiRibToIbanDeclarationFile : EaiDeclarationFile
	{
		internal EaiRibToIbanDeclarationFile(IEdiDeclarationManager manager, EdiDeclaration declaration) : base(manager, declaration)
		{
		}

		public override string ShortBilanFileName
		{
			get { return shortBilanFileNameWildcardWithoutExt + "_iban.xml"; }
		}

		/// <summary>
		/// A document that is not XML gives a RibToIbanException (ErrorProcessRibToIban), but for a list
		/// imported from a CSV file (IsCSV), whose document is the file's text.
		/// </summary>
		public override void WriteDocument(string document)
		{
			if (!Declaration.IsCSV)
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(document);
				}
				catch (XmlException)
				{
					throw new RibToIbanException(RibToIbanErrorCodeEnum.ErrorProcessRibToIban);
				}
			}
			base.WriteDocument(document);
		}
	}

	/// <summary>
	/// Employer certificate (AED): its result, the certificate, is also saved where the AED page's
	/// "Attestations" button looks: "&lt;common data folder&gt;\Pdf\AttestationEmployeur\yyyy-MM\" of its creation.
	/// </summary>
	public class EaiAttestationEmployeurDeclarationFile : EaiDeclarationFile
	{
		internal EaiAttestationEmployeurDeclarationFile(IEdiDeclarationManager manager, EdiDeclaration declaration) : base(manager, declaration)
		{
		}

		public string CertificateFileName
		{
			get { return Path.Combine(VallaraApplicationData.CommonFolder, "Pdf", "AttestationEmployeur", Declaration.CreationStamp.Format("yyyy-MM", CultureInfo.InvariantCulture), ShortBilanFileName); }
		}

		public override void WriteResult(EdiPortal.DeclarationStatusInfo status)
		{
			base.WriteResult(status);
			if (!File.Exists(BilanFileName))
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(CertificateFileName));
			File.Copy(BilanFileName, CertificateFileName, true);
		}
	}

	/// <summary>
	/// EDI request: its result is "yyyy-MM-dd-&lt;SBMId&gt;.edi".
	/// </summary>
	public class EaiEdiRequeteDeclarationFile : EaiDeclarationFile
	{
		internal EaiEdiRequeteDeclarationFile(IEdiDeclarationManager manager, EdiDeclaration declaration) : base(manager, declaration)
		{
		}

		public override string ShortBilanFileName
		{
			get { return shortBilanFileNameWildcardWithoutExt + ".edi"; }
		}

		/// <summary>Failure of an EDI request, with the code given back to the adaptor.</summary>
		[Serializable]
		public class EdiRequeteException : Exception
		{
			private readonly EdiRequeteErrorCodeEnum _code;

			public EdiRequeteException(EdiRequeteErrorCodeEnum code) : base(code.ToString())
			{
				_code = code;
			}

			public EdiRequeteErrorCodeEnum Code { get { return _code; } }
		}
	}

	/// <summary>Codes given back to the adaptor for a RIB to IBAN request.</summary>
	public enum RibToIbanErrorCodeEnum
	{
		Success,
		CanceledDeclaration,
		DeclarationWaitingForResult,
		ErrorProcessRibToIban,
		ErrorAlreadySendBack,
	}

	/// <summary>Codes given back to the adaptor for an EDI request.</summary>
	public enum EdiRequeteErrorCodeEnum
	{
		Success,
		CanceledDeclaration,
		DeclarationWaitingForResult,
		ErrorUnknown,
		ErrorAlreadySendBack,
	}

	/// <summary>Failure of a RIB to IBAN request, with the code given back to the adaptor.</summary>
	[Serializable]
	public class RibToIbanException : Exception
	{
		private readonly RibToIbanErrorCodeEnum _code;

		public RibToIbanException(RibToIbanErrorCodeEnum code) : base(EdiDeclarationManager.EnumLabel(code))
		{
			_code = code;
		}

		public RibToIbanErrorCodeEnum Code { get { return _code; } }
	}

	public enum BeforeCreateDeclarationEventArgsState
	{
		AcceptCreation,
		Canceled,
	}

	/// <summary>
	/// A declaration about to be created from a post: the hooks may cancel it; the poster waits while
	/// Locked, which the last hook clears.
	/// </summary>
	public class BeforeCreateDeclarationEventArgs : EventArgs
	{
		private volatile bool _locked = true;

		public BeforeCreateDeclarationEventArgs(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo, TaxDebtorInfo taxDebtor, DeclarationInfo declarationInfo, string body)
		{
			ApplicationInfo = applicationInfo;
			PortalInfo = portalInfo;
			TaxDebtor = taxDebtor;
			DeclarationInfo = declarationInfo;
			Body = body;
			Canceled = BeforeCreateDeclarationEventArgsState.AcceptCreation;
		}

		public EaiApplicationInfo ApplicationInfo { get; private set; }
		public EaiPortalInfo PortalInfo { get; private set; }
		public TaxDebtorInfo TaxDebtor { get; private set; }
		public DeclarationInfo DeclarationInfo { get; private set; }
		public string Body { get; private set; }
		public BeforeCreateDeclarationEventArgsState Canceled { get; set; }

		public bool Locked
		{
			get { return _locked; }
			set { _locked = value; }
		}
	}
}
