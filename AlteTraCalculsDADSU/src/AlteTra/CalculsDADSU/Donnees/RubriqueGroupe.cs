/*
 * Represents one group occurrence in a declaration tree, tied to its technical definition (an
 * SxxGroupe held as RubriqueCahierTechnique) and to a declaration period. Most rules are delegated
 * to that definition with this instance passed in: validation, population codes, cardinality, key
 * titles and multiplicity. Each such cast throws InvalidCastException if the definition is another
 * SxxBase kind. The constructor sets Dadsu and the period before calling CreationFiche, so the
 * definition can read them while it builds the group. Key rubriques and the nature rubrique are
 * never filled by this class itself, only through its public setters.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Main;
using Valdera.Kernel.Core.Helper;

namespace AlteTra.CalculsDADSU.Donnees
{
    [Serializable]
    public class RubriqueGroupe : RubriqueBase
    {
        private DADSUBase _dadsu;
        private DateTime? _debutPeriode;
        private DateTime? _finPeriode;
        /// <summary>
        /// Empty until filled from outside; while it stays empty, AjoutSuppression is false,
        /// CodeNature falls back to null and ClesEtLibelles returns null.
        /// </summary>
        private List<RubriqueDonnee> _rubriquesCle = new List<RubriqueDonnee>();
        private RubriqueDonnee _rubriqueNature;
        /// <summary>
        /// Null means EstMultiple has not been computed yet.
        /// </summary>
        private Nullable<bool> _estMultiple = null;

        #region Propriétés

        public override DADSUBase Dadsu
        {
            get { return _dadsu; }
            set { _dadsu = value; }
        }

        public DateTime? DebutPeriode
        {
            get { return _debutPeriode; }
            set { _debutPeriode = value; }
        }

        public DateTime? FinPeriode
        {
            get { return _finPeriode; }
            set { _finPeriode = value; }
        }

        #endregion

        public RubriqueGroupe(DADSUBase dadsu, RubriqueGroupe parent, SxxBase rubriqueCahierTechnique,
            DateTime? debutPeriode, DateTime? finPeriode)
            : base(parent, rubriqueCahierTechnique)
        {
            // Assigned before CreationFiche so the definition sees this group's declaration and
            // period.
            this.Dadsu = dadsu;
            this.DebutPeriode = debutPeriode;
            this.FinPeriode = finPeriode;

            ((SxxGroupe)rubriqueCahierTechnique).CreationFiche(dadsu, this);
        }

        public override SourceDADSU_Cahier Source
        {
            get
            {
                return ((SxxGroupe)this.RubriqueCahierTechnique).Source;
            }
        }

        #region Validation

        /// <summary>
        /// Sums the counts of the children listed in EnfantsMessageEnCoursEvaluationEnErreur, so
        /// the group adds no error of its own; an empty list gives 0.
        /// </summary>
        public override int NbErreurs
        {
            get
            {
                int result = 0;

                foreach (RubriqueBase enfant in this.EnfantsMessageEnCoursEvaluationEnErreur)
                    result += enfant.NbErreurs;

                return result;
            }
        }

        public override string CodeErreur
        {
            get
            {
                if (Erreur == null)
                    return null;

                return Erreur.CodeErreur;
            }
        }

        public override string MessageErreur
        {
            get
            {
                if (Erreur != null)
                    return Erreur.MessageErreur;

                return null;
            }
        }

        public override string MessageErreurRtf
        {
            get
            {
                if (Erreur == null)
                    return null;

                return Erreur.MessageErreurRtf;
            }
        }

        /// <summary>
        /// Delegates to the definition with no leading rubrique and this group as subject; the
        /// definition can set the inherited rubriqueErreur through the ref argument.
        /// </summary>
        internal override bool Validation(List<ControleGenerique> controlesGeneriques, List<int> gravites, MessageDADSU_Cahier message)
        {
            return ((SxxGroupe)this.RubriqueCahierTechnique).Validation(null, ref rubriqueErreur,
                controlesGeneriques, gravites, this, message);
        }

        #endregion

        #region Code Nature / Clé-Libellé

        /// <summary>
        /// An IRubriqueGroupeNature subclass supplies its own code. Otherwise the nature rubrique's
        /// value is used only for groups with key rubriques, and every other case returns null.
        /// </summary>
        public string CodeNature
        {
            get
            {
                IRubriqueGroupeNature groupeNature = this as IRubriqueGroupeNature;
                if (groupeNature != null)
                    return groupeNature.CodeNature;
                else if (AjoutSuppression && this.RubriqueNature != null)
                    return this.RubriqueNature.Valeur;
                return null;
            }
        }

        internal void RemplitCodesPopulation(List<string> codesPopulation,
            MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            ((SxxGroupe)RubriqueCahierTechnique).RemplitCodesPopulation(this, codesPopulation, message, rubriquesFiltrees, action);
        }

        /// <summary>
        /// Indice is zero-based, hence the +1. Example: prefix "P", Indice 1 and keys whose
        /// ValeurEtLibelle are "a" and "b" give "P n°2 : a, b". Keys with an empty text are
        /// skipped. A null prefix still yields " n°2 : ", since string.Format prints null as empty.
        /// </summary>
        public string ClesEtLibelles
        {
            get
            {
                if (RubriquesCle.Count == 0) return null;

                string result = null;

                string indexCle = string.Format("{0} n°{1}", _prefixeCle, this.Indice + 1);
                if (!string.IsNullOrEmpty(indexCle))
                    result = indexCle + " : ";

                for (int i = 0; i < RubriquesCle.Count; i++)
                {
                    string cleLibelle = RubriquesCle[i].ValeurEtLibelle;
                    if (!string.IsNullOrEmpty(cleLibelle))
                    {
                        if (i == 0)
                            result += cleLibelle;
                        else
                            result += ", " + cleLibelle;
                    }
                }

                return result;
            }
        }

        private string _prefixeCle
        {
            get
            {
                if (RubriquesCle.Count == 0) return null;

                return ((SxxGroupe)RubriqueCahierTechnique).GetTitreRubriquesCle(Dadsu);
            }
        }

        public List<RubriqueDonnee> RubriquesCle
        {
            get { return _rubriquesCle; }
            set { _rubriquesCle = value; }
        }

        /// <summary>
        /// Fetches the definition's key numbers on every call and compares them with ordinal string
        /// equality.
        /// </summary>
        internal bool EstNumeroRubriqueCle(string numero)
        {
            List<string> lstNoRubriqueCle =
                ((SxxGroupe)RubriqueCahierTechnique).GetRubriquesCle(Dadsu);

            return lstNoRubriqueCle.IndexOf(numero) >= 0;
        }

        /// <summary>
        /// True as soon as the group holds at least one key rubrique.
        /// </summary>
        public bool AjoutSuppression
        {
            get { return RubriquesCle.Count > 0; }
        }

        /// <summary>
        /// The group is handed to StockeGroupesSupprimes with its Dadsu before DeleteGroupe runs.
        /// </summary>
        public void Delete()
        {
            StockeGroupesSupprimes(this, Dadsu);
            DeleteGroupe(this);
        }

        /// <summary>
        /// Indice pour les rubriques multiples
        /// 0 pour la première, 1 pour la deuxième...
        /// </summary>
        public int Indice
        {
            // Requires a parent: on a group whose Parent is null this throws
            // NullReferenceException.
            get { return Parent.GetIndiceSousGroupeMultiple(this); }
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the nature rubrique number declared in the
        /// definition.
        /// </summary>
        internal bool EstNumeroRubriqueNature(string numero)
        {
            return (numero == ((SxxGroupe)RubriqueCahierTechnique).RubriqueNature);
        }

        public RubriqueDonnee RubriqueNature
        {
            get { return _rubriqueNature; }
            set { _rubriqueNature = value; }
        }
        #endregion

        #region Cardinalité

        /// <summary>
        /// Computed from the definition on first read and then cached for the life of the instance,
        /// so a later change of Dadsu does not alter it.
        /// </summary>
        public bool EstMultiple
        {
            get
            {
                if (! _estMultiple.HasValue) 
                    _estMultiple = ((SxxGroupe)RubriqueCahierTechnique).EstMultiple(Dadsu);
                return _estMultiple.Value;
            }
        }

        #endregion

        /// <summary>
        /// Delegates to the definition, passing this group together with the message, filter and
        /// action.
        /// </summary>
        internal SxxCardinalite GetCardinaliteAvecCodePopulation(MessageDADSU_Cahier message,
            List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            return
                ((SxxGroupe)RubriqueCahierTechnique).GetCardinaliteAvecCodePopulation(this, message, rubriquesFiltrees, action);
        }
    }

    #region Collection

    /// <summary>
    /// Typed list of group records, adding no members to ListeRubriques.
    /// </summary>
    [Serializable]
    public class ListeRubriquesGroupes : ListeRubriques<RubriqueGroupe>
    {
        public ListeRubriquesGroupes()
            : base()
        {
        }
    }

    #endregion
}
