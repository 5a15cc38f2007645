/*
 * A virtual file service that saves and reads text, bytes and streams for a PrinoraVFile, deletes
 * files and checks whether they exist. It also registers and looks up storage providers and gives
 * access to file groups and location templates.
 */
using sys=System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Sage.Common.Tools.Services;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Services;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.VFile{
	public interface 	IPrinoraVFileManagerService:ISctService{

		#region operation methods

		/// <summary>
		/// Text can be saved from a TextReader or from a string, in each case with or without an
		/// explicit Encoding.
		/// </summary>
		void 						SaveText(PrinoraVFile file, TextReader data, Encoding enc);				
		void						SaveText(PrinoraVFile file, TextReader data);
		void						SaveText(PrinoraVFile file, string data);
		void						SaveText(PrinoraVFile file, string data, Encoding enc);
		void 						SaveBytes(PrinoraVFile file, byte[] data);
		void						SaveStream(PrinoraVFile file, Stream stream);

		string 						GetText(PrinoraVFile file, Encoding enc);
		string 						GetText(PrinoraVFile file);
		byte[]						GetBytes(PrinoraVFile file);
		void 						CopyTo(PrinoraVFile file, Stream stream);

		bool						Delete(PrinoraVFile file);
		bool						Exists(PrinoraVFile file);

		#endregion

		#region provider management

		/// <summary>
		/// A provider is registered by type alone, as a generic argument constrained to
		/// IPrinoraVFileProvider, and retrieved by a string name.
		/// </summary>
		void						RegisterProvider<ProviderType>() where ProviderType:IPrinoraVFileProvider;
		bool 						ContainsProvider<ProviderType>() where ProviderType : IPrinoraVFileProvider;
		IPrinoraVFileProvider			GetProvider(string name);
		IEnumerable<IPrinoraVFileProvider> Providers { get; }

		#endregion

		#region File Groups
		PrinoraVFileGroupCollection		FileGroups{ get; }

		PrinoraVFileLocationTemplateCollection 	Templates { get; }

		#endregion

		/// <summary>
		/// The default encoding to use for non-specified encodings.
		/// </summary>
		System.Text.Encoding DefaultEncoding { get; set; }

	}
}
