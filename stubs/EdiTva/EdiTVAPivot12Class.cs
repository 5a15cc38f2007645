// Stand-in for the EDI-TVA COM library (SageEdiTvaLib): the VAT return pivot (version 1.2) that
// the declarations service (Eai.Services.Declarations.Desktop) reads from a stored return, fills (a 3519
// refund claim) and writes as XML; only the members that it calls. Same parts and XML as the 1.0 pivot
// (EdiTVAPivot10Class).
using System;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace SageEdiTvaLib
{
	public interface IEdiTVAPivot12
	{
		EdiTVAEmetteur Emetteur { get; }
		EdiTVARedacteur Redacteur { get; }
		EdiTVAIdentif Identif { get; }
		EdiTVAFormulaires Formulaires { get; }
		string NumDossier { get; set; }
		void Read(string xml);
		string Write2();
	}

	/// <summary>The coclass interface of the pivot</summary>
	public interface EdiTVAPivot12 : IEdiTVAPivot12
	{
	}

	public class EdiTVAPivot12Class : EdiTVAPivot10Class, EdiTVAPivot12
	{
		/// <summary>Loads a return written as XML (EdiTVA root): folder number, parties, period and forms with their boxes; the payments are not read</summary>
		public void Read(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			XmlElement root = doc.DocumentElement;
			if (root.Name != "EdiTVA")
				throw new FormatException("Document EDI-TVA attendu, trouvé : " + root.Name);
			_read(root, this);
			_read(root["Emetteur"], Emetteur);
			_read(root["Redacteur"], Redacteur);
			_read(root["Redacteur"]?["Adresse"], Redacteur.Adresse);
			XmlElement identif = root["Identif"];
			_read(identif, Identif);
			_read(identif?["Redevable"], Identif.Redevable);
			_read(identif?["Redevable"]?["Adresse"], Identif.Redevable.Adresse);
			_read(identif?["Representant"], Identif.Representant);
			_read(identif?["Representant"]?["Adresse"], Identif.Representant.Adresse);
			_read(identif?["Declaration"], Identif.Declaration);
			foreach (XmlElement f in root.SelectNodes("Formulaires/Formulaire"))
				foreach (EdiTVAFormulaireType type in Enum.GetValues(typeof(EdiTVAFormulaireType)))
					if (Formulaires.get_Formulaire(type) == null && new EdiTVAFormulaire(type).Code == f.GetAttribute("Code"))
					{
						EdiTVAFormulaire formulaire = Formulaires.AddNew(type);
						foreach (XmlElement zone in f.SelectNodes("Zone"))
						{
							EdiTVATaxe taxe = formulaire.Taxes.AddNew(zone.GetAttribute("Nom"));
							double valeur;
							if (double.TryParse(zone.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out valeur))
								taxe.Valeur = valeur;
							else
								taxe.Intitule = zone.InnerText;
						}
					}
		}

		/// <summary>The return as XML, its forms' boxes as they were set</summary>
		public string Write2()
		{
			return _xml();
		}

		/// <summary>Sets each writable property of the target from the element's attribute of the same name</summary>
		private static void _read(XmlElement element, object target)
		{
			if (element == null)
				return;
			foreach (XmlAttribute a in element.Attributes)
			{
				PropertyInfo p = target.GetType().GetProperty(a.Name);
				if (p != null && p.CanWrite)
					p.SetValue(target, Convert.ChangeType(a.Value, p.PropertyType, CultureInfo.InvariantCulture), null);
			}
		}
	}
}
