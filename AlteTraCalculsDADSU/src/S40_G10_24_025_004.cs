using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_24_025_004 : SxxDonnee
	{
		public S40_G10_24_025_004(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		#region Classes internes

		[System.Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
			}

			internal override int Gravite
			{
				get { return 1; }
			}

			protected override int Indice
			{
				get { return 1; }
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message,
				Action action, bool pourEclatement)
			{
				if (!string.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe rubriqueGroupeAncetre = rubrique.FindAncetre("S40.G01.00");
					if (rubriqueGroupeAncetre != null)
					{
						string codeRegime = rubriqueGroupeAncetre.FindValeurDonneeDescendant_AsString("S40.G10.10.002.001", message, rubrique, action);
						if (codeRegime == "21")
						{
							string codeTypeWog = rubriqueGroupeAncetre.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubrique, action);
							// With 401, 403, 404 or 405, the value must lie in 101–109 or 201–223;
							// for example, 108 and 215 both pass here.
							if (codeTypeWog == "401" || codeTypeWog == "403" || codeTypeWog == "404" || codeTypeWog == "405")
							{
								if ((valeur.CompareTo("101") < 0 || valeur.CompareTo("109") > 0)
									&& (valeur.CompareTo("201") < 0 || valeur.CompareTo("223") > 0))
								{
									rubriqueErreur = CreateRubriqueErreur(rubrique);
									return false;
								}
							}
							else
							{
								// For any other second code the allowed ranges are narrower:
								// 101–107, 201–204, 206–210, 212–216 and 222–223. So 108, 205, 211
								// and 217 are rejected here.
								if (valeur.CompareTo("101") < 0 || valeur.CompareTo("107") > 0)
								{
									if (valeur.CompareTo("201") < 0 ||
										valeur.CompareTo("204") > 0)
									{
										if (valeur.CompareTo("206") < 0 || valeur.CompareTo("210") > 0)
										{
											if (valeur.CompareTo("212") < 0 || valeur.CompareTo("216") > 0)
											{
												if (valeur.CompareTo("222") < 0 || valeur.CompareTo("223") > 0)
												{
													rubriqueErreur = CreateRubriqueErreur(rubrique);
													return false;
												}
											}
										}
									}
								}
							}
						}
					}
				}

				return true;
			}
		}

		#endregion
	}
}
