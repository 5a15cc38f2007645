/*
 * Builds a file type association in memory and writes it to the registry under
 * VallaraRegistry.RootKey. The constructor fixes the extension, the ProgID key name, the
 * description and the content type. SetIcon and AddCommand add the optional parts, so they must be
 * called before RegisterAssociation, which reads the fields only when it writes. Registration
 * first tries UnregisterAssociation. It then writes the ".ext" key pointing at the short-name key,
 * and fills that key with the full name, an optional DefaultIcon value and one Shell\name\Command
 * subkey per added command.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Microsoft.Win32;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// Writes a file type association under the registry root given by VallaraRegistry: a ".ext" key
	/// naming a ProgID key that holds the description, icon and shell verbs.
	/// </summary>
	public class VallaraFileAssociation 
	{
		/// <summary>
		/// An immutable pair of verb name and command line. AddCommand creates one per call.
		/// </summary>
		public class VallaraCommandDescription 
		{			
			string _commandName;
			string _commandPath;
			public VallaraCommandDescription(string commandName, string commandPath)
			{
				_commandName = commandName;
				_commandPath = commandPath;
			}
			public string CommandName	{ get { return _commandName; } }
			public string CommandPath	{ get { return _commandPath; } }
		}
		/// <summary>
		/// Holds VallaraCommandDescription items in the order AddCommand received them;
		/// RegisterAssociation casts each one back.
		/// </summary>
		VallaraArrayList _command;
		string _extension;
		string _fullName;
		string _shortName;
		string _contentType;
		string _iconPath;
		/// <summary>
		/// Read only when _iconPath is non-empty; otherwise no DefaultIcon key is written and the
		/// index is ignored.
		/// </summary>
		int _iconIndex;
		public VallaraFileAssociation(string extension, string shortName, string fullName, string contentType)
		{
			_fullName = fullName;
			_shortName = shortName;
			_extension = extension;
			_contentType = contentType;
			_command = new VallaraArrayList();
		}
		public void AddCommand(string commandName, 
			string commandPath)
		{
			_command.Add(new VallaraCommandDescription(commandName, commandPath));
		}
		/// <summary>
		/// Extension and short name both become registry key names, so Register and Unregister
		/// throw here, before touching the registry, if either is null or empty.
		/// </summary>
		void _checkParam()
		{
			if (string.IsNullOrEmpty(_extension) ||
				string.IsNullOrEmpty(_shortName))
				throw new VallaraException("invalid parameters for VallaraFileAssociation");
		}
		public void RegisterAssociation()
		{
			RegistryKey iconKey = null;
			RegistryKey commandKey = null, rootKey = null, associationKey = null, helperKey = null;
			_checkParam();
			try
			{
				// Any failure while removing earlier keys is ignored, so registration still goes
				// on to write the new keys.
				UnregisterAssociation();
			}
			catch (Exception)
			{
			}
			rootKey = VallaraRegistry.RootKey;
			associationKey = VallaraRegistry.CreateKey(rootKey, "." + _extension);
			associationKey.SetValue(null, _shortName);
			if (!string.IsNullOrEmpty(_contentType))
				associationKey.SetValue("Content Type", _contentType);
			associationKey.Close();
			helperKey = VallaraRegistry.CreateKey(rootKey, _shortName);
			helperKey.SetValue(null, _fullName);
			if (!string.IsNullOrEmpty(_iconPath))
			{
				iconKey = helperKey.CreateSubKey("DefaultIcon");
				// The value is path, comma, index; for example "app.exe" with index 2 gives
				// "app.exe,2".
				iconKey.SetValue(null, _iconPath + "," + _iconIndex);
				iconKey.Close();
			}
			for (int i = 0; i < _command.Count; i++)
			{
				VallaraCommandDescription cmdDesc = (VallaraCommandDescription)_command[i];
				string cmdName = cmdDesc.CommandName;
				string cmdPath = cmdDesc.CommandPath;
				// The iconKey variable is reused for the verb key: a command named "open" gets
				// Shell\open\Command, whose default value is its command path.
				iconKey = helperKey.CreateSubKey("Shell\\" + cmdName);
				commandKey = iconKey.CreateSubKey("Command");
				commandKey.SetValue(null, cmdPath);
				commandKey.Close();
				iconKey.Close();
			}
			helperKey.Close();
		}
		public void SetIcon(string resourcePath, int resourceIndex)
		{
			_iconPath = resourcePath;
			_iconIndex = resourceIndex;
		}
		public void UnregisterAssociation()
		{
			_checkParam();
			RegistryKey rootKey = VallaraRegistry.RootKey;

			VallaraRegistry.RemoveSubTree(rootKey, "." + _extension);
			VallaraRegistry.RemoveSubTree(rootKey, _shortName);
			// Also deletes an "<ext>_auto_file" key, which RegisterAssociation itself never
			// writes.
			VallaraRegistry.RemoveSubTree(rootKey, _extension + "_auto_file");
		}
	}
}
