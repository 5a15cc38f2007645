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
    public class S40_G28_05_029_001 : SxxDonnee
    {
        #region Liste des contrôles

        /// <summary>
        /// Control of type CCH with gravity 1 and index 1 on the .029.001 amount. The class is
        /// nested, so its name does not clash with the CCH11 classes of other items.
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
                // When the value converts to no amount, HasValue is false and the control passes
                // without any lookup.
                decimal? montant = DADSUDecimalHelper.StringToNullableDecimal(valeur);
                if (montant.HasValue)
                {
                    // An amount of 0 passes. Any other amount, such as 12.50 or -3, goes on to the
                    // ancestor lookup.
                    if (montant != 0 || montant == null)
                    {
                        // Without an S40.G01.00 ancestor there is nothing to compare with, and the
                        // control passes.
                        RubriqueGroupe s40_g01_00 = rubrique.FindAncetre("S40.G01.00");
                        if (s40_g01_00 != null)
                        {
                            // Searches below the ancestor rather than among siblings, so the code
                            // can sit in a different group of the same S40.G01.00.
                            string trancheEffectif = s40_g01_00.FindValeurDonneeDescendant_AsString("S40.G10.05.012.001", message, rubrique, action);
                            // Only the exact string "30" fails. A missing or different code
                            // passes.
                            if (trancheEffectif == "30")
                            {
                                // CreateRubriqueErreur fills the ref parameter, so the caller
                                // learns which item failed.
                                rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }
        #endregion

        #region Méthodes d'instance

        public S40_G28_05_029_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Without this registration the rule above is never applied to this item.
            Controles.Add(new CCH11(this));
        }

        #endregion Méthodes d'instance
    }

    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_05_029_003 : SxxDonnee
    {
        /// <summary>
        /// Carries no controls or conditions beyond what SxxDonnee provides.
        /// </summary>
        public S40_G28_05_029_003(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_05_029_004 : SxxDonnee
    {
        public S40_G28_05_029_004(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }
    /// <summary>
    ///  TSxx=Donnees
    /// </summary>
    [Serializable]
    public class S40_G28_05_030_001 : SxxDonnee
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
                decimal? montant = DADSUDecimalHelper.StringToNullableDecimal(valeur);
                if (montant.HasValue)
                {
                    if (montant != 0 || montant == null)
                    {
                        RubriqueGroupe s40_g01_00 = rubrique.FindAncetre("S40.G01.00");
                        if (s40_g01_00 != null)
                        {
                            string trancheEffectif = s40_g01_00.FindValeurDonneeDescendant_AsString("S40.G10.05.012.001", message, rubrique, action);
                            if (trancheEffectif == "30")
                            {
                                rubriqueErreur = this.CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }
        #endregion

        #region Méthodes d'instance

        public S40_G28_05_030_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Registers the control as for .029.001; if this line is dropped, the rule no longer
            // runs for .030.001.
            Controles.Add(new CCH11(this));
        }

        #endregion Méthodes d'instance
    }
    #endregion
}
