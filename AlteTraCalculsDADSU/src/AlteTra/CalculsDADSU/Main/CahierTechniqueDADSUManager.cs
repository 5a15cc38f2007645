/*
 * Loads the technical specification for one version into a DADSUCahierTechnique held in _dadsu,
 * and exposes its rubric and table lists. Nothing is loaded until LectureXml runs, either directly
 * or through the Version setter when the version changes. Until then the instance properties
 * return null. The static list helpers and Refresh read _dadsu without a null check, so they need
 * a prior load.
 */
namespace AlteTra.CalculsDADSU.Main
{
    using System;
    using System.Collections.Generic;
    using Cahier;
    using AlteTra.CalculsDADSU.VueCahierTechnique;

    /// <summary>Calculs des DADSU</summary>
    [System.SerializableAttribute()]
    public class CahierTechniqueDADSUManager
    {
        #region Fields
        /// <summary>
        /// Replaced as a whole by each LectureXml call, and null until the first one.
        /// </summary>
        private DADSUBase _dadsu;
    #endregion //Fields

    #region Properties
    #region InstancesCahierTechnique
    ///<summary>Liste des bases du cahier technique.</summary>
    public ListeSxxBases ListeBases
    {
            get { return _dadsu!= null ? _dadsu.ListeRubriquesCahierTechnique : null; }
        }

        public static List<SxxBase> ListeRacines(CahierTechniqueDADSUManager cahier)
        {
            return cahier._dadsu.ListeRubriquesCahierTechnique.FindRacines();
        }

        public static List<SxxBase> ListeDonnees(CahierTechniqueDADSUManager cahier)
        {
            return cahier._dadsu.ListeRubriquesCahierTechnique.FindAllDonnees();
        }

        public static List<SxxBase> ListeHierarchiqueGroupes(CahierTechniqueDADSUManager cahier)
        {
            List<SxxBase> bases =  cahier._dadsu.ListeRubriquesCahierTechnique.FindAllGroupes();
             // Keeps only groups without a Parent, so nested groups are reached through their
             // top-level ancestors.
             return bases.FindAll(item => item.Parent == null);
        }

        public  ListeSxxTables ListeTables
        {
            get {  return _dadsu != null? _dadsu.ListeTables : null; }
        }
        #endregion //InstancesCahierTechnique

        public VersionDADSU_Cahier Version
        {
            get { return _version; }
            // Assigning the current version again skips the reload. Since _version starts at
            // DADSUVersion.CurrentCahierVersion, loading that version needs an explicit LectureXml
            // call.
            set
            {
                if (_version != value)
                {
                    _version = value;
                    LectureXml();
                }
            }
        }
        #endregion //Properties

        private VersionDADSU_Cahier  _version = DADSUVersion.CurrentCahierVersion;


        #region Methodes  CahierTechnique
        #region Methodes_Calcul_CahierTechnique
        #region Outils
        /// <summary>Lecture de tous les fichiers xml</summary>
        public void LectureXml()
        {
            _dadsu = new DADSUCahierTechnique(Version);
            _dadsu.LectureXMLs(null,MessageDADSU_Cahier.Aucun);
        }

        public void Refresh()
        {
            _dadsu.ListeRubriquesCahierTechnique.Sort();
            _dadsu.ListeTables.Sort();
        }
        #endregion //Outils
        #endregion //Methodes_Calcul_CahierTechnique
        #endregion //Methodes
    }
}
