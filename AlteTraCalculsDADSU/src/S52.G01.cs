/*
 * Declares one class per data item of the S52.G01 groups. Each class passes its parent group and
 * source XML element straight to the SxxDonnee base constructor. Only S52_G01_10_001 adds
 * behaviour: it registers a CCH-type control that checks its value against codes held in
 * S52.G01.05 groups under the same S52.G01.00 block.
 */
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S52_G01_00_005_003 : SxxDonnee
	{
		/// <summary>
		/// Registers no control of its own, so only what the SxxDonnee base constructor sets up
		/// applies to this item.
		/// </summary>
		public S52_G01_00_005_003(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_004 : SxxDonnee
	{
		public S52_G01_00_005_004(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_005 : SxxDonnee
	{
		public S52_G01_00_005_005(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_006 : SxxDonnee
	{
		public S52_G01_00_005_006(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_007 : SxxDonnee
	{
		public S52_G01_00_005_007(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_008 : SxxDonnee
	{
		public S52_G01_00_005_008(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_009 : SxxDonnee
	{
		public S52_G01_00_005_009(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_010 : SxxDonnee
	{
		public S52_G01_00_005_010(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_011 : SxxDonnee
	{
		public S52_G01_00_005_011(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_012 : SxxDonnee
	{
		public S52_G01_00_005_012(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_005_013 : SxxDonnee
	{
		public S52_G01_00_005_013(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_006 : SxxDonnee
	{
		public S52_G01_00_006(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_00_007 : SxxDonnee
	{
		public S52_G01_00_007(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_05_001 : SxxDonnee
	{
		public S52_G01_05_001(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_05_002 : SxxDonnee
	{
		public S52_G01_05_002(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_10_001 : SxxDonnee
    {
        /// <summary>
        /// The control is registered in the constructor, so every instance built from XML carries
        /// the check from creation.
        /// </summary>
        public S52_G01_10_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        [System.Serializable]
        private class CCH11 : SxxControleDonnee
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

            /// <summary>
            /// Only the values "30" and "40" are examined; any other value, including empty, passes
            /// without any lookup. For "30" or "40", the enclosing S52.G01.00 group must contain at
            /// least one S52.G01.05 descendant whose S52.G01.05.001 is "03" or "04". Example: value
            /// "40" with descendants holding only "01" and "02" fails, while adding one "04" makes
            /// it pass.
            /// </summary>
            protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                if (valeur == "30" || valeur == "40")
                {
                    Donnees.RubriqueGroupe groupeS52 = rubrique.FindAncetre("S52.G01.00");
                    // With no S52.G01.00 ancestor there is nothing to compare against, so the
                    // value is accepted.
                    if (groupeS52 != null)
                    {
                        if (!groupeS52.ExistsGroupeDescendantContenantValeurs("S52.G01.05",
                                                                              "S52.G01.05.001",
                                                                              new string[] {"03", "04"},
                                                                              message,
                                                                              null,
                                                                              action))
                        {
                            // rubriqueErreur is assigned only on failure; on success it keeps
                            // whatever the caller passed in.
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }

	[System.Serializable]
	public class S52_G01_10_002_001 : SxxDonnee
	{
		public S52_G01_10_002_001(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_20_001 : SxxDonnee
	{
		public S52_G01_20_001(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_20_002_001 : SxxDonnee
	{
		public S52_G01_20_002_001(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_20_003 : SxxDonnee
	{
		public S52_G01_20_003(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_20_004_001 : SxxDonnee
	{
		public S52_G01_20_004_001(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_20_005 : SxxDonnee
	{
		public S52_G01_20_005(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}

	[System.Serializable]
	public class S52_G01_20_006_001 : SxxDonnee
	{
		/// <summary>
		/// Like the other plain items in this group, this one only forwards to the base constructor
		/// and carries no control.
		/// </summary>
		public S52_G01_20_006_001(SxxGroupe parent, XmlElement element) : base(parent, element) { }
	}
}
