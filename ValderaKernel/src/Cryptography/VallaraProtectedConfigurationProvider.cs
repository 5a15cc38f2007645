/*
 * Encrypts and decrypts the appSettings section of an XML configuration file with triple DES. It
 * works both through the ProtectedConfigurationProvider overrides and through static helpers that
 * rewrite a file on disk. The key comes from the entry assembly's strong-name public key and the
 * IV from a module name, so decryption needs the same signed entry executable and the same module
 * name that were used to encrypt. EncryptConfigurationFile wraps the cipher text in an
 * EncryptedData element, marks appSettings with the provider attribute and registers the provider
 * under configProtectedData. DecryptConfigurationFile undoes all three steps.
 */
namespace Valdera.Kernel.Cryptography
{
	using System;
	using System.Configuration;
	using System.Reflection;
	using System.Xml;
	using System.Security.Cryptography;
	using System.Security.Policy;
	using System.IO;
    using System.Text;

	using Valdera.Kernel.Core;

	/// <summary>
	/// This class offers basic methods for encrypting/decrypting a configuration file or subsection of a configuration file.
	/// Encrypted configuration keys can be (in principle) decrypted by the hosting executable or its DLLs only, which are the only one knowledgeable about the crypting key.
	/// This class performs encryption using the triple DES algorithm, with the executable strong name as the key and the executable name (without the extension) as the initial vector
	/// </summary>
	public class VallaraProtectedConfigurationProvider : ProtectedConfigurationProvider
	{
		#region Constants
		/// <summary>
		/// ProtectedConfigurationProviderName is written both as the configProtectionProvider
		/// attribute value and as the name of the providers entry, which links the two.
		/// </summary>
		const string ConfigurationElementName = "configuration";
		const string AppSettingsElementName = "appSettings";
		const string ConfigProtectionProviderAttributeName = "configProtectionProvider";
		const string ConfigProtectedDataElementName = "configProtectedData";
		const string ProvidersElementName = "providers";
		const string ProtectedConfigurationProviderName = "ProtectedConfigurationProvider";
		#endregion Constants

		#region Private static methods

		/// <summary>
		/// Creates a triple DES crypto object with the specified module name as initialization vector and the executable public key as the key.
		/// </summary>
		private static ICryptoTransform _createCryptoTransform(string moduleName, string key, bool createDecryptor)
		{
			// The 24-byte key is built from three 8-byte pieces, each the first half of an MD5
			// hash: of the whole key string, of its bytes 75 to 124, and of its bytes 200 to 249.
			// The key string must therefore be at least 250 ASCII characters, or ComputeHash
			// throws. The 8-byte IV is the first half of the MD5 hash of the module name.
			TripleDESCryptoServiceProvider sp = new TripleDESCryptoServiceProvider();
			MD5CryptoServiceProvider md = new MD5CryptoServiceProvider();
			byte[] keydata = System.Text.Encoding.ASCII.GetBytes(key);
			byte[] k = new byte[24];
			Array.Copy(md.ComputeHash(keydata), 0, k, 0, 8);
			Array.Copy(md.ComputeHash(keydata, 75, 50), 0, k, 8, 8);
			Array.Copy(md.ComputeHash(keydata, 200, 50), 0, k, 16, 8);
			sp.Key = k;
			k = new byte[8];
			Array.Copy(md.ComputeHash(System.Text.Encoding.ASCII.GetBytes(moduleName)), 0, k, 0, 8);
			sp.IV = k;

			// The caller owns the returned transform and must dispose it; both static Encrypt and
			// Decrypt do this with using.
			return createDecryptor ? sp.CreateDecryptor() : sp.CreateEncryptor();
		}

		#endregion Private static methods

