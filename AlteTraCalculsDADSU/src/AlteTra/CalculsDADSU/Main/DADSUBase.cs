/*
 * Keeps the whole state of one DADS-U declaration as an abstract base that derived classes fill
 * with data. LectureXMLs reads the cardinalities, the technical specification, the tables, the
 * preferences, the miscellaneous lists and the presentation into catalogues of Sxx rubriques.
 * _genereDADSU then asks the derived class to build the tree of generated rubriques from each root
 * of that catalogue. Charger runs these steps in order, loads the data and validates. Validation,
 * the send text, replacement and the display lists walk the tree flattened for one message and one
 * action. Most of those walks share _messageEnCoursEvaluation and six caches that are only active
 * between BeginRecherche and EndRecherche.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.Outils;

namespace AlteTra.CalculsDADSU.Main
{
    /// <summary>
    /// Every public entry point that walks the tree opens and closes the caches itself, so a
    /// derived class or a caller outside this hierarchy does not need to manage them.
    /// </summary>
    [Serializable()]
    public abstract class DADSUBase
    {
        // Filtrage des rubriques.

        public delegate bool FiltreRubrique(RubriqueBase rubrique);

        /// <summary>
        /// Charger runs a full validation after loading only when the mode is Modification, which
        /// is the starting value here.
        /// </summary>
        private DADSUMode _mode = DADSUMode.Modification;
        public DADSUMode Mode
        {
            get
            {
                return _mode;
            }

            set
            {
                _mode = value;
            }
        }

        // Version DADSU "WelviRix"/"AlteTra" de travail radicalement différente !!!

        private VersionDADSU_Cahier _version;
        public VersionDADSU_Cahier Version
        {
            get
            {
                return _version;
            }

            set
            {
                _version = value;
            }
        }

        // Valeurs du fichier source STD97.

        public string VersionPourWelviRix
        {
            // Takes the three characters that start at index 3 of the enum value's name; a name
            // shorter than six characters makes Substring throw ArgumentOutOfRangeException.
            get
            {
                return Version.ToString().Substring(3, 3);
            }
        }

        public string ModePourWelviRix
        {
            get
            {
                // Gives "02" for a real send and "01" otherwise; because _envoiReel starts as
                // true, the result is "02" until SetEnvoiReel(false) or GetFluxEnvoi changes it.
                return (EnvoiReel == false) ? "01" : "02";
            }
        }

        // Quelques spécificités des variables d'environnement moyen mais non présentes dans la DADS-U !!!
        // Ces variables sont d'ailleurs seulement remplies en fin de tout traitement (cela n'a pas trop d'importance pour l'instant).

        private string _sirenEmetteur;
        /// <summary>
        /// The setter is internal, so only code in the same assembly can fill the sender's
        /// identity.
        /// </summary>
        public string SirenEmetteur
        {
            get
            {
                return _sirenEmetteur;
            }

            internal set
            {
                _sirenEmetteur = value;
            }
        }

        private string _nicEmetteur;
        public string NicEmetteur
        {
            get
            {
                return _nicEmetteur;
            }

            internal set
            {
                _nicEmetteur = value;
            }
        }

        public string SiretEmetteur
        {
            get
            {
                // Joins the two parts with nothing between them, for example "123456789" and
                // "00012" give "12345678900012"; string.Format turns a null part into an empty
                // string, so a missing NIC yields the SIREN alone.
                return string.Format("{0}{1}", SirenEmetteur, NicEmetteur);
            }
        }

        private string _raisonSocialeEmetteur;
        public string RaisonSocialeEmetteur
        {
            get
            {
                return _raisonSocialeEmetteur;
            }

            internal set
            {
                _raisonSocialeEmetteur = value;
            }
        }

        // Génération  de l'arbre avec filtrage et calcul de l'affichage.

        private bool _erreursSeules;
        /// <summary>
        /// Set by the display methods before a tree walk, so code that runs during the walk can
        /// read whether only rubriques with errors are being shown.
        /// </summary>
        internal bool ErreursSeules
        {
            get
            {
                return _erreursSeules;
            }
        }

        /// <summary>
        /// The message against which EstDansMessage and the other checks are evaluated; almost
        /// every walk overwrites it, so its value is that of the most recent call.
        /// </summary>
        private MessageDADSU_Cahier _messageEnCoursEvaluation = MessageDADSU_Cahier.Complete;
        internal MessageDADSU_Cahier MessageEnCoursEvaluation
        {
            get
            {
                return _messageEnCoursEvaluation;
            }
        }

        /// <summary>
        /// Changes the evaluated message without starting a walk, which leaves the caches
        /// untouched; cached results computed for the previous message stay in place until
        /// EndRecherche.
        /// </summary>
        internal void ChangeMessage(MessageDADSU_Cahier message)
        {
            _messageEnCoursEvaluation = message;
        }

        // Infos basiques partagées :)

        private bool _envoiReel = true;
        /// <summary>
        /// Read while the send values are formatted; GetFluxEnvoi overwrites it with its own reel
        /// argument.
        /// </summary>
        internal bool EnvoiReel
        {
            get
            {
                return _envoiReel;
            }
        }

        public void SetEnvoiReel(bool reel)
        {
            _envoiReel = reel;
        }

        // Fonctions de gestion "métier" de la DADS-U.

        internal bool EstNeant(MessageDADSU_Cahier message)
        {
            // A declaration counts as empty when the tree holds no S30 group that is part of the
            // send for this message.
            return !DADSUBaseHelper.ExisteGroupeSalarie_S30(this, message, SxxBase.Action.Envoi);
        }

        internal bool EstPossible(MessageDADSU_Cahier message)
        {
            // An empty declaration of type Neant is always possible, whatever message is asked
            // for; the message-specific rules below apply only when this first test fails.
            if (TypeDeclaration == TypeDeclarationDADSU_Cahier.Neant && EstNeant(message))
            {
                // Déclaration <Néant> :
                // A partir du moment où l'on veut envoyer un message <TDS> ou n'importe quel autre message =>
                // soit le message TDS (il est éclaté après), soit n'importe quel autre message éclaté !
                return true;
            }
            else if (message == MessageDADSU_Cahier.TDS)
            {
                // Because the second operand only runs when no S30 group exists, the result is
                // true when a salarie group exists, or when none exists and no S70 group is sent
                // either; S70 without S30 gives false.
                return (DADSUBaseHelper.ExisteGroupeSalarie_S30(this, message, SxxBase.Action.Envoi) ||        // Message <TDS>
                       !DADSUBaseHelper.ExisteGroupeSalarie_S30(this, message, SxxBase.Action.Envoi) &&        // Message <TDS> souhaité seul.
                        !DADSUBaseHelper.ExisteGroupeHonoraires_S70(this, message, SxxBase.Action.Envoi));     // Pas de rubrique <Honoraires>
            }
            else if (message == MessageDADSU_Cahier.IRC)
            {
                // True when S30 and S44 groups are both sent, or when no S30 group is sent but an
                // S80.G01.02 group is; an S30 group without any S44 group gives false.
                return (DADSUBaseHelper.ExisteGroupeSalarie_S30(this, message, SxxBase.Action.Envoi) &&         // Message <IRC>
                        DADSUBaseHelper.ExisteGroupeAGIRCARCCO_S44(this, message, SxxBase.Action.Envoi)) ||
                       !DADSUBaseHelper.ExisteGroupeSalarie_S30(this, message, SxxBase.Action.Envoi) &&         // Message <IRC> souhaité seul.
                        ExisteGroupe("S80.G01.02", message, SxxBase.Action.Envoi);                              // Présence d'Id caisse retraite
            }
            else if (message == MessageDADSU_Cahier.IP)
            {
                // Same shape as the IRC rule, with S45 in place of S44 and S80.G01.01 in place of
                // S80.G01.02.
                return (DADSUBaseHelper.ExisteGroupeSalarie_S30(this, message, SxxBase.Action.Envoi) &&         // Message <IP>
                        DADSUBaseHelper.ExisteGroupePrevoyance_S45(this, message, SxxBase.Action.Envoi)) ||
                       !DADSUBaseHelper.ExisteGroupeSalarie_S30(this, message, SxxBase.Action.Envoi) &&         // Message <IP> souhaité seul.
                       ExisteGroupe("S80.G01.01", message, SxxBase.Action.Envoi);                               // Présence d'Id caisse prévoyance
            }
            // Any other message, such as Complete, is always considered possible.
            return true;
        }

        /// <summary>
        /// True when the message being built differs from the one the declaration was created for,
        /// for example a TDS message built from a Complete declaration.
        /// </summary>
        internal bool PourEclatement(MessageDADSU_Cahier message)
        {
            return (MessageInitial != message);
        }

        // Gestion des caches nécessaires à l'évaluation d'une déclaration DADS-U.
        // Doivent être gérer dans les donnnées dérivées.

        protected virtual void SpecifiqueBeginRecherche() { }

        /// <summary>
        /// The six caches below are keyed by rubrique and are null outside a
        /// BeginRecherche/EndRecherche window; while they are null every getter reports that
        /// nothing is cached and every setter does nothing.
        /// </summary>
        private Dictionary<RubriqueBase, bool> _listeStatutsEstDansMessage = null;
        private Dictionary<RubriqueBase, bool> _listeStatutsEstObligatoire = null;
        private Dictionary<RubriqueBase, bool> _listeStatutsEstVide = null;
        private Dictionary<RubriqueBase, string> _listeValeursFichier = null;
        private Dictionary<RubriqueBase, SxxCardinalite> _listeCardinalites = null;
        private Dictionary<RubriqueBase, List<string>> _listeCodesPopulation = null;

        /// <summary>
        /// Returns false when the caches already exist, which lets nested callers such as
        /// ExisteGroupe detect that an outer caller owns the window and must not close it.
        /// </summary>
        internal bool BeginRecherche()
        {
            if (_listeStatutsEstDansMessage != null)
            {
                // EndRecherche() et BeginRecherche() non "appairés".
                return false;
            }

            // The null tests below only matter if a derived class or a later change leaves some
            // caches alive; as written the first cache being null is checked just above.
            if (_listeStatutsEstDansMessage == null)
            {
                _listeStatutsEstDansMessage = new Dictionary<RubriqueBase, bool>();
            }

            if (_listeStatutsEstObligatoire == null)
            {
                _listeStatutsEstObligatoire = new Dictionary<RubriqueBase, bool>();
            }

            if (_listeStatutsEstVide == null)
            {
                _listeStatutsEstVide = new Dictionary<RubriqueBase, bool>();
            }

            if (_listeValeursFichier == null)
            {
                _listeValeursFichier = new Dictionary<RubriqueBase, string>();
            }

            if (_listeCardinalites == null)
            {
                _listeCardinalites = new Dictionary<RubriqueBase, SxxCardinalite>();
            }

            if (_listeCodesPopulation == null)
            {
                _listeCodesPopulation = new Dictionary<RubriqueBase, List<string>>();
            }

            // Runs last, so derived caches are created after the base ones and can rely on them
            // existing.
            SpecifiqueBeginRecherche();
            return true;
        }

        /// <summary>
        /// Derived classes clear their own caches here, mirroring SpecifiqueBeginRecherche.
        /// </summary>
        protected virtual void SpecifiqueEndRecherche() { }

        /// <summary>
        /// Safe to call several times in a row: each cache is cleared and set to null only if
        /// present, so a second call does nothing apart from the derived hook.
        /// </summary>
        internal void EndRecherche()
        {
            if (_listeStatutsEstDansMessage != null)
            {
                // Clear before dropping the reference so that any other holder of this dictionary
                // also sees it empty.
                _listeStatutsEstDansMessage.Clear();
                _listeStatutsEstDansMessage = null;
            }

            if (_listeStatutsEstObligatoire != null)
            {
                _listeStatutsEstObligatoire.Clear();
                _listeStatutsEstObligatoire = null;
            }

            if (_listeStatutsEstVide != null)
            {
                _listeStatutsEstVide.Clear();
                _listeStatutsEstVide = null;
            }

            if (_listeValeursFichier != null)
            {
                _listeValeursFichier.Clear();
                _listeValeursFichier = null;
            }

            if (_listeCardinalites != null)
            {
                _listeCardinalites.Clear();
                _listeCardinalites = null;
            }

            if (_listeCodesPopulation != null)
            {
                _listeCodesPopulation.Clear();
                _listeCodesPopulation = null;
            }

            SpecifiqueEndRecherche();
        }

        /// <summary>
        /// The nullable result separates "not computed yet" (null) from a cached false, so callers
        /// can tell when they must compute the status themselves.
        /// </summary>
        private bool? _getStatut(RubriqueBase rubrique, Dictionary<RubriqueBase, bool> liste)
        {
            if (liste == null)
            {
                return null;
            }

            bool s;
            // Also returns null when the rubrique has no entry, exactly as when the cache is
            // closed.
            if (liste.TryGetValue(rubrique, out s))
            {
                return s;
            }

            return null;
        }

        /// <summary>
        /// Overwrites an existing entry rather than throwing on a duplicate key, so recomputing a
        /// status simply replaces the old one.
        /// </summary>
        private void _setStatut(RubriqueBase rubrique, bool statut, Dictionary<RubriqueBase, bool> liste)
        {
            if (liste == null)
            {
                return;
            }

            if (liste.ContainsKey(rubrique))
            {
                liste[rubrique] = statut;
            }
            else
            {
                liste.Add(rubrique, statut);
            }
        }

        /// <summary>
        /// Cache of whether a rubrique belongs to the message currently evaluated; the result
        /// depends on _messageEnCoursEvaluation, so it is only meaningful within one window and one
        /// message.
        /// </summary>
        internal bool? GetEstDansMessage(RubriqueBase rubrique)
        {
            return _getStatut(rubrique, _listeStatutsEstDansMessage);
        }

        internal void SetEstDansMessage(RubriqueBase rubrique, bool statut)
        {
            _setStatut(rubrique, statut, _listeStatutsEstDansMessage);
        }

        internal bool? GetEstObligatoire(RubriqueBase rubrique)
        {
            return _getStatut(rubrique, _listeStatutsEstObligatoire);
        }

        internal void SetEstObligatoire(RubriqueBase rubrique, bool statut)
        {
            _setStatut(rubrique, statut, _listeStatutsEstObligatoire);
        }

        internal bool? GetEstVide(RubriqueBase rubrique)
        {
            return _getStatut(rubrique, _listeStatutsEstVide);
        }

        internal void SetEstVide(RubriqueBase rubrique, bool statut)
        {
            _setStatut(rubrique, statut, _listeStatutsEstVide);
        }

        /// <summary>
        /// Returns false with valeurLue null when the cache is closed or the rubrique has no stored
        /// value; a stored null value returns true with valeurLue null.
        /// </summary>
        internal bool GetValeurFichier(RubriqueBase rubrique, out string valeurLue)
        {
            valeurLue = null;

            if (_listeValeursFichier == null)
            {
                return false;
            }

            return _listeValeursFichier.TryGetValue(rubrique, out valeurLue);
        }

        internal void SetValeurFichier(RubriqueBase rubrique, string valeur)
        {
            if (_listeValeursFichier == null)
            {
                return;
            }

            if (_listeValeursFichier.ContainsKey(rubrique))
            {
                _listeValeursFichier[rubrique] = valeur;
            }
            else
            {
                _listeValeursFichier.Add(rubrique, valeur);
            }
        }

        /// <summary>
        /// Returns null both when the cache is closed and when the rubrique has no entry, so a null
        /// result never means a stored value.
        /// </summary>
        internal SxxCardinalite GetCardinalite(RubriqueBase rubrique)
        {
            if (_listeCardinalites == null)
            {
                return null;
            }

            SxxCardinalite s;
            if (_listeCardinalites.TryGetValue(rubrique, out s))
            {
                return s;
            }

            return null;
        }

        internal void SetCardinalite(RubriqueBase rubrique, SxxCardinalite cardinalite)
        {
            if (_listeCardinalites == null)
            {
                return;
            }

            if (_listeCardinalites.ContainsKey(rubrique))
            {
                _listeCardinalites[rubrique] = cardinalite;
            }
            else
            {
                _listeCardinalites.Add(rubrique, cardinalite);
            }
        }

        /// <summary>
        /// Hands back the stored list itself, so a caller that changes it changes the cached entry
        /// too.
        /// </summary>
        internal List<string> GetCodesPopulation(RubriqueBase rubrique)
        {
            if (_listeCodesPopulation == null)
            {
                return null;
            }

            List<string> s;
            if (_listeCodesPopulation.TryGetValue(rubrique, out s))
            {
                return s;
            }

            return null;
        }

        /// <summary>
        /// Keeps the reference passed in, not a copy; later changes to that list by the caller are
        /// seen by every later GetCodesPopulation.
        /// </summary>
        internal void SetCodesPopulation(RubriqueBase rubrique, List<string> codesPopulation)
        {
            if (_listeCodesPopulation == null)
            {
                return;
            }

            if (_listeCodesPopulation.ContainsKey(rubrique))
            {
                _listeCodesPopulation[rubrique] = codesPopulation;
            }
            else
            {
                _listeCodesPopulation.Add(rubrique, codesPopulation);
            }
        }

        // Fonctions de calcul helpers pour l'UI.

        public SourceDADSU_Cahier GetSourceParent(SourceDADSU_Cahier sourceEnfant)
        {
            // Gives the level directly above a source in the declaration hierarchy: Emetteur, then
            // Declaration, then Salarie, Etablissement or Honoraires, and below Salarie its
            // periods, contracts and their events and periods. For example SalarieContratPeriode
            // gives SalarieContrat, and Emetteur or any unlisted value gives Aucune.
            switch (sourceEnfant)
            {
                case SourceDADSU_Cahier.Emetteur:
                    return SourceDADSU_Cahier.Aucune;

                case SourceDADSU_Cahier.Declaration:
                    return SourceDADSU_Cahier.Emetteur;

                case SourceDADSU_Cahier.Salarie:
                case SourceDADSU_Cahier.Etablissement:
                case SourceDADSU_Cahier.Honoraires:
                    return SourceDADSU_Cahier.Declaration;

                case SourceDADSU_Cahier.SalariePeriodeActivite:
                case SourceDADSU_Cahier.SalariePeriodeInactivite:
                    return SourceDADSU_Cahier.Salarie;

                case SourceDADSU_Cahier.SalarieContrat:
                    return SourceDADSU_Cahier.SalariePeriodeActivite;

                case SourceDADSU_Cahier.SalarieContratEvenement:
                case SourceDADSU_Cahier.SalarieContratPeriode:
                    return SourceDADSU_Cahier.SalarieContrat;

                case SourceDADSU_Cahier.HonoraireBeneficiaire:
                    return SourceDADSU_Cahier.Honoraires;
            }

            return SourceDADSU_Cahier.Aucune;
        }

        public SourceDADSU_Cahier GetSourceRacine(SourceDADSU_Cahier sourceEnfant)
        {
            // Gives the top-level branch a source belongs to rather than its parent:
            // SalarieContratPeriode and every other Salarie sub-level give Salarie,
            // HonoraireBeneficiaire gives Honoraires, while Emetteur and Declaration are their own
            // root. Unlisted values give Aucune.
            switch (sourceEnfant)
            {
                case SourceDADSU_Cahier.Emetteur:
                    return SourceDADSU_Cahier.Emetteur;

                case SourceDADSU_Cahier.Declaration:
                    return SourceDADSU_Cahier.Declaration;

                case SourceDADSU_Cahier.Salarie:
                case SourceDADSU_Cahier.SalariePeriodeActivite:
                case SourceDADSU_Cahier.SalariePeriodeInactivite:
                case SourceDADSU_Cahier.SalarieContrat:
                case SourceDADSU_Cahier.SalarieContratEvenement:
                case SourceDADSU_Cahier.SalarieContratPeriode:
                    return SourceDADSU_Cahier.Salarie;

                case SourceDADSU_Cahier.Honoraires:
                case SourceDADSU_Cahier.HonoraireBeneficiaire:
                    return SourceDADSU_Cahier.Honoraires;

                case SourceDADSU_Cahier.Etablissement:
                    return SourceDADSU_Cahier.Etablissement;
            }

            return SourceDADSU_Cahier.Aucune;
        }

        // Chargement des fichiers XMLs nécesaires à la génération du cahier technique.
        // Ne communiquent pas avec le monde DADS-U.
		// En revanche, très inter-communiquant les uns avec les autres !

        private List<System.Guid> _rubriquesSupprimees = new List<System.Guid>();
        public List<System.Guid> RubriquesSupprimees
        {
            get
            {
                return _rubriquesSupprimees;
            }
        }
        
        /// <summary>
        /// Namespace prefix used to find a class named after a rubrique number, see
        /// _instancieRubrique.
        /// </summary>
        private static string _racineSxx
        {
            get
            {
                return "AlteTra.CalculsDADSU.Cahier.";
            }
        }

        /// <summary>
        /// The private bin path of the application domain wins when it is set; otherwise the folder
        /// is taken under the domain's base directory.
        /// </summary>
        private static string _racineResourcesXml
        {
            get
            {
                return (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath != null)
                    ? (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\Resources\\")
                    : (AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\");
            }
        }

        private static string _racinePreferencesXml
        {
            get
            {
                return (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath != null)
                    ? (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\Preferences\\")
                    : (AppDomain.CurrentDomain.BaseDirectory + "\\Preferences\\");
            }
        }

        /// <summary>
        /// Points to the same folder as _racineResourcesXml; the RTF texts and errors live in its
        /// Textes and Erreurs subfolders.
        /// </summary>
        private static string _racineResourcesRtf
        {
            get
            {
                return (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath != null)
                    ? (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\Resources\\")
                    : (AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\");
            }
        }

        /// <summary>
        /// An embedded resource name, not a path: for a version value V the resource read is
        /// "AlteTra.CalculsDADSU.Resources.DADSU_V.xml", built by _getXmlDocumentResource.
        /// </summary>
        private string _nomCahierTechniqueXml
        {
            get
            {
                return "DADSU_" + Version + ".xml";
            }
        }

        /// <summary>
        /// A file on disk, unlike the cahier technique: for version V it is "&lt;Resources
        /// folder&gt;DADSU_V_Listes.xml", so the tables can change without rebuilding the assembly.
        /// </summary>
        private string _nomTablesXml
        {
            get
            {
                return _racineResourcesXml + "DADSU_" + Version + "_Listes.xml";
            }
        }

        /// <summary>
        /// The preferences file does not depend on the version, so preferences saved for one
        /// version are read back for every other.
        /// </summary>
        private string _nomPreferencesXml
        {
            get
            {
                return _racinePreferencesXml + "DADSU.xml";
            }
        }

        private string _nomDiversXml
        {
            get
            {
                return _racineResourcesXml + "DADSU_" + Version + "_Divers.xml";
            }
        }

        /// <summary>
        /// Embedded resource names again, like _nomCahierTechniqueXml, resolved through
        /// _getXmlDocumentResource.
        /// </summary>
        private string _nomPresentationXml
        {
            get
            {
                return "DADSU_" + Version + "_Presentation.xml";
            }
        }

        private string _nomCardinaliteXml
        {
            get
            {
                return "DADSU_" + Version + "_Cardinalites.xml";
            }
        }


        /// <summary>
        /// Returns null rather than throwing when the file is missing; the returned stream is open
        /// and has to be disposed by the caller.
        /// </summary>
        private static Stream _getStreamOpenRead(string path)
        {
            return File.Exists(path) ? File.OpenRead(path) : null;
        }

        /// <summary>
        /// Looks for "&lt;numero&gt;.rtf" in the Textes folder under the resources root; null when
        /// that file does not exist.
        /// </summary>
        public static Stream GetTexteRubrique(string numero)
        {
            return _getStreamOpenRead(_racineResourcesRtf + "Textes\\" + numero + ".rtf");
        }

        /// <summary>
        /// Scans only the direct child elements of the document root and returns the text of the
        /// first Titre or Description found, depending on titre. A resource that is missing or
        /// fails to load leaves an empty document, whose root is null, so the result is then null.
        /// </summary>
        private static string _getTexte(string fileName, bool titre)
        {
            XmlDocument doc = _getXmlDocumentResource(fileName);
            XmlElement racine = doc.DocumentElement;
            if (racine != null)
            {
                foreach (XmlNode node in racine)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        XmlElement element = (XmlElement)node;
                        if ((element.Name == "Titre") && titre)
                        {
                            return element.InnerText;
                        }

                        if ((element.Name == "Description") && !titre)
                        {
                            string s = element.InnerText;
                            // Line ends are normalised only when no carriage return is present at
                            // all: "a\nb" becomes "a\r\nb", while "a\r\nb" and any text already
                            // holding a '\r' are returned unchanged.
                            if (!string.IsNullOrEmpty(s) && (s.IndexOf('\r') < 0))
                            {
                                s = s.Replace("\n", "\r\n");
                            }
                            return s;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The title and the text of a help entry come from the same embedded resource
        /// "Aides.&lt;numero&gt;.xml", read with titre true and false respectively.
        /// </summary>
        public static string GetTitreAideRubrique(string numero)
        {
            return _getTexte("Aides." + numero + ".xml", true);
        }

        public static string GetTexteAideRubrique(string numero)
        {
            return _getTexte("Aides." + numero + ".xml", false);
        }

        /// <summary>
        /// Error texts are read from the "Erreurs_New.&lt;numero&gt;.xml" resources and only their
        /// Description part is returned.
        /// </summary>
        public static string GetTexteErreurRubrique(string numero)
        {
            return _getTexte("Erreurs_New." + numero + ".xml", false);
        }

        /// <summary>
        /// Looks for "&lt;codeErreur&gt;.rtf" in the Erreurs folder; as with GetTexteRubrique the
        /// caller owns the stream.
        /// </summary>
        public static Stream GetErreurRubrique(string codeErreur)
        {
            return _getStreamOpenRead(_racineResourcesRtf + "Erreurs\\" + codeErreur + ".rtf");
        }

        /// <summary>
        /// Returns null only when the file is missing; a file that exists but cannot be parsed
        /// gives an empty document whose DocumentElement is null, because the load exception is
        /// swallowed.
        /// </summary>
        private XmlDocument _getXmlDocumentFichier(string nom)
        {
            if (!File.Exists(nom))
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            try
            {
                doc.Load(nom);
            }
            catch
            {
            }

            return doc;
        }

        /// <summary>
        /// Never returns null: a missing resource or a parse error both give an empty document, so
        /// callers have to look at DocumentElement rather than at the document.
        /// </summary>
        private static XmlDocument _getXmlDocumentResource(string nom)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                // The name is prefixed with the Resources namespace, so "Aides.X.xml" is looked up
                // as "AlteTra.CalculsDADSU.Resources.Aides.X.xml" in the running assembly.
                Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream("AlteTra.CalculsDADSU.Resources." + nom);
                if (st != null)
                {
                    doc.Load(st);
                }
            }
            catch
            {
            }

            return doc;
        }

        // Spécifique : Intersection.

        protected virtual Type GetOverridenSxx(string nomSxx, TypeProfilRubrique profilRubrique)
        {
            // Derived classes can return their own type for a rubrique; the base returns null so
            // the lookup in the assembly takes over.
            return null;
        }

        /// <summary>
        /// Turns one XML element of the specification into an Sxx object of the right kind. Returns
        /// null when the element's profile is neither Groupe nor Donnee.
        /// </summary>
        private SxxBase _instancieRubrique(string numero, XmlElement element, SxxGroupe rubriqueParent)
        {
            SxxBase r = null;

            TypeProfilRubrique profilRubrique = SxxBase.GetProfilRubriqueFromXml(element);

            // Dots cannot appear in a class name, so rubrique "S30.G01.00" is looked up as type
            // "S30_G01_00".
            string nomSxx = numero.Replace('.', '_');

            Type type = GetOverridenSxx(nomSxx, profilRubrique);
            if (type == null)
            {
                // Without an override the class is searched as
                // "AlteTra.CalculsDADSU.Cahier.<nomSxx>" in this assembly; when no such class
                // exists the generic SxxGroupe or SxxDonnee is built instead.
                type = Assembly.GetExecutingAssembly().GetType(_racineSxx + nomSxx);
            }
            if (type != null)
            {
                // A specific type has to expose a constructor taking (parent, element); otherwise
                // Activator.CreateInstance throws MissingMethodException, and the cast throws when
                // the type does not derive from the class expected for the profile.
                if (profilRubrique == TypeProfilRubrique.Groupe)
                {
                    r = (SxxGroupe)Activator.CreateInstance(type, rubriqueParent, element);
                }
                if (profilRubrique == TypeProfilRubrique.Donnee)
                {
                    r = (SxxDonnee)Activator.CreateInstance(type, rubriqueParent, element);
                }
            }
            else
            {
                if (profilRubrique == TypeProfilRubrique.Groupe)
                {
                    r = new SxxGroupe(rubriqueParent, element);
                }
                if (profilRubrique == TypeProfilRubrique.Donnee)
                {
                    r = new SxxDonnee(rubriqueParent, element);
                }
            }

            return r;
        }

        /// <summary>
        /// Builds one rubrique under rubriqueParent and records it in the flat catalogue; null
        /// means the rubrique was dropped and its children will not be read.
        /// </summary>
        private SxxBase _addRubrique(SxxGroupe rubriqueParent, XmlElement element, MessageDADSU_Cahier message, PeriodiciteDADSU_Cahier periodicite)
        {
            String numero = SxxBase.GetNumeroFromXml(element);
            SxxBase r = _instancieRubrique(numero, element, rubriqueParent);

            // Elimination des groupes interdits, ce n'est pas le cas des rubriques.

            if ((r != null) && (message != MessageDADSU_Cahier.Complete))
            {
                SxxGroupe groupe = r as SxxGroupe;
                if (groupe != null)
                {
                    // Only groups can be removed here, and only when a message other than Complete
                    // is asked and the cardinalities loaded first mark the group as forbidden for
                    // that message and periodicity.
                    SxxGroupePeriodeCardinalite groupePeriodeCardinalite = ListesGroupesCardinalites.FindGroupeCardinalite(groupe.Numero, message, periodicite);
                    if ((groupePeriodeCardinalite != null) && groupePeriodeCardinalite.Cardinalite.IsForbidden())
                    {
                        // The forbidden group was already given its parent by the constructor, so
                        // the link is cleared before the object is discarded.
                        r.Parent = null;
                        r = null;
                    }
                }
            }

            // Catalogue order follows the XML document order, each group coming before its own
            // children.
            if (r != null)
            {
                ListeRubriquesCahierTechnique.Add(r);
            }
            return r;
        }

        /// <summary>
        /// Walks the specification depth first; a dropped group (null) stops the recursion, so none
        /// of its descendants enter the catalogue.
        /// </summary>
        private void _getCahierTechnique(XmlElement elementParent, SxxGroupe rubriqueParent, MessageDADSU_Cahier message, PeriodiciteDADSU_Cahier periodicite)
        {
            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    SxxBase r = _addRubrique(rubriqueParent, element, message, periodicite);
                    // Only group instances have children worth reading; data elements are leaves.
                    if ((r != null) && typeof(SxxGroupe).IsAssignableFrom(r.GetType()))
                    {
                        _getCahierTechnique(element, (SxxGroupe)r, message, periodicite);
                    }
                }
            }
        }

        /// <summary>
        /// An element without a name is skipped and gives no table, so its values and rubrique
        /// links are ignored too.
        /// </summary>
        private SxxTable _addTable(XmlElement element)
        {
            SxxTable r = null;
            // Every named table is added to ListeTables, which LectureXMLs empties beforehand so
            // tables do not accumulate across loads.
            if (!string.IsNullOrEmpty(SxxTable.GetNomFromXml(element)))
            {
                r = new SxxTable(element);
                ListeTables.Add(r);
            }
            return r;
        }

        private void _getLignesTable(XmlElement elementParent, SxxTable table)
        {
            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    // Rows without a code are ignored; the others are appended in document order.
                    if (!string.IsNullOrEmpty(SxxLigneTable.GetCodeFromXml(element)))
                    {
                        table.Valeurs.Add(new SxxLigneTable(element));
                    }
                }
            }
        }

        /// <summary>
        /// Links each listed rubrique number to the table, replacing any table a previous element
        /// linked to that rubrique.
        /// </summary>
        private void _addTableToRubrique(XmlElement elementParent, SxxTable table)
        {
            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    string numeroRubrique = SxxTable.GetNumeroRubriqueFromXml(element);
                    if (!string.IsNullOrEmpty(numeroRubrique))
                    {
                        // Relies on the cahier technique being read before the tables, as
                        // LectureXMLs does; a number missing from the catalogue is skipped.
                        SxxBase rubrique = ListeRubriquesCahierTechnique.FindDonneeByNumero(numeroRubrique);
                        if (rubrique != null)
                        {
                            ((SxxDonnee)rubrique).TableAssociee = table;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each child of the root is one table whose Valeurs child holds its rows and whose
        /// Rubriques child lists the data rubriques that use it.
        /// </summary>
        private void _getTables(XmlElement elementParent)
        {
            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    SxxTable table = _addTable(element);
                    if (table != null)
                    {
                        foreach (XmlNode node2 in element)
                        {
                            if (node2.NodeType == XmlNodeType.Element)
                            {
                                XmlElement element2 = (XmlElement)node2;
                                if (element2.Name == "Valeurs")
                                {
                                    _getLignesTable(element2, table);
                                }
                                if (element2.Name == "Rubriques")
                                {
                                    _addTableToRubrique(element2, table);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The null test covers a preferences file that exists but could not be parsed, which
        /// yields a document without a root.
        /// </summary>
        private void _getPreferences(XmlElement elementParent)
        {
            if (elementParent == null)
            {
                return;
            }

            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    // Each child element of VisibleResume is named after a rubrique number and
                    // carries a Visible attribute, as written by SetPreferences.
                    if (element.Name == "VisibleResume")
                    {
                        foreach (XmlNode node2 in element)
                        {
                            if (node2.NodeType == XmlNodeType.Element)
                            {
                                XmlElement element2 = (XmlElement)node2;
                                string numero = element2.Name;
                                SxxBase rubrique = ListeRubriquesCahierTechnique.FindByNumero(numero);
                                if (rubrique != null)
                                {
                                    // Convert.ToBoolean accepts only "True" or "False" in any
                                    // case; any other attribute value makes it throw
                                    // FormatException.
                                    rubrique.VisibleResumeUser = Convert.ToBoolean(element2.GetAttribute("Visible"));
                                }
                            }
                        }
                    }
                    // Unlike the Visible attribute, an unreadable value here is ignored and the
                    // current setting is kept.
                    if (element.Name == "GestionGroupesOuvertsFermes")
                    {
                        bool v;
                        // Boolean.TryParse accepts "True" or "False" in any case, which matches
                        // the text written by bool.ToString in SetPreferences.
                        if (Boolean.TryParse(element.InnerText, out v))
                        {
                            GestionGroupesOuvertsFermes = v;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the user's choices back to the preferences file that _getPreferences reads at the
        /// next LectureXMLs, overwriting the previous file.
        /// </summary>
        public void SetPreferences()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));

            XmlElement Preferences = doc.CreateElement("Preferences");
            doc.AppendChild(Preferences);

            /////

            XmlElement VisibleResume = doc.CreateElement("VisibleResume");
            // Only rubriques whose user visibility has been set are written, so rubriques left
            // unset keep their default at the next load.
            Preferences.AppendChild(VisibleResume);

            foreach (SxxBase rubrique in ListeRubriquesCahierTechnique)
            {
                if (rubrique.VisibleResumeUser.HasValue == true)
                {
                    //!\\
                    //!\\ Si cet XmlElement est créé avec "CreateElement", les nom des enfants ne sont pas fait
                    //!\\ mais se retrouvent en <_x0031_> en début... Apparement c'est un choix sciemment...
                    //!\\
                    XmlElement element = VisibleResume.OwnerDocument.CreateElement(rubrique.Numero);
                    VisibleResume.AppendChild(element);
                    // bool.ToString writes "True" or "False", which Convert.ToBoolean reads back.
                    element.SetAttribute("Visible", rubrique.VisibleResumeUser.Value.ToString());
                }
            }

            /////

            XmlElement GestionGroupesOuvertsFermes = doc.CreateElement("GestionGroupesOuvertsFermes");
            // The current setting is always written, even when it is still the default true.
            Preferences.AppendChild(GestionGroupesOuvertsFermes);

            {
                XmlText text = doc.CreateTextNode(this.GestionGroupesOuvertsFermes.ToString());
                GestionGroupesOuvertsFermes.AppendChild(text);
            }

            /////

            string directory = Path.GetDirectoryName(_nomPreferencesXml);
            // The preferences folder may not exist on a first save, and XmlDocument.Save would
            // fail without it.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            doc.Save(_nomPreferencesXml);
        }

        /// <summary>
        /// Child elements with any other name are ignored; the three target lists are emptied by
        /// LectureXMLs before this runs.
        /// </summary>
        private void _getDivers(XmlElement elementParent)
        {
            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    if (element.Name == "Motifs")
                    {
                        ListeMotifs.FillMotifs(element);
                    }
                    else if (element.Name == "MotifsEvenementsPrevoyance")
                    {
                        ListeMotifsEvenementsPrevoyance.FillMotifs(element);
                    }
                    else if (element.Name == "RubriquesNatures")
                    {
                        ListesRubriquesNature.FillRubriquesNature(element);
                    }
                }
            }
        }

        /// <summary>
        /// Presentation properties are read per rubrique number; the brand and message are passed
        /// to each rubrique so it can choose the values that apply to them.
        /// </summary>
        private void _getPresentation(XmlElement elementParent, string marque, MessageDADSU_Cahier message)
        {
            if (elementParent == null)
            {
                return;
            }

            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    if (element.Name == "Rubrique")
                    {
                        String numero = element.GetAttribute("Numero");
                        SxxBase rubrique = ListeRubriquesCahierTechnique.FindByNumero(numero);
                        if (rubrique != null)
                        {
                            rubrique.ReadProprietesPresentation(element, marque, message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The order of the loads matters: cardinalities come first because _addRubrique uses them
        /// to drop forbidden groups, and tables, preferences and presentation come after the cahier
        /// technique because they look rubriques up in its catalogue.
        /// </summary>
        public void LectureXMLs(string marque, MessageDADSU_Cahier message)
        {
            // The cardinalities list is loaded without being cleared first here.
            XmlDocument docCardinalitesCahierTechnique = _getXmlDocumentResource(_nomCardinaliteXml);
            if (docCardinalitesCahierTechnique != null)
            {
                ListesGroupesCardinalites.Load(docCardinalitesCahierTechnique.DocumentElement);
            }

            /////

            ListeRubriquesCahierTechnique.Clear();

            // Roots are built with a null parent and the periodicity given by the derived class.
            XmlDocument docCahierTechnique = _getXmlDocumentResource(_nomCahierTechniqueXml);
            if (docCahierTechnique != null)
            {
                _getCahierTechnique(docCahierTechnique.DocumentElement, null, message, Periodicite);
            }

            /////

            ListeTables.Clear();

            // Tables, preferences and miscellaneous lists are disk files: a missing file gives
            // null and its step is skipped.
            XmlDocument docTables = _getXmlDocumentFichier(_nomTablesXml);
            if (docTables != null)
            {
                _getTables(docTables.DocumentElement);
            }

            /////

            XmlDocument docPreferences = _getXmlDocumentFichier(_nomPreferencesXml);
            if (docPreferences != null)
            {
                _getPreferences(docPreferences.DocumentElement);
            }

            /////

            ListeMotifs.Clear();
            // The three lists are emptied even when the miscellaneous file is missing, so a failed
            // load leaves them empty rather than holding a previous version.
            ListeMotifsEvenementsPrevoyance.Clear();
            ListesRubriquesNature.Clear();
            XmlDocument docDivers = _getXmlDocumentFichier(_nomDiversXml);
            if (docDivers != null)
            {
                _getDivers(docDivers.DocumentElement);
            }

            /////

            XmlDocument docPresentation = _getXmlDocumentResource(_nomPresentationXml);
            // The presentation is read last, so it applies to rubriques already shaped by the
            // preferences.
            if (docPresentation != null)
            {
                _getPresentation(docPresentation.DocumentElement, marque, message);
            }
        }

        // Intersection méthodes virtuelles + abstraites !

        protected virtual void PrepareGenerationDADSU() { }
        /// <summary>
        /// Derived classes build the generated tree for one root group of the catalogue and are
        /// expected to add it to ListeRubriquesGenerees_Arbre.
        /// </summary>
        protected abstract void GenereNoeudsDADSU(SxxGroupe noeud);

        /// <summary>
        /// Rebuilds the generated tree from scratch: derived preparation, removal of the old
        /// rubriques, reset of the emitter, declaration, salarie, establishment and honoraires
        /// lists, then one call per catalogue root.
        /// </summary>
        private void _genereDADSU()
        {
            // The derived preparation runs before anything is cleared, so it still sees the
            // previous tree.
            PrepareGenerationDADSU();
            // Elimine les rubriques existantes.

            RubriqueBase.ClearListeRubriques(ListeRubriquesGenerees_Arbre);

            // Réinitialise la déclaration (perte salariés, établissements et honoraires précédemment importés).
            ResetDeclaration();
            // Génère le squelette des noeuds racines dérivés de SxxGroupe pour ce message, ne va pas plus profond ! Les noeuds seront construits au fur et à mesure de la construction des messages.

            foreach (SxxBase racine in ListeRubriquesCahierTechnique.FindRacines())
            {
                // The cast assumes every root of the catalogue is a group; a root data rubrique
                // would make it throw InvalidCastException.
                GenereNoeudsDADSU((SxxGroupe)racine);
            }
        }

        // Fonctions principales basées essentiellement sur les autres.

        private void _genererStructure(string marque, MessageDADSU_Cahier message)
        {
            // The XML files are read again on every call, so a change of version or message
            // between calls is picked up.
            LectureXMLs(marque, message);

            // Set before generation so that the derived GenereNoeudsDADSU evaluates rubriques
            // against the message being loaded.
            _messageEnCoursEvaluation = message;

            _genereDADSU();
        }

        private bool _doValidations = true;
        public bool DoValidations
        {
            get
            {
                return _doValidations;
            }
        }

        /// <summary>
        /// Full load of a declaration: structure, data, then validation in Modification mode, all
        /// inside one cache window.
        /// </summary>
        public virtual void Charger(string marque, MessageDADSU_Cahier message)
        {
            // If caches were already open, BeginRecherche returns false but this method still
            // closes them in its finally block.
            BeginRecherche();

            try
            {
                _genererStructure(marque, message);

                _doValidations = false;     // Sinon système par trop lent, on devra choisir de faire les validations au début (-)
                                            // Ou à la fin ... (+) mais chargement des données juste avant ;-)

                ChargerDonnees(message);

                // Valider opens its own window; since the caches already exist here its
                // BeginRecherche returns false, yet its finally block still calls EndRecherche, so
                // the caches opened by Charger are gone once it returns.
                if (Mode == DADSUMode.Modification)
                {
                    Valider(null, null, message);
                }
            }
            finally
            {
                // Restored in finally so that an exception during the load does not leave
                // validations switched off for later edits.
                _doValidations = true;      // Il semble bien également que les validations doivent être faites ce coup ci ;-)

                EndRecherche();
            }
        }

        protected abstract void ChargerDonnees(MessageDADSU_Cahier message);
        public abstract void SauvegarderDonnees(MessageDADSU_Cahier message);
        public abstract DateTime DebutPeriode { get; }
        public abstract DateTime FinPeriode { get; }
        public abstract PeriodiciteDADSU_Cahier Periodicite { get; }
        public abstract TypeDeclarationDADSU_Cahier TypeDeclaration { get; }
        public abstract MessageDADSU_Cahier MessageInitial { get; }

        /// <summary>
        /// Validates the whole generated tree for a message and returns the number of errors found.
        /// Errors left by a previous validation are cleared first, then every data rubrique and
        /// after them every group taking part in the control of that message is validated.
        /// </summary>
        public int Valider(List<ControleGenerique> controlesGeneriques, List<int> gravites, MessageDADSU_Cahier message)
        {
            BeginRecherche();

            try
            {
                _messageEnCoursEvaluation = message;

                int res = 0;

                RubriqueBase.ClearErreurs(ListeRubriquesGenerees_Arbre);

                // Only rubriques whose Validation returns false add to the count; for example two
                // failing data rubriques with one error each and a failing group with two give 4.
                foreach (RubriqueDonnee rubriqueDonnee in _listeRubriquesDonnees_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, null, message, SxxBase.Action.Controle))
                {
                    // Au lieu de tester tous les enfants (groupe ou donnée) meilleure solution de faire masse au niveau doubles représentations des messages !
                    if (!rubriqueDonnee.Validation(controlesGeneriques, gravites, message))
                    {
                        res += rubriqueDonnee.NbErreurs;
                    }
                }

                foreach (RubriqueGroupe rubriqueGroupe in _listeRubriquesGroupes_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, null, message, SxxBase.Action.Controle))
                {
                    // Au lieu de tester tous les enfants (groupe ou donnée) meilleure solution de faire masse au niveau doubles représentations des messages !
                    if (!rubriqueGroupe.Validation(controlesGeneriques, gravites, message))
                    {
                        res += rubriqueGroupe.NbErreurs;
                    }
                }

                return res;
            }
            finally
            {
                EndRecherche();
            }
        }

        /// <summary>
        /// Validates only groupeAControler and the descendants that take part in the control of the
        /// message; unlike the other overload, errors already recorded on other rubriques are not
        /// cleared.
        /// </summary>
        public int Valider(RubriqueGroupe groupeAControler, List<ControleGenerique> controlesGeneriques, List<int> gravites, MessageDADSU_Cahier message)
        {
            BeginRecherche();

            try
            {
                _messageEnCoursEvaluation = message;

                int res = 0;

                // A one-item root list lets the same flattening code walk just this subtree.
                ListeRubriquesBases parents = new ListeRubriquesBases();
                parents.Add(groupeAControler);

                foreach (RubriqueDonnee rubriqueDonnee in _listeRubriquesDonnees_PourMessageEtAction_APlat(parents, null, message, SxxBase.Action.Controle))
                {
                    // Au lieu de tester tous les enfants (groupe ou donnée) meilleure solution de faire masse au niveau doubles représentations des messages !
                    if (!rubriqueDonnee.Validation(controlesGeneriques, gravites, message))
                    {
                        res += rubriqueDonnee.NbErreurs;
                    }
                }

                foreach (RubriqueGroupe rubriqueGroupe in _listeRubriquesGroupes_PourMessageEtAction_APlat(parents, null, message, SxxBase.Action.Controle))
                {
                    // Au lieu de tester tous les enfants (groupe ou donnée) meilleure solution de faire masse au niveau doubles représentations des messages !
                    if (!rubriqueGroupe.Validation(controlesGeneriques, gravites, message))
                    {
                        res += rubriqueGroupe.NbErreurs;
                    }
                }

                return res;
            }
            finally
            {
                EndRecherche();
            }
        }

        /// <summary>
        /// Produces the text to send for a message, one line per data rubrique, or null when
        /// EstPossible refuses the message. A filter, when given, removes from the tree every
        /// rubrique it returns true for before the text is built.
        /// </summary>
        public virtual string GetFluxEnvoi(MessageDADSU_Cahier message, FiltreRubrique filtre, bool reel)
        {
            BeginRecherche();

            try
            {
                // 1ère étape : Filtre général pour virer les rubriques qui ne sont pas souhaitées !

                if (filtre != null)
                {
                    // Every rubrique for which the filter is true is collected first, so the
                    // filter sees the whole unfiltered tree before any rubrique is removed.
                    ListeRubriquesBases lst = new ListeRubriquesBases();
                    foreach (RubriqueBase rubrique in _listeRubriques_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, null, message, SxxBase.Action.Envoi))
                    {
                        if (filtre(rubrique))
                        {
                            lst.Add(rubrique);
                        }
                    }
                    // Clearing Parent detaches the rubrique, so later walks of the tree no longer
                    // reach it; the change stays in place after this method returns.
                    foreach (RubriqueBase rubrique in lst)
                    {
                        rubrique.Parent = null;
                    }
                    // The walk above cached values worked out on the unfiltered tree (the totals
                    // of S90 count the removed rubriques), so the caches start again.
                    EndRecherche();
                    BeginRecherche();
                }

                // 2ème étape : Génération du fichier.

                _messageEnCoursEvaluation = message;
                // EnvoiReel must be set before EstPossible and ValeurPourFichier run, since
                // ModePourWelviRix and the value formatting read it.
                _envoiReel = reel;

                // EstPossible runs inside the reopened cache window and with the message and send
                // mode already set.
                if (EstPossible(message))
                {
                    StringBuilder sb = new StringBuilder();
                    // Only data rubriques give lines; groups appear only through the numbers of
                    // their data.
                    foreach (RubriqueDonnee rubriqueDonnee in _listeRubriquesDonnees_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, null, message, SxxBase.Action.Envoi))
                    {
                        // The value is converted by the specification object behind the rubrique,
                        // which is why the mode and message have to be set before this loop.
                        string valeur = ((SxxDonnee)rubriqueDonnee.RubriqueCahierTechnique).ValeurPourFichier(rubriqueDonnee.Valeur, rubriqueDonnee, message);
                        // The value actually sent is kept on the rubrique, separate from the value
                        // entered.
                        rubriqueDonnee.ValeurEnvoyee = valeur;
                        // Each line is the rubrique number, a comma and the value between single
                        // quotes: number N with value V gives N,'V' followed by the platform line
                        // end.
                        sb.Append(string.Format("{0},'{1}'{2}", rubriqueDonnee.Numero, valeur, Environment.NewLine));
                    }
                    return sb.ToString();
                }

                return null;
            }
            finally
            {
                EndRecherche();
            }
        }

        /// <summary>
        /// Sets nouvelleValeur on every data rubrique with the given number that is visible or
        /// readable for the current message, and returns how many were changed.
        /// </summary>
        public int Remplacer(string numeroRubrique, string ancienneValeur, string nouvelleValeur, bool aucuneValeur)
        {
            int r = 0;

            BeginRecherche();

            try
            {
                // Uses the message currently evaluated rather than taking one as argument, so the
                // result depends on the last walk or ChangeMessage.
                foreach (RubriqueBase rubriqueBase in _listeRubriques_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, null, MessageEnCoursEvaluation, SxxBase.Action.AffichageOuLecture))
                {
                    RubriqueDonnee rubrique = rubriqueBase as RubriqueDonnee;
                    if ((rubrique != null) && (rubrique.Numero == numeroRubrique))
                    {
                        string v = rubrique.Valeur;
                        // Soit on remplace tout si vide, soit la valeur est celle recherchée :
                        if (aucuneValeur || ((string.IsNullOrEmpty(v) && string.IsNullOrEmpty(ancienneValeur)) || (rubrique.Valeur == ancienneValeur)))
                        {
                            // A rubrique matches when aucuneValeur is true, when both its value
                            // and ancienneValeur are null or empty, or when they are equal; for
                            // example a null old value matches a rubrique whose value is "".
                            rubrique.Valeur = nouvelleValeur;
                            r++;
                        }
                    }
                }
            }
            finally
            {
                EndRecherche();
            }

            return r;
        }

        /// <summary>
        /// Delegates to the rubrique itself and does not open a cache window.
        /// </summary>
        public void ReinitialiseRubrique(RubriqueBase rubrique)
        {
            rubrique.Reinitialiser();
        }

        // Fonctions statistiques...

        private ListeRubriquesBases _listeRubriques_PourMessageEtAction_APlat(ListeRubriquesBases parents, RubriqueBase rubriqueOrigine, MessageDADSU_Cahier? message, SxxBase.Action action)
        {
            // A null message keeps the message already under evaluation; any other value replaces
            // it for the rest of this walk and for later callers.
            if (message != null)
            {
                _messageEnCoursEvaluation = (MessageDADSU_Cahier)message;
            }

            // The origin rubrique, when given, is passed to every EstDansMessage and child lookup
            // as the first ancestor of the walk.
            List<RubriqueBase> ancetres = new List<RubriqueBase>();
            if (rubriqueOrigine != null)
            {
                ancetres.Add(rubriqueOrigine);
            }

            ListeRubriquesBases res = new ListeRubriquesBases();
            // Each kept root comes before its flattened descendants, so the result is in
            // depth-first order at root level.
            foreach (RubriqueBase parent in parents)
            {
                // The origin rubrique is kept even when it is not in the message; this only takes
                // effect when the origin is itself a root of the list walked.
                if ((ReferenceEquals(parent, rubriqueOrigine)) || (parent.EstDansMessage(_messageEnCoursEvaluation, ancetres, action)))
                {
                    // Pas de filtrage géré à ce niveau, les parents doivent fournir une liste déjà correctement filtrée (en amont) :
                    res.Add(parent);

                    RubriqueGroupe groupe = parent as RubriqueGroupe;
                    if (groupe != null)
                    {
                        // A group excluded here is never expanded, so none of its descendants
                        // appear either.
                        res.AddRange(groupe.GetEnfantsPourMessageEtAction_APlat(_messageEnCoursEvaluation, ancetres, action));
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Same walk as _listeRubriques_PourMessageEtAction_APlat, keeping only data rubriques in
        /// their original order.
        /// </summary>
        private ListeRubriquesDonnees _listeRubriquesDonnees_PourMessageEtAction_APlat(ListeRubriquesBases parents, RubriqueBase rubriqueOrigine, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            ListeRubriquesDonnees res = new ListeRubriquesDonnees();

            foreach (RubriqueBase enfant in _listeRubriques_PourMessageEtAction_APlat(parents, rubriqueOrigine, message, action))
            {
                RubriqueDonnee donnee = enfant as RubriqueDonnee;
                if (donnee != null)
                {
                    res.Add(donnee);
                }
            }

            return res;
        }

        /// <summary>
        /// Same walk, keeping only groups in their original order.
        /// </summary>
        private ListeRubriquesGroupes _listeRubriquesGroupes_PourMessageEtAction_APlat(ListeRubriquesBases parents, RubriqueBase rubriqueOrigine, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            ListeRubriquesGroupes res = new ListeRubriquesGroupes();

            foreach (RubriqueBase enfant in _listeRubriques_PourMessageEtAction_APlat(parents, rubriqueOrigine, message, action))
            {
                RubriqueGroupe groupe = enfant as RubriqueGroupe;
                if (groupe != null)
                {
                    res.Add(groupe);
                }
            }

            return res;
        }

        /// <summary>
        /// Flattens every root and its children for saving, with no message or action filter.
        /// </summary>
        private ListeRubriquesBases _listeRubriques_PourSauvegarde_APlat(ListeRubriquesBases parents)
        {
            ListeRubriquesBases res = new ListeRubriquesBases();

            foreach (RubriqueBase parent in parents)
            {
                res.Add(parent);

                RubriqueGroupe groupe = parent as RubriqueGroupe;
                if (groupe != null)
                {
                    res.AddRange(groupe.GetEnfantsPourSauvegarde_APlat());
                }
            }

            return res;
        }

        private ListeRubriquesDonnees _listeRubriquesDonnees_PourSauvegarde_APlat(ListeRubriquesBases parents)
        {
            ListeRubriquesDonnees res = new ListeRubriquesDonnees();

            foreach (RubriqueBase enfant in _listeRubriques_PourSauvegarde_APlat(parents))
            {
                RubriqueDonnee donnee = enfant as RubriqueDonnee;
                if (donnee != null)
                {
                    res.Add(donnee);
                }
            }

            return res;
        }

        /// <summary>
        /// Stores the errors-only flag before the walk so that rubriques can read it through
        /// ErreursSeules while their membership is evaluated.
        /// </summary>
        internal ListeRubriquesBases GetListeRubriques_PourMessageEtAffichage_APlat(MessageDADSU_Cahier? message, bool erreursSeules)
        {
            _erreursSeules = erreursSeules;
            return _listeRubriques_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, null, message, SxxBase.Action.AffichageOuLecture);
        }

        /// <summary>
        /// Returns only the roots to display, without expanding them; a null message keeps the one
        /// currently evaluated.
        /// </summary>
        internal ListeRubriquesBases GetListeRacines_PourMessageEtAffichage_Arbre(MessageDADSU_Cahier? message, bool erreursSeules)
        {
            _erreursSeules = erreursSeules;

            if (message != null)
            {
                _messageEnCoursEvaluation = (MessageDADSU_Cahier)message;
            }

            ListeRubriquesBases res = new ListeRubriquesBases();
            foreach (RubriqueBase parent in ListeRubriquesGenerees_Arbre)
            {
                // In errors-only mode a root also counts when it takes part in the control of the
                // message, even if it is not shown for that message.
                if ((_erreursSeules && parent.EstDansMessage(_messageEnCoursEvaluation, null, SxxBase.Action.Controle)) ||
                    (parent.EstDansMessageEnCoursEvaluation()))
                {
                    res.Add(parent);
                }
            }
            return res;
        }


        /// <summary>
        /// The caches are closed before the caller receives the list, so the list is final and
        /// later reads do not reuse cached statuses.
        /// </summary>
        protected ListeRubriquesDonnees ListeDonnees_PourMessageEtLecture_APlat(MessageDADSU_Cahier message)
        {
            BeginRecherche();

            try
            {
                return _listeRubriquesDonnees_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, null, message, SxxBase.Action.AffichageOuLecture);
            }
            finally
            {
                EndRecherche();
            }
        }

        protected ListeRubriquesDonnees ListeDonnees_PourSauvegarde_APlat()
        {
            BeginRecherche();

            try
            {
                return _listeRubriquesDonnees_PourSauvegarde_APlat(ListeRubriquesGenerees_Arbre);
            }
            finally
            {
                EndRecherche();
            }
        }

        /// <summary>
        /// Tells whether any group with the given number takes part in the message for the action,
        /// for example S80.G01.01 as used by EstPossible.
        /// </summary>
        internal bool ExisteGroupe(string numeroGroupe, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            // When caches were already open, BeginRecherche returns false and this call reuses
            // them and leaves them open, so an enclosing walk keeps its cached results.
            bool unseulEssai = !BeginRecherche();

            try
            {
                // The whole tree is flattened before the search, so the cost does not depend on
                // where the group is found.
                return _listeRubriquesGroupes_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, null, message, action).Exists(item => item.Numero == numeroGroupe);
            }
            finally
            {
                if (!unseulEssai)
                {
                    EndRecherche();
                }
            }
        }

        /// <summary>
        /// Counts data rubriques in the message for the action, walking from the roots with
        /// rubriqueOrigine passed as first ancestor; the cache handling matches ExisteGroupe.
        /// </summary>
        internal int NbDonnees(RubriqueBase rubriqueOrigine, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            bool unseulEssai = !BeginRecherche();

            try
            {
                return _listeRubriquesDonnees_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, rubriqueOrigine, message, action).Count;
            }
            finally
            {
                if (!unseulEssai)
                {
                    EndRecherche();
                }
            }
        }

        /// <summary>
        /// Counts groups with a given number, for example to check how many occurrences of a group
        /// are present; the cache handling matches ExisteGroupe.
        /// </summary>
        internal int NbGroupes(RubriqueBase rubriqueOrigine, string numeroGroupe, MessageDADSU_Cahier message, SxxBase.Action action)
        {
            bool unseulEssai = !BeginRecherche();

            try
            {
                return _listeRubriquesGroupes_PourMessageEtAction_APlat(ListeRubriquesGenerees_Arbre, rubriqueOrigine, message, action).FindAll(item => item.Numero == numeroGroupe).Count;
            }
            finally
            {
                if (!unseulEssai)
                {
                    EndRecherche();
                }
            }
        }

        // Fonctions de manipulation "métier" des salariés, établissements et honoraires.

        private FEmetteur _emetteur;
        /// <summary>
        /// Only one emitter is kept: a second call replaces the previous one.
        /// </summary>
        internal void SetEmetteur(RubriqueGroupe groupe)
        {
            _emetteur = new FEmetteur(this, groupe);
        }

        internal FEmetteur GetEmetteurOfGroupe(RubriqueGroupe groupe)
        {
            // SetEmetteur has to have run first; with no emitter the access to _emetteur.Groupe
            // throws NullReferenceException.
            return (_emetteur.Groupe == groupe) ? _emetteur : null;
        }

        /// <summary>
        /// Each list below pairs a generated group with the object built over it; the Add methods
        /// do not test for duplicates, and the Get methods return the first entry whose Groupe
        /// equals the group passed, or null.
        /// </summary>
        private List<FDeclaration> _listeDeclarations = new List<FDeclaration>();
        internal void AddDeclaration(RubriqueGroupe groupe)
        {
            _listeDeclarations.Add(new FDeclaration(this, groupe));
        }

        internal FDeclaration GetDeclarationOfGroupe(RubriqueGroupe groupe)
        {
            return _listeDeclarations.Find(item => item.Groupe == groupe);
        }

        private List<FSalarie> _listeSalaries = new List<FSalarie>();
        internal void AddSalarie(RubriqueGroupe groupe)
        {
            _listeSalaries.Add(new FSalarie(this, groupe));
        }

        internal FSalarie GetSalarieOfGroupe(RubriqueGroupe groupe)
        {
            return _listeSalaries.Find(item => item.Groupe == groupe);
        }

        private List<FSalariePeriodeActivite> _listeSalariesPeriodesActivite = new List<FSalariePeriodeActivite>();
        internal void AddSalariePeriodeActivite(RubriqueGroupe groupe)
        {
            _listeSalariesPeriodesActivite.Add(new FSalariePeriodeActivite(this, groupe));
        }

        internal FSalariePeriodeActivite GetSalariePeriodeActiviteOfGroupe(RubriqueGroupe groupe)
        {
            return _listeSalariesPeriodesActivite.Find(item => item.Groupe == groupe);
        }

        private List<FSalariePeriodeInactivite> _listeSalariesPeriodesInactivite = new List<FSalariePeriodeInactivite>();
        internal void AddSalariePeriodeInactivite(RubriqueGroupe groupe)
        {
            _listeSalariesPeriodesInactivite.Add(new FSalariePeriodeInactivite(this, groupe));
        }

        internal FSalariePeriodeInactivite GetSalariePeriodeInactiviteOfGroupe(RubriqueGroupe groupe)
        {
            return _listeSalariesPeriodesInactivite.Find(item => item.Groupe == groupe);
        }

        private List<FEtablissement> _listeEtablissements = new List<FEtablissement>();
        internal void AddEtablissement(RubriqueGroupe groupe)
        {
            _listeEtablissements.Add(new FEtablissement(this, groupe));
        }

        internal FEtablissement GetEtablissementOfGroupe(RubriqueGroupe groupe)
        {
            return _listeEtablissements.Find(item => item.Groupe == groupe);
        }

        /// <summary>
        /// Returns the first establishment with that NIC, or null when none matches.
        /// </summary>
        public FEtablissement GetEtablissementOfNic(string nic)
        {
            return _listeEtablissements.Find(item => item.Nic == nic);
        }

        private List<FEtablissementVersantHonoraires> _listeEtablissementsVersantHonoraires = new List<FEtablissementVersantHonoraires>();

        internal void AddEtablissementVersantHonoraires(RubriqueGroupe groupe)
        {
            _listeEtablissementsVersantHonoraires.Add(new FEtablissementVersantHonoraires(this, groupe));
        }

        internal FEtablissementVersantHonoraires GetEtablissementVersantHonorairesOfGroupe(RubriqueGroupe groupe)
        {
            return _listeEtablissementsVersantHonoraires.Find(item => item.Groupe == groupe);
        }

        private List<FBeneficiaireHonoraires> _listeBeneficiairesHonoraires = new List<FBeneficiaireHonoraires>();
        internal void AddBeneficiairesHonoraires(RubriqueGroupe groupe)
        {
            _listeBeneficiairesHonoraires.Add(new FBeneficiaireHonoraires(this, groupe));
        }

        internal FBeneficiaireHonoraires GetBeneficiaireHonoraireOfGroupe(RubriqueGroupe groupe)
        {
            return _listeBeneficiairesHonoraires.Find(item => item.Groupe == groupe);
        }

        // Intelligence dans ces fonctions ???!!! Elle ne devrait pas exister du tout sur ces couches métiers, juste sur l'UI mais avec tout ce qui suit
        // Voir la nouvelle classe DADSUUIHelper.

        internal string GetLabelGroupe(RubriqueGroupe groupe)
        {
            // Picks the lookup that matches the group's source; sources with no case below, such
            // as contracts, give a null label.
            FAncetre ancetre = null;

            switch (groupe.Source)
            {
                case SourceDADSU_Cahier.Declaration:
                    ancetre = GetDeclarationOfGroupe(groupe);
                    break;

                case SourceDADSU_Cahier.Emetteur:
                    ancetre = GetEmetteurOfGroupe(groupe);
                    break;

                case SourceDADSU_Cahier.Etablissement:
                    ancetre = GetEtablissementOfGroupe(groupe);
                    break;

                case SourceDADSU_Cahier.HonoraireBeneficiaire:
                    ancetre = GetBeneficiaireHonoraireOfGroupe(groupe);
                    break;

                case SourceDADSU_Cahier.Honoraires:
                    ancetre = GetEtablissementVersantHonorairesOfGroupe(groupe);
                    break;

                case SourceDADSU_Cahier.Salarie:
                    ancetre = GetSalarieOfGroupe(groupe);
                    break;

                case SourceDADSU_Cahier.SalariePeriodeActivite:
                    ancetre = GetSalariePeriodeActiviteOfGroupe(groupe);
                    break;

                case SourceDADSU_Cahier.SalariePeriodeInactivite:
                    ancetre = GetSalariePeriodeInactiviteOfGroupe(groupe);
                    break;
            }

            // A group with no registered object also gives null rather than an empty label.
            return (ancetre != null) ? ancetre.Label : null;
        }

        public FEmetteur GetEmetteur()
        {
            return _emetteur;
        }

        public List<FDeclaration> GetDeclarations()
        {
            return _listeDeclarations;
        }

        public FDeclaration FindDeclaration(RubriqueBase rubrique)
        {
            // Accepts either the declaration group itself or any rubrique below it; a rubrique
            // outside an S20.G01.00 group gives null. The other Find methods follow the same
            // pattern with their own group number.
            RubriqueGroupe rg = (rubrique.Numero == "S20.G01.00") ? rubrique as RubriqueGroupe : rubrique.FindAncetre("S20.G01.00");
            if (rg != null)
            {
                return GetDeclarationOfGroupe(rg);
            }
            return null;
        }

        public List<FSalarie> GetAllSalaries()
        {
            // Sorts the stored list in place by Code before returning it, so the caller receives
            // the internal list itself and any change to it affects later lookups.
            _listeSalaries.Sort((item1, item2) => PaieOutils.CompareNullableProperty(item1.Code, item2.Code));
            return _listeSalaries;
        }

        public FSalarie FindSalarie(RubriqueBase rubrique)
        {
            RubriqueGroupe rg = ((rubrique.Numero == "S30.G01.00")) ? rubrique as RubriqueGroupe : rubrique.FindAncetre("S30.G01.00");
            if (rg != null)
            {
                return GetSalarieOfGroupe(rg);
            }
            return null;
        }

        /// <summary>
        /// Returns the first salarie with that code, or null.
        /// </summary>
        public FSalarie GetSalarieByCode(string code)
        {
            return _listeSalaries.Find(item => item.Code == code);
        }

        public List<FSalariePeriodeActivite> GetAllSalariesPeriodesActivite()
        {
            return _listeSalariesPeriodesActivite;
        }

        public FSalariePeriodeActivite FindSalariePeriodeActivite(RubriqueBase rubrique)
        {
            RubriqueGroupe rg = ((rubrique.Numero == "S40.G01.00")) ? rubrique as RubriqueGroupe : rubrique.FindAncetre("S40.G01.00");
            if (rg != null)
            {
                return GetSalariePeriodeActiviteOfGroupe(rg);
            }
            return null;
        }

        public List<FSalariePeriodeInactivite> GetAllSalariesPeriodesInactivite()
        {
            return _listeSalariesPeriodesInactivite;
        }

        public FSalariePeriodeInactivite FindSalariePeriodeInactivite(RubriqueBase rubrique)
        {
            RubriqueGroupe rg = ((rubrique.Numero == "S60.G05.00")) ? rubrique as RubriqueGroupe : rubrique.FindAncetre("S60.G05.00");
            if (rg != null)
            {
                return GetSalariePeriodeInactiviteOfGroupe(rg);
            }
            return null;
        }

        /// <summary>
        /// Sorted in place by NIC, with the same sharing of the internal list as GetAllSalaries.
        /// </summary>
        public List<FEtablissement> GetAllEtablissements()
        {
            _listeEtablissements.Sort((item1, item2) => PaieOutils.CompareNullableProperty(item1.Nic, item2.Nic));
            return _listeEtablissements;
        }

        public FEtablissement FindEtablissement(RubriqueBase rubrique)
        {
            RubriqueGroupe rg = ((rubrique.Numero == "S80.G01.00")) ?  rubrique as RubriqueGroupe : rubrique.FindAncetre("S80.G01.00");
            if (rg != null)
            {
                return GetEtablissementOfGroupe(rg);
            }
            return null;
        }

        public List<FEtablissementVersantHonoraires> GetAllEtablissementsVersantHonoraires()
        {
            return _listeEtablissementsVersantHonoraires;
        }

        public FEtablissementVersantHonoraires FindEtablissementVersantHonoraires(RubriqueBase rubrique)
        {
            RubriqueGroupe rg = ((rubrique.Numero == "S70.G05.00")) ? rubrique as RubriqueGroupe : rubrique.FindAncetre("S70.G05.00");
            if (rg != null)
            {
                return GetEtablissementVersantHonorairesOfGroupe(rg);
            }
            return null;
        }

        public List<FBeneficiaireHonoraires> GetAllBeneficiairesHonoraires()
        {
            return _listeBeneficiairesHonoraires;
        }

        public FBeneficiaireHonoraires FindBeneficiaireHonoraires(RubriqueBase rubrique)
        {
            RubriqueGroupe rg = ((rubrique.Numero == "S70.G10.00")) ? rubrique as RubriqueGroupe : rubrique.FindAncetre("S70.G10.00");
            if (rg != null)
            {
                return GetBeneficiaireHonoraireOfGroupe(rg);
            }
            return null;
        }

        // Fonctions métier supplémentaires.

        public string GetMotifDebutDefaut()
        {
            // Both default motif methods return null when the miscellaneous file defined no
            // default motif.
            SxxMotif motif = ListeMotifs.MotifDefaut;
            return (motif != null) ? motif.CodeDebut : null;
        }

        public string GetMotifFinDefaut()
        {
            SxxMotif motif = ListeMotifs.MotifDefaut;
            return (motif != null) ? motif.CodeFin : null;
        }

        public SxxMotif FindMotifByCode(string code)
        {
            return ListeMotifs.FindMotifByCode(code);
        }

        // Tables de motifs.

        public SxxTable GetTableMotifsPeriodeParticuliaire()
        {
            // Tables are found by their name in the tables file, so these lookups return null when
            // that file is missing or lacks the table.
            return ListeTables.FindTableByNom("Periode_Particuliere_Motif");
        }

        public SxxTable GetTableMotifsChangementSituationDebutPeriode()
        {
            return ListeTables.FindTableByNom("Periode_Debut_Motif");
        }

        public SxxTable GetTableMotifsChangementSituationFinPeriode()
        {
            return ListeTables.FindTableByNom("Periode_Fin_Motif");
        }

        public SxxTable GetTableMotifsEvenementsPrevoyance()
        {
            return ListeTables.FindTableByNom("Prevoyance_Evenement");
        }
        
        // Variables d'instances principales du cahier technique :
        // Les rubriques et tables.

        internal ListeSxxTables ListeTables = new ListeSxxTables();
        /// <summary>
        /// Filled from the miscellaneous file in LectureXMLs and emptied before each reading.
        /// </summary>
        public ListeSxxMotifs ListeMotifs = new ListeSxxMotifs();
        public ListeSxxMotifsEvenementsPrevoyance ListeMotifsEvenementsPrevoyance = new ListeSxxMotifsEvenementsPrevoyance();
        public ListesSxxRubriqueNature ListesRubriquesNature = new ListesSxxRubriqueNature();
        /// <summary>
        /// Loaded from the embedded cardinalities resource before the specification, since
        /// _addRubrique reads it to drop forbidden groups.
        /// </summary>
        public ListesSxxGroupesCardinalites ListesGroupesCardinalites = new ListesSxxGroupesCardinalites();

        // Maintenance des salariés, établissements, honoraires...

        protected void ResetDeclaration()
        {
            // The emitter is not reset here; it is only replaced by the next SetEmetteur.
            _listeBeneficiairesHonoraires.Clear();
            _listeDeclarations.Clear();
            _listeEtablissements.Clear();
            _listeEtablissementsVersantHonoraires.Clear();
            _listeSalaries.Clear();
            _listeSalariesPeriodesActivite.Clear();
            _listeSalariesPeriodesInactivite.Clear();
        }

        /// <summary>
        /// Saved and reloaded through the preferences file.
        /// </summary>
        public bool GestionGroupesOuvertsFermes = true;


        // Gestion de la collection d'affichage en fonction du filtrage reçu... Qui peut être large si plusieurs groupes remontent !
        // Le cas des filtres seuls devient de plus en plus possible (vu avec l'agent de sauvegarde qui "marche" aussi désormais !).

        private void _initialiseEnfantsAffichage(RubriqueGroupe groupe)
        {
            // The children are cleared depth first before the group's own lists, because clearing
            // the group first would lose the references needed to reach its sub-groups.
            foreach (RubriqueBase enfant in groupe.EnfantsAffichage)
            {
                RubriqueGroupe rg = enfant as RubriqueGroupe;
                if (rg != null)
                {
                    _initialiseEnfantsAffichage(rg);
                }
            }

            groupe.EnfantsAffichage.Clear();
            groupe.DonneesEnfantsAffichage.Clear();
            groupe.GroupesEnfantsAffichage.Clear();
        }

        /// <summary>
        /// Empties the display lists of every generated group so that a new display computation
        /// does not append to the previous one.
        /// </summary>
        private void _initialiseAffichage()
        {
            foreach (RubriqueBase rubriqueBase in ListeRubriquesGenerees_Arbre)
            {
                RubriqueGroupe rg = rubriqueBase as RubriqueGroupe;
                if (rg != null)
                {
                    _initialiseEnfantsAffichage(rg);
                }
            }
        }

        /// <summary>
        /// Fills the display lists of a group with its visible children and returns the data
        /// rubriques in flat mode; in tree mode the returned list stays empty and the result is
        /// carried by the display lists.
        /// </summary>
        private ListeRubriquesBases _getEnfantsAffichage(MessageDADSU_Cahier message, RubriqueGroupe groupe, bool erreursSeules, bool arbre)
        {
            ListeRubriquesBases res = new ListeRubriquesBases();

            // Children are chosen for display or reading in the given message, independent of the
            // errors-only flag, which only filters data afterwards.
            foreach (RubriqueBase enfant in groupe.GetEnfantsPourMessageEtAction(message, null, SxxBase.Action.AffichageOuLecture))
            {
                RubriqueDonnee donnee = enfant as RubriqueDonnee;
                if (donnee != null)
                {
                    // In errors-only mode a data rubrique is shown only with at least one error;
                    // otherwise every visible data rubrique is shown.
                    if (!erreursSeules || enfant.NbErreurs > 0)
                    {
                        if (!arbre)
                        {
                            res.Add(enfant);
                        }
                        // The display lists are filled in both modes, so the tree view and the
                        // flat view leave the groups in the same state.
                        groupe.EnfantsAffichage.Add(enfant);
                        groupe.DonneesEnfantsAffichage.Add(donnee);

                        // Sans filtrage, afin que tout soit correctement dans le cache spécifique dédié à l'agent de sauvegarde des DADS-U :
                        enfant.EstObligatoireAffichage = enfant.RubriqueCahierTechnique.EstObligatoire(enfant, message, null, SxxBase.Action.AffichageOuLecture);
                    }
                }
                else
                {
                    RubriqueGroupe rg = enfant as RubriqueGroupe;
                    if (rg != null)
                    {
                        ListeRubriquesBases enfantsRg = _getEnfantsAffichage(message, rg, erreursSeules, arbre);
                        if (!arbre)
                        {
                            res.AddRange(enfantsRg);
                        }
                        // A sub-group is shown only if something remained under it; in errors-only
                        // mode a group with no erroneous data below it therefore disappears.
                        if (rg.EnfantsAffichage.Count > 0)
                        {
                            groupe.EnfantsAffichage.Add(rg);
                            groupe.GroupesEnfantsAffichage.Add(rg);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Rebuilds the display lists and returns the roots kept, each followed in flat mode by the
        /// data rubriques shown beneath it.
        /// </summary>
        private ListeRubriquesBases _getAffichage(MessageDADSU_Cahier message, bool erreursSeules, bool arbre)
        {
            // Must run first: the display lists are appended to, so old entries would otherwise
            // remain.
            _initialiseAffichage();

            ListeRubriquesBases res = new ListeRubriquesBases();
            // The children of every root group are computed even when the root itself is not kept.
            foreach (RubriqueBase parent in ListeRubriquesGenerees_Arbre)
            {
                // Root selection reads the _erreursSeules field set by the last GetListe call,
                // while the children use the erreursSeules argument.
                if ((_erreursSeules && parent.EstDansMessage(message, null, SxxBase.Action.Controle)) ||
                    (parent.EstDansMessageEnCoursEvaluation()))
                {
                    res.Add(parent);
                }

                RubriqueGroupe groupe = parent as RubriqueGroupe;
                if (groupe != null)
                {
                    res.AddRange(_getEnfantsAffichage(message, groupe, erreursSeules, arbre));
                }
            }

            return res;
        }

        // Quelques propriétés publiques pour mieux passer dans l'interface :

        public ListeRubriquesBases Affichage_Arbre(MessageDADSU_Cahier message, bool erreursSeules)
        {
            // The caches are closed on return, so the display lists left on the groups do not
            // depend on any later cache state.
            BeginRecherche();

            try
            {
                return _getAffichage(message, erreursSeules, true);
            }
            finally
            {
                EndRecherche();
            }
        }

        public ListeRubriquesBases Affichage_APlat(MessageDADSU_Cahier message, bool erreursSeules)
        {
            BeginRecherche();

            try
            {
                return _getAffichage(message, erreursSeules, false);
            }
            finally
            {
                EndRecherche();
            }
        }

        /// <summary>
        /// The roots of the tree built by the derived class; every walk, validation and send starts
        /// from this list.
        /// </summary>
        protected ListeRubriquesBases ListeRubriquesGenerees_Arbre = new ListeRubriquesBases();
        /// <summary>
        /// Every specification rubrique loaded, in document order, each group before its children;
        /// rebuilt by LectureXMLs and searched by number when tables, preferences and presentation
        /// are applied.
        /// </summary>
        public ListeSxxBases ListeRubriquesCahierTechnique = new ListeSxxBases();
    }
}
