/*
 * Top directory entry whose project path is the empty string, while its local and URL paths come
 * from the constructor and RegisterKey is a plain settable value.
 */
using System;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta;

using Valdaza.Kernel.Core.Globalization;
using Valdera.Kernel.Expressions;

namespace Valdaza.Kernel.Core.FileManager
{
	public class RootDirEntry : DirEntry
	{
		private string _localPath;
		private string _urlPath;
		private string _registerKey;

		public RootDirEntry(VallaraLock lck, String localPath, String urlPath) : base(lck)
		{
			_path = "";
			_localPath = localPath;
			_urlPath = urlPath;
		}

		public override string ProjectPath
		{
			get
			{
				return _path;
			}
		}

		protected override string UrlPath
		{
			get
			{
				// In debug mode the configured URL is replaced by the project path, which is the
				// empty string set in the constructor.
				if(FileManager.IsDebugMode)
				{
					return _path;
				}

				return _urlPath;
			}

		}

		public override string LocalPath
		{
			get
			{
				return _localPath;
			}
		}

		public string RegisterKey
		{
			get
			{
				return _registerKey;
			}
			set
			{
				_registerKey = value;
			}
		}
	}
}
