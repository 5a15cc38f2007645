using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Data item S20.G01.00.008. It carries two checks, and their logic lives in the base classes.
	/// </summary>
	[Serializable]
	public class S20_G01_00_008 : SxxDonnee
	{
		public S20_G01_00_008(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
			this.Controles.Add(new CSL11(this));
		}

		#region CCH1.1
		[Serializable]
		class CCH11 : SxxControleNic
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique)	{ }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
			/// <summary>
			/// The NIC check takes its SIREN from the item S20.G01.05.014.001.
			/// </summary>
			protected override string NumeroRubriqueSiren { get { return "S20.G01.05.014.001"; } }
		}
		#endregion

		#region CSL1.1
		[Serializable]
		class CSL11 : SxxControleChaineAZero
		{
			internal CSL11(SxxDonnee rubrique) : base(rubrique)	{ }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
		}
		#endregion
	}
}
