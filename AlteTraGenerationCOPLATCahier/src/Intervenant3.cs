/*
 * Defines the mail-address record: an interface with one address property, and Intervenant3, which
 * builds on EnregBase with a record code and status chosen by the caller.
 */
using AlteTra.GenerationCOPLAT.Main;
using AlteTra.GenerationCOPLAT.Donnees;

namespace AlteTra.GenerationCOPLAT.Cahier
{
    #region Enregistrement Intervenant 3

    /// <summary>
    /// Déclaration de l'interface IIntervenant3  
    /// </summary>
    public interface IIntervenant3
    {
        #region Propriétés de l'enregistrement

        [AttributeChampsLigneCOPLAT]
        string AdresseMelIntervenant
        { get;set;}

        #endregion
    }

    public class Intervenant3 : EnregBase, IIntervenant3
    {
        #region Implementation de l'interface IIntervenant3

        /// <summary>
        /// The accessor reads list position 1, which is the only field the constructor adds after
        /// the code.
        /// </summary>
        [AttributeChampsLigneCOPLAT]
        public virtual string AdresseMelIntervenant
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant3_AdresseMelIntervenant].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant3_AdresseMelIntervenant].Valeur; }
        }

        #endregion

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        /// <param name="contexte">Contexte associé</param>
        /// <param name="codeEnregistrement">Code enregistrement</param>
        /// <param name="Statut">Statut de l'enregistrement</param>
        public Intervenant3(DUCSContexte contexte, string codeEnregistrement,TypeStatutEnregPropriete Statut)
            : base(contexte, codeEnregistrement, Statut)
        {
            // The address takes the 252 characters after the 3-character code, bringing the line
            // to 255. As an alpha field, a shorter address is padded with spaces and a longer one
            // is cut to 252.
            AjoutePropriete(EnregDUCSCst.Intervenant3_AdresseMelIntervenant, 252, TypeFormatageChamp.Formatage_Alpha);
        }

    }
    #endregion
}
