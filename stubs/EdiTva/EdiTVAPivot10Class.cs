// Stand-in for the EDI-TVA COM library (SageEdiTvaLib): the VAT return pivot (version 1.0) that
// the VAT form tool (Tools.FormTvaAx.Desktop) fills, validates and writes as XML; only the members
// that it calls (and the folder number of EdiTVAPivot12Class, which it writes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace SageEdiTvaLib
{
	public class EdiTVAPivot10Class
	{
		private EdiTVAEmetteur _emetteur = new EdiTVAEmetteur();
		private EdiTVARedacteur _redacteur = new EdiTVARedacteur();
		private EdiTVAIdentif _identif = new EdiTVAIdentif();
		private EdiTVAFormulaires _formulaires = new EdiTVAFormulaires();
		private EdiTVAErrors _errors = new EdiTVAErrors();

		public EdiTVAEmetteur Emetteur { get { return _emetteur; } }
		public EdiTVARedacteur Redacteur { get { return _redacteur; } }
		public EdiTVAIdentif Identif { get { return _identif; } }
		public EdiTVAFormulaires Formulaires { get { return _formulaires; } }
		public EdiTVAErrors Errors { get { return _errors; } }
		/// <summary>1: express mention on the CA3 (amounts declared under reserve)</summary>
		public int MentionExpresse { get; set; }
		/// <summary>1: express mention on the 3310A annex</summary>
		public int AnnexeMentionExpresse { get; set; }
		/// <summary>The folder number of the return (pivot 1.2)</summary>
		public string NumDossier { get; set; }

		/// <summary>Sum of the direct debits of the return: the amount the CA3 pays</summary>
		public double MontantAPayer
		{
			get
			{
				double total = 0;
				foreach (IEdiTVAPaiement3 paiement in _identif.Paiements)
					foreach (IEdiTVAPrelevement2 prelevement in paiement.Prelevements)
						total += prelevement.Montant;
				return total;
			}
		}

		/// <summary>Builds the forms' values and checks the return; the errors are in Errors</summary>
		public void Validate()
		{
			_errors.Clear();
			_buildFormulaires();
			EdiTVARedevable redevable = _identif.Redevable;
			if (_blank(redevable.NomSociete))
				_errors.Add("Redevable : raison sociale absente.");
			if (!_isSiret(redevable.SIRET))
				_errors.Add("Redevable : numéro SIRET incorrect.");
			if (_blank(redevable.FRP))
				_errors.Add("Redevable : numéro FRP absent.");
			if (!_blank(redevable.TVAIntracom) && !_isTvaIntracom(redevable.TVAIntracom, redevable.SIRET))
				_errors.Add("Redevable : numéro de TVA intracommunautaire incorrect.");
			if (_blank(redevable.Representant))
				_errors.Add("Redevable : signataire absent.");
			if (_blank(_redacteur.Nom))
				_errors.Add("Rédacteur : raison sociale absente.");
			if (!_isSiret(_redacteur.SIRET))
				_errors.Add("Rédacteur : numéro SIRET incorrect.");
			if (_identif.Declaration.Debut.Date > _identif.Declaration.Fin.Date)
				_errors.Add("Période : la date de début est postérieure à la date de fin.");

			if (_formulaires.Count == 0)
				_errors.Add("Aucun formulaire dans la déclaration.");
			bool ca3 = false, annexe = false;
			foreach (EdiTVAFormulaire formulaire in _formulaires)
			{
				bool isAnnexe = formulaire.Type == EdiTVAFormulaireType.ediFormulaire3310A;
				if ((isAnnexe && annexe) || (!isAnnexe && ca3))
					_errors.Add("Formulaire " + formulaire.Code + " en double.");
				annexe |= isAnnexe;
				ca3 |= !isAnnexe;
			}
			if (annexe && !ca3)
				_errors.Add("Annexe 3310A sans formulaire 3310CA3.");
			if (AnnexeMentionExpresse == 1 && !annexe)
				_errors.Add("Mention expresse 3310A sans annexe 3310A.");

			foreach (IEdiTVAPaiement3 paiement in _identif.Paiements)
			{
				if (paiement.Prelevements.Count == 0)
					_errors.Add("Paiement : aucun prélèvement.");
				foreach (IEdiTVAPrelevement2 prelevement in paiement.Prelevements)
				{
					if (!(prelevement.Montant > 0))
						_errors.Add("Prélèvement : montant incorrect.");
					if (!_isRib(prelevement.Rib))
						_errors.Add("Prélèvement : RIB incorrect.");
				}
			}
		}

		/// <summary>The return as XML (the forms' values built from the pivot)</summary>
		public void Write(out string xml)
		{
			_buildFormulaires();
			xml = _xml();
		}

		/// <summary>The return as XML, its forms' boxes as they are</summary>
		internal string _xml()
		{
			StringBuilder text = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.OmitXmlDeclaration = true;
			using (XmlWriter w = XmlWriter.Create(text, settings))
			{
				w.WriteStartElement("EdiTVA");
				w.WriteAttributeString("Version", this is EdiTVAPivot12 ? "1.2" : "1.0");
				_attributes(w, "NumDossier", NumDossier);
				w.WriteStartElement("Emetteur");
				_attributes(w, "NomApplication", _emetteur.NomApplication, "CodeApplication", _emetteur.CodeApplication,
					"VersionApplication", _emetteur.VersionApplication, "Nom", _emetteur.Nom, "Code", _emetteur.Code, "EMail", _emetteur.EMail, "SMS", _emetteur.SMS);
				w.WriteEndElement();
				w.WriteStartElement("Redacteur");
				_attributes(w, "Nom", _redacteur.Nom, "SIRET", _redacteur.SIRET, "Telephone", _redacteur.Telephone, "EMail", _redacteur.EMail, "SMS", _redacteur.SMS);
				_writeAdresse(w, _redacteur.Adresse);
				w.WriteEndElement();
				w.WriteStartElement("Identif");
				_attributes(w, "Cession", _identif.Cession.ToString(CultureInfo.InvariantCulture),
					"SocieteFrancaise", _identif.SocieteFrancaise == 0 ? null : _identif.SocieteFrancaise.ToString(CultureInfo.InvariantCulture));
				EdiTVARedevable r = _identif.Redevable;
				w.WriteStartElement("Redevable");
				_attributes(w, "NomSociete", r.NomSociete, "SIRET", r.SIRET, "FRP", r.FRP, "TVAIntracom", r.TVAIntracom,
					"Representant", r.Representant, "Fonction", r.Fonction, "Telephone", r.Telephone, "EMail", r.EMail,
					"OCFI", r.OCFI, "DateRedressement", r.DateRedressement == DateTime.MinValue ? null : _date(r.DateRedressement));
				_writeAdresse(w, r.Adresse);
				w.WriteEndElement();
				EdiTVARepresentant rep = _identif.Representant;
				if (rep.Nom != null)
				{
					w.WriteStartElement("Representant");
					_attributes(w, "Nom", rep.Nom, "FormeJuridique", rep.FormeJuridique, "Qualite", rep.Qualite, "Telephone", rep.Telephone, "EMail", rep.EMail);
					_writeAdresse(w, rep.Adresse);
					w.WriteEndElement();
				}
				w.WriteStartElement("Declaration");
				_attributes(w, "Debut", _date(_identif.Declaration.Debut), "Fin", _date(_identif.Declaration.Fin));
				w.WriteEndElement();
				w.WriteStartElement("Paiements");
				_attributes(w, "PaiementImputation", _identif.Paiements.PaiementImputation.ToString(CultureInfo.InvariantCulture));
				foreach (EdiTVAPaiement paiement in _identif.Paiements)
				{
					w.WriteStartElement("Paiement");
					_attributes(w, "Mode", paiement.Mode.ToString(), "NbVirement", paiement.NbVirement == 0 ? null : paiement.NbVirement.ToString(CultureInfo.InvariantCulture));
					foreach (IEdiTVAPrelevement2 p in paiement.Prelevements)
					{
						w.WriteStartElement("Prelevement");
						_attributes(w, "Montant", _amount(p.Montant), "Banque", p.Rib.Banque, "Guichet", p.Rib.Guichet,
							"Compte", p.Rib.Compte, "Cle", p.Rib.Cle, "IBAN", p.Rib.IBAN, "BIC", p.Rib.BIC);
						w.WriteEndElement();
					}
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteStartElement("Formulaires");
				foreach (EdiTVAFormulaire formulaire in _formulaires)
				{
					w.WriteStartElement("Formulaire");
					w.WriteAttributeString("Code", formulaire.Code);
					foreach (EdiTVATaxe taxe in formulaire.Taxes)
					{
						w.WriteStartElement("Zone");
						w.WriteAttributeString("Nom", taxe.ID);
						w.WriteString(string.IsNullOrEmpty(taxe.Intitule) ? _amount(taxe.Valeur) : taxe.Intitule);
						w.WriteEndElement();
					}
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return text.ToString();
		}

		/// <summary>
		/// The CA3 carries the period, the transfer flag, the express mention, the offset flag and the amount paid; the
		/// 3310A its period and express mention; the 3519 refund claim keeps the boxes set and carries the period
		/// </summary>
		private void _buildFormulaires()
		{
			foreach (EdiTVAFormulaire formulaire in _formulaires)
			{
				EdiTVATaxes v = formulaire.Taxes;
				if (formulaire.Type == EdiTVAFormulaireType.tvar3519)
				{
					v.Items.RemoveAll(t => t.ID == "DateDebut" || t.ID == "DateFin");
					v.AddNew("DateDebut").Intitule = _date(_identif.Declaration.Debut);
					v.AddNew("DateFin").Intitule = _date(_identif.Declaration.Fin);
					continue;
				}
				v.Items.Clear();
				v.AddNew("DateDebut").Intitule = _date(_identif.Declaration.Debut);
				v.AddNew("DateFin").Intitule = _date(_identif.Declaration.Fin);
				if (formulaire.Type == EdiTVAFormulaireType.ediFormulaire3310A)
				{
					v.AddNew("MentionExpresse").Intitule = AnnexeMentionExpresse.ToString(CultureInfo.InvariantCulture);
					continue;
				}
				v.AddNew("Cession").Intitule = _identif.Cession.ToString(CultureInfo.InvariantCulture);
				v.AddNew("MentionExpresse").Intitule = MentionExpresse.ToString(CultureInfo.InvariantCulture);
				v.AddNew("PaiementImputation").Intitule = _identif.Paiements.PaiementImputation.ToString(CultureInfo.InvariantCulture);
				v.AddNew("MontantAPayer").Intitule = _amount(MontantAPayer);
			}
		}

		private static void _writeAdresse(XmlWriter w, EdiTVAAdresse a)
		{
			w.WriteStartElement("Adresse");
			_attributes(w, "Numero", a.Numero == 0 ? null : a.Numero.ToString(CultureInfo.InvariantCulture), "Voie", a.Voie,
				"Complement", a.Complement, "CodePostal", a.CodePostal, "Ville", a.Ville, "Pays", a.Pays, "CodePays", a.CodePays,
				"BureauDistributeur", a.BureauDistributeur, "CodeEtendu", a.CodeEtendu, "CodeInsee", a.CodeInsee, "Entree", a.Entree, "Lieudit", a.Lieudit);
			w.WriteEndElement();
		}

		/// <summary>Writes name/value pairs as attributes, leaving out the null values</summary>
		private static void _attributes(XmlWriter w, params string[] pairs)
		{
			for (int i = 0; i < pairs.Length; i += 2)
				if (pairs[i + 1] != null)
					w.WriteAttributeString(pairs[i], pairs[i + 1]);
		}

		private static string _date(DateTime date)
		{
			return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		private static string _amount(double amount)
		{
			return amount.ToString("0.00", CultureInfo.InvariantCulture);
		}

		private static bool _blank(string s)
		{
			return s == null || s.Trim().Length == 0;
		}

		private static bool _digits(string s, int length)
		{
			if (s == null || s.Length != length)
				return false;
			foreach (char c in s)
				if (c < '0' || c > '9')
					return false;
			return true;
		}

		/// <summary>14 digits whose Luhn sum is a multiple of 10</summary>
		private static bool _isSiret(string siret)
		{
			if (!_digits(siret, 14))
				return false;
			int total = 0;
			for (int i = 0; i < 14; i++)
			{
				int digit = siret[i] - '0';
				if (i % 2 == 0)
				{
					digit *= 2;
					if (digit >= 10)
						digit -= 9;
				}
				total += digit;
			}
			return total % 10 == 0;
		}

		/// <summary>FR, a 2-digit key, then the company's SIREN (the SIRET's first 9 digits): key = (12 + 3 × (SIREN mod 97)) mod 97</summary>
		private static bool _isTvaIntracom(string number, string siret)
		{
			string n = number.Replace(" ", "").ToUpperInvariant();
			if (n.Length != 13 || !n.StartsWith("FR") || !_digits(n.Substring(2), 11))
				return false;
			string siren = n.Substring(4);
			if (siret != null && siret.Length >= 9 && siret.Substring(0, 9) != siren)
				return false;
			long key = (12 + 3 * (long.Parse(siren) % 97)) % 97;
			return key == long.Parse(n.Substring(2, 2));
		}

		/// <summary>Bank and branch codes of 5 digits, an account of up to 11 letters or digits, and the 2-digit key: 97 - ((89 × bank + 15 × branch + 3 × account) mod 97)</summary>
		private static bool _isRib(EdiTVARib rib)
		{
			if (!_digits(rib.Banque, 5) || !_digits(rib.Guichet, 5) || !_digits(rib.Cle, 2)
				|| rib.Compte == null || rib.Compte.Length == 0 || rib.Compte.Length > 11)
				return false;
			StringBuilder compte = new StringBuilder();
			foreach (char c in rib.Compte.ToUpperInvariant())
			{
				if (c >= '0' && c <= '9')
					compte.Append(c);
				else if (c >= 'A' && c <= 'I')
					compte.Append((char)('1' + (c - 'A')));
				else if (c >= 'J' && c <= 'R')
					compte.Append((char)('1' + (c - 'J')));
				else if (c >= 'S' && c <= 'Z')
					compte.Append((char)('2' + (c - 'S')));
				else
					return false;
			}
			long rest = (89 * long.Parse(rib.Banque) + 15 * long.Parse(rib.Guichet) + 3 * long.Parse(compte.ToString())) % 97;
			return 97 - rest == long.Parse(rib.Cle);
		}
	}
}
