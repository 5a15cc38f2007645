using System;
using System.Collections.Generic;
using System.IO;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Donnees
{
    //=========================================================================
    [Serializable]
    public abstract class RubriqueBase
    {
        //-----------------------------------------------------------------------
        #region Champs

        /// <summary>
        /// Rubrique du cahier technique
        /// </summary>
        SxxBase    _rubriqueCahierTechnique;

        /// <summary>
        /// Rubrique associé en erreur
        /// </summary>
        protected RubriqueErreur rubriqueErreur;

        /// <summary>
        /// Rubrique parent
        /// </summary>
        private RubriqueGroupe     _parent;

        /// <remarks>
        /// Utilisé tel quel par la version XML2 pour la détection des groupes multiples.
        /// </remarks>
        private Dictionary<string, ListeRubriquesGroupes> _sousGroupesMultiples;

        /// <summary>
        /// Pour accès simplifié aux rubriques enfants en fonction de leur type dans le cahier technique (il doit correspondre à leur classe)
        /// </summary>
        private RubriqueGroupe     _thisAsRubriqueGroupe;
        private RubriqueDonnee     _thisAsRubriqueDonnee;

        /// <summary>
        /// Liste des liens enfants de premier niveau trouvées dans une recherche de rubriques
        /// </summary>
        private ListeRubriquesBases       _enfantsAffichage;

        /// <summary>
        /// Liste des liens enfants de premier niveau trouvées dans une recherche de rubriques
        /// </summary>
        private ListeRubriquesBases       _groupesEnfantsAffichage;

        /// <summary>
        /// Liste des liens enfants de premier niveau trouvées dans une recherche de rubriques
        /// </summary>
        private ListeRubriquesDonnees     _donneesEnfantsAffichage;

        private bool      _estObligatoireAffichage;

        private Dictionary<string, string> _valeursParNom;
        #endregion

        //-----------------------------------------------------------------------
        #region Principal
        public abstract DADSUBase     Dadsu { get; set; }
        public abstract SourceDADSU_Cahier Source { get; }
        public abstract int        NbErreurs { get; }
        public abstract string     MessageErreur { get; }
        public abstract string     MessageErreurRtf { get; }
        public abstract string     CodeErreur { get; }
        internal abstract bool     Validation( List<ControleGenerique> controlesGeneriques, List<int> gravites, MessageDADSU_Cahier message ); 
        #endregion

        //-----------------------------------------------------------------------
        #region Propriétés supplémentaires

		/// <summary>
		/// Constructeur
		/// </summary>
        internal RubriqueBase( RubriqueGroupe parent, SxxBase rubriqueCahierTechnique )
		{
            // Both casts are done once here and read by every later test. Exactly one of them is
            // non-null for a RubriqueGroupe or a RubriqueDonnee; a subclass of neither would get
            // both null, and the Parent setter would then take the data branch.
            _thisAsRubriqueDonnee = this as RubriqueDonnee;
            _thisAsRubriqueGroupe = this as RubriqueGroupe;

            // The specification must be set before Parent, because attaching to a parent calls
            // _addSousGroupeMultiple, which reads RubriqueCahierTechnique and Numero on this
            // entry.
            RubriqueCahierTechnique = rubriqueCahierTechnique;
            Parent = parent;
        }

        public SxxBase RubriqueCahierTechnique 
        {
            get { return _rubriqueCahierTechnique; }
            private set { _rubriqueCahierTechnique = value; }
        }

        /// <summary>
        /// Label affichable de la rubrique
        ///  Rubrique groupe : Label = Nom + : + valeur de la rubrique donnée dont le label doit-être affiché
        ///  Rubrique donnée : Label = Nom
        /// </summary>
        public string Label
        {
            get 
            {
                // A group shows its name followed by a value supplied by the declaration. When
                // that value is empty or null, the name alone is shown, the same as for a data
                // entry.
                if (_thisAsRubriqueGroupe != null)
                {
                    string titre = Dadsu.GetLabelGroupe( _thisAsRubriqueGroupe );
                    if ( !string.IsNullOrEmpty( titre ) )
                    {
        			    return string.Format( "{0} : {1}", Nom, titre );
                    }
                }
                return Nom; 
            }
        }

        public string NumeroEtLabel
        { 
            get { return string.Format( "{0} - {1}", Numero, Label ); }
        }

        public string NumeroEtLabelEtNbErreurs
        { 
            get 
            {
                // Zero or negative counts show no suffix. One gives the singular form, for example
                // "S20.G01.00 - Label (1 erreur)", and more gives "(3 erreurs)".
                if ( NbErreurs == 1 )
                {
                    return string.Format( "{0} - {1} ({2} erreur)", Numero, Label, NbErreurs );

                }
                else if ( NbErreurs > 1 )
                {
                    return string.Format( "{0} - {1} ({2} erreurs)", Numero, Label, NbErreurs );
                }
                return string.Format( "{0} - {1}", Numero, Label ); 
            }
        }

        /// <summary>
        /// Numéro de la rubrique (redirection sur la rubrique du cahier technique)
        /// </summary>
        public string Numero
        {
            get { return _rubriqueCahierTechnique.Numero; }
        }
        
        /// <summary>
        /// Nom de la rubrique (redirection sur la rubrique du cahier technique)
        /// </summary>
        public string Nom
        {
            get { return _rubriqueCahierTechnique.Nom; }
        }

        /// <summary>
        /// Libellé court de la rubrique (redirection sur la rubrique du cahier technique)
        /// </summary>
        public string LibelleCourt
        {
            get { return _rubriqueCahierTechnique.LibelleCourt; }
        }

        /// <summary>
        /// Longueur minimime de la rubrique (redirection sur la rubrique du cahier technique)
        /// </summary>
        public int LongueurMin
        {
            get { return _rubriqueCahierTechnique.LongueurMin; }
        }

        /// <summary>
        /// Longueur maximum de la rubrique (redirection sur la rubrique du cahier technique)
        /// </summary>
        public int LongueurMax
        {
            get { return _rubriqueCahierTechnique.LongueurMax; }
        }

        /// <summary>
        /// Expression régulière de la rubrique (redirection sur la rubrique du cahier technique)
        /// </summary>
        public string ExpressionReguliere
        {
            get { return _rubriqueCahierTechnique.ExpressionReguliere; }
        }

        /// <summary>
        /// Rubrique visible sur le résumé (redirection sur la rubrique du cahier technique)
        /// </summary>
        public bool VisibleResume // utilisé pour l'affichage (l'utilisateur peut modifier à son bon vouloir donc Getter basé sur VisibleResumeSage)
        {
            get 
            {
                // A null user choice means the default from the specification applies.
                if ( _rubriqueCahierTechnique.VisibleResumeUser == null )
                {
                    return _rubriqueCahierTechnique.VisibleResumeSage;
                }
                else
                {
                    return _rubriqueCahierTechnique.VisibleResumeUser.Value;
                }
            }
            set 
            {
                // perso comparaison avec _rubriqueCahierTechnique.VisibleResumeSage plutot que _rubriqueCahierTechnique.VisibleResume car cela ne tenait pas
                // compte de l'utlisateur lorsqu'on utilise le menu contextuel du résumé pour changer un paramètre "Options d'affichage" de rubrique
                if ( value == _rubriqueCahierTechnique.VisibleResumeSage ) 
                {
                    _rubriqueCahierTechnique.VisibleResumeUser = null;
                }
                else
                {
                    _rubriqueCahierTechnique.VisibleResumeUser = value;
                }
            }
        }

        /// <summary>
        /// Rubrique visible sur le résumé par défaut (redirection sur la rubrique du cahier technique).
        /// </summary>
        public bool VisibleResumeSage // utilisé pour l'affichage (l'utilisateur peut modifier à son bon vouloir)
        {
            get { return _rubriqueCahierTechnique.VisibleResumeSage; }
        }

        /// <summary>
        /// Nombre de décimales à afficher pour les zones numériques (redirection sur la rubrique du cahier technique)
        /// </summary>
        public int? NbDecimales
        {
            get { return _rubriqueCahierTechnique.NbDecimales;  }
        }

        public SxxBase.ExpressionMontantEnum? ExpressionMontant
        {
            get { return _rubriqueCahierTechnique.ExpressionMontant;  }
        }

        public bool LectureSeule
        {
            get { return _rubriqueCahierTechnique.LectureSeule; }
        }

        public bool GroupeFerme
        {
            get { return _rubriqueCahierTechnique.GroupeFerme; }
        }

        /// <summary>
        /// Rubrique trouvée en erreur au cours de la validation
        /// </summary>
        public RubriqueErreur Erreur
        {
            get { return this.rubriqueErreur; }
        }

        /// <summary>
        /// Nettoie une rubrique de ses erreurs
        /// </summary>
        private void _clearErreur()
        {
            rubriqueErreur = null;
        }

        /// <summary>
        /// Permet de nettoyer toutes les erreurs d'une liste de rubriques
        /// </summary>
        public static void ClearErreurs( ListeRubriquesBases rubriques )
        {
            // Children are cleared before the entry itself. An empty list does nothing.
            foreach ( RubriqueBase rubrique in rubriques )
            {
                ClearErreurs( rubrique._enfantsStructure );
                rubrique._clearErreur();
            }
        }

        /// <summary>
        /// Texte d'aide de la rubrique
        /// </summary>
        public Stream TexteAide()
        {
            // Help text is looked up by specification number, so every entry with the same number
            // shares it.
            return DADSUBase.GetTexteRubrique( Numero );
        }

        /// <summary>
        /// Texte d'aide de la rubrique
        /// </summary>
        public string GetTexteAide()
        {
            return DADSUBase.GetTexteAideRubrique( Numero );
        }

        /// <summary>
        /// Titre de l'aide de la rubrique
        /// </summary>
        public string GetTitreAide()
        {
            return DADSUBase.GetTitreAideRubrique( Numero );
        }

        /// <summary>
        /// Message d'erreur pour l'erreur associé à une rubrique (null si rubrique valide)
        /// </summary>
        public string GetTexteErreur()
        {
            return MessageErreur;
        }

        /// <summary>
        /// Titre de l'erreur associée à une rubrique (toujours null)
        /// </summary>
        public string GetTitreErreur()
        {
            return null;
        }
        #endregion

        //-----------------------------------------------------------------------
        #region Navigation & Recherches de rubriques enfants/parents

        /// <summary>
        /// Retourne si la rubrique est obligatoire (champ estObligatoire de la rubrique du cahier technique après évaluation sur le DADSUBase de l'objet courant)
        /// </summary>
        public bool EstObligatoireMessageEnCoursEvaluation()
        {
            // Every public search below is wrapped in BeginRecherche and EndRecherche. The finally
            // block makes sure End is called even when the evaluation throws.
            Dadsu.BeginRecherche();
            try
            {
                return _rubriqueCahierTechnique.EstObligatoire( this, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.AffichageOuLecture );
            }
            finally
            {
                Dadsu.EndRecherche();
            }
        }

        internal bool EstDansMessage( MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return RubriqueCahierTechnique.EstDansMessage( this, message, rubriquesFiltrees, action );
        }

        internal bool EstDansMessageEnCoursEvaluation()
        {
            return EstDansMessage( Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.AffichageOuLecture );
        }

        private bool _estDansFiltres()
        {
            // les rubriques à afficher sont les erreurs
            if ( Dadsu.ErreursSeules )
            {
                if ( NbErreurs <= 0 )
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        //-----------------------------------------------------------------------
        #region Structure, parents, enfants

        public RubriqueGroupe Parent
        {
            get { return _parent; }
            set
            {
                if ( _parent != value && _parent != null )
                {
                    _parent._enfantsStructure.Remove( this );
                    // A group is kept in three places on its parent (all children, groups only,
                    // and the multiple-group index by number); a data entry is kept in two. Every
                    // add below must have a matching remove here.
                    if ( _thisAsRubriqueGroupe != null )
                    {
                        _parent._groupesEnfantsStructure.Remove( _thisAsRubriqueGroupe );
                        _parent._removeSousGroupeMultiple( _thisAsRubriqueGroupe );
                    }
                    else
                    {
                        _parent._donneesEnfantsStructure.Remove( _thisAsRubriqueDonnee );
                    }
                }
                if ( _parent != value && value != null )
                {
                    value._enfantsStructure.Add( this );
                    if ( _thisAsRubriqueGroupe != null )
                    {
                        value._groupesEnfantsStructure.Add( _thisAsRubriqueGroupe );
                        // Only groups whose specification has key entries go into the index, so
                        // GetIndiceSousGroupeMultiple returns -1 for the others.
                        value._addSousGroupeMultiple( _thisAsRubriqueGroupe );
                    }
                    else
                    {
                        value._donneesEnfantsStructure.Add( _thisAsRubriqueDonnee );
                    }
                }
                _parent = value;
            }
        }

        /// <summary>
        /// The group is moved in both ordered lists. The indexes are positions after its own
        /// removal, so they must be at most the list length minus one, or Insert throws. The
        /// multiple-group index is not reordered here.
        /// </summary>
        public void SetGroupeEnfantIndex( RubriqueGroupe enfant, int indexGroupe, int indexEnfant )
        {
            _enfantsStructure.Remove( enfant );
            _enfantsStructure.Insert( indexEnfant, enfant );
            _groupesEnfantsStructure.Remove( enfant );
            _groupesEnfantsStructure.Insert( indexGroupe, enfant );
        }

        public void InsertGroupeEnfantBefore( RubriqueGroupe enfant, RubriqueGroupe before )
        {
            enfant.Parent = _thisAsRubriqueGroupe;
            // The indexes are read after the child is attached, so when the child is new it sits
            // at the end and "before" keeps its place. If "before" is not a child, IndexOf gives
            // -1 and the Insert throws.
            SetGroupeEnfantIndex( enfant, _groupesEnfantsStructure.IndexOf( before ), _enfantsStructure.IndexOf( before ) );
        }

        /// <remarks>algo commun par copie/coller à _removeSousGroupeMultiple mais avec création d'éléments
        /// dans le dictionnaire pour accès rapide lors de checkNombres.</remarks>
        private void _addSousGroupeMultiple( RubriqueGroupe groupeEnfant )
        {
            // Groups without key entries are never indexed. The same test runs on removal, so a
            // group's specification must not gain or lose keys while it is attached, or its index
            // entry would be left behind.
            if ( ((SxxGroupe) groupeEnfant.RubriqueCahierTechnique).GetRubriquesCle( Dadsu ).Count > 0 )
            {
                if ( this._sousGroupesMultiples == null )
                {
                    this._sousGroupesMultiples = new Dictionary<string, ListeRubriquesGroupes>();
                }
                ListeRubriquesGroupes sousGroupesDeCettePosition;
                // The index is grouped by specification number: all sibling copies of one repeated
                // group share one list, in the order they were attached.
                if ( !this._sousGroupesMultiples.TryGetValue( groupeEnfant.Numero, out sousGroupesDeCettePosition ) )
                {
                    sousGroupesDeCettePosition = new ListeRubriquesGroupes();
                    this._sousGroupesMultiples.Add( groupeEnfant.Numero, sousGroupesDeCettePosition );
                }
                sousGroupesDeCettePosition.Add( groupeEnfant );
            }
        }

        /// <remarks>algo commun par copie/coller à _addSousGroupeMultiple mais sans création d'éléments
        /// dans le dictionnaire car faite par le seul appelant.</remarks>
        private void _removeSousGroupeMultiple( RubriqueGroupe groupeEnfant )
        {
            if ( ((SxxGroupe) groupeEnfant.RubriqueCahierTechnique).GetRubriquesCle( Dadsu ).Count > 0 )
            {
                if ( this._sousGroupesMultiples == null )
                {
                    return;
                }
                ListeRubriquesGroupes sousGroupesDeCettePosition;
                if ( !this._sousGroupesMultiples.TryGetValue( groupeEnfant.Numero, out sousGroupesDeCettePosition ) )
                {
                    return;
                }
                // An emptied list stays in the dictionary under its number; only the group itself
                // is taken out.
                sousGroupesDeCettePosition.Remove( groupeEnfant );
                //  l'appelant s'occupe du dictionnaire : il n'est mis à jour que pour les seuls groupes multiples
            }
        }

        /// <remarks>algo commun par copie/coller</remarks>
        protected int GetIndiceSousGroupeMultiple( RubriqueGroupe groupeEnfant )
        {
            // Only groups that can be added or removed get a position. For any other group, and
            // for a group missing from the index, the result is -1.
            if ( groupeEnfant.AjoutSuppression ) // ce code ne fera rien de spécial sur des groupes non ajoutsuppr donc on teste avant pour aller plus vite
            {
                if ( this._sousGroupesMultiples == null )
                {
                    return -1;
                }
                ListeRubriquesGroupes sousGroupesDeCettePosition;
                if ( !this._sousGroupesMultiples.TryGetValue( groupeEnfant.Numero, out sousGroupesDeCettePosition ) )
                {
                    return -1;
                }
                // The position counts only copies with the same number. For example, the third
                // group numbered like this one under this parent returns 2.
                return sousGroupesDeCettePosition.IndexOf( groupeEnfant );
            }
            return -1;
        }

        private ListeRubriquesBases _enfantsStructureValue = new ListeRubriquesBases();
        private ListeRubriquesBases _enfantsStructure
        {
            get { return _enfantsStructureValue; }
        }

        /// <summary>
        /// GETTER : enfants de la rubrique en fonction de l'objet DADSUBase en cours d'évaluation
        /// </summary>
        public ListeRubriquesBases EnfantsMessageEnCoursEvaluation
        {
            get
            {
                Dadsu.BeginRecherche();
                try
                {
                    return _getEnfantsMessageEnCoursEvaluation();
                }
                finally
                {
                    Dadsu.EndRecherche();
                }
            }
        }

        public ListeRubriquesBases EnfantsMessageEnCoursEvaluationEnErreur
        {
            get
            {
                Dadsu.BeginRecherche();
                try
                {
                    return _getEnfantsMessageEnCoursEvaluationEnErreur();
                }
                finally
                {
                    Dadsu.EndRecherche();
                }
            }
        }

        /// <summary>
        /// GETTER : enfants de la rubrique en fonction de l'objet DADSUBase en cours d'évaluation
        /// </summary>
        /// <remarks>algo commun par copie/coller à AlteTra.CalculsDADSPA.Donnees.RubriqueBase</remarks>
        public ListeRubriquesBases EnfantsDuplicationOuSauvegarde // ce getter est utilisé pour la duplication de groupes et la sauvegarde
        {
            // This is the live structure list, not a filtered copy, so callers changing it bypass
            // the parent bookkeeping.
            get { return _enfantsStructure; }
        }

        private ListeRubriquesDonnees _donneesEnfantsStructureValue = new ListeRubriquesDonnees();
        private ListeRubriquesDonnees _donneesEnfantsStructure
        {
            get { return _donneesEnfantsStructureValue; }
        }

        /// <summary>
        /// GETTER : enfants de la rubrique en fonction de l'objet DADSUBase en cours d'évaluation
        /// </summary>
        public ListeRubriquesDonnees DonneesEnfantsMessageEnCoursEvaluation
        {
            get
            {
                Dadsu.BeginRecherche();
                try
                {
                    return _getDonneesEnfantsMessageEnCoursEvaluation();
                }
                finally
                {
                    Dadsu.EndRecherche();
                }
            }
        }

        public ListeRubriquesDonnees DonneesEnfantsMessageEnCoursEvaluationEnErreur
        {
            get
            {
                Dadsu.BeginRecherche();
                try
                {
                    return _getDonneesEnfantsMessageEnCoursEvaluationEnErreur();
                }
                finally
                {
                    Dadsu.EndRecherche();
                }
            }
        }

        public ListeRubriquesDonnees DonneesEnfantsMessageEnCoursEvaluationAEnvoyer
        {
            get
            {
                Dadsu.BeginRecherche();
                try
                {
                    return _getDonneesEnfantsMessageEnCoursEvaluationAEnvoyer();
                }
                finally
                {
                    Dadsu.EndRecherche();
                }
            }
        }

        /// <summary>
        /// GETTER : enfants de la rubrique en fonction de l'objet DADSUBase en cours d'évaluation
        /// </summary>
        public ListeRubriquesDonnees DonneesEnfantsDuplicationOuSauvegarde // ce getter est utilisé pour la duplication de groupes et la sauvegarde
        {
            get { return _donneesEnfantsStructure; }
        }
        #endregion

        //-----------------------------------------------------------------------
        #region Affichage

        /// <summary>
        /// GETTER : liste de rubriques enfantes utilisées pendant l'affichage(contexte ListBox, TreeView, DataGridView)
        /// </summary>
        public ListeRubriquesBases EnfantsAffichage
        {
            get
            {
                // The display lists are created when first read and are only filled by callers;
                // the structure never updates them.
                if ( _enfantsAffichage == null )
                {
                    _enfantsAffichage = new ListeRubriquesBases();
                }
                return _enfantsAffichage;
            }
        }

        /// <summary>
        /// GETTER : liste de rubriques enfantes utilisées pendant l'affichage(contexte ListBox, TreeView, DataGridView)
        /// </summary>
        public ListeRubriquesBases GroupesEnfantsAffichage
        {
            get
            {
                if ( _groupesEnfantsAffichage == null )
                {
                    _groupesEnfantsAffichage = new ListeRubriquesBases();
                }
                return _groupesEnfantsAffichage;
            }
        }

        /// <summary>
        /// GETTER : liste de rubriques enfantes utilisées pendant l'affichage(contexte ListBox, TreeView, DataGridView)
        /// </summary>
        public ListeRubriquesDonnees DonneesEnfantsAffichage
        {
            get
            {
                if ( _donneesEnfantsAffichage == null )
                {
                    _donneesEnfantsAffichage = new ListeRubriquesDonnees();
                }
                return _donneesEnfantsAffichage;
            }
        }

        /// <summary>
        /// Indique si la rubrique est affichée comme obligatoire
        /// </summary>
        public bool EstObligatoireAffichage
        {
            get
            {
                return _estObligatoireAffichage;
            }
            set
            {
                _estObligatoireAffichage = value;
            }
        }

        private ListeRubriquesGroupes _groupesEnfantsStructureValue = new ListeRubriquesGroupes();
        private ListeRubriquesGroupes _groupesEnfantsStructure // accès à _enfantsStructure plus spécifique : sans ces getters, on ne pourrait pas changer l'implémentation pour avoir d'autres listes spécifiques
        {
            get { return _groupesEnfantsStructureValue; }
        }

        /// <summary>
        /// GETTER : enfants de la rubrique en fonction de l'objet DADSUBase en cours d'évaluation
        /// </summary>
        public ListeRubriquesGroupes GroupesEnfantsMessageEnCoursEvaluation
        {
            get
            {
                Dadsu.BeginRecherche();
                try
                {
                    return _getGroupesEnfantsMessageEnCoursEvaluation();
                }
                finally
                {
                    Dadsu.EndRecherche();
                }
            }
        }

        public ListeRubriquesGroupes GroupesEnfantsMessageEnCoursEvaluationEnErreur
        {
            get
            {
                Dadsu.BeginRecherche();
                try
                {
                    return _getGroupesEnfantsMessageEnCoursEvaluationEnErreur();
                }
                finally
                {
                    Dadsu.EndRecherche();
                }
            }
        }

        public ListeRubriquesGroupes GroupesEnfantsMessageEnCoursEvaluationAEnvoyer
        {
            get
            {
                Dadsu.BeginRecherche();
                try
                {
                    return _getGroupesEnfantsMessageEnCoursEvaluationAEnvoyer();
                }
                finally
                {
                    Dadsu.EndRecherche();
                }
            }
        }

        /// <summary>
        /// GETTER : enfants de la rubrique en fonction de l'objet DADSUBase en cours d'évaluation
        /// </summary>
        public ListeRubriquesGroupes GroupesEnfantsDuplicationOuSauvegarde // ce getter est utilisé pour la duplication de groupes et la sauvegarde
        {
            get { return _groupesEnfantsStructure; }
        }

        public virtual void StockeSuppression()
        {
            return;
        }

        /// <summary>
        /// Only data entries record their deletion; groups just pass the call down, and the default
        /// StockeSuppression does nothing. The dadsu argument is only passed along the recursion.
        /// </summary>
        public static void StockeGroupesSupprimes( RubriqueGroupe groupe, DADSUBase dadsu )
        {
            foreach ( RubriqueGroupe groupeEnfantsStructure in groupe._groupesEnfantsStructure )
            {
                StockeGroupesSupprimes( groupeEnfantsStructure, dadsu );
            }
            foreach ( RubriqueDonnee donnee in groupe._donneesEnfantsStructure )
            {
                donnee.StockeSuppression();
            }
        }

        /// <summary>
        /// Children are deleted depth first, and each group is then detached from its own parent.
        /// That also takes each group out of its parent's multiple-group index.
        /// </summary>
        public static void DeleteGroupe( RubriqueGroupe groupe )
        {
            // 1. Mise à null des parents pour ne plus avoir les groupes dans la liste des enfants du parent (les enlève aussi du dico _sousGroupesMultiples quand appelé pour multiples)
            ListeRubriquesGroupes enfants = new ListeRubriquesGroupes();
            // A copy is needed because each recursive call sets Parent to null, which removes the
            // child from the list being looped over.
            enfants.AddRange( groupe._groupesEnfantsStructure ); //  copie pour pouvoir réentrer par récursivité
            foreach ( RubriqueGroupe groupeEnfantsStructure in enfants )
            {
                DeleteGroupe( groupeEnfantsStructure );
            }
            // Data children stay attached to the deleted group; only the link between this group
            // and its parent is cut.
            groupe.Parent = null;
        }

        public static void ClearListeRubriques( ListeRubriquesBases rubriques )
        {
            // 1. Mise à null des parents pour ne plus avoir les groupes dans la liste des enfants du parent (les enlève aussi du dico _sousGroupesMultiples)
            //    Efface la liste des enfants de chaque rubrique
            ListeRubriquesBases enfants = new ListeRubriquesBases();
            // The copy keeps the loop valid while setting Parent to null removes items from
            // "rubriques" when it is a structure list.
            enfants.AddRange( rubriques );
            foreach ( RubriqueBase rubrique in enfants )
            {
                // Descendants are cleared first, so the whole subtree is emptied before each node
                // is detached.
                ClearListeRubriques( rubrique._enfantsStructure );
                rubrique.Parent = null;
                // For a group this empties only the general list; its group and data lists were
                // already emptied by its children detaching themselves.
                rubrique._enfantsStructure.Clear();
            }
            // 2. Effacement de la liste des rubriques enfants
            rubriques.Clear();
        }

        /// <summary>
        /// Permet de réinitialiser les rubriques données avec l'initiale donnée dans le source à leur valeur par défaut
        /// pour les groupes s'appliquera à chaque rubrique enfant de la rubriques
        /// </summary>
        public void Reinitialiser()
        {
            if ( _thisAsRubriqueDonnee != null )
            {
                _thisAsRubriqueDonnee.Valeur = _thisAsRubriqueDonnee.ValeurInitiale;
            }
            if ( _thisAsRubriqueGroupe != null )
            {
                foreach ( RubriqueBase enfant in _thisAsRubriqueGroupe._enfantsStructure )
                {
                    enfant.Reinitialiser();
                }
            }
        }

        /// <summary>
        /// Fonction d'update d'une rubrique en fonction de l'ensemble des index des rubriques clés trouvé à partir de la position courante par exemple la clé du numéro de pret
        /// </summary>
        public bool UpdateRubrique( string numeroRubrique2update, object value2update, string numeroRubriqueDonneeCleEnum, string valeurRubriqueDonneeCleEnum )
        {
            SxxBase rubrique2update = Dadsu.ListeRubriquesCahierTechnique.FindByNumero( numeroRubrique2update );
            if ( rubrique2update == null )
            {
                // An unknown number gives false before any search is made.
                return false;
            }
            // The target group is the parent of the entry in the specification. The key entry must
            // hold exactly the given value, and only descendants of this entry are searched.
            List<RubriqueGroupe> groupesCompatibles = FindGroupesDescendantsContenantValeur( rubrique2update.Parent.Numero, numeroRubriqueDonneeCleEnum, valeurRubriqueDonneeCleEnum, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.AffichageOuLecture );
            // Only when exactly one group matches is it updated. No match, or several matches,
            // leave the data unchanged and return false.
            if ( groupesCompatibles.Count == 1 )
            {
                groupesCompatibles[ 0 ].UpdateRubrique( numeroRubrique2update, value2update );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fonction d'update d'une rubrique dans un parents donnée par exemple le numéro ou la dénomination de l'emploie dans le parent 40
        /// </summary>
        /// <param name="numero"></param>
        /// <param name="valeur"></param>
        public bool UpdateRubrique( string numero, object valeur )
        {
            // Only the first matching descendant is updated, even if other groups hold the same
            // number.
            RubriqueDonnee donnee = _findDonneeDescendant( numero, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.AffichageOuLecture );
            if ( donnee != null )
            {
                donnee.Update( valeur );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enfants de la rubrique compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private ListeRubriquesBases _getEnfantsMessageEnCoursEvaluation()
        {
            return GetEnfantsPourMessageEtAction( Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.AffichageOuLecture );
        }

        /// <summary>
        /// Enfants de la rubrique erronés compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private ListeRubriquesBases _getEnfantsMessageEnCoursEvaluationEnErreur()
        {
            ListeRubriquesBases rubriques = new ListeRubriquesBases();
            // Error lists use the Controle action rather than AffichageOuLecture, so the set of
            // children checked may differ from what is displayed.
            foreach ( RubriqueBase rubrique in GetEnfantsPourMessageEtAction( Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.Controle ) )
            {
                if ( rubrique.NbErreurs > 0 )
                {
                    rubriques.Add( rubrique );
                }
            }
            return rubriques;
        }

        internal ListeRubriquesBases GetEnfantsPourMessageEtAction( MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            ListeRubriquesBases rubriques = new ListeRubriquesBases();
            foreach ( RubriqueBase enfant in _enfantsStructure )
            {
                if ( enfant.EstDansMessage( message, rubriquesFiltrees, action ) )
                {
                    rubriques.Add( enfant );
                }
            }
            return rubriques;
        }

        internal ListeRubriquesBases GetEnfantsPourMessageEtAction_APlat( MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            ListeRubriquesBases rubriques = new ListeRubriquesBases();
            // This is a pre-order walk: each child comes just before its own descendants. A group
            // that is not in the message is skipped together with its whole subtree.
            foreach ( RubriqueBase enfant in _enfantsStructure )
            {
                if ( enfant.EstDansMessage( message, rubriquesFiltrees, action ) )
                {
                    rubriques.Add( enfant );
                    RubriqueGroupe enfantEnTantQueRubriqueGroupe = enfant._thisAsRubriqueGroupe;
                    if ( enfantEnTantQueRubriqueGroupe != null )
                    {
                        rubriques.AddRange( enfantEnTantQueRubriqueGroupe.GetEnfantsPourMessageEtAction_APlat( message, rubriquesFiltrees, action ) );
                    }
                }
            }
            return rubriques;
        }

        /// <summary>
        /// Enfants de la rubrique compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private ListeRubriquesDonnees _getDonneesEnfantsMessageEnCoursEvaluation()
        {
            return GetDonneesEnfantsPourMessageEtAction( null, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.AffichageOuLecture );
        }

        /// <summary>
        /// Enfants de la rubrique erronés compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private ListeRubriquesDonnees _getDonneesEnfantsMessageEnCoursEvaluationEnErreur()
        {
            ListeRubriquesDonnees rubriques = new ListeRubriquesDonnees();
            foreach ( RubriqueDonnee rubrique in GetDonneesEnfantsPourMessageEtAction( null, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.Controle ) )
            {
                if ( rubrique.NbErreurs > 0 )
                {
                    rubriques.Add( rubrique );
                }
            }
            return rubriques;
        }

        private ListeRubriquesDonnees _getDonneesEnfantsMessageEnCoursEvaluationAEnvoyer()
        {
            return GetDonneesEnfantsPourMessageEtAction( null, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.Envoi );
        }

        internal ListeRubriquesDonnees GetDonneesEnfantsPourMessageEtAction( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            ListeRubriquesDonnees donnees = new ListeRubriquesDonnees();
            foreach ( RubriqueDonnee enfant in _donneesEnfantsStructure )
            {
                // A null or empty number means any child matches; otherwise the number must be
                // exactly equal.
                if ( string.IsNullOrEmpty( numeroDonneeCherchee ) || enfant.Numero == numeroDonneeCherchee )
                {
                    if ( enfant.EstDansMessage( message, rubriquesFiltrees, action ) )
                    {
                        donnees.Add( enfant );
                    }
                }
            }
            return donnees;
        }

        /// <summary>
        /// Enfants de la rubrique compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private ListeRubriquesGroupes _getGroupesEnfantsMessageEnCoursEvaluation()
        {
            return GetGroupesEnfantsPourMessageEtAction( null, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.AffichageOuLecture );
        }

        /// <summary>
        /// Enfants de la rubrique erronés compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private ListeRubriquesGroupes _getGroupesEnfantsMessageEnCoursEvaluationEnErreur()
        {
            ListeRubriquesGroupes rubriques = new ListeRubriquesGroupes();
            foreach ( RubriqueGroupe rubrique in GetGroupesEnfantsPourMessageEtAction( null, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.Controle ) )
            {
                if ( rubrique.NbErreurs > 0 )
                {
                    rubriques.Add( rubrique );
                }
            }
            return rubriques;
        }

        private ListeRubriquesGroupes _getGroupesEnfantsMessageEnCoursEvaluationAEnvoyer()
        {
            return GetGroupesEnfantsPourMessageEtAction( null, Dadsu.MessageEnCoursEvaluation, null, SxxBase.Action.Envoi );
        }

        internal ListeRubriquesGroupes GetGroupesEnfantsPourMessageEtAction( string numeroGroupeCherche, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            ListeRubriquesGroupes rubriques = new ListeRubriquesGroupes();
            foreach ( RubriqueGroupe enfant in _groupesEnfantsStructure )
            {
                if ( string.IsNullOrEmpty( numeroGroupeCherche ) || enfant.Numero == numeroGroupeCherche )
                {
                    if ( enfant.EstDansMessage( message, rubriquesFiltrees, action ) )
                    {
                        rubriques.Add( enfant );
                    }
                }
            }
            return rubriques;
        }

        internal ListeRubriquesBases GetEnfantsPourSauvegarde_APlat()
        {
            ListeRubriquesBases rubriques = new ListeRubriquesBases();
            // This lists the full subtree in pre-order with no message filter, for saving.
            foreach ( RubriqueBase enfant in _enfantsStructure )
            {
                rubriques.Add( enfant );
                RubriqueGroupe enfantEnTantQueRubriqueGroupe = enfant._thisAsRubriqueGroupe;
                if ( enfantEnTantQueRubriqueGroupe != null )
                {
                    rubriques.AddRange( enfantEnTantQueRubriqueGroupe.GetEnfantsPourSauvegarde_APlat() );
                }
            }
            return rubriques;
        }

        /// <summary>
        /// Enfants de la rubrique compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private List<RubriqueGroupe> _findGroupesEnfantsDirects( string numeroGroupeCherche, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return GetGroupesEnfantsPourMessageEtAction( numeroGroupeCherche, message, rubriquesFiltrees, action );
        }

        /// <summary>
        /// Enfants "étendus (conteneurs)" de la rubrique compatibles avec le numéro de message évalué sur le DADSUBase courant 
        /// (avec récursivité dans les rubriques conteneurs pour chercher les enfants "étendu" de celui-ci, etc.)
        /// </summary>
        private List<RubriqueGroupe> _findGroupesDescendants( string numeroGroupeCherche, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // Recherche 1er niveau
            List<RubriqueGroupe> rubriquesTrouvees = _findGroupesEnfantsDirects( numeroGroupeCherche, message, rubriquesFiltrees, action );
            if ( rubriquesTrouvees.Count > 0 )
            {
                return rubriquesTrouvees;
            }
            // Recherche enfants et descendants
            foreach ( RubriqueGroupe enfant in GetGroupesEnfantsPourMessageEtAction( null, message, rubriquesFiltrees, action ) )
            {
                List<RubriqueGroupe> rubriquesTrouveesDansEnfant = enfant._findGroupesDescendants( numeroGroupeCherche, message, rubriquesFiltrees, action );
                if ( rubriquesTrouveesDansEnfant.Count > 0 )
                {
                    rubriquesTrouvees.AddRange( rubriquesTrouveesDansEnfant );
                }
            }
            return rubriquesTrouvees;
        }

        private List<RubriqueGroupe> _findGroupesDescendantsContenantSousGroupe( string numeroGroupeCherche, string numeroSousGroupeCherche, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // Recherche dans les descendants des groupes ...
            List<RubriqueGroupe> groupesTrouves = new List<RubriqueGroupe>();
            foreach ( RubriqueGroupe enfantCandidat in this.FindGroupesDescendants( numeroGroupeCherche, message, rubriquesFiltrees, action ) )
            {
                if ( enfantCandidat.ExistsGroupeDescendant( numeroSousGroupeCherche, message, rubriquesFiltrees, action ) )
                {
                    groupesTrouves.Add( enfantCandidat );
                }
            }
            return groupesTrouves;
        }

        private List<RubriqueGroupe> _findGroupesDescendantsCompareValeurs( string numeroGroupeCherche, string numeroDonneeCherchee, bool rubriqueDonneePresente, string[] valeurs, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // Recherche dans les descendants des groupes ...
            List<RubriqueGroupe> groupesTrouves = new List<RubriqueGroupe>();
            // The break after a match ends the loop over candidates, not just the loop over
            // values, so at most one group is ever returned even when several would match.
            foreach ( RubriqueGroupe enfantCandidat in this.FindGroupesDescendants( numeroGroupeCherche, message, rubriquesFiltrees, action ) )
            {
                // ... la première rubrique trouvé en descendance dont le numero correspond au critère
                RubriqueDonnee donneeTrouvee = enfantCandidat.FindDonneeDescendant( numeroDonneeCherchee, message, rubriquesFiltrees, action );
                if ( donneeTrouvee != null )
                {
                    // ... qui correspond au critère ( valeur = null si critère généré depuis _getSousGroupesVerificationNombresDeclare )
                    string texteDonnee = donneeTrouvee.Valeur;
                    // With rubriqueDonneePresente false, a candidate matches only when its found
                    // data entry has an empty or null value. A candidate with no such entry at all
                    // never matches.
                    if ( !rubriqueDonneePresente && string.IsNullOrEmpty( texteDonnee ) )
                    {
                        groupesTrouves.Add( enfantCandidat );
                        break;
                    }
                    else if ( rubriqueDonneePresente && !string.IsNullOrEmpty( texteDonnee ) )
                    {
                        // A null values array means any non-empty value matches. An empty array
                        // matches nothing.
                        if ( valeurs != null )
                        {
                            foreach ( string valeur in valeurs )
                            {
                                // The comparison is an exact, case-sensitive string equality with
                                // no trimming.
                                if ( texteDonnee == valeur )
                                {
                                    groupesTrouves.Add( enfantCandidat );
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // si aucune valeur cherchée : aucun test inutile de comparaison -> le groupe est une réponse donc nous pouvons arrêter la boucle des candidats
                            groupesTrouves.Add( enfantCandidat );
                            break;
                        }
                    }
                }
            }
            return groupesTrouves;
        }

        /// <summary>
        /// Enfants de la rubrique compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private bool _existsGroupeEnfantDirect( string numeroGroupeCherche, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return GetGroupesEnfantsPourMessageEtAction( numeroGroupeCherche, message, rubriquesFiltrees, action ).Count > 0;
        }

        /// <summary>
        /// Recherche d'un groupe descendant
        /// </summary>
        private bool _existsGroupeDescendant( string numeroGroupeCherche, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // Recherche 1er niveau
            if ( _existsGroupeEnfantDirect( numeroGroupeCherche, message, rubriquesFiltrees, action ) )
            {
                return true;
            }
            // Recherche enfants et descendants
            foreach ( RubriqueGroupe enfant in GetGroupesEnfantsPourMessageEtAction( null, message, rubriquesFiltrees, action ) )
            {
                if ( enfant._existsGroupeDescendant( numeroGroupeCherche, message, rubriquesFiltrees, action ) )
                {
                    return true;
                }
            }
            return false;
        }

        private bool _existsGroupeDescendantCompareValeurs( string numeroGroupeCherche, string numeroDonneeCherchee, bool rubriqueDonneePresente, string[] valeurs, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // Recherche dans les descendants des groupes ...
            foreach ( RubriqueGroupe enfantCandidat in this.FindGroupesDescendants( numeroGroupeCherche, message, rubriquesFiltrees, action ) )
            {
                // ... la première rubrique trouvé en descendance dont le numero correspond au critère
                RubriqueDonnee donneeTrouvee = enfantCandidat.FindDonneeDescendant( numeroDonneeCherchee, message, rubriquesFiltrees, action );
                if ( donneeTrouvee != null )
                {
                    // ... qui correspond au critère ( valeur = null si critère généré depuis _getSousGroupesVerificationNombresDeclare )
                    string texteRubriqueDonnee = donneeTrouvee.Valeur;
                    // This uses the same rules as _findGroupesDescendantsCompareValeurs but
                    // returns true on the first matching candidate.
                    if ( !rubriqueDonneePresente && string.IsNullOrEmpty( texteRubriqueDonnee ) )
                    {
                        return true;
                    }
                    else if ( rubriqueDonneePresente && !string.IsNullOrEmpty( texteRubriqueDonnee ) )
                    {
                        if ( valeurs != null )
                        {
                            foreach ( string valeur in valeurs )
                            {
                                if ( texteRubriqueDonnee == valeur )
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // si aucune valeur cherchée : aucun test inutile de comparaison -> le groupe est une réponse donc nous pouvons arrêter la boucle des candidats
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        internal List<RubriqueGroupe> FindGroupesDescendants( string numeroGroupeCherche, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // A data entry has no descendants, so it always gets an empty list, never null.
            return _thisAsRubriqueGroupe != null ? _findGroupesDescendants( numeroGroupeCherche, message, rubriquesFiltrees, action ) : new List<RubriqueGroupe>();
        }

        internal bool ExistsGroupeDescendant( string numeroGroupeCherche, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // A data entry always answers false.
            return _thisAsRubriqueGroupe != null ? _existsGroupeDescendant( numeroGroupeCherche, message, rubriquesFiltrees, action ) : false;
        }

        /// <summary>
        /// Recherche d'un groupe ansêtre
        /// </summary>
        public RubriqueGroupe FindAncetre( string numeroGroupe )
        {
            RubriqueGroupe ascendant = Parent;
            while ( ascendant != null )
            {
                if ( ascendant.Numero == numeroGroupe )
                {
                    return ascendant;
                }
                ascendant = ascendant.Parent;
            }
            return null;
        }

        /// <summary>
        /// Enfants de la rubrique compatibles avec le numéro de message évalué sur le DADSUBase courant
        /// </summary>
        private List<RubriqueDonnee> _findDonneesEnfantsDirects( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return GetDonneesEnfantsPourMessageEtAction( numeroDonneeCherchee, message, rubriquesFiltrees, action );
        }

        /// <summary>
        /// Enfants "étendus (conteneurs)" de la rubrique compatibles avec le numéro de message évalué sur le DADSUBase courant 
        /// (avec récursivité dans les rubriques conteneurs pour chercher les enfants "étendu" de celui-ci, etc.)
        /// </summary>
        private RubriqueDonnee _findDonneeDescendant( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // Recherche 1er niveau
            List<RubriqueDonnee> listeRubriquesTrouvees = _findDonneesEnfantsDirects( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            // The list is never null, since it is always built new. When several data entries
            // match, the first in structure order wins, and direct children win over deeper ones.
            if ( listeRubriquesTrouvees != null && listeRubriquesTrouvees.Count > 0 )
            {
                return listeRubriquesTrouvees[ 0 ];
            }
            // Recherche enfants et descendants
            foreach ( RubriqueGroupe enfant in GetGroupesEnfantsPourMessageEtAction( null, message, rubriquesFiltrees, action ) )
            {
                RubriqueDonnee rubriqueTrouveeDansEnfant = enfant._findDonneeDescendant( numeroDonneeCherchee, message, rubriquesFiltrees, action );
                if ( rubriqueTrouveeDansEnfant != null )
                {
                    return rubriqueTrouveeDansEnfant;
                }
            }
            return null;
        }

        internal RubriqueDonnee FindDonneeDescendant( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // A data entry always answers null.
            return _thisAsRubriqueGroupe != null ? _findDonneeDescendant( numeroDonneeCherchee, message, rubriquesFiltrees, action ) : null;
        }

        internal RubriqueDonnee FindDonneeSoeur( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            RubriqueGroupe parent = this.Parent;
            if ( parent != null )
            {
                // This searches the whole subtree of the parent, not only its direct data, so it
                // can find this entry itself or an entry deeper in a sibling group. The first
                // match wins.
                return parent.FindDonneeDescendant( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            }
            else
            {
                return null;
            }
        }

        internal List<RubriqueDonnee> FindDonneesCousines( string numeroGroupeAncetre, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // Cette méthode trouve les cousins de la rubrique même si celle-ci est située dans une feuille un peu plus haute

            if ( Parent == null )
            {
                return null; // rubrique racine, ne doit pas arriver...
            }

            // Cette méthode ne peut être utilisée que pour les rubriques données
            if ( _thisAsRubriqueDonnee == null )
            {
                return null;
            }
            RubriqueGroupe groupeAncetre = FindAncetre( numeroGroupeAncetre );
            if ( groupeAncetre == null )
            {
                return null; // le groupe ancêtre n'a pas été trouve
            }
            List<RubriqueDonnee> listeRubriquesTrouvees = new List<RubriqueDonnee>();
            // Recherche 1er niveau (idem _findDonneesEnfantsDirects mais sans condition sur le Numero qu'auraient les rubriquesDonnees)
            //  C'est une liste de filtre c'est donc plus court de filtrer le résultat..donc...on utilise findGroupesDescendants *sans* les donnnées
            foreach ( RubriqueGroupe rubriqueTrouveeDansAncetreEtPbs in groupeAncetre._findGroupesDescendants( Parent.Numero, message, rubriquesFiltrees, action ) )
            {
                RubriqueDonnee donneeTrouvee = rubriqueTrouveeDansAncetreEtPbs._findDonneeDescendant( Numero, message, rubriquesFiltrees, action );
                // A group with no such data entry yields null here, and that null is still added
                // to the list, so callers may get null items.
                if ( donneeTrouvee != this )
                {
                    listeRubriquesTrouvees.Add( donneeTrouvee );
                }
            }
            return listeRubriquesTrouvees;
        }

        internal string FindValeurDonneeDescendant_AsString( string numeroDonneeCherchee, MessageDADSU_Cahier message, RubriqueBase rubriqueOrigine, SxxBase.Action action )
        {
            // A list holding only the origin entry is passed on as the filter list.
            List<RubriqueBase> filtres = new List<RubriqueBase>();
            filtres.Add( rubriqueOrigine );
            return FindValeurDonneeDescendant_AsString( numeroDonneeCherchee, message, filtres, action );
        }

        /// <summary>
        /// A UTILISER POUR LES DUREE !!!
        /// Méthode pour rechercher la valeur d'une donnée en effectuant une recherche descendante dont la base est cet objet.
        /// A utiliser en priorité : si possible cette méthode devrait être facile à mettre en place pour le Cahier et l'Oeil 
        /// et maintenir une compatibilité/transition (visuel, code).
        /// </summary>
        /// <param name="numeroDonneeCherchee"></param>
        /// <param name="message"></param>
        internal string FindValeurDonneeDescendant_AsString( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            RubriqueDonnee rubrique = FindDonneeDescendant( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            if ( rubrique != null )
            {
                return rubrique.Valeur;
            }
            else
            {
                return null;
            }
        }

        internal DateTime? FindValeurDonneeDescendant_AsDateTime( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            string texte = FindValeurDonneeDescendant_AsString( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            return DADSUDateHelper.StringToNullableDateTime( texte );
        }

        internal decimal? FindValeurDonneeDescendant_AsDecimal( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            string texte = FindValeurDonneeDescendant_AsString( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            decimal valeur;
            // Parsing uses the current culture. Empty, missing or unparsable values all give null
            // and cannot be told apart.
            if ( !string.IsNullOrEmpty( texte ) && decimal.TryParse( texte, out valeur ) )
            {
                return valeur;
            }
            else
            {
                return null;
            }
        }

        internal int? FindValeurDonneeDescendant_AsInt32( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            string texte = FindValeurDonneeDescendant_AsString( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            int valeur;
            // An integer parse: values with decimals or beyond the Int32 range give null.
            if ( !string.IsNullOrEmpty( texte ) && int.TryParse( texte, out valeur ) )
            {
                return valeur;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Méthode pour rechercher la valeur d'une donnée en effectuant une recherche soeur
        /// </summary>
        internal string FindValeurDonneeSoeur_AsString( string numeroDonneeCherchee, out RubriqueDonnee rubriqueTrouvee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            rubriqueTrouvee = FindDonneeSoeur( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            if ( rubriqueTrouvee != null )
            {
                return rubriqueTrouvee.Valeur;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Méthode pour rechercher la valeur d'une donnée en effectuant une recherche soeur
        /// </summary>
        internal string FindValeurDonneeSoeur_AsString( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            // The found entry is dropped; only its value is returned.
            RubriqueDonnee rubriqueIgnoree = null;
            return FindValeurDonneeSoeur_AsString( numeroDonneeCherchee, out rubriqueIgnoree, message, rubriquesFiltrees, action );
        }

        internal DateTime? FindValeurDonneeSoeur_AsDateTime( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            string texte = FindValeurDonneeSoeur_AsString( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            return DADSUDateHelper.StringToNullableDateTime( texte );
        }

        internal DateTime? FindValeurDonneeSoeur_AsDateTime( string numeroDonneeCherchee, out RubriqueDonnee rubriqueTrouvee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            string texte = FindValeurDonneeSoeur_AsString( numeroDonneeCherchee, out rubriqueTrouvee, message, rubriquesFiltrees, action );
            return DADSUDateHelper.StringToNullableDateTime( texte );
        }

        internal decimal? FindValeurDonneeSoeur_AsDecimal( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            string texte = FindValeurDonneeSoeur_AsString( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            decimal valeur;
            // Same parsing rules as the descendant version: culture-dependent, and null for empty,
            // missing or invalid text.
            if ( !string.IsNullOrEmpty( texte ) && decimal.TryParse( texte, out valeur ) )
            {
                return valeur;
            }
            else
            {
                return null;
            }
        }

        internal int? FindValeurDonneeSoeur_AsInt32( string numeroDonneeCherchee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            string texte = FindValeurDonneeSoeur_AsString( numeroDonneeCherchee, message, rubriquesFiltrees, action );
            int valeur;
            if ( !string.IsNullOrEmpty( texte ) && int.TryParse( texte, out valeur ) )
            {
                return valeur;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Enfants "étendus (conteneurs)" de la rubrique compatibles avec le numéro de rubrique et de message évalué sur le DADSUBase courant 
        /// (avec récursivité dans les rubriques conteneurs pour chercher les enfants "étendu" de celui-ci, etc.)
        /// </summary>
        internal bool ExistsGroupeDescendantContenantValeur( string numeroRubriqueGroupe, string numeroRubriqueDonnee, string valeur, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return _thisAsRubriqueGroupe != null ? _existsGroupeDescendantCompareValeurs( numeroRubriqueGroupe, numeroRubriqueDonnee, true, new[] { valeur }, message, rubriquesFiltrees,
                                                                                          action ) : false;
        }

        internal bool ExistsGroupeDescendantContenantValeurPresente( string numeroRubriqueGroupe, string numeroRubriqueDonnee, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return _thisAsRubriqueGroupe != null ? _existsGroupeDescendantCompareValeurs( numeroRubriqueGroupe, numeroRubriqueDonnee, true, null, message, rubriquesFiltrees, action ) : false;
        }

        internal bool ExistsGroupeDescendantContenantValeurs( string numeroRubriqueGroupe, string numeroRubriqueDonnee, string[] valeurs, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return _thisAsRubriqueGroupe != null ? _existsGroupeDescendantCompareValeurs( numeroRubriqueGroupe, numeroRubriqueDonnee, true, valeurs, message, rubriquesFiltrees, action ) : false;
        }

        /// <summary>
        /// Enfants "étendus (conteneurs)" de la rubrique compatibles avec le numéro de rubrique et de message évalué sur le DADSUBase courant 
        /// (avec récursivité dans les rubriques conteneurs pour chercher les enfants "étendu" de celui-ci, etc.)
        /// </summary>
        internal List<RubriqueGroupe> FindGroupesDescendantsContenantSousGroupe( string numeroRubriqueGroupe, string numeroRubriqueSousGroupe, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return _thisAsRubriqueGroupe != null ? _findGroupesDescendantsContenantSousGroupe( numeroRubriqueGroupe, numeroRubriqueSousGroupe, message, rubriquesFiltrees, action ) : new List<RubriqueGroupe>();
        }

        /// <summary>
        /// Enfants "étendus (conteneurs)" de la rubrique compatibles avec le numéro de rubrique et de message évalué sur le DADSUBase courant 
        /// (avec récursivité dans les rubriques conteneurs pour chercher les enfants "étendu" de celui-ci, etc.)
        /// </summary>
        internal List<RubriqueGroupe> FindGroupesDescendantsContenantValeur( string numeroRubriqueGroupe, string numeroRubriqueDonnee, string valeur, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return _thisAsRubriqueGroupe != null ? _findGroupesDescendantsCompareValeurs( numeroRubriqueGroupe, numeroRubriqueDonnee, true, new[] { valeur }, message, rubriquesFiltrees,
                                                                                          action ) : new List<RubriqueGroupe>();
        }
        /// <summary>
        /// Enfants "étendus (conteneurs)" de la rubrique compatibles avec le numéro de rubrique et de message évalué sur le DADSUBase courant 
        /// (avec récursivité dans les rubriques conteneurs pour chercher les enfants "étendu" de celui-ci, etc.)
        /// </summary>
        internal List<RubriqueGroupe> FindGroupesDescendantsContenantValeurs( string numeroRubriqueGroupe, string numeroRubriqueDonnee, string[] valeurs, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action )
        {
            return _thisAsRubriqueGroupe != null ? _findGroupesDescendantsCompareValeurs( numeroRubriqueGroupe, numeroRubriqueDonnee, true, valeurs, message, rubriquesFiltrees,
                                                                                          action ) : new List<RubriqueGroupe>();
        }
        #endregion

        //-----------------------------------------------------------------------
        #region Filtres

        internal void MemoriseValeur( string nom, string valeur )
        {
            if ( _valeursParNom == null )
            {
                _valeursParNom = new Dictionary<string, string>();
            }
            // Removing first lets a later value replace an earlier one under the same name without
            // the exception Add would throw on a duplicate key.
            _valeursParNom.Remove( nom );
            _valeursParNom.Add( nom, valeur );
        }
        
        internal string GetValeurMemorise( string nom )
        {
            if ( _valeursParNom == null )
            {
                return null;
            }
            // A name never stored and a stored null value both give null.
            string retour = null;
            _valeursParNom.TryGetValue( nom, out retour );
            return retour;
        }
        #endregion
        #region Moisrun & Anneerun

        public string GetHierarchie()
        {
            // A root entry has an empty hierarchy. Each level adds the parent's 1-based position
            // as 3 uppercase hex digits. For example, an entry whose parent is the 2nd child of
            // the root gets "002", and its own position is that plus its order, such as "002" +
            // "00A" for the 10th child.
            if ( Parent == null ) // feuille
            {
                return "";
            }
            return Parent.GetHierarchie() + Parent.GetOrdre().ToString( "X3" );
        }

        public int GetOrdre()
        {
            if ( Parent == null )
            {
                return 1;// feuille
            }
            // The order counts all children, groups and data together, from 1. If the entry is not
            // in its parent's list, IndexOf gives -1 and the result is 0.
            return Parent._enfantsStructure.IndexOf( this ) + 1;
        }

        public int GetOrdreDonnees()
        {
            if ( Parent == null )
            {
                return 1; // feuille
            }
            // This counts only the parent's data children. For a group the cast field is null and
            // IndexOf returns -1, so the result is 0.
            return Parent._donneesEnfantsStructure.IndexOf( this._thisAsRubriqueDonnee ) + 1;
        }

        public string GetPosition()
        {
            // "X3" pads to at least 3 digits; an order above 4095 (FFF) gives 4 digits and breaks
            // the fixed width.
            return GetHierarchie() + GetOrdre().ToString( "X3" );
        }
        #endregion
    }
}