		#region Methods
		public override XmlNode Decrypt(XmlNode encryptedNode)
		{
			// Accepts only calls whose immediate caller is the System.Configuration assembly; any
			// other caller gets a VallaraException.
			Assembly assembly = Assembly.GetCallingAssembly();
			if (assembly == null)
				throw new VallaraException("Invalid call context - 0");
			string name = assembly.GetName().Name;
			if (name != "System.Configuration")
				throw new VallaraException("Invalid call context - 1");
			return Decrypt(encryptedNode, Assembly.GetEntryAssembly().GetName().Name);
		}

		public override XmlNode Encrypt(XmlNode node)
		{
			// The entry assembly's simple name becomes the module name, so decrypting needs the
			// same entry assembly name and strong-name key.
			return Encrypt(node, Assembly.GetEntryAssembly().GetName().Name);
		}

		public static XmlNode Decrypt(XmlNode encryptedNode, string moduleName)
		{
			string clearvalue;
			using(ICryptoTransform xform = _createCryptoTransform(moduleName, _readPublicKey(), true))
			{
				// InnerText must be the Base64 cipher text alone; for appSettings written by
				// EncryptConfigurationFile, the only child is EncryptedData, so this holds.
				clearvalue = _decryptString(xform, encryptedNode.InnerText);
			}
			XmlDocument doc = new XmlDocument();
			// External resources referenced in the decrypted XML are not resolved, and the
			// returned DocumentElement is the rebuilt original element, tag and attributes
			// included.
			doc.XmlResolver = null;
			doc.PreserveWhitespace = true;
			doc.LoadXml(clearvalue);
			return doc.DocumentElement;
		}

		public static XmlNode Encrypt(XmlNode clearNode, string moduleName)
		{
			string encryptedvalue;
			using(ICryptoTransform xform = _createCryptoTransform(moduleName, _readPublicKey(), false))
			{
				// The whole OuterXml is encrypted, including the element's own tag and attributes,
				// so Decrypt gives back a complete element.
				encryptedvalue = _encryptString(xform, clearNode.OuterXml);
			}
			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			// Base64 output holds only letters, digits, '+', '/' and '=', so it can be placed into
			// markup without escaping.
			doc.LoadXml("<EncryptedData>" + encryptedvalue + "</EncryptedData>");
			return doc.DocumentElement;
		}

