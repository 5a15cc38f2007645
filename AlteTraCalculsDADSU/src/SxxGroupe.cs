/*
 * Describes a group of the specification and how it is evaluated against a concrete
 * RubriqueGroupe. It covers the data source, which is read from and written to an XML "Source"
 * attribute and inherited from the parent group when absent. It also covers the group-level
 * controls, the key items and an associated table. At evaluation time it decides whether a group
 * is empty, collects population codes from S40.G01.00 groups, and works out the group's
 * cardinality. Both the population codes and the cardinality are cached per group on the Dadsu
 * object. S30_G01_00 is the group handed to dadsu.AddSalarie and finds activity and inactivity
 * periods overlapping a date range. Its first item carries the NIR checks built on SxxControleNir.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class SxxGroupe : SxxBase
    {
        #region "Variables"

        /// <summary>
        /// Aucune when neither the element nor any ancestor names a source, or when the attribute
        /// holds an unrecognised string.
        /// </summary>
        private SourceDADSU_Cahier _source;
        /// <summary>
        /// Kept in step with the table's NumerosRubrique list by the TableAssociee setter.
        /// </summary>
        private SxxTable _tableAssociee;
        private string _rubriqueNature;
        /// <summary>
        /// Only handed out by GetTitreRubriquesCle when the group is multiple.
        /// </summary>
        private string _titreRubriquesCle;

        #endregion

        #region "Ecriture / Lecture XML"

        /// <summary>
        /// Writes the Source attribute only when it adds information; see _setSourceToXml.
        /// </summary>
        protected override void EcritureElementComplementaire(XmlElement element)
        {
            _setSourceToXml(element);
        }

        /// <summary>
        /// An absent attribute copies Parent.Source as it stands at that moment, so the parent's
        /// Source must be read before its children's.
        /// </summary>
        protected override void LectureElementComplementaire(XmlElement element)
        {
            Source = _getSourceFromXml(element);
        }

        #endregion

        #region "Controles"

        /// <summary>
        /// Sorted in place by their own ordering before every run, so the order in which controls
        /// are added does not fix the order in which they execute.
        /// </summary>
        internal List<SxxControleGroupe> Controles = new List<SxxControleGroupe>();

        #endregion

        #region "RubriqueCle"

        /// <summary>
        /// Key items, exposed to callers only through GetRubriquesCle when the group is multiple.
        /// </summary>
        private List<string> _rubriquesCle = new List<string>();

        #endregion

        /// <summary>
        /// Parameterless construction marks the profile as Groupe.
        /// </summary>
        public SxxGroupe()
        {
            ProfilRubrique = TypeProfilRubrique.Groupe;
        }

        internal SxxGroupe(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            
        }

        public SourceDADSU_Cahier Source
        {
            get { return _source; }
            private set { _source = value; }
        }

        /// <summary>
        /// Maps the attribute text to the enum, with "Societe" giving Declaration. A missing or
        /// empty attribute inherits the parent's Source, or gives Aucune at the root. A present but
        /// unrecognised text gives Aucune without consulting the parent. Example: "Foo" on a child
        /// of an Emetteur group yields Aucune, not Emetteur.
        /// </summary>
        private SourceDADSU_Cahier _getSourceFromXml(XmlElement element)
        {
            string sSource = element.GetAttribute("Source");
            if (!string.IsNullOrEmpty(sSource))
            {
                if (sSource == "Emetteur")
                {
                    return SourceDADSU_Cahier.Emetteur;
                }
                else
                    if (sSource == "Societe")
                    {
                        return SourceDADSU_Cahier.Declaration;
                    }
                    else
                        if (sSource == "Salarie")
                        {
                            return SourceDADSU_Cahier.Salarie;
                        }
                        else
                            if (sSource == "SalariePeriodeActivite")
                            {
                                return SourceDADSU_Cahier.SalariePeriodeActivite;
                            }
                            else
                                if (sSource == "SalariePeriodeInactivite")
                                {
                                    return SourceDADSU_Cahier.SalariePeriodeInactivite;
                                }
                                else
                                    if (sSource == "Etablissement")
                                    {
                                        return SourceDADSU_Cahier.Etablissement;
                                    }
                                    else if (sSource == "Honoraires")
                                    {
                                        return SourceDADSU_Cahier.Honoraires;
                                    }
                                    else if (sSource == "HonoraireBeneficiaire")
                                    {
                                        return SourceDADSU_Cahier.HonoraireBeneficiaire;

                                    }
                                    else
                                        if (sSource == "SalarieContrat")
                                        {
                                            return SourceDADSU_Cahier.SalarieContrat;
                                        }
                                        else
                                            if (sSource == "SalarieContratEvenement")
                                            {
                                                return SourceDADSU_Cahier.SalarieContratEvenement;
                                            }
                                            else
                                                if (sSource == "SalarieContratPeriode")
                                                {
                                                    return SourceDADSU_Cahier.SalarieContratPeriode;
                                                }
            }
            else if (Parent != null)
            {
                return Parent.Source;
            }
            return SourceDADSU_Cahier.Aucune;
        }

        private void _setSourceToXml(XmlElement element)
        {
            // Nothing is written when the source equals the parent's, since reading would inherit
            // it anyway, or when it is Aucune. This keeps a read-then-write round trip from adding
            // attributes.
            if ((Parent != null && Source == Parent.Source) || Source == SourceDADSU_Cahier.Aucune)
                return;
            switch (Source)
            {
                case SourceDADSU_Cahier.Emetteur:
                    element.SetAttribute("Source", "Emetteur");
                    break;

                case SourceDADSU_Cahier.Declaration:
                    // Declaration is written back as "Societe", the same text _getSourceFromXml
                    // maps to Declaration.
                    element.SetAttribute("Source", "Societe");
                    break;

                case SourceDADSU_Cahier.Etablissement:
                    element.SetAttribute("Source", "Etablissement");
                    break;

                case SourceDADSU_Cahier.Salarie:
                    element.SetAttribute("Source", "Salarie");
                    break;

                case SourceDADSU_Cahier.SalariePeriodeActivite:
                    element.SetAttribute("Source", "SalariePeriodeActivite");
                    break;

                case SourceDADSU_Cahier.SalariePeriodeInactivite:
                    element.SetAttribute("Source", "SalariePeriodeInactivite");
                    break;

                case SourceDADSU_Cahier.Honoraires:
                    element.SetAttribute("Source", "Honoraires");
                    break;

                case SourceDADSU_Cahier.HonoraireBeneficiaire:
                    element.SetAttribute("Source", "HonoraireBeneficiaire");
                    break;

                case SourceDADSU_Cahier.SalarieContrat:
                    element.SetAttribute("Source", "SalarieContrat");
                    break;

                case SourceDADSU_Cahier.SalarieContratEvenement:
                    element.SetAttribute("Source", "SalarieContratEvenement");
                    break;

                case SourceDADSU_Cahier.SalarieContratPeriode:
                    element.SetAttribute("Source", "SalarieContratPeriode");
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A group is empty unless it has a child data item with a meaningful value or a non-empty
        /// child group. A numeric item whose value does not parse as a decimal, or parses to zero,
        /// does not count. A non-empty item also does not count when it is the group's own
        /// RubriqueNature or the nature item registered for this group number. Example: a group
        /// holding only its nature item and a numeric item worth 0 is empty.
        /// </summary>
        internal bool EstVideGroupe(RubriqueGroupe rubriqueGroupe, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            SxxRubriqueNature rubriqueNature = rubriqueGroupe.Dadsu.ListesRubriquesNature.FindRubriqueNatureByNumeroGroupe(rubriqueGroupe.Numero);

            string valeur;
            foreach (RubriqueDonnee item in rubriqueGroupe.GetDonneesEnfantsPourMessageEtAction(null, message, rubriquesFiltrees, action))
            {
                if (!item.RubriqueCahierTechnique.EstVide(item, message, rubriquesFiltrees, action, out valeur))
                {
                    if (item.RubriqueCahierTechnique.Nature == TypeNature.Numerique)
                    {
                        decimal? nombre = DADSUDecimalHelper.StringToNullableDecimal(valeur);
                        if (!nombre.HasValue)
                        {
                            continue;
                        }
                        if (nombre == 0)
                        {
                            continue;
                        }
                    }
                    // Both the RubriqueNature set on this definition and the nature item found in
                    // ListesRubriquesNature are ignored. An item makes the group non-empty only if
                    // it matches neither.
                    if (RubriqueNature != item.Numero)
                    {
                        if (rubriqueNature == null || rubriqueNature.NumeroRubriqueNature != item.Numero)
                        {
                            return false;
                        }
                    }
                }
            }

            // Ajout le 08/07/2010: si tous les sous groupes sont vides, le groupe est considere comme vide

            foreach (RubriqueGroupe rubriqueDescendante in rubriqueGroupe.GetGroupesEnfantsPourMessageEtAction(null, message, rubriquesFiltrees, action))
            {
                // One non-empty child group is enough to make this group non-empty; the check is
                // delegated to that child's own definition.
                if (!rubriqueDescendante.RubriqueCahierTechnique.EstVide(rubriqueDescendante, message, rubriquesFiltrees, action))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Moving the group to a different table removes its number from the old table's
        /// NumerosRubrique before adding it to the new one.
        /// </summary>
        public SxxTable TableAssociee
        {
            get { return _tableAssociee; }
            set
            {
                if (_tableAssociee != null && _tableAssociee != value)
                {
                    _tableAssociee.NumerosRubrique.Remove(Numero);
                }
                _tableAssociee = value;
                _tableAssociee.NumerosRubrique.Add(Numero);
            }
        }

        /// <summary>
        /// Runs the group-level controls in sorted order and stops at the first failure, whose
        /// error is left in rubriqueErreur. When either filter list is non-empty, a control is kept
        /// only if its TypeControle is in controlesGeneriques and its Gravite is in gravites. A
        /// null list accepts any value for its criterion. A non-null list that is empty matches
        /// nothing. Example: {CCH} with {1} keeps only CCH controls of gravity 1.
        /// </summary>
        private bool _valideControlesSpecifiques(ref RubriqueErreur rubriqueErreur, List<ControleGenerique> controlesGeneriques, List<int> gravites, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            if (Controles.Count == 0)
                return true;

            // On trie les controles avant de les executer

            Controles.Sort();

            // Selection des controles en fonction des parametres RechercheControleGenerique(ou la presence d'erreurs avec un certains niveau de gravite) de la fonction ControleValide
            List<SxxControleGroupe> listeControles;
            if (controlesGeneriques != null && controlesGeneriques.Count > 0 || gravites != null && gravites.Count > 0)
            {
                listeControles = Controles.FindAll(item =>
                {
                    bool bResult = false;
                    if (controlesGeneriques != null)
                    {
                        foreach (ControleGenerique controleGenerique in controlesGeneriques)
                        {
                            if (item.TypeControle == controleGenerique)
                            {
                                bResult = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        bResult = true;
                    }

                    if (bResult && gravites != null)
                    {
                        bResult = false;
                        foreach (int gravite in gravites)
                        {
                            if (item.Gravite == gravite)
                            {
                                bResult = true;
                                break;
                            }
                        }
                    }

                    return bResult;
                }
                                                             );
            }
            else
            {
                // Without any filter the whole list runs, in the order the Sort above left it.
                listeControles = Controles;
            }

            foreach (SxxControleGroupe controle in listeControles)
            {
                if (!controle.Valide(ref rubriqueErreur, rubrique, message))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// valeur is not used for groups. rubriqueErreur is reset first so that a passing run never
        /// leaves a stale error behind.
        /// </summary>
        internal override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, List<ControleGenerique> controlesGeneriques, List<int> gravites, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            rubriqueErreur = null;

            if (!_valideControlesSpecifiques(ref rubriqueErreur, controlesGeneriques, gravites, rubrique, message))
                return false;

            return true;
        }

        /// <summary>
        /// Hook for subclasses: returning true means the codes were filled here and the default
        /// S40.G01.00 search is skipped.
        /// </summary>
        protected virtual bool RemplitCodesPopulationConditionnel(RubriqueGroupe groupe, List<string> codesPopulation, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            return false;
        }

        /// <summary>
        /// Default search: take the group itself, or its nearest ancestor, numbered S40.G01.00 and
        /// read its memorised S40.G10.00.005. Failing that, a definition that is a parent of
        /// S40.G01.00 collects from each such descendant. Otherwise the search climbs to the parent
        /// group. The recursive steps go through RubriqueGroupe.RemplitCodesPopulation, not this
        /// private method.
        /// </summary>
        private void _remplitCodesPopulation(RubriqueGroupe groupe, List<string> codesPopulation, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            if (RemplitCodesPopulationConditionnel(groupe, codesPopulation, message, rubriquesFiltrees, action))
                return;

            RubriqueGroupe groupeS40 = null;
			if (groupe.Numero == "S40.G01.00")
                groupeS40 = groupe;

            if (groupeS40 == null)
            {
                groupeS40 = groupe.FindAncetre("S40.G01.00");
            }

			if (groupeS40 != null)
			{
				string valeur = groupeS40.GetValeurMemorise("S40.G10.00.005");
				// Empty values are not recorded and duplicates are skipped, so each code appears
				// once.
				if (!string.IsNullOrEmpty(valeur) && !codesPopulation.Contains(valeur))
				{
					codesPopulation.Add(valeur);
				}
			}
            else
            {
                // si le groupe est un groupe parent on recherche les S40.G01.00, sinon on move up dans la dadsu
                if (this.EstParent("S40.G01.00"))
                {
                    List<RubriqueGroupe> descendants = groupe.FindGroupesDescendants("S40.G01.00", message, rubriquesFiltrees, action);
                    if (descendants != null && descendants.Count > 0)
                    {
                        foreach (RubriqueGroupe rubrique in descendants)
                        {
                            rubrique.RemplitCodesPopulation(codesPopulation, message, rubriquesFiltrees, action);
                        }
                    }
                }
                else
                {
                    if (groupe.Parent != null)
                    {
                        groupe.Parent.RemplitCodesPopulation(codesPopulation, message, rubriquesFiltrees, action);
                    }
                }
            }
        }

        internal void RemplitCodesPopulation(RubriqueGroupe groupe, List<string> codesPopulation, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            // A null result means no codes are cached yet for this group. A cached empty list is
            // reused as is and adds nothing.
            List<string> codes = groupe.Dadsu.GetCodesPopulation(groupe);
            if (codes == null)
            {
                // The group's own codes are gathered in a list of their own and cached, without
                // the codes the caller had already put in.
                codes = new List<string>();
                _remplitCodesPopulation(groupe, codes, message, rubriquesFiltrees, action);
                groupe.Dadsu.SetCodesPopulation(groupe, codes);
            }
            // Cached codes are merged into the caller's list without duplicating codes it already
            // holds.
            foreach (string code in codes)
            {
                if (!codesPopulation.Contains(code))
                    codesPopulation.Add(code);
            }
        }

        /// <summary>
        /// Item number that EstVideGroupe disregards when deciding whether the group is empty.
        /// </summary>
        public string RubriqueNature
        {
            get { return _rubriqueNature; }
            set { _rubriqueNature = value; }
        }

        internal string TitreRubriquesCle
        {
            get { return _titreRubriquesCle; }
            set { _titreRubriquesCle = value; }
        }

        /// <summary>
        /// Returns null for a group that is not multiple, whatever title is stored.
        /// </summary>
        public string GetTitreRubriquesCle(DADSUBase dadsu)
        {
            if (EstMultiple(dadsu))
            {
                return TitreRubriquesCle;
            }
            else
            {
                return null;
            }
        }

        internal List<string> RubriquesCle
        {
            get { return _rubriquesCle; }
            set { _rubriquesCle = value; }
        }

        /// <summary>
        /// A group that is not multiple gets a fresh empty list, so callers can iterate without a
        /// null check. A multiple group gets the stored list itself, so changes made by the caller
        /// affect the group.
        /// </summary>
        public List<string> GetRubriquesCle(DADSUBase dadsu)
        {
            if (EstMultiple(dadsu))
            {
                return RubriquesCle;
            }
            else
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// False when there is no cardinality or it is not multiple; a default SxxCardinalite
        /// decides through its own IsMultiple.
        /// </summary>
        public bool EstMultiple(DADSUBase dadsu)
        {
            SxxCardinalite cardinalite = GetCardinalite(dadsu);
            return (cardinalite != null && cardinalite.IsMultiple());
        }

        /// <summary>
        /// Looked up for the message currently under evaluation and the declaration's periodicity,
        /// with null population codes. It is not cached, and a group with no entry gets a default
        /// SxxCardinalite.
        /// </summary>
        public SxxCardinalite GetCardinalite(DADSUBase dadsu)
        {
			SxxGroupePeriodeCardinalite listeCardinalite = dadsu.ListesGroupesCardinalites.FindGroupeCardinalite(Numero, dadsu.MessageEnCoursEvaluation, dadsu.Periodicite);

			if (listeCardinalite != null)
			{
				return listeCardinalite.GetCardinalite(null);
			}
			else
			{
				return new SxxCardinalite();
            }
		}

        /// <summary>
        /// Cached per group on the Dadsu, including the default for groups without an entry. The
        /// first result computed is reused on later calls, even for a different message. Population
        /// codes are gathered only when the cardinality list has a population filter; otherwise an
        /// empty list is passed.
        /// </summary>
        internal SxxCardinalite GetCardinaliteAvecCodePopulation(RubriqueGroupe groupe, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            SxxCardinalite cardinalite = groupe.Dadsu.GetCardinalite(groupe);
            if (cardinalite != null)
                return cardinalite;

            PeriodiciteDADSU_Cahier periodicite = groupe.Dadsu.Periodicite;

            SxxGroupePeriodeCardinalite listeCardinalite = groupe.Dadsu.ListesGroupesCardinalites.FindGroupeCardinalite(groupe.Numero, message, periodicite);
            if (listeCardinalite != null)
            {
                // Calcul de la liste des codes de population 
                bool existeFiltreCodePopulation = listeCardinalite.ExisteFiltreCodePopulation();
                List<string> listeCodesPopulation = new List<string>();
                if (existeFiltreCodePopulation)
                {
                    groupe.RemplitCodesPopulation(listeCodesPopulation, message, rubriquesFiltrees, action);
                }
                cardinalite = listeCardinalite.GetCardinalite(listeCodesPopulation);
            }
            else
            {
                cardinalite = new SxxCardinalite();
            }

            groupe.Dadsu.SetCardinalite(groupe, cardinalite);

            return cardinalite;
        }

        /// <summary>
        /// Hook called with a concrete group; the base does nothing, and S30_G01_00 uses it to
        /// register the group through dadsu.AddSalarie.
        /// </summary>
        internal virtual void CreationFiche(DADSUBase dadsu, RubriqueGroupe groupe) { }
    }

	[System.Serializable]
	public class S30_G01_00 : SxxGroupe
	{
		public S30_G01_00(SxxGroupe parent, XmlElement element) : base(parent, element) { }

		internal override void CreationFiche(DADSUBase dadsu, RubriqueGroupe groupe)
		{
			dadsu.AddSalarie(groupe);
		}

		/// <summary>
		/// When evaluating for splitting, a block without any S40.G01.00 descendant is left out.
		/// Outside splitting, the block is always kept.
		/// </summary>
		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Le bloc "Salarie" qui n'a pas de conditions dans son bloc "Eclatement" est un bloc technique
			if (pourEclatement && !rubrique.ExistsGroupeDescendant("S40.G01.00", message, rubriquesFiltrees, action))
				return false;

			return true;
		}

		/// <summary>
		/// True when at least one S40.G01.00 descendant holds "01" in S43.G05.05.001.001.
		/// </summary>
		internal bool ReleveCNRACL(RubriqueGroupe salarie, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
		{
			return salarie.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S43.G05.05.001.001", "01", message, rubriquesFiltrees, action);
		}

		/// <summary>
		/// Keeps S60.G05.00 blocks that overlap the period, with both bounds inclusive, and skips
		/// any block missing either date. Example: a period from 1 January to 31 March keeps an
		/// inactivity from 31 March to 15 April, because the start equals the period end.
		/// </summary>
		internal List<RubriqueGroupe> FindInactivitesPourPeriode(RubriqueGroupe salarie, DateTime debutPeriode, DateTime finPeriode, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
		{
			List<RubriqueGroupe> listeInactivitesPourPeriode = new List<RubriqueGroupe>();
			List<RubriqueGroupe> listeInactivites = salarie.FindGroupesDescendants("S60.G05.00", message, rubriquesFiltrees, action);
			foreach (RubriqueGroupe inactivite in listeInactivites)
			{
				DateTime? debut = inactivite.FindValeurDonneeDescendant_AsDateTime("S60.G05.00.002", message, rubriquesFiltrees, action);
				DateTime? fin = inactivite.FindValeurDonneeDescendant_AsDateTime("S60.G05.00.003", message, rubriquesFiltrees, action);

				if (debut.HasValue && fin.HasValue)
				{
					if (debut <= finPeriode && fin >= debutPeriode)
					{
						listeInactivitesPourPeriode.Add(inactivite);
					}
				}
			}
			return listeInactivitesPourPeriode;
		}

		/// <summary>
		/// Same inclusive overlap test as for inactivities, applied to S40.G01.00 blocks dated by
		/// S40.G01.00.001 and S40.G01.00.003.
		/// </summary>
		internal List<RubriqueGroupe> FindActivitesPourPeriode(RubriqueGroupe salarie, DateTime debutPeriode, DateTime finPeriode, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
		{
			List<RubriqueGroupe> listeActivitesPourPeriode = new List<RubriqueGroupe>();
			List<RubriqueGroupe> listeActivites = salarie.FindGroupesDescendants("S40.G01.00", message, rubriquesFiltrees, action);
			foreach (RubriqueGroupe activite in listeActivites)
			{
				DateTime? debut = activite.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.001", message, rubriquesFiltrees, action);
				DateTime? fin = activite.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.003", message, rubriquesFiltrees, action);

				if (debut.HasValue && fin.HasValue)
				{
					if (debut <= finPeriode && fin >= debutPeriode)
					{
						listeActivitesPourPeriode.Add(activite);
					}
				}
			}
			return listeActivitesPourPeriode;
		}
	}

    [System.Serializable]
    public class S30_G01_00_001 : SxxDonnee
    {
        /// <summary>
        /// Two controls are attached to each instance: the NIR format check and the CCH check on
        /// repeated values.
        /// </summary>
        public S30_G01_00_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CSL_01(this));
            Controles.Add(new CCH_11(this));
        }

        [System.Serializable]
        private class CSL_01 : SxxControleNir
        {
            internal CSL_01(SxxDonnee rubrique) : base(rubrique) { }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CSL; }
            }

            internal override int Gravite
            {
                get { return 0; }
            }

            protected override int Indice
            {
                get { return 1; }
            }
        }

        [System.Serializable]
        private class CCH_11 : SxxControleDonnee
        {
            internal CCH_11(SxxDonnee rubrique) : base(rubrique) { }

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
            /// Only a non-empty value matching the pattern, "1" or "2" followed by twelve 9s,
            /// triggers the check. It then applies only when the S20.G01.00 ancestor has more than
            /// 20 S30.G01.00 blocks. In that case it fails when more than 20% of those blocks, this
            /// one included, have the same item empty or matching. Example: with 25 blocks the
            /// limit is 5, so 6 such values fail and 5 pass. With 20 blocks or fewer this control
            /// never fails.
            /// </summary>
            protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, Action action, bool pourEclatement)
            {
                System.Text.RegularExpressions.Regex regexControle = new System.Text.RegularExpressions.Regex(@"^[12]9{12}$");
                if (!string.IsNullOrEmpty(valeur) && regexControle.IsMatch(valeur))
                {
                    Donnees.RubriqueGroupe groupeS20 = rubrique.FindAncetre("S20.G01.00");
                    List<RubriqueGroupe> listeS30 = groupeS20.FindGroupesDescendants("S30.G01.00", message, null, action);
                    if (listeS30.Count > 20)
                    {
                        int iNbValeursControlees = 0;
                        foreach (RubriqueGroupe s30 in listeS30)
                        {
                            // Reads the same item number, rubrique.Numero, in each S30 block so
                            // that all blocks are compared on one item.
                            string valeurNir = s30.FindValeurDonneeDescendant_AsString(rubrique.Numero, message, rubrique, action);
                            if (string.IsNullOrEmpty(valeurNir) || regexControle.IsMatch(valeurNir))
                            {
                                iNbValeursControlees++;
                            }
                        }
                        if (iNbValeursControlees > listeS30.Count * 0.2)
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Shared NIR check: an empty value passes, and a non-empty value rejected by VerifyFrenchNIR
    /// fails with the NIRInvalide message. Errors are reported under CodeErreurNIRInvalide.
    /// </summary>
    [System.Serializable]
    internal abstract class SxxControleNir : SxxControleDonnee
    {
        internal override string CodeErreur
        {
            get { return DADSUMessages.CodeErreurNIRInvalide; }
        }

        internal SxxControleNir(SxxDonnee rubrique) : base(rubrique) { }

        protected override bool Validation(string valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
        {
            if (!string.IsNullOrEmpty(valeur) && !Valdera.Kernel.Core.Helper.VallaraString.VerifyFrenchNIR(valeur))
            {
                rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.NIRInvalide);
                return false;
            }
            return true;
        }
    }
}
