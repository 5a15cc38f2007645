/*
 * Carries the descriptive fields of one declaration as plain get/set properties, with no checks or
 * derived values, so any value, including null strings, is stored as given. It is serializable and
 * exposed to COM with a fixed Guid and an AutoDual class interface, so COM builds a dual interface
 * from its public members and changing those members changes what COM clients see. Period is held
 * by reference, so edits made through another holder of the same object show up here.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Eai.Services.Declarations.Protocol
{
	[ Serializable, Guid( "ECC4A860-4901-48d4-9455-F4CC90B47D77" ), ClassInterface( ClassInterfaceType.AutoDual ) ]
	public class DeclarationInfo
	{
		private	string	_declarationId;

		/// <summary>
		/// Stays Unknown, the member with value 0, until it is set.
		/// </summary>
		private	OpCoCodeEnum	_opCoCode;

		private	string	_userCode;

		private	string	_comments;

		/// <summary>
		/// Stays DateTime.MinValue if it is never set.
		/// </summary>
		private	DateTime	_creationStamp;

		/// <summary>
		/// Null until a Period is assigned; nothing here creates one.
		/// </summary>
		private	Period	_period;

		private	string	_description;

		private	string	_documentHash;

		/// <summary>
		/// Stays Xml, value 0, if it is never set.
		/// </summary>
		private	DocumentFormatEnum	_documentFormat;

		private	bool	_pdfResponse;

		private	string	_outputFileName;

		private	bool	_testFile;

		public	DeclarationInfo()
		{
		}

		public	string	Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}

		}

		public	string	DeclarationId
		{
			get
			{
				return _declarationId;
			}
			set
			{
				_declarationId = value;
			}

		}

		public	string	UserCode
		{
			get
			{
				return _userCode;
			}
			set
			{
				_userCode = value;
			}

		}

		public	OpCoCodeEnum	OpCoCode
		{
			get
			{
				return _opCoCode;
			}
			set
			{
				_opCoCode = value;
			}

		}

		public	string	Comments
		{
			get
			{
				return _comments;
			}
			set
			{
				_comments = value;
			}

		}

		public	DateTime	CreationStamp
		{
			get
			{
				return _creationStamp;
			}
			set
			{
				_creationStamp = value;
			}

		}

		public	Period	Period
		{
			get
			{
				return _period;
			}
			set
			{
				_period = value;
			}

		}

		public	string	DocumentHash
		{
			get
			{
				return _documentHash;
			}
			set
			{
				_documentHash = value;
			}

		}

		public	DocumentFormatEnum	DocumentFormat
		{
			get
			{
				return _documentFormat;
			}
			set
			{
				_documentFormat = value;
			}

		}

		public	bool	PdfResponse
		{
			get
			{
				return _pdfResponse;
			}
			set
			{
				_pdfResponse = value;
			}

		}

		public	string	OutputFileName
		{
			get
			{
				return _outputFileName;
			}
			set
			{
				_outputFileName = value;
			}

		}

		public	bool	TestFile
		{
			get
			{
				return _testFile;
			}
			set
			{
				_testFile = value;
			}

		}

	}
}
