namespace AlteTra.CalculsDADSU.Cahier
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using Donnees;
	using Main;

	[Serializable]
	public class S40_G10_05_012_003: SxxDonnee
	{
		#region Constructeurs
		
		public S40_G10_05_012_003(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		#endregion
		#region Implémentation des conditionnels et obligatoires
		
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// obligatoire si la rubrique S40.G10.05.012-001 Code de la caisse, prend l'une des valeurs suivantes "01", "02", "27", "28".
			string codeCaisse = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.05.012.001", message, null, action);
			// Mandatory only for 01, 02, 27 or 28. A missing sibling gives null, which matches
			// none of them, so the item is then optional.
			return (codeCaisse == "01") || (codeCaisse == "02") || (codeCaisse == "27") || (codeCaisse == "28");
		}
		
		#endregion
	}
}
