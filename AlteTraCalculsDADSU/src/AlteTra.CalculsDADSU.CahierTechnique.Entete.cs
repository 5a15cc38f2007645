/*
 * Holds the definition of one node in a tree of rubriques, either a group or a data item, and
 * reads and writes it as an XML "Rubrique" element. The tree is kept in step by the Parent setter,
 * which updates the parent's three child lists. Many attributes are inherited from the nearest
 * ancestor: VisibleResume and Messages when absent. For a runtime RubriqueBase, EstDansMessage,
 * EstObligatoire and EstVide decide membership, obligation and emptiness, and store each answer in
 * the rubrique's Dadsu so it is computed at most once. A second set of presentation properties is
 * loaded and saved separately through ReadProprietesPresentation and WriteProprietesPresentation,
 * and can override the nature, the short label, the closed-group flag and summary visibility.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Base of both node kinds: the code assumes every instance is either an SxxGroupe or an
    /// SxxDonnee, since it casts to one when the other test fails. Instances sort by Numero through
    /// CompareTo.
    /// </summary>
    [Serializable]
    public abstract class SxxBase : IComparable<SxxBase>
    {
        private SxxGroupe _parent;
        private TypeOrigineRubrique _origineRubrique;
        private TypeProfilRubrique _profilRubrique;
        private bool? _visibleResumeUser;
        private bool _visibleResumeSage;
        private string _libelleCourtXml;
        private string _nomTable;
        private string _numero;
        private string _nom;
        private TypeUsage _usage;
        private TypeNature _natureCahier;
        /// <summary>
        /// Null means no presentation override, so Nature falls back to _natureCahier.
        /// ReadProprietesPresentation sets it from the "Nature" attribute and clears it when that
        /// attribute is absent.
        /// </summary>
        private TypeNature? _naturePresentation = null;
        private int _longueurMin;
        private int _longueurMax;
        private string _expressionReguliere;

        private bool _lectureSeule;
        private bool _groupeFerme;
        private bool _garderValeurZero;
        /// <summary>
        /// Raw marker strings such as "ALL" or "PME[AED]|CIEL", kept as read or as built by
        /// SetGroupeFerme and SetVisibleResume, so that WriteProprietesPresentation can write them
        /// back unchanged.
        /// </summary>
        private string _groupeFermeXml;
        private string _visibleResumeXml;
        /// <summary>
        /// These three lists are filled only through the Parent setter: every child is in _enfants
        /// and also in exactly one of the typed lists. Adding to them directly would break that
        /// pairing.
        /// </summary>
        private List<SxxBase> _enfants = new List<SxxBase>();
        private List<SxxGroupe> _groupesEnfants = new List<SxxGroupe>();
        private List<SxxDonnee> _donneesEnfants = new List<SxxDonnee>();
        /// <summary>
        /// An empty list means "inherit": MessagesDADSU and _estDansMessageFixe then look at the
        /// parent chain.
        /// </summary>
        private List<MessageDADSU_Cahier> _messages = new List<MessageDADSU_Cahier>();
        private int? _nbDecimales = null;
        private ExpressionMontantEnum? _expressionMontant = null;

        /// <summary>
        /// Selects how strict _estDansMessage is. Envoi drops empty data items. Controle and Envoi
        /// drop empty groups. AffichageOuLecture skips the conditional-membership hook entirely.
        /// </summary>
        public enum Action { AffichageOuLecture, Controle, Envoi };
        /// <summary>
        /// Parsed by name, case-sensitively, from the "ExpressionMontant" presentation attribute.
        /// It is written back with ToString, so the same names round-trip.
        /// </summary>
        public enum ExpressionMontantEnum { Arrondir, Tronquer, Sans };

        internal abstract bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, List<ControleGenerique> controlesGeneriques, List<int> gravites, RubriqueBase rubrique, MessageDADSU_Cahier message);

        public SxxBase()
        {
        }

        /// <summary>
        /// Parent must be assigned before the element is read, because _getVisibleResumeSageFromXml
        /// falls back to Parent.VisibleResumeSage when the attribute is absent. Assigning it also
        /// registers this node in the parent's child lists.
        /// </summary>
        internal SxxBase(SxxGroupe parent, XmlElement element)
        {
            Parent = parent;
            _lectureElement(element);
        }

        public SxxGroupe Parent 
        { 
            get { return _parent; } 
            set 
            {
                // Detach from the old parent first. Reassigning the same parent skips both blocks,
                // so no duplicate entries appear in the lists.
                if (_parent != value && _parent != null)
                {
                    _parent.Enfants.Remove(this);
                    // Anything that is not an SxxGroupe is cast to SxxDonnee, so a third subclass
                    // would throw InvalidCastException here.
                    if (this is SxxGroupe)
                        _parent.GroupesEnfants.Remove((SxxGroupe)this);
                    else
                        _parent.DonneesEnfants.Remove((SxxDonnee)this);
                }
                // Assigning null only detaches. A new non-null parent gets this node appended at
                // the end of its lists, which fixes the child order seen by EstParent and by the
                // writers.
                if (_parent != value && value != null)
                {
                    value.Enfants.Add(this);
                    if (this is SxxGroupe)
                        value.GroupesEnfants.Add((SxxGroupe)this);
                    else
                        value.DonneesEnfants.Add((SxxDonnee)this);
                }
                _parent = value; 
            } 
        }

        public List<SxxBase> Enfants { get { return _enfants; } }	
        public List<SxxGroupe> GroupesEnfants { get { return _groupesEnfants; } }
        public List<SxxDonnee> DonneesEnfants { get { return _donneesEnfants; } }

        /// <summary>
        /// True when some descendant, at any depth, has Numero equal to numeroEnfant. Direct
        /// children of both kinds are checked first, then each child group recursively. A node's
        /// own number returns false, so a node is never its own parent.
        /// </summary>
        protected bool EstParent(string numeroEnfant)
        {
            if (numeroEnfant == Numero)
                return false;
            foreach (SxxBase enfant in Enfants)
            {
                if (enfant.Numero == numeroEnfant)
                    return true;
            }
            foreach (SxxGroupe enfant in GroupesEnfants)
            {
                if (enfant.EstParent(numeroEnfant))
                    return true;
            }
            return false;
        }

        private bool _sxxEstDansMessage(MessageDADSU_Cahier message)
        {
            return Messages.Exists(delegate(MessageDADSU_Cahier item) 
            { 
                return item == message; 
            });
        }
        /// <summary>
        /// Looks up the nearest node, itself first and then each ancestor, that declares its own
        /// Messages, and tests the message against that list only. If no node in the chain declares
        /// any, the answer is false.
        /// </summary>
        private bool _estDansMessageFixe(MessageDADSU_Cahier message)
        {
            if (Messages.Count > 0)
                return _sxxEstDansMessage(message);
            return (Parent != null && Parent._estDansMessageFixe(message));
        }

        /// <summary>
        /// Builds a new list with the rubrique in front of the given filters, without duplicating
        /// it. For example, R with [A,B] gives [R,A,B], R with [A,R] gives [A,R], and R with null
        /// gives [R]. Nested checks get this list, so if they come back to R they stop at once: in
        /// message, not obligatory, not empty.
        /// </summary>
        private static List<RubriqueBase> _makeRubriquesFiltrees(RubriqueBase rubrique, List<RubriqueBase> rubriquesFiltrees)
        {
            List<RubriqueBase> rubriquesFiltreesFinales = new List<RubriqueBase>();

            if (rubriquesFiltrees == null || !rubriquesFiltrees.Contains(rubrique))
                rubriquesFiltreesFinales.Add(rubrique);
            if (rubriquesFiltrees != null)
                rubriquesFiltreesFinales.AddRange(rubriquesFiltrees);
            return rubriquesFiltreesFinales;
        }

        protected virtual bool EstDansMessageConditionnel(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            return true;
        }
        /// <summary>
        /// The base version accepts every rubrique, so without an override the final conditional
        /// step of _estDansMessage never excludes anything.
        /// </summary>
        protected virtual bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return true;
        }
        /// <summary>
        /// Decides membership in this order: Aucun, then filtered rubriques, then the inherited
        /// fixed message list, then empty data on Envoi, then obligation and cardinality, then the
        /// group checks. Last comes the conditional override EstDansMessageConditionnelBis, which
        /// runs only when the action is not AffichageOuLecture.
        /// </summary>
        private bool _estDansMessage(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            // With Aucun every rubrique counts as present, before any other check.
            if (message == MessageDADSU_Cahier.Aucun)
                return true;

            // A rubrique already in the filter list counts as present. This ends recursion through
            // _makeRubriquesFiltrees.
            if (rubriquesFiltrees != null)
            {
                foreach (RubriqueBase rubriqueFiltree in rubriquesFiltrees)
                {
                    if (rubrique == rubriqueFiltree)
                        return true;
                }
            }

            // The fixed message list is a hard gate: nothing further can bring back a rubrique
            // whose inherited messages exclude this message.
            if (!_estDansMessageFixe(message))
                return false;         
            // cas d'une rubrique à vide et Envoi
            if (action == Action.Envoi && rubrique is RubriqueDonnee && EstVide(rubrique, message, rubriquesFiltrees, action))
                return false;

            SxxCardinalite cardinalite = null;
            // If EstObligatoire answers from the Dadsu cache, cardinalite stays null, and the
            // obligatory branch then returns true straight away.
            if (EstObligatoire(rubrique, message, rubriquesFiltrees, action, out cardinalite))
            {
                // une rubrique obligatoire est par défaut dans un message sauf si sa cardinalité indique interdiction 0 fois mais il est possible de l’ajouter.
                if (cardinalite == null || cardinalite.CardinaliteMax == 1 || cardinalite.CardinaliteMin == cardinalite.CardinaliteMax)
                    return true;
            }

            // une rubrique groupe interdite ou non présente ou à 0 ne doit pas figurer dans un message
            RubriqueGroupe rubriqueGroupe = rubrique as RubriqueGroupe; 
            if (rubriqueGroupe != null)
            {
                // cardinalite is only non-null here when _estObligatoire actually ran for a group
                // and found it not obligatory. That covers the case where the cached answer was
                // false from an earlier call.
                if (cardinalite != null && cardinalite.IsForbidden())
                    return false;
                if (action == Action.Controle || action == Action.Envoi)
                {
                    // For groups, emptiness is checked only on Controle and Envoi, so a display or
                    // read still shows an empty group that passed the earlier checks.
                    if (EstVide(rubrique, message, rubriquesFiltrees, action))
                        return false;
                }
            }

            //message conditionnel
            if (action != Action.AffichageOuLecture && 
                !EstDansMessageConditionnelBis(rubrique, message, _makeRubriquesFiltrees(rubrique, rubriquesFiltrees), action, rubrique.Dadsu.PourEclatement(message)))
                return false;
            return true;
        }
        /// <summary>
        /// Memoised front for _estDansMessage. The Dadsu cache is queried with the rubrique alone,
        /// so the first computed answer is returned for later calls whatever message, filter list
        /// or action they pass.
        /// </summary>
        internal bool EstDansMessage(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            bool? estDansMessage = rubrique.Dadsu.GetEstDansMessage(rubrique);
            if (estDansMessage != null)
                return (bool)estDansMessage;
            bool estDans = _estDansMessage(rubrique, message, rubriquesFiltrees, action);
            rubrique.Dadsu.SetEstDansMessage(rubrique, estDans);

            return estDans;
        }

        protected virtual bool EstObligatoireConditionnel(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            return false;
        }
        /// <summary>
        /// The base version declares nothing conditionally obligatory, so without an override only
        /// Usage and group cardinality can make a rubrique obligatory.
        /// </summary>
        protected virtual bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
        {
            return false;
        }
        /// <summary>
        /// The order matters: Usage Obligatoire wins even for a filtered rubrique. A filtered
        /// rubrique is otherwise never obligatory, which stops recursion. Groups then consult their
        /// cardinality, and the conditional hook runs last. The cardinality found for a group is
        /// handed back through the ref parameter.
        /// </summary>
        private bool _estObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, ref SxxCardinalite cardinalite)
        {
            if (Usage == TypeUsage.Obligatoire)
                return true;
            if (rubriquesFiltrees != null)
            {
                foreach (RubriqueBase rubriqueFiltree in rubriquesFiltrees)
                {
                    if (rubrique == rubriqueFiltree)
                        return false;
                }
            }

            RubriqueGroupe rubriqueGroupe = rubrique as RubriqueGroupe;
            if (rubriqueGroupe != null)
            {
                // Les cardinalités de la DADSU prévalent sur le cahier technique
                cardinalite = rubriqueGroupe.GetCardinaliteAvecCodePopulation(message, _makeRubriquesFiltrees(rubrique, rubriquesFiltrees), action);
                // The cardinality comes from the runtime group, not from this definition. When it
                // says obligatory, the conditional hook is skipped.
                if ( cardinalite.IsObligatory() )
                {
                    return true;
                }
            }
            return EstObligatoireConditionnelBis(rubrique, message, _makeRubriquesFiltrees(rubrique, rubriquesFiltrees), action, rubrique.Dadsu.PourEclatement(message));
        }
        /// <summary>
        /// Memoised front for _estObligatoire, keyed on the rubrique alone in the Dadsu cache.
        /// cardinalite is reset to null first, so on a cache hit the caller gets null rather than
        /// the group's cardinality.
        /// </summary>
        internal bool EstObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, out SxxCardinalite cardinalite)
        {
            bool? estObligatoire = rubrique.Dadsu.GetEstObligatoire(rubrique);
            cardinalite = null;
            if (estObligatoire != null)
                return (bool)estObligatoire;
            bool obligatoire = _estObligatoire(rubrique, message, rubriquesFiltrees, action, ref cardinalite);
            rubrique.Dadsu.SetEstObligatoire(rubrique, obligatoire);

            return obligatoire;
        }
        /// <summary>
        /// Overload for callers that do not need the cardinality.
        /// </summary>
        internal bool EstObligatoire(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            SxxCardinalite cardinalite;
            return EstObligatoire(rubrique, message, rubriquesFiltrees, action, out cardinalite);
        }

        /// <summary>
        /// A filtered rubrique is never empty. A data rubrique is judged on the value it would
        /// write to the file, not on its raw Valeur. Any other rubrique is judged as a group, with
        /// itself added to the filters.
        /// </summary>
        private bool _estVide(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action)
        {
            if (rubriquesFiltrees != null)
            {
                foreach (RubriqueBase rubriqueFiltree in rubriquesFiltrees)
                {
                    if (rubrique == rubriqueFiltree)
                        return false;
                }
            }

            RubriqueDonnee rubriqueDonnee = rubrique as RubriqueDonnee;
            if (rubriqueDonnee != null)
            {
                // This assumes the runtime data rubrique's definition is an SxxDonnee, and that
                // this node is one too when a data rubrique is passed in.
                string valeurFichier = ((SxxDonnee)rubriqueDonnee.RubriqueCahierTechnique).ValeurPourFichier(rubriqueDonnee.Valeur, rubriqueDonnee, message);
                return (this as SxxDonnee).EstVideDonnee(valeurFichier);
            }
            // This assumes that a rubrique which is not a RubriqueDonnee is a RubriqueGroupe
            // paired with an SxxGroupe definition.
            return (this as SxxGroupe).EstVideGroupe(rubrique as RubriqueGroupe, message, _makeRubriquesFiltrees(rubrique, rubriquesFiltrees), action);
        }
        internal bool EstVide(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action) 
        {
            string valeurLue;
            return EstVide(rubrique, message, rubriquesFiltrees, action, out valeurLue);
        }
        /// <summary>
        /// Memoised emptiness check. In both the cached and the computed path, valeurLue is taken
        /// from the Dadsu store after the result is known, so it reflects whatever that store holds
        /// for the rubrique.
        /// </summary>
        internal bool EstVide(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, out string valeurLue)
        {
            bool? estVide = rubrique.Dadsu.GetEstVide(rubrique);
            if (estVide != null)
            {
                rubrique.Dadsu.GetValeurFichier(rubrique, out valeurLue);
                return (bool)estVide;
            }
            bool vide = _estVide(rubrique, message, rubriquesFiltrees, action);
            rubrique.Dadsu.SetEstVide(rubrique, vide);
            rubrique.Dadsu.GetValeurFichier(rubrique, out valeurLue);
            return vide;
        }

        public string NumeroEtNom { get { return string.Format("{0} - {1}", Numero, Nom); } }
        public string NumeroEtLibelleCourt { get { return string.Format("{0} - {1}", Numero, LibelleCourt); } }
        public TypeOrigineRubrique OrigineRubrique { get { return _origineRubrique; } set { _origineRubrique = value; } }
        private TypeOrigineRubrique _getOrigineRubriqueFromXml(XmlElement element)
        {
            // An absent or unrecognised value reads as DADSU, matching _setOrigineRubriqueToXml,
            // which writes only the non-default Logiciel.
            string origineStr = element.GetAttribute("OrigineRubrique");
            if (string.IsNullOrEmpty(origineStr))
                return TypeOrigineRubrique.DADSU;
            if (origineStr == TypeOrigineRubrique.DADSU.ToString())
                return TypeOrigineRubrique.DADSU;
            if (origineStr == TypeOrigineRubrique.Logiciel.ToString())
                return TypeOrigineRubrique.Logiciel;
            return TypeOrigineRubrique.DADSU;
        }
        private void _setOrigineRubriqueToXml(XmlElement element)
        {
            if (OrigineRubrique != TypeOrigineRubrique.DADSU)
                element.SetAttribute("OrigineRubrique", OrigineRubrique.ToString());
        }

        public TypeProfilRubrique ProfilRubrique { get { return _profilRubrique; } set { _profilRubrique = value; } }
        /// <summary>
        /// Maps "G", "D" and "S" to the three profiles. An absent or unknown value falls back to
        /// Separateur.
        /// </summary>
        internal static TypeProfilRubrique GetProfilRubriqueFromXml(XmlElement element)
        {
            string typeRubrique = element.GetAttribute("TypeRubrique");
            if (!string.IsNullOrEmpty(typeRubrique))
            {
                if (typeRubrique == "G")
                    return TypeProfilRubrique.Groupe;
                if (typeRubrique == "D")
                    return TypeProfilRubrique.Donnee;
                if (typeRubrique == "S")
                    return TypeProfilRubrique.Separateur;
            }
            return TypeProfilRubrique.Separateur;
        }
        /// <summary>
        /// Always writes one of the three letters, so a saved element reads back with the same
        /// profile.
        /// </summary>
        private void _setProfilRubriqueToXml(XmlElement element)
        {
            switch (ProfilRubrique)
            {
                case TypeProfilRubrique.Groupe:
                    element.SetAttribute("TypeRubrique", "G");
                    break;
                case TypeProfilRubrique.Donnee:
                    element.SetAttribute("TypeRubrique", "D");
                    break;
                case TypeProfilRubrique.Separateur:
                    element.SetAttribute("TypeRubrique", "S");
                    break;
                default:
                    break;
            }
        }

        public bool? VisibleResumeUser { get { return _visibleResumeUser; } set { _visibleResumeUser = value; } }
        public bool VisibleResumeSage { get { return _visibleResumeSage; } set { _visibleResumeSage = value; } }
        /// <summary>
        /// "1" means visible, and any other non-empty value means hidden. When the attribute is
        /// absent, the parent's already-read value is used. A node with no parent and no attribute
        /// is hidden.
        /// </summary>
        private bool _getVisibleResumeSageFromXml(XmlElement element)
        {
            string visibleResume = element.GetAttribute("VisibleResume");
            if (!string.IsNullOrEmpty(visibleResume))
            {
                if (visibleResume == "1")
                    return true;
                return false;
            }
            if (Parent != null)
                return Parent.VisibleResumeSage;
            return false;
        }
        /// <summary>
        /// Only data items write the flag, and only when it differs from the parent's value. When
        /// it does differ, "1" or "0" is written, because an absent attribute reads back as
        /// inherited.
        /// </summary>
        private void _setVisibleResumeSageToXml(XmlElement element)
        {
            if (!(this is SxxDonnee))
                return;

            if (Parent != null && Parent.VisibleResumeSage == VisibleResumeSage)
                return;

            element.SetAttribute("VisibleResume", VisibleResumeSage ? "1" : "0");
        }

        /// <summary>
        /// Returns the explicit short label when one is set, otherwise Nom. An empty string set
        /// through SetLibelleCourt therefore also falls back to Nom.
        /// </summary>
        public string LibelleCourt 
        {
            get 
            {
                if (!string.IsNullOrEmpty(_libelleCourtXml))
                    return _libelleCourtXml;
                return Nom;
            }
        }

        public void SetLibelleCourt(string value)
        {
            _libelleCourtXml = value;
        }
        private string _getLibelleCourtFromXml(XmlElement element)
        {
            return element.GetAttribute("LibelleCourt");
        }
        /// <summary>
        /// Written only when it differs from Nom, since an absent attribute reads back as Nom
        /// through the getter.
        /// </summary>
        private void _setLibelleCourtToXml(XmlElement element)
        {
            if (!string.IsNullOrEmpty(LibelleCourt) && LibelleCourt != Nom)
                element.SetAttribute("LibelleCourt", LibelleCourt);
        }

        public string NomTable { get { return _nomTable; } set { _nomTable = value; } }
        internal static string GetNomTableFromXml(XmlElement element)
        {
            return element.GetAttribute("TableAssociee");
        }
        /// <summary>
        /// The table name is saved only for data items. A group's NomTable is read but never
        /// written back.
        /// </summary>
        private void _setNomTableToXml(XmlElement element)
        {
            if (!(this is SxxDonnee))
                return;

            if (!string.IsNullOrEmpty(NomTable))
                element.SetAttribute("TableAssociee", NomTable);
        }

        /// <summary>
        /// Code pairs used in the Messages attribute, for example IRC as "07". Aucun maps to "XX",
        /// and any value not listed gives null.
        /// </summary>
        public static string MessageEnumToString(MessageDADSU_Cahier value)
        {
            switch (value)
            {
                case MessageDADSU_Cahier.Complete: return "01";
                case MessageDADSU_Cahier.TDS: return "02";
                case MessageDADSU_Cahier.CaissesCongesIntemperiesBTP: return "04";
                case MessageDADSU_Cahier.IRC: return "07";
                case MessageDADSU_Cahier.IP: return "08";
                case MessageDADSU_Cahier.HonorairesSeuls: return "12";
                case MessageDADSU_Cahier.MSA: return "13";
                case MessageDADSU_Cahier.AttestationEmployeur: return "15";
                case MessageDADSU_Cahier.Aucun: return "XX";
                default: return null;
            }
        }
        /// <summary>
        /// Reverse mapping. "XX" and any unknown code, including an empty piece from a split,
        /// become Aucun.
        /// </summary>
        public static MessageDADSU_Cahier MessageStringToEnum(string value)
        {
            if (value == "01") return MessageDADSU_Cahier.Complete;
            if (value == "02") return MessageDADSU_Cahier.TDS;
            if (value == "04") return MessageDADSU_Cahier.CaissesCongesIntemperiesBTP;
            if (value == "07") return MessageDADSU_Cahier.IRC;
            if (value == "08") return MessageDADSU_Cahier.IP;
            if (value == "12") return MessageDADSU_Cahier.HonorairesSeuls;
            if (value == "13") return MessageDADSU_Cahier.MSA;
            if (value == "15") return MessageDADSU_Cahier.AttestationEmployeur;
            return MessageDADSU_Cahier.Aucun;
        }

        /// <summary>
        /// Orders messages by their code strings, so Complete ("01") comes before IRC ("07"), and
        /// Aucun ("XX") sorts after the numeric codes.
        /// </summary>
        private int _messagesComparison(MessageDADSU_Cahier x, MessageDADSU_Cahier y)
        {
            return MessageEnumToString(x).CompareTo(MessageEnumToString(y));
        }

        public List<MessageDADSU_Cahier> Messages { get { return _messages; } }
        /// <summary>
        /// A fresh list parsed from the inherited MessagesDADSU string, so callers can change it
        /// without touching this node's own Messages.
        /// </summary>
        public List<MessageDADSU_Cahier> MessagesCalcules
        {
            get
            {
                List<MessageDADSU_Cahier> messages = new List<MessageDADSU_Cahier>();
                _setMessagesAsString(messages, MessagesDADSU);
                return messages;
            }
        }
        public string MessagesDADSU
        {
            get
            {
                // héritage
                if (Messages.Count == 0 && Parent != null)
                    return Parent.MessagesDADSU;
                return MessagesXml;
            }
        }
        /// <summary>
        /// Getter and setter work on this node's own list only, with no inheritance. The getter
        /// returns null when the list is empty.
        /// </summary>
        public string MessagesXml 
        {
            get { return _getMessagesAsString(Messages); }
            set { _setMessagesAsString(Messages, value); }
        }
        /// <summary>
        /// Joins the codes with "|" after sorting. For example, [IRC, Complete] gives "01|07", and
        /// an empty list gives null rather than an empty string.
        /// </summary>
        private string _getMessagesAsString(List<MessageDADSU_Cahier> messages)
        {
            string messagesStr = null;
            // Sorts the passed list in place, so reading MessagesXml reorders Messages itself.
            messages.Sort(_messagesComparison);
            foreach (MessageDADSU_Cahier message in messages)
            {
                if (messagesStr != null)
                    messagesStr += "|";
                string messageInner = MessageEnumToString(message);
                if (messageInner != null)
                    messagesStr += messageInner;
            }
            return messagesStr;
        }
        /// <summary>
        /// Replaces the list contents. For example, "01|07" gives [Complete, IRC]. A null or empty
        /// string leaves the list empty, which later means "inherit from parent".
        /// </summary>
        private void _setMessagesAsString(List<MessageDADSU_Cahier> messages, string messagesStr)
        {
            messages.Clear();
            if (!string.IsNullOrEmpty(messagesStr))
            {
                string[] datas = messagesStr.Split('|');
                foreach (string data in datas)
                {
                    messages.Add(MessageStringToEnum(data));
                }
            }
        }
        private void _getMessagesFromXml(XmlElement element)
        {
            string messagesStr = element.GetAttribute("Messages");
            MessagesXml = messagesStr;
        }
        /// <summary>
        /// Skipped when equal to the parent's own list. The child then reads back with no messages
        /// of its own and inherits the parent's list through MessagesDADSU, which gives the same
        /// effective messages.
        /// </summary>
        private void _setMessagesToXml(XmlElement element)
        {
            if (Parent != null && MessagesXml == Parent.MessagesXml) 
                return;

            string messagesStr = MessagesXml;

            if (!string.IsNullOrEmpty(messagesStr))
            {
                element.SetAttribute("Messages", messagesStr);
            }
        }

        public static string TypeDeclarationEnumToString(TypeDeclarationDADSU_Cahier value)
        {
            switch (value)
            {
                case TypeDeclarationDADSU_Cahier.Normale: return "51";
                case TypeDeclarationDADSU_Cahier.Complementaire: return "52";
                case TypeDeclarationDADSU_Cahier.Neant: return "55";
                case TypeDeclarationDADSU_Cahier.AnnuleRemplace: return "59";
                case TypeDeclarationDADSU_Cahier.Corrective: return "60";
                default: return null;
            }
        }
        public static TypeDeclarationDADSU_Cahier TypeDeclarationStringToEnum(string value)
        {
            // Unknown or null codes fall back to Normale.
            if (value == "51") return TypeDeclarationDADSU_Cahier.Normale;
            if (value == "52") return TypeDeclarationDADSU_Cahier.Complementaire;
            if (value == "55") return TypeDeclarationDADSU_Cahier.Neant;
            if (value == "59") return TypeDeclarationDADSU_Cahier.AnnuleRemplace;
            if (value == "60") return TypeDeclarationDADSU_Cahier.Corrective;
            return TypeDeclarationDADSU_Cahier.Normale;
        }

        public static string PeriodiciteEnumToString(PeriodiciteDADSU_Cahier value)
        {
            switch (value)
            {
                case PeriodiciteDADSU_Cahier.Annuelle: return "A00";
                case PeriodiciteDADSU_Cahier.Mensuelle: return "M00";
                case PeriodiciteDADSU_Cahier.Trimestrielle: return "T00";
                case PeriodiciteDADSU_Cahier.Semestrielle: return "S00";
                case PeriodiciteDADSU_Cahier.Evenementielle: return "EVE";
                default: return null;
            }
        }
        public static PeriodiciteDADSU_Cahier PeriodiciteStringToEnum(string value)
        {
            // Only the first letter is checked, so "A00", "A01" and so on all give Annuelle. "EVE"
            // is tested whole because 'E' has no first-letter case. Null gives Annuelle.
            if (value != null && value[0] == 'A') return PeriodiciteDADSU_Cahier.Annuelle;
            if (value != null && value[0] == 'M') return PeriodiciteDADSU_Cahier.Mensuelle;
            if (value != null && value[0] == 'T') return PeriodiciteDADSU_Cahier.Trimestrielle;
            if (value != null && value[0] == 'S') return PeriodiciteDADSU_Cahier.Semestrielle;
            if (value == "EVE") return PeriodiciteDADSU_Cahier.Evenementielle;
            return PeriodiciteDADSU_Cahier.Annuelle;
        }

        public string Numero { get { return _numero; } set { _numero = value; } }
        internal static string GetNumeroFromXml(XmlElement element)
        {
            return element.GetAttribute("Numero");
        }
        private void _setNumeroToXml(XmlElement element)
        {
            element.SetAttribute("Numero", Numero);
        }

        public string Nom { get { return _nom; } set { _nom = value; } }
        private string _getNomFromXml(XmlElement element)
        {
            return element.GetAttribute("Nom");
        }
        private void _setNomToXml(XmlElement element)
        {
            element.SetAttribute("Nom", Nom);
        }

        public TypeUsage Usage { get { return _usage; } set { _usage = value; } }
        /// <summary>
        /// An absent or unknown code gives Facultatif.
        /// </summary>
        public static TypeUsage GetUsageFromString(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value == "O")
                    return TypeUsage.Obligatoire;
                if (value == "C")
                    return TypeUsage.Conditionnel;
                if (value == "F")
                    return TypeUsage.Facultatif;
                if (value == "S")
                    return TypeUsage.Supprime;
            }
            return TypeUsage.Facultatif;
        }
        private TypeUsage _getUsageFromXml(XmlElement element)
        {
            string usage = element.GetAttribute("Usage");
            return GetUsageFromString(usage);
        }
        /// <summary>
        /// Only data items write Usage, so a group reads back as Facultatif unless something else
        /// sets it.
        /// </summary>
        private void _setUsageToXml(XmlElement element)
        {
            if (!(this is SxxDonnee))
                return;

            switch (Usage)
            {
                case TypeUsage.Obligatoire: element.SetAttribute("Usage", "O"); break;
                case TypeUsage.Conditionnel: element.SetAttribute("Usage", "C"); break;
                case TypeUsage.Facultatif: element.SetAttribute("Usage", "F"); break;
                case TypeUsage.Supprime: element.SetAttribute("Usage", "S"); break;
                default: break;
            }
        }

        public TypeNature NatureCahier{ get { return _natureCahier; } set { _natureCahier = value; } }
        /// <summary>
        /// The presentation nature, when set by ReadProprietesPresentation, takes precedence over
        /// the nature read from the definition.
        /// </summary>
        public TypeNature Nature 
        { 
            get 
            {
                if (!_naturePresentation.HasValue)
                    return _natureCahier;
                return _naturePresentation.Value;
            }
        }
        /// <summary>
        /// Returns null for absent or unknown codes, so callers can tell "not given" apart from
        /// Chaine.
        /// </summary>
        public static TypeNature? GetNatureFromString(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value == "X")
                    return TypeNature.Chaine;
                if (value == "N")
                    return TypeNature.Numerique;
                if (value == "D")
                    return TypeNature.Date;
                if (value == "Z")
                    return TypeNature.DateLibre;
            }
            return null;
        }
        private TypeNature? _getNatureFromXml(XmlElement element)
        {
            string nature = element.GetAttribute("Nature");
            return GetNatureFromString(nature);
        }
        private void _setNatureToXml(TypeNature nature, XmlElement element)
        {
            // Groups never write Nature. This also holds when it is called from
            // WriteProprietesPresentation with the presentation override.
            if (!(this is SxxDonnee))
                return;

            switch (nature)
            {
                case TypeNature.Chaine: element.SetAttribute("Nature", "X"); break;
                case TypeNature.Numerique: element.SetAttribute("Nature", "N"); break;
                case TypeNature.Date: element.SetAttribute("Nature", "D"); break;
                case TypeNature.DateLibre: element.SetAttribute("Nature", "Z"); break;
                default: break;
            }
        }

        public int LongueurMin { get { return _longueurMin; } set { _longueurMin = value; } }
        private int _getLongueurMinFromXml(XmlElement element)
        {
            // An absent attribute gives 0. Any other text is passed to Convert.ToInt32.
            string longueurMin = element.GetAttribute("LongueurMin");
            if (!string.IsNullOrEmpty(longueurMin))
                return Convert.ToInt32(longueurMin);
            return 0;
        }
        private void _setLongueurMinToXml(XmlElement element)
        {
            // Data items always write both lengths, even when they are 0.
            if (!(this is SxxDonnee))
                return;

            element.SetAttribute("LongueurMin", LongueurMin.ToString());
        }

        public int LongueurMax { get { return _longueurMax; } set { _longueurMax = value; } }
        private int _getLongueurMaxFromXml(XmlElement element)
        {
            string longueurMax = element.GetAttribute("LongueurMax");
            if (!string.IsNullOrEmpty(longueurMax))
                return Convert.ToInt32(longueurMax);
            return 0;
        }
        private void _setLongueurMaxToXml(XmlElement element)
        {
            if (!(this is SxxDonnee))
                return;

            element.SetAttribute("LongueurMax", LongueurMax.ToString());
        }

        public string ExpressionReguliere { get { return _expressionReguliere; } set { _expressionReguliere = value; } }
        private string _getExpressionReguliereFromXml(XmlElement element)
        {
            return element.GetAttribute("ExpressionReguliere");
        }
        private void _setExpressionReguliereToXml(XmlElement element)
        {
            if (!(this is SxxDonnee))
                return;

            // Written only when non-empty. An absent attribute reads back as an empty string from
            // GetAttribute.
            if (string.IsNullOrEmpty(ExpressionReguliere))
                return;
            element.SetAttribute("ExpressionReguliere", ExpressionReguliere);
        }

        protected virtual void LectureElementComplementaire(XmlElement element)
        {
        }

        /// <summary>
        /// A null element leaves every property at its default. Reading follows the same attribute
        /// set as EcritureElement, and the two virtual hooks run last so subclasses see the base
        /// properties already filled.
        /// </summary>
        private void _lectureElement(XmlElement element)
        {
            if (element == null)
                return;
            Numero = GetNumeroFromXml(element);
            Nom = _getNomFromXml(element);
            Usage = _getUsageFromXml(element);
            Nullable<TypeNature> nature = _getNatureFromXml(element);
            // A missing or unknown nature defaults to Chaine for the definition.
            _natureCahier = nature != null ? (TypeNature)nature : TypeNature.Chaine;
            LongueurMin = _getLongueurMinFromXml(element);
            LongueurMax = _getLongueurMaxFromXml(element);
            ExpressionReguliere = _getExpressionReguliereFromXml(element);
            OrigineRubrique = _getOrigineRubriqueFromXml(element);
            // This relies on Parent having been set by the constructor, so inheritance of the
            // visibility flag works.
            VisibleResumeSage = _getVisibleResumeSageFromXml(element);
            _libelleCourtXml = _getLibelleCourtFromXml(element);
            ProfilRubrique = GetProfilRubriqueFromXml(element);
            NomTable = GetNomTableFromXml(element);
            _getMessagesFromXml(element);

            // LectureElementComplementaire runs before ElementLu, so overrides of ElementLu can
            // use what the complementary reading loaded.
            LectureElementComplementaire(element);
            ElementLu(element);
        }

        protected virtual void ElementLu(XmlElement element)
        {
        }

        protected virtual void EcritureElementComplementaire(XmlElement element)
        {
        }

        /// <summary>
        /// Creates a new "Rubrique" child under elementParent and fills it with the definition
        /// attributes, most of them only when non-default or for data items only, so that
        /// _lectureElement reads the same values back. Subclasses add their own attributes in
        /// EcritureElementComplementaire.
        /// </summary>
        public XmlElement EcritureElement(XmlElement elementParent)
        {
            XmlElement element = elementParent.OwnerDocument.CreateElement("Rubrique");
            // The element is attached before its attributes are set. It is also returned, so
            // callers can nest children under it.
            elementParent.AppendChild(element);
            _setNumeroToXml(element);
            _setNomToXml(element);
            _setUsageToXml(element);
            _setNatureToXml(_natureCahier, element);
            _setLongueurMinToXml(element);
            _setLongueurMaxToXml(element);
            _setExpressionReguliereToXml(element);
            _setOrigineRubriqueToXml(element);
            _setVisibleResumeSageToXml(element);
            _setLibelleCourtToXml(element);
            _setProfilRubriqueToXml(element);
            _setNomTableToXml(element);
            _setMessagesToXml(element);

            EcritureElementComplementaire(element);
            return element;
        }

        internal int? NbDecimales { get { return _nbDecimales; } }
        internal ExpressionMontantEnum? ExpressionMontant { get { return _expressionMontant; } }
        internal bool LectureSeule { get { return _lectureSeule; } }
        public bool GroupeFerme { get { return _groupeFerme; } set { _groupeFerme = value; } }
        internal bool GarderValeurZero { get { return _garderValeurZero; } }
        
        /// <summary>
        /// Parses a marker expression. "ALL" gives true, "NONE" gives false, and otherwise
        /// "|"-separated options are read, each optionally followed by a bracketed ";" list of
        /// "DADSU" or "AED". For example, "PME[AED]|CIEL" with marque "PME" gives true only for
        /// AttestationEmployeur, and null for other messages. A bare "CIEL" matches any message.
        /// null means "no decision", so the caller keeps its current value.
        /// </summary>
        private bool? _extractValue(string value, string marque, MessageDADSU_Cahier message)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            // The value is upper-cased but marque is not, so marque must already be upper case to
            // match.
            value = value.ToUpperInvariant();
            if (value == "ALL")
                return true;
            if (value == "NONE")
                return false;
            string[] options = value.Split('|');
            foreach (string option in options)
            {
                string marqueTest = option;
                int indexCondition = option.IndexOf('[');
                if (indexCondition >= 0)
                    marqueTest = option.Substring(0, indexCondition);
                if (marqueTest == marque)
                {
                    if (indexCondition < 0)
                        return true;
                    // Takes the text between '[' and the last character, which is assumed to be
                    // ']'. For "PME[AED]", that is the 3 characters starting at index 4: "AED".
                    string[] messages = option.Substring(indexCondition + 1, option.Length - indexCondition - 2).Split(';');
                    foreach (string messageStr in messages)
                    {
                        // "DADSU" covers every message except AttestationEmployeur, and "AED"
                        // covers only AttestationEmployeur.
                        if ((messageStr == "DADSU" && message != MessageDADSU_Cahier.AttestationEmployeur) || (messageStr == "AED" && message == MessageDADSU_Cahier.AttestationEmployeur))
                            return true;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads "Key=Value" pairs separated by ";". For example, "Cles=A|B;Titre=T" appends A and
        /// B to RubriquesCle and sets TitreRubriquesCle to T. Pairs without exactly one '=' and
        /// unknown keys are ignored.
        /// </summary>
        private void _extractAjoutSuppression(SxxGroupe groupe, XmlElement element)
        {
            string cles = element.GetAttribute("AjoutSuppression");
            if (string.IsNullOrEmpty(cles))
                return;
            string[] values = cles.Split(';');
            foreach (string value in values)
            {
                string[] datas = value.Split('=');
                if (datas.Length == 2)
                {
                    string key = datas[0];
                    if (key == "Cles")
                    {
                        // Keys are appended rather than replaced, so reading the presentation
                        // twice into the same group accumulates duplicates.
                        groupe.RubriquesCle.AddRange(datas[1].Split('|'));
                    }
                    if (key == "Titre")
                    {
                        groupe.TitreRubriquesCle = datas[1];
                    }
                    if (key == "Nature")
                    {
                        groupe.RubriqueNature = datas[1];
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of _extractAjoutSuppression: "Cles=A|B", then ";Titre=..." and ";Nature=..."
        /// when set. Nothing is written when there are no keys, even if Titre or Nature is set.
        /// </summary>
        private void _formatAjoutSuppression(SxxGroupe groupe, XmlElement element)
        {
            if (groupe.RubriquesCle.Count == 0)
                return;
            string ajoutSuppression = "Cles=";
            for (int index = 0; index < groupe.RubriquesCle.Count; index ++)
            {
                if (index == 0)
                {
                    ajoutSuppression += groupe.RubriquesCle[index];
                }
                else
                {
                    ajoutSuppression += "|" + groupe.RubriquesCle[index];
                }
            }
            if (!string.IsNullOrEmpty(groupe.TitreRubriquesCle))
            {
                ajoutSuppression += ";Titre=" + groupe.TitreRubriquesCle;
            }
            if (!string.IsNullOrEmpty(groupe.RubriqueNature))
            {
                ajoutSuppression += ";Nature=" + groupe.RubriqueNature;
            }
            element.SetAttribute("AjoutSuppression", ajoutSuppression);
        }

        /// <summary>
        /// Overlays presentation settings on an already built node. Numeric, enum and boolean
        /// attributes replace the current value only when present and parseable. GroupeFerme and
        /// VisibleResume are resolved for the given marque and message through _extractValue. The
        /// short label and the nature are replaced unconditionally.
        /// </summary>
        internal void ReadProprietesPresentation(XmlElement element, string marque, MessageDADSU_Cahier message)
        {
            string nbDecimalesStr = element.GetAttribute("NbDecimales");
            int nbDecimales;
            // int.TryParse fails on an absent attribute, which reads as an empty string, so the
            // previous value is kept.
            if (int.TryParse(nbDecimalesStr, out nbDecimales))
                _nbDecimales = nbDecimales;

            string expressionMontantStr = element.GetAttribute("ExpressionMontant");
            if (!string.IsNullOrEmpty(expressionMontantStr))
            {
                // An unrecognised name is ignored, and the previous ExpressionMontant stays.
                try
                {
                    _expressionMontant = (ExpressionMontantEnum)Enum.Parse(typeof(ExpressionMontantEnum), expressionMontantStr);
                }
                catch{}
            }

            string lectureSeuleStr = element.GetAttribute("LectureSeule");
            bool lectureSeule;
            if (bool.TryParse(lectureSeuleStr, out lectureSeule))
                _lectureSeule = lectureSeule;

            string garderValeurZero = element.GetAttribute("GarderValeurZero");
            // The lectureSeule local is reused only as a parse target here. bool.TryParse accepts
            // "True" or "False" in any case, which covers the "True" written by
            // WriteProprietesPresentation.
            if (bool.TryParse(garderValeurZero, out lectureSeule))
                _garderValeurZero = lectureSeule;

            _groupeFermeXml = element.GetAttribute("GroupeFerme");
            // The raw string is kept for rewriting, while the resolved flag is changed only when
            // the expression decides for this marque and message.
            bool? groupeFerme = _extractValue(_groupeFermeXml, marque, message);
            if (groupeFerme != null)
                _groupeFerme = (bool)groupeFerme;

            _visibleResumeXml = element.GetAttribute("VisibleResume");
            bool? visibleResumeSage = _extractValue(_visibleResumeXml, marque, message);
            if (visibleResumeSage != null)
                _visibleResumeSage = (bool)visibleResumeSage;

            // Overwritten even when absent. An empty value makes LibelleCourt fall back to Nom,
            // replacing any label read from the definition.
            _libelleCourtXml = element.GetAttribute("LibelleCourt");

            // An absent attribute resets the override to null, so Nature reverts to NatureCahier.
            _naturePresentation = _getNatureFromXml(element);

            SxxGroupe sxxGroupe = this as SxxGroupe;
            if (sxxGroupe != null)
                _extractAjoutSuppression(sxxGroupe, element);
        }

        /// <summary>
        /// Rebuilds only the raw GroupeFerme marker from list membership, for example "ALL" when in
        /// both lists and null when in neither. The resolved GroupeFerme flag is not changed.
        /// </summary>
        public void SetGroupeFerme(List<SxxBase> rubriquePME, List<SxxBase> rubriqueCiel)
        {
            bool bPME = rubriquePME.Contains(this);
            bool bCiel = rubriqueCiel.Contains(this);
            if (bPME && bCiel)
            {
                _groupeFermeXml = "ALL";
                return;
            }
            if (bPME)
            {
                _groupeFermeXml = "PME";
                return;
            }
            if (bCiel)
            {
                _groupeFermeXml = "CIEL";
                return;
            }
            _groupeFermeXml = null;
        }

        /// <summary>
        /// Builds the raw VisibleResume marker. For example, in DADSU PME and AED CIEL only, it
        /// gives "PME[DADSU]|CIEL[AED]". In both PME lists but no CIEL list, it gives "PME", and in
        /// none, null. "ALL" is used only when all four lists contain the node.
        /// </summary>
        public void SetVisibleResume(List<SxxBase> rubriqueDADSUPME, List<SxxBase> rubriqueAEDPME, List<SxxBase> rubriqueDADSUCiel, List<SxxBase> rubriqueAEDCiel)
        {
            bool dadsuPME = rubriqueDADSUPME.Contains(this);
            bool dadsuCiel = rubriqueDADSUCiel.Contains(this);
            bool aedPME = rubriqueAEDPME.Contains(this);
            bool aedCiel = rubriqueAEDCiel.Contains(this);
            _visibleResumeXml = null;
            // The early "ALL" return avoids building "PME|CIEL", which _extractValue would treat
            // the same way for those two markers.
            if (dadsuPME && dadsuCiel && aedPME && aedCiel)
            {
                _visibleResumeXml = "ALL";
                return;
            }
            if (dadsuPME || aedPME)
            {
                _visibleResumeXml = "PME";
                if (!dadsuPME)
                    _visibleResumeXml += "[AED]";
                if (!aedPME)
                    _visibleResumeXml += "[DADSU]";
            }
            if (dadsuCiel || aedCiel)
            {
                if (string.IsNullOrEmpty(_visibleResumeXml))
                    _visibleResumeXml = "CIEL";
                else
                    _visibleResumeXml += "|CIEL"; 
                if (!dadsuCiel)
                    _visibleResumeXml += "[AED]";
                if (!aedCiel)
                    _visibleResumeXml += "[DADSU]";
            }
        }

        /// <summary>
        /// Writes only the presentation settings that differ from defaults. Numero is always
        /// written so the element can be matched to its node when read back. GroupeFerme and
        /// VisibleResume are written from their raw marker strings, not from the resolved flags.
        /// </summary>
        public XmlElement WriteProprietesPresentation(XmlElement elementParent)
        {
            XmlElement element = elementParent.OwnerDocument.CreateElement("Rubrique");
            elementParent.AppendChild(element);
            element.SetAttribute("Numero", Numero);

            if (NbDecimales != null)
                element.SetAttribute("NbDecimales", NbDecimales.Value.ToString());

            if (ExpressionMontant != null)
                element.SetAttribute("ExpressionMontant", ExpressionMontant.Value.ToString());

            // Written only when true, as "True". An absent attribute leaves the flag unchanged on
            // reading.
            if (LectureSeule)
                element.SetAttribute("LectureSeule", LectureSeule.ToString());

            if (GarderValeurZero)
                element.SetAttribute("GarderValeurZero", GarderValeurZero.ToString());

            if (!string.IsNullOrEmpty(_groupeFermeXml))
                element.SetAttribute("GroupeFerme", _groupeFermeXml);

            if (!string.IsNullOrEmpty(_visibleResumeXml))
                element.SetAttribute("VisibleResume", _visibleResumeXml);

            if (!string.IsNullOrEmpty(LibelleCourt) && LibelleCourt != Nom)
                element.SetAttribute("LibelleCourt", LibelleCourt);

            if (_naturePresentation.HasValue)
                _setNatureToXml(_naturePresentation.Value, element);

            SxxGroupe sxxGroupe = this as SxxGroupe;
            if (sxxGroupe != null)
                _formatAjoutSuppression(sxxGroupe, element);
            return element;
        }

        /// <summary>
        /// Orders nodes by Numero with string.CompareTo, which follows culture-sensitive string
        /// order rather than numeric value.
        /// </summary>
        public int CompareTo(SxxBase other) 
        {
            return Numero.CompareTo(other.Numero);
        }
    }
}
