/*
 * Container for the signature details of one file: its BkESignatureRens blocks, the block in
 * progress, and the file type, signer, name, date, bank and service strings. All state is set
 * through the properties, and the constructor initialises nothing.
 */
using System.Collections.Generic;
using PluginViewer.CFONB;
using System.Security.Cryptography;
using PluginViewer.Signature;


namespace PluginViewer.Signature
{
	public class BkESignatureFichier
	{
		/// <summary>
		/// Null until assigned, since the constructor creates no list.
		/// </summary>
		private List<BkESignatureRens>			_blocks;
		/// <summary>
		/// Set separately from Blocks. This class does not check that it belongs to Blocks.
		/// </summary>
		private BkESignatureRens				_currentBlock;

		private string							_typeFichier;
		private string							_signataire;
		private string							_nomFichier;
		/// <summary>
		/// The date is stored as text in whatever form the caller supplies.
		/// </summary>
		private string							_dateFichier;
		private string							_banque;
		private string							_service;


		public List<BkESignatureRens> Blocks
		{
			set
			{
				_blocks = value;
			}
			get
			{
				return _blocks;
			}
		}

		public BkESignatureRens CurrentBlock
		{
			set
			{
				_currentBlock = value;
			}
			get
			{
				return _currentBlock;
			}
		}

		public string TypeFichier
		{
			set
			{
				_typeFichier = value;
			}
			get
			{
				return _typeFichier;
			}
		}

		public string Signataire
		{
			set
			{
				_signataire = value;
			}
			get
			{
				return _signataire;
			}
		}

		public string NomFichier
		{
			set
			{
				_nomFichier = value;
			}
			get
			{
				return _nomFichier;
			}
		}

		public string DateFichier
		{
			set
			{
				_dateFichier = value;
			}
			get
			{
				return _dateFichier;
			}
		}

		public string Banque
		{
			set
			{
				_banque = value;
			}
			get
			{
				return _banque;
			}
		}

		public string Service
		{
			set
			{
				_service = value;
			}
			get
			{
				return _service;
			}
		}


		public BkESignatureFichier()
		{
		}

	}

}
