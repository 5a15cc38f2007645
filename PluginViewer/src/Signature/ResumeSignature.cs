using System.IO;
using System.Text;
using PluginViewer.CFONB;

namespace PluginViewer.Signature
{
	/// <summary>
	/// Builds the signature summary of a file; the payment type picks the summary class. A type
	/// without one gives a single summary holding the file's data only.
	/// </summary>
	public class ResumeSignature
	{
		public static ResumeSignature GetResumeByType(string typeMDP)
		{
			switch (typeMDP)
			{
				case "VIR": return new ResumeSignatureVIR();
				case "VIT": return new ResumeSignatureVIT();
				case "PRE": return new ResumeSignaturePRE();
				case "BAP": return new ResumeSignatureBAP();
				case "VIRSEPA": return new ResumeSignatureVIRSEPA();
				default: return new ResumeSignature();
			}
		}

		public virtual void AnalyseFileCFonb(BkECFonbFile file, BkESignatureFichier sf, ref BkESignatureRens[] rens)
		{
			rens = new BkESignatureRens[] { new BkESignatureRens { Parent = sf } };
		}

		/// <summary>dataSource is the path of the file.</summary>
		public virtual void AnalyseFileSepa(object dataSource, BkESignatureFichier sf, ref BkESignatureRens[] rens)
		{
			rens = new BkESignatureRens[] { new BkESignatureRens { Parent = sf } };
		}

		/// <summary>
		/// A path with the * or ? wildcard gives a temporary file joining every matching file, in
		/// ISO-8859-1 like the data; any other path is given back as it is.
		/// </summary>
		protected string ManageFileWithJoker(string fileName)
		{
			if (!fileName.Contains("*") && !fileName.Contains("?"))
				return fileName;
			string[] files = Directory.GetFiles(Path.GetDirectoryName(fileName), Path.GetFileName(fileName));
			if (files.Length == 0)
				throw new IOException("Aucun fichier correspond au chemin : " + fileName);
			string result = Path.GetTempFileName();
			using (StreamWriter output = new StreamWriter(result, false, Encoding.GetEncoding("ISO-8859-1")))
				foreach (string file in files)
					output.Write(File.ReadAllText(file, Encoding.GetEncoding("ISO-8859-1")));
			return result;
		}
	}
}
