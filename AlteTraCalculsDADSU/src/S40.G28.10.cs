/*
 * Defines data items S40.G28.10.001, .002, .003.001 and .003.002. The last two tie their presence
 * and content to the code held in sibling S40.G28.10.001. For both .003 items,
 * EstObligatoireConditionnelBis makes them mandatory when that code is "02" or "04", and a CCH11
 * control rejects a non-empty value when the code is something else. The .003.002 item also
 * carries CCH12, which compares its date with sibling .003.001. Each constructor registers its
 * controls in the inherited Controles list.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    #region Donnees
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_10_001 : SxxDonnee
    {
        public S40_G28_10_001(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }

    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_10_002 : SxxDonnee
    {
        public S40_G28_10_002(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_10_003_001 : SxxDonnee
    {
        #region Liste des contrôles

        /// <summary>
        /// First control on .003.001 (index 1). It only looks at the value when that value is
        /// non-empty.
        /// </summary>
        [Serializable]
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
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-11 : Si TDS S40.G28.10.003.001 non nul alors TDS S40.G28.10.001 rien, 02 ou 04.
                if (!string.IsNullOrEmpty(valeur))
                {
                    // Passes null as the filtered-items list, whereas
                    // EstObligatoireConditionnelBis passes its rubriquesFiltrees.
                    string condRemuneration = rubrique.FindValeurDonneeSoeur_AsString("S40.G28.10.001", message, null, action);
                    // An empty or missing code is accepted, so with no S40.G28.10.001 any value
                    // passes. A code such as "01" fails.
                    if (!string.IsNullOrEmpty(condRemuneration) && condRemuneration != "02" && condRemuneration != "04")
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion

        public S40_G28_10_003_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            // Registers CCH11; without it a value under a code other than "02" or "04" goes
            // unchecked.
            Controles.Add(new CCH11(this));
        }

        /// <summary>
        /// Returns true only for codes "02" and "04". Any other code, or an empty or null one,
        /// gives false.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, System.Collections.Generic.List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            string condRemuneration = rubrique.FindValeurDonneeSoeur_AsString("S40.G28.10.001", message, rubriquesFiltrees, action);
            // Uses plain string equality, so "2" or " 02" do not count as accepted codes.
            return condRemuneration == "02" || condRemuneration == "04";
        }
    }
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_10_003_002 : SxxDonnee
    {
        #region Liste des contrôles

        [Serializable]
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
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-11 : Si TDS S40.G28.10.003.002 non nul alors TDS S40.G28.10.001 = 02 ou 04.
                if (!string.IsNullOrEmpty(valeur))
                {
                    string condRemuneration = rubrique.FindValeurDonneeSoeur_AsString("S40.G28.10.001", message, null, action);
                    // Unlike the check on .003.001, an empty or missing S40.G28.10.001 fails here
                    // too, since neither null nor "" equals an accepted code.
                    if (condRemuneration != "02" && condRemuneration != "04")
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                return true;
            }
        }
        /// <summary>
        /// Second control on this item (index 2), comparing the two dates.
        /// </summary>
        [Serializable]
        class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique) { }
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
                get { return 2; }
            }
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            { 
                // Sxx-CCH-12 : Si TDS S40.G28.10.003.001 et TDS S40.G28.10.003.002 non nuls alors TDS S40.G28.10.003.002 ne doit pas être inférieur à TDS S40.G28.10.003.001.
                DateTime? finAnnee = rubrique.FindValeurDonneeSoeur_AsDateTime("S40.G28.10.003.001", message, null, action);
                // If either date is absent or does not convert, the comparison is skipped and the
                // control passes.
                DateTime? finRemuneration = DADSUDateHelper.StringToNullableDateTime(valeur);
                if (finAnnee.HasValue && finRemuneration.HasValue)
                {
                    // Equal dates pass. A .003.002 date one day before the .003.001 date fails.
                    if (finRemuneration < finAnnee)
                    {
                        rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion
        /// <summary>
        /// Registers CCH11 then CCH12. Each must be added for its rule to apply.
        /// </summary>
        public S40_G28_10_003_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
        }

        /// <summary>
        /// Same condition as on .003.001, so both dates become mandatory together for codes "02"
        /// and "04".
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, System.Collections.Generic.List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            string condRemuneration = rubrique.FindValeurDonneeSoeur_AsString("S40.G28.10.001", message, rubriquesFiltrees, action);
            return condRemuneration == "02" || condRemuneration == "04";
        }
    }
    #endregion
}
