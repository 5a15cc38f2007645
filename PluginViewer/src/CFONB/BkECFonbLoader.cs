/*
 * Loads a CFONB layout definition from XML, then reads a bank file into a file object built from
 * that definition. LoadModele must run first, because _createFile and LoadFile read
 * _definitionFile. LoadFile creates the file object, joins wildcard matches into one temporary
 * file, and feeds each fixed-length record to ProcessLine in read order. The bank, service and
 * length given to the constructor are copied onto every file it creates.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace PluginViewer.CFONB
{
	public class BkECFonbLoader
	{
		private String	_banque;
		private String	_service;
		private int _longueur;
		private BkECFonbFichierDefinition _definitionFile;

		public BkECFonbLoader(string banque, string service, string longueur)
		{
			_banque = banque;
			_service = service;
			// Int32.Parse throws on a non-numeric length, so a bad value fails here and not during
			// reading.
			_longueur = Int32.Parse(longueur);
		}

		public BkECFonbFichierDefinition DefinitionFile { get { return _definitionFile; } }

		public void LoadModele(string fileModele)
		{
			using (FileStream FileStream = new FileStream(fileModele, System.IO.FileMode.Open, FileAccess.Read))
			{	
				// With XmlResolver set to null, the reader resolves no external entities or DTDs
				// while the definition is deserialized.
				using (System.Xml.XmlReader reader = new System.Xml.XmlTextReader(FileStream) { XmlResolver = null })
				{
					XmlSerializer XS = new XmlSerializer(typeof(BkECFonbFichierDefinition), "http://sage.com/SagePortal/V3.0/");
					_definitionFile = (BkECFonbFichierDefinition)XS.Deserialize(reader);
					// Normalize runs once, straight after deserialization, so later calls get an
					// already normalized definition.
					_definitionFile.Normalize();
				}
			}
		}



		/// <summary>
		/// Looks up ClassName as a type in the PluginViewer.CFONB namespace and calls its
		/// constructor that takes the definition. If the type or constructor is missing, t or ci is
		/// null and the call throws; the catch then falls back to the base BkECFonbFile, as it does
		/// for an empty name.
		/// </summary>
		BkECFonbFile _createFile(string fileName, String title, String typeMDP)
		{
			BkECFonbFile ret = null;
			if (String.IsNullOrEmpty(_definitionFile.ClassName))
			{
				ret = new BkECFonbFile(_definitionFile);
			}
			else
			{
				try
				{
					Assembly assm = Assembly.GetExecutingAssembly();
					Type t = assm.GetType("PluginViewer.CFONB." + _definitionFile.ClassName);
					ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(BkECFonbFichierDefinition) });
					ret = (BkECFonbFile)ci.Invoke(new Object[] { _definitionFile });
				}
				catch
				{
					ret = new BkECFonbFile(_definitionFile);
				}
			}
			ret.Banque = _banque;
			ret.Service = _service;
			ret.FileName = fileName;
			ret.Title = title;
			ret.TypeMDP = typeMDP;

			return ret;
		}

		public BkECFonbFile LoadFile(string fileName, String title, String typeMDP)
		{
			BkECFonbFile ret = _createFile(fileName, title, typeMDP);

			//
			// Le joker * est accepté dans le chemin du fichier, on doit donc 
			// concaténer les fichiers correspondants en un seul qui sera lu
			bool deleteFichierCumulatif = false;
			// Wildcards are only matched in the file-name part; Path.GetDirectoryName must give an
			// existing folder.
			if (fileName.Contains("*") || fileName.Contains("?"))
			{
				String[] liste = Directory.GetFiles(Path.GetDirectoryName(fileName), Path.GetFileName(fileName));
				if (liste.Length == 0)
				{
					throw new IOException("Aucun fichier correspond au chemin : " + fileName);
				}
				//
				// Generation du fichier CUMULatif
				String newFile = Path.GetTempFileName();
				// Files are concatenated in the order Directory.GetFiles returns, which is not
				// guaranteed to be sorted. Latin-1 is used on both sides so bytes pass through
				// unchanged.
				using (StreamWriter output = new StreamWriter(newFile, false, Encoding.GetEncoding("ISO-8859-1")))
				{
					foreach (String file in liste)
					{
						using (StreamReader input = new StreamReader(file, Encoding.GetEncoding("ISO-8859-1")))
						{
							output.Write(input.ReadToEnd());
						}
					}
				}
				deleteFichierCumulatif = true;
				// On travail avec le CUMULatif maintenant
				fileName = newFile;
			}
			using (System.IO.StreamReader file = new System.IO.StreamReader(fileName, Encoding.GetEncoding("ISO-8859-1")))
			{
				while (!file.EndOfStream)
				{
					string sLine = file.ReadLine();
					if (sLine.Length > _longueur)
					{
						
						// A long physical line holds several records end to end; with _longueur
						// 120, a 240-character line gives two ProcessLine calls, at offsets 0 and
						// 120.
						for (int i = 0; i < sLine.Length; i += _longueur)
						{
							//
							// Format existant, le fichier CFONB comprends des adresses bout à bout.

							ret.ProcessLine(sLine.Substring(i,_longueur));
						}
					}
					else
					{
						ret.ProcessLine(sLine);
					}
				}
			}
			if (deleteFichierCumulatif)
			{
				// Suppression du CUMULatif
				try
				{
					// Only the temporary cumulative file is deleted; a failed delete is ignored
					// and the method still returns.
					File.Delete(fileName);
				}
				catch { }
			}
			return ret;
		}
	}
}