		private static string _encryptString(ICryptoTransform transform, string clearString)
		{
			// Text is encrypted as UTF-16. For example, "<appSettings />" (15 chars) becomes 30
			// bytes, which PKCS7 padding in 8-byte blocks raises to 32, giving 44 Base64
			// characters.
			byte[] srcData = Encoding.Unicode.GetBytes(clearString);
			using(MemoryStream ms = new MemoryStream())
			{
				using(CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
				{
					cs.Write(srcData, 0, srcData.Length);
					// FlushFinalBlock writes the padded last block; reading ms before it would
					// miss those bytes.
					cs.FlushFinalBlock();
					byte[] result = ms.ToArray();
					return Convert.ToBase64String(result);
				}
			}
		}

		private static string _decryptString(ICryptoTransform transform, string encryptedString)
		{
			using(MemoryStream ms = new MemoryStream())
			{
				using(CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
				{
					byte[] srcData = Convert.FromBase64String(encryptedString);
					cs.Write(srcData, 0, srcData.Length);
					// Here FlushFinalBlock processes the last block and strips the padding before
					// the bytes are read back as UTF-16.
					cs.FlushFinalBlock();
					byte[] result = ms.ToArray();
					return Encoding.Unicode.GetString(result);
				}
			}
		}

		/// <summary>
		/// Gets the public key from the running executable.
		/// </summary>
		private static string _readPublicKey()
		{
			// Takes the first StrongName in the entry assembly's evidence and throws if there is
			// none. Its PublicKey text is the key string that _createCryptoTransform hashes.
			Assembly assembly = Assembly.GetEntryAssembly();
			StrongName sn = null;
			foreach(object o in assembly.Evidence)
			{
				sn = o as StrongName;
				if (sn != null)
					break;
			}
			if (sn == null)
				throw new VallaraException("Cannot retrieve crypto key - 0");
			return sn.PublicKey.ToString();
		}


		/// <summary>
		/// Static methods for encrypting and decrypting the appSettings section in a given configuration file.
		/// If not present, the encryption provider is added to the project file.
		/// The name of the module where the configuration file is associated is required for the decryption operation.
		/// </summary>
		public static void EncryptConfigurationFile(string filename, string moduleName)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(filename);
			// Both elements are assumed present; a file without them fails with a null reference,
			// whereas IsConfigurationFileCrypted returns false.
			XmlElement configurationElement = doc[ConfigurationElementName];
			XmlElement appSettingsElement = configurationElement[AppSettingsElementName];
			XmlNode encripted = Encrypt(appSettingsElement, moduleName);
			// Only the children are replaced: appSettings keeps its own attributes, and its sole
			// child becomes EncryptedData.
			appSettingsElement.InnerXml = encripted.OuterXml;
			XmlAttribute attr = appSettingsElement.GetAttributeNode(ConfigProtectionProviderAttributeName);
			// An existing attribute keeps its current value and is not overwritten.
			if (attr == null)
				appSettingsElement.SetAttribute(ConfigProtectionProviderAttributeName, ProtectedConfigurationProviderName);
			XmlElement configProtectedDataElement = configurationElement[ConfigProtectedDataElementName];
			// An existing configProtectedData is kept unchanged, even if it lacks this provider. A
			// new one is placed before appSettings with a single add entry naming this class.
			if (configProtectedDataElement == null)
			{
				configProtectedDataElement = doc.CreateElement(ConfigProtectedDataElementName);
				XmlElement providers = doc.CreateElement(ProvidersElementName);
				configProtectedDataElement.AppendChild(providers);
				XmlElement add = doc.CreateElement("add");
				providers.AppendChild(add);
				add.SetAttribute("name", ProtectedConfigurationProviderName);
				add.SetAttribute("type", "Valdera.Kernel.Cryptography.VallaraProtectedConfigurationProvider, Valdera.Kernel");
				configurationElement.InsertBefore(configProtectedDataElement, appSettingsElement);
			}
            // The file is overwritten in place.
            doc.Save(filename);
        }

		public static bool IsConfigurationFileCrypted(string filename)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(filename);
			// Returns true only when all four markers are present; it checks structure, not
			// whether the content decrypts.
			XmlElement configurationElement = doc[ConfigurationElementName];
			if (configurationElement == null)
				return false;
			XmlElement appSettingsElement = configurationElement[AppSettingsElementName];
			if (appSettingsElement == null)
				return false;
			XmlAttribute attr = appSettingsElement.GetAttributeNode(ConfigProtectionProviderAttributeName);
			if (attr == null)
				return false;
			XmlElement configProtectedDataElement = configurationElement[ConfigProtectedDataElementName];
			if (configProtectedDataElement == null)
				return false;
			return true;
		}

		public static void DecryptConfigurationFile(string filename, string moduleName)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(filename);
			XmlElement configurationElement = doc[ConfigurationElementName];
			XmlElement appSettingsElement = configurationElement[AppSettingsElementName];
			// Decrypt reads the Base64 inside EncryptedData and returns the original appSettings
			// element. Copying its InnerXml restores the children, while this element keeps its
			// current attributes.
			XmlNode decrypted = Decrypt(appSettingsElement, moduleName);
			appSettingsElement.InnerXml = decrypted.InnerXml;
			XmlAttribute attr = appSettingsElement.GetAttributeNode(ConfigProtectionProviderAttributeName);
			if (attr != null)
				appSettingsElement.RemoveAttributeNode(attr);
			XmlElement configProtectedDataElement = configurationElement[ConfigProtectedDataElementName];
			// The whole configProtectedData element is removed, including any provider entries
			// besides this one.
			if (configProtectedDataElement != null)
				configurationElement.RemoveChild(configProtectedDataElement);
			doc.Save(filename);
		}

		#endregion Methods
	}
}
