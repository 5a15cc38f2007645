using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_60_003_002 : SxxDonnee
	{
		public S65_G47_60_003_002(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// CCH11 is the only check added in this class.
			Controles.Add(new CCH11(this));
		}
//------------------------------------------------------------------------------------------------
		/// <summary>
		///     	<para>Ce champ n'est pas renseigné si S65.G47.60.002.001 est renseigné.</para>
		///     	<para>Il est obligatoire si les champs S65.G47.60.003.001 et S65.G47.60.003.003 ne sont pas renseignés.</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe groupeParent = rubrique.Parent;
			String nomPatronymique = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.001", message, rubriquesFiltrees, action);
			String prenomSalarie = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.002.002", message, rubriquesFiltrees, action);
			String siren = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.001", message, rubriquesFiltrees, action);
			// Its own value is read directly, so a filled establishment number already meets the
			// at-least-one-identifier part.
			String numeroEtablissement = ((RubriqueDonnee)rubrique).Valeur;
			String numeroIndividuel = groupeParent.FindValeurDonneeDescendant_AsString("S65.G47.60.003.003", message, rubriquesFiltrees, action);
			// Example: names empty, SIREN empty and this field filled gives true. Any filled name
			// part gives false, whatever the identifiers hold. Empty names with all identifiers
			// empty also give false.
			return String.IsNullOrEmpty(nomPatronymique)
				   && String.IsNullOrEmpty(prenomSalarie)
				   && (!String.IsNullOrEmpty(numeroIndividuel)
				       || !String.IsNullOrEmpty(siren)
				       || !String.IsNullOrEmpty(numeroEtablissement));

		}

			//------------------------------------------------------------------------------------------------
		/// <summary>
		///     	<para>CCH-11 - Erreur bloquante</para>
		///     	<para>-	S65.G47.60.003.002 doit correspondre à un n°Nic (S65.G47.60.003.002 = valeur et S65.G47.60.003.001 non renseigné).</para>
		/// </summary>
		[Serializable]
		class CCH11 : SxxControleNic
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            /// <summary>
            /// Names the sibling rubric that the inherited NIC check reads as the SIREN.
            /// </summary>
            protected override String NumeroRubriqueSiren { get { return "S65.G47.60.003.001"; } }
		}
	}
}
