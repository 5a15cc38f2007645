/*
 * Defines the rubrics of the S49.G61 and S49.G69 blocks, each built on SxxDonnee from its parent
 * group and XML element. Rubrics with rules register nested CCH checks in their Controles list
 * from the constructor, and some override EstObligatoireConditionnelBis to decide when the rubric
 * becomes mandatory. A check's Validation returns true to accept; to reject, it fills
 * rubriqueErreur through CreateRubriqueErreur and returns false. Rules read other values by
 * walking the rubric tree: up to an ancestor group such as S40.G01.00 or S49.G61.05, down to its
 * descendants, across to a sister rubric, or through the activity period found by the Dadsu
 * object. Apart from the two S49.G69.00.001 checks, an empty value always passes.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
    using System;
    using System.Xml;
    /// <summary>
    /// Carries no checks or mandatory rule of its own, so it relies entirely on SxxDonnee; the same
    /// holds for S49_G61_10_002 and S49_G61_15_002.
    /// </summary>
    [System.SerializableAttribute()]
    public  class S49_G61_05_020 : SxxDonnee
    {
        public S49_G61_05_020(SxxGroupe parent, XmlElement element) : base(parent, element)
        {}
    }
    [System.SerializableAttribute()]
    public  class S49_G61_10_001 : SxxDonnee
    {
        /// <summary>
        /// Registers three checks, numbered 1 to 3 by their Indice values; each receives this
        /// rubric through its constructor.
        /// </summary>
        public S49_G61_10_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
        }
        
     #region Controles
        [System.SerializableAttribute()]
        class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique)
            {}
            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }
            
            /// <summary>
            /// Gravity, type and index are constants, and every check in this file returns gravity
            /// 1 and type CCH.
            /// </summary>
            internal override int Gravite
            {
                get { return 1; }
            }
            protected override int Indice
            {
                get { return 1; }
            }
            protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
            {
                // Values other than 40 and 41, the empty string included, pass at once.
                if(valeur=="40" ||valeur=="41") 
                {
                    Donnees.RubriqueGroupe s = rubrique.FindAncetre("S40.G01.00");
                    if(s != null)
                    {
                        string x = s.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubrique, action);
                        // Any result other than the string 134, null included, counts as a
                        // mismatch.
                        if(x!="134")
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        [System.SerializableAttribute()]
        class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique)
            {}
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
            protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
            {
                if(valeur=="42" ||valeur=="43") 
                {
                    Donnees.RubriqueGroupe s = rubrique.FindAncetre("S40.G01.00");
                    if(s != null)
                    {
                        string x = s.FindValeurDonneeDescendant_AsString("S40.G20.00.018.002", message, rubrique, action);
                        if(x!="134")
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Requires a non-empty value to be unique among the groups numbered like this rubric's
        /// parent under the same S40.G01.00 ancestor.
        /// </summary>
        [System.SerializableAttribute()]
        class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique) : base(rubrique)
            {}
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
                get { return 3; }
            }
            protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
            {
                if(!string.IsNullOrEmpty(valeur))
                {
                    Donnees.RubriqueGroupe s = rubrique.FindAncetre("S40.G01.00");
                    if(s != null)
                    {
                        // The search looks for groups numbered rubrique.Parent.Numero that hold
                        // this rubric number with the same value. The rubric's own group normally
                        // matches, so only a count above one is treated as a duplicate, for
                        // example two G61.10 groups both holding 40.
                        System.Collections.Generic.List<Donnees.RubriqueGroupe> x = s.FindGroupesDescendantsContenantValeur(rubrique.Parent.Numero, rubrique.Numero, valeur, message, null, action);
                        if(x.Count>1)
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        #endregion //Controles
    }
    [System.SerializableAttribute()]
    public  class S49_G61_10_002 : SxxDonnee
    {
        public S49_G61_10_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {}
    }
    [System.SerializableAttribute()]
    public  class S49_G61_15_001 : SxxDonnee
    {
        /// <summary>
        /// These CCH13 and CCH14 are nested in this class and are distinct from the CCH13 of
        /// S49_G61_10_001, since nested names only have to be unique inside their enclosing class.
        /// </summary>
        public S49_G61_15_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH13(this));
            this.Controles.Add(new CCH14(this));
        }
     #region condition obligatoire
        protected override bool EstObligatoireConditionnelBis(Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, System.Collections.Generic.List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Cahier.SxxBase.Action action,Boolean pourEclatement)
        {
            if(message == Main.MessageDADSU_Cahier.Complete || message == Main.MessageDADSU_Cahier.TDS)
            {
                Donnees.RubriqueGroupe gcValeur = rubrique.FindAncetre("S40.G01.00");
                if (gcValeur != null)
                {
                    // Unlike the checks, this lookup receives the caller's rubriquesFiltrees list
                    // as its third argument.
                    string regimeRetraite = gcValeur.FindValeurDonneeDescendant_AsString("S40.G20.00.018.002", message, rubriquesFiltrees, action);
                    if (regimeRetraite == "134")
                        return true;
                    regimeRetraite = gcValeur.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubriquesFiltrees, action);
                    if (regimeRetraite == "134")
                        return true;
                }
            }
            return false;
        }
        #endregion //condition obligatoire
       
        #region Controles
        /// <summary>
        /// Value 01 requires at least two S49.G61.10 groups under the enclosing S49.G61.05 whose
        /// S49.G61.10.001 holds 40 or 41. Example: groups holding 40 and 42 give a count of 1 and
        /// fail, while groups holding 40 and 41 give 2 and pass. Other values, or no S49.G61.05
        /// ancestor, pass.
        /// </summary>
        [System.SerializableAttribute()]
        class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique) : base(rubrique)
            {}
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
                get { return 3; }
            }
            protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
            {
                // Only the value 01 triggers the count; 02 is handled by CCH14, and all other
                // values pass.
                if(valeur=="01") 
                {
                    Donnees.RubriqueGroupe s = rubrique.FindAncetre("S49.G61.05");
                    if(s!= null)
                    {
                        System.Collections.Generic.List<Donnees.RubriqueGroupe> granules = s.FindGroupesDescendantsContenantValeurs("S49.G61.10", "S49.G61.10.001",  
                            new string[]{"40", "41"}, message, null, action);
                        if(granules.Count < 2)
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Counterpart of CCH13 for value 02, counting S49.G61.10.001 values 42 or 43 instead.
        /// </summary>
        [System.SerializableAttribute()]
        class CCH14 : SxxControleDonnee
        {
              internal CCH14(SxxDonnee rubrique) : base(rubrique)
            {}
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
                get { return 4; }
            }
            protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
            {
                if(valeur=="02") 
                {
                    Donnees.RubriqueGroupe s = rubrique.FindAncetre("S49.G61.05");
                    if(s!= null)
                    {
                        System.Collections.Generic.List<Donnees.RubriqueGroupe> granules = s.FindGroupesDescendantsContenantValeurs("S49.G61.10", "S49.G61.10.001",  
                            new string[]{"42", "43"}, message, null, action);
                        if(granules.Count < 2)
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        #endregion //Controles
    }
    [System.SerializableAttribute()]
    public  class S49_G61_15_002 : SxxDonnee
    {
        public S49_G61_15_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {}
    }
    [System.SerializableAttribute()]
    public  class S49_G69_00_001 : SxxDonnee
    {
        public S49_G69_00_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            // The two checks split by start motif: CCH11 covers periods starting with 901 and
            // CCH12 those starting with 902.
            this.Controles.Add(new CCH11(this));
    		this.Controles.Add(new CCH12(this));
        }
        #region condition obligatoire
        protected override bool EstObligatoireConditionnelBis(Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, System.Collections.Generic.List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Cahier.SxxBase.Action action,Boolean pourEclatement)
        {
            if(message == Main.MessageDADSU_Cahier.Complete || message == Main.MessageDADSU_Cahier.TDS)
            {
                // The period is looked up from the rubric through its Dadsu object, and the
                // retirement code is then read under that period's Groupe rather than under a
                // named ancestor.
                Fiches.FSalariePeriodeActivite periodeActivite = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                if (periodeActivite != null)
                {
                    if(periodeActivite.MotifDebut == "901" || periodeActivite.MotifDebut == "902")
                    {
                        string regimeRetraite = periodeActivite.Groupe.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubriquesFiltrees, action);
                        return (regimeRetraite == "149");
                    }
                }
            }
            return false;
        }
        #endregion //condition obligatoire
        #region Controles
        [System.SerializableAttribute()]
    	class CCH11 : SxxControleDonnee
    	{
    		internal CCH11(SxxDonnee rubrique) : base(rubrique)
    		{}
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
    		protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
    		{
                // Unlike the mandatory rule, this test does not look at the message type, so it
                // applies to every message.
                if(valeur != "01") 
                {
                    Fiches.FSalariePeriodeActivite periodeActivite = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                    if (periodeActivite != null)
                    {
                        if(periodeActivite.MotifDebut == "901")
                        {
                            string regimeRetraite = periodeActivite.Groupe.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubrique, action);
                            if(regimeRetraite == "149")
                            {
                                rubriqueErreur = CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
    			}
    			return true;
    		}
    	}
        /// <summary>
        /// Same test as CCH11, for periods starting with motif 902.
        /// </summary>
        [System.SerializableAttribute()]
    	class CCH12 : SxxControleDonnee
    	{
    		internal CCH12(SxxDonnee rubrique) : base(rubrique)
    		{}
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
    		protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
    		{
    			if(valeur != "01") 
                {
    				Fiches.FSalariePeriodeActivite periodeActivite = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                    if (periodeActivite != null)
                    {
                        if(periodeActivite.MotifDebut == "902")
                        {
                            string regimeRetraite = periodeActivite.Groupe.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubrique, action);
                            if(regimeRetraite == "149")
                            {
                                rubriqueErreur = CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
    			}
    			return true;
    		}
    	}
    	#endregion //Controles   
    }
    [System.SerializableAttribute()]
    public  class S49_G69_00_002 : SxxDonnee
    {
        public S49_G69_00_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
     		this.Controles.Add(new CCH11(this));
        }
        #region condition obligatoire
        /// <summary>
        /// Mandatory exactly when the sister rubric S49.G69.00.001 holds 01, for every message
        /// type.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, System.Collections.Generic.List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Cahier.SxxBase.Action action,Boolean pourEclatement)
        {
            // The sister value is read with rubriquesFiltrees here, while the CCH11 check below
            // passes null.
            string eventReason = rubrique.FindValeurDonneeSoeur_AsString("S49.G69.00.001", message, rubriquesFiltrees, action);
            return (eventReason == "01");
        }
        #endregion //condition obligatoire
        #region Controles
        /// <summary>
        /// A non-empty value is accepted only when the sister S49.G69.00.001 holds 01, so together
        /// with the mandatory rule the presence of this rubric follows that sister value. Example:
        /// sister 02 with a value here fails, and an empty value always passes.
        /// </summary>
        [System.SerializableAttribute()]
    	class CCH11 : SxxControleDonnee
    	{
    		internal CCH11(SxxDonnee rubrique) : base(rubrique)
    		{}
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
    		protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
    		{
    			if(!string.IsNullOrEmpty(valeur))
    			{
    				string eventReason = rubrique.FindValeurDonneeSoeur_AsString("S49.G69.00.001", message, null, action);
    				// Any result other than the string 01, null included, fails.
    				if(eventReason != "01")
    				{
    					rubriqueErreur = CreateRubriqueErreur(rubrique);
    					return false;
    				}
    			}
    			return true;
    		}
    	}
    	#endregion //Controles   
    }
    [System.SerializableAttribute()]
    public  class S49_G69_00_003 : SxxDonnee
    {
        public S49_G69_00_003(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
           this.Controles.Add(new CCH11(this));
        }
        #region condition obligatoire
        /// <summary>
        /// Mirror of S49_G69_00_002 for sister value 02: mandatory exactly when S49.G69.00.001
        /// holds 02.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, System.Collections.Generic.List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Cahier.SxxBase.Action action,Boolean pourEclatement)
        {
            string eventReason = rubrique.FindValeurDonneeSoeur_AsString("S49.G69.00.001", message, null, action);
            return (eventReason == "02");
        }
        #endregion //condition obligatoire
        #region Controles
        /// <summary>
        /// A non-empty value is accepted only when the sister S49.G69.00.001 holds 02. Since
        /// S49_G69_00_002 accepts a value only with 01, at most one of the two rubrics can carry a
        /// value without an error.
        /// </summary>
        [System.SerializableAttribute()]
    	class CCH11 : SxxControleDonnee
    	{
    		internal CCH11(SxxDonnee rubrique) : base(rubrique)
    		{}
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
    		protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action,Boolean pourEclatement)
    		{
    			if(!string.IsNullOrEmpty(valeur))
    			{
    				string eventReason = rubrique.FindValeurDonneeSoeur_AsString("S49.G69.00.001", message, null, action);
    				if(eventReason != "02")
    				{
    					rubriqueErreur = CreateRubriqueErreur(rubrique);
    					return false;
    				}
    			}
    			return true;
    		}
    	}
    	#endregion //Controles   
    }
}
