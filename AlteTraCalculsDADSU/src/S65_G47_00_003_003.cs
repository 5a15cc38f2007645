/*
 * Makes this field mandatory when some S40.G01.00 group under the enclosing S30.G01.00 has
 * S40.G28.20.001 equal to one of "303", "304", "306", "307" or "308".
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_00_003_003 : SxxDonnee
	{
		public S65_G47_00_003_003(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		/// <summary>
		///     	<para>Champ obligatoire pour une DN de régularisation anticipée (S30.G01.00.001.001 : 22, 27, 28, 29, 30, 31, 33, 37 série 10).</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe DADSParent = rubrique.FindAncetre("S30.G01.00");
			if (DADSParent != null)
				return DADSParent.ExistsGroupeDescendantContenantValeurs("S40.G01.00", "S40.G28.20.001", new string[] { "303", "304", "306", "307", "308" }, message, rubriquesFiltrees, action);
			// Reached only when no S30.G01.00 ancestor exists, so the field is then optional.
			return false;
		}
	}
}
