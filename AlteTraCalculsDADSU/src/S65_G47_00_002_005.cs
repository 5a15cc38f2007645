/*
 * Makes this field mandatory only when the enclosing S30.G01.00 group holds some S40.G01.00 group
 * whose S40.G28.20.001 equals "302".
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_00_002_005 : SxxDonnee
	{
		public S65_G47_00_002_005(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		/// <summary>
		///     	<para>Champ obligatoire si la DN concernée est une DN COTFILLIX (S30.G01.00.001.001 = 24).</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Without an S30.G01.00 ancestor there is nothing to search, so the field is then
			// treated as optional.
			RubriqueGroupe DADSParent = rubrique.FindAncetre("S30.G01.00");
			// One matching S40.G01.00 group is enough.
			return (DADSParent != null ? DADSParent.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G28.20.001", "302", message, rubriquesFiltrees, action) : false);
		}
	}
}
