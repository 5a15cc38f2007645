using Valdera.Kernel.Sql;
using Valdera.Kernel.Meta;
namespace Valdera.Kernel.Core
{
	/// <summary>
	/// Représente les informations d'un champ déclaré ayant le type Memo (mémo)
	/// </summary>
    public static class VallaraMemo
    {
	    /// <summary>
	    /// Représente les informations du domaine associé à l'information <see cref="VallaraMemo"/> 
	    /// </summary>
	    public readonly static VallaraMemo.Domain DefaultDomain = VallaraMemo.Domain.Make(true);

        #region Domain : VallaraString.Domain

        /// <summary>
        /// Cette classe publique complète l'information de domaine du champ mémo
        /// </summary>
        public class Domain : VallaraString.Domain
        {
            #region construction

            /// <summary>
            /// Passes 21, a maximum length of VallaraInteger.MaxValue, raw comparison, no character
            /// constraint, and false for the flag after it, into VallaraString.Domain. The constructor
            /// is private, so instances come only from Make, which reuses one instance per key.
            /// </summary>
            private Domain(string key, bool isNullable)
                : base(21, key, VallaraInteger.MaxValue, CmpEnum.CmpRaw, CharConstraintEnum.None, false, isNullable)
            {
            }

            #endregion construction

            #region static methods

            /// <summary>
            /// Permet de récupérer une instance représentant le domaine de définition pour le type vallaraMemo
            /// </summary>
            /// <param name="isNullable">
            /// Permet de préciser si la valeur peut être nulle ou non 
            /// </param>
            /// <returns>une instance représentant le domaine</returns>
            public static VallaraMemo.Domain Make(bool isNullable)
            {
                // La clé du domaine utilisé est construite à partir de l'usage et de l'information nullable ou non
                string theDomainKey = VallaraDomain.MakeKey(typeof (string), isNullable, "Memo");
                // Regarder si on ne le connaît pas déjà
                VallaraMemo.Domain memoDomain = (VallaraMemo.Domain) VallaraDomain.Lookup(theDomainKey);
                // S'il n'existe pas encore, le créer
                if (memoDomain == null)
                    memoDomain = new VallaraMemo.Domain(theDomainKey, isNullable);
                // Fin OK
                return memoDomain;
            }

            #endregion static methods

            #region overridden methods

            /// <summary>
            /// Indique si la classe qui utilise le domaine doit placer le champ en mode de chargement différé par défaut
            /// </summary>        
            public override bool ShouldBeLoadedOnDemand
            {
                // Always true: memo fields are loaded lazily by default, so large text is not read
                // with the rest of the row.
                get { return true; }
            }

            /// <summary>
            /// Permet de récupérer une instance le formatter pour les données de type memo
            /// </summary>
            /// <returns>une instance représentant le dit formatter</returns>
            protected internal override string ArgsFormat()
            {
                // The empty string means no format arguments are added to the domain. This fits
                // the unbounded length passed to the base constructor.
                return string.Empty;
            }

            /// <summary>
            /// The column type comes from the SQL dialect's own memo type, not from a length-based
            /// string type.
            /// </summary>
            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                return dialect.MemoTypeString;
            }

            #endregion overridden methods
        }

        #endregion Domain : VallaraString.Domain
    }
}
