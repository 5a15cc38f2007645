using System;


using Valdera.Kernel.Meta;



namespace Valdera.Kernel.Diagnostics
{
    #region PrinoraProcessLogTracer

    /// <summary>
    /// Utilitaire pour tracer en log l'entrée et la sortie d'une méthode avec la durée du processus. Se base sur le type <see cref="PrinoraTraceMonitor"/>.
    /// </summary>
    public class PrinoraProcessLogTracer : IDisposable
    {
        #region Attributs
        /// <summary>
        /// Passed to LeaveSection on Dispose; null unless the caller sets it.
        /// </summary>
        private Object _sectionResult = null;
        #endregion
        #region Constructeurs

        /// <summary>
        /// Constructeur avec le nom de la section dans la catégorie par défaut.
        /// </summary>
        /// <param name="sectionName">Le nom de la section</param>
        public PrinoraProcessLogTracer(string sectionName) : this(PrinoraTraceMonitor.DEFAULT_SECTION, sectionName)
        {
        }


        /// <summary>
        /// Constructeur de base.
        /// </summary>
        /// <param name="sectionCategory">La catégorie de la section</param>
        /// <param name="sectionName">Le nom de la section</param>
        public PrinoraProcessLogTracer(string sectionCategory, string sectionName) : this( sectionCategory,  sectionName, null, false) { }


        /// <summary>
        /// Constructeur de base.
        /// </summary>
        /// <param name="sectionCategory">La catégorie de la section</param>
        /// <param name="sectionName">Le nom de la section</param>
        /// <param name="useMemory">Tous les paramètres sont mis en mémoire</param>
        public PrinoraProcessLogTracer(string sectionCategory, string sectionName, bool useMemory) : this(sectionCategory, sectionName, null, useMemory) { }


        /// <summary>
        /// Constructeur avec la liste des paramètres.
        /// </summary>
        /// <param name="sectionName">Le nom de la section</param>
        /// <param name="sectionArgs">Tableau d'objets contenant la description des parametres</param>
        public PrinoraProcessLogTracer(string sectionCategory, string sectionName, object[] sectionArgs) : this(sectionCategory, sectionName, sectionArgs, false) { }


        /// <summary>
        /// Constructeur avec un unique paramètres.
        /// </summary>
        /// <param name="sectionName">Le nom de la section</param>
        /// <param name="sectionParam">Attribut de la section</param>
        public PrinoraProcessLogTracer(string sectionCategory, string sectionName, string sectionParam) : this(sectionCategory, sectionName, new object[]{sectionParam}, false) { }


        
        /// <summary>
        /// Constructeur pour la validation d'une transaction.
        /// </summary>
        /// <param name="sectionCategory">La catégorie de la section</param>
        /// <param name="scope">La transaction validée</param>
        public PrinoraProcessLogTracer(string sectionCategory, VallaraTransactionScope scope)
            : this(sectionCategory, String.Format("Commit {0} objets", scope.ModifiedObjectsCount), null, false) { }


        /// <summary>
        /// Constructeur de base.
        /// </summary>
        /// <param name="sectionCategory">La catégorie de la section</param>
        /// <param name="sectionName">Le nom de la section</param>
        /// <param name="sectionArgs">Tableau d'objets contenant la description des parametres</param>
        /// <param name="useMemory">Tous les objets de la section sont mis en mémoire</param>
        public PrinoraProcessLogTracer(string sectionCategory, string sectionName, object[] sectionArgs, bool useMemory)
        {
            // Entering happens in the constructor, so the tracer is meant for a using block whose
            // Dispose ends the section.
            PrinoraTraceMonitor.EnterSection(sectionCategory, sectionName, sectionArgs, useMemory);
        }
        #endregion
        #region Methodes

        /// <summary>
        /// Définit le résultat de la section.
        /// </summary>
        public Object SectionResult
        {
            get { return _sectionResult; }
            // Set before Dispose runs; a value assigned later is not reported.
            set { _sectionResult = value; }
        }

        /// <summary>
        /// Fin du suivi de la section
        /// </summary>
        public void Dispose()
        {
            // Leaving always names DEFAULT_SECTION, whatever category the constructor received;
            // each Dispose call sends another leave.
            PrinoraTraceMonitor.LeaveSection(PrinoraTraceMonitor.DEFAULT_SECTION, _sectionResult);
        }
        #endregion
    }
    #endregion
}
