/*
 * Defines the statistics record of the COPLAT file: an interface listing sixteen quantity fields,
 * a qualifier and a filler, and EN4Unite, which lays them out on top of EnregBase. The constructor
 * appends the fields in index order, so each accessor can read ListeProprietes at its EnregDUCSCst
 * index. It then adjusts the record to the message kind of the DUCSContexte: for Urssaf,
 * quantities 3 to 16 are switched to unused, and the qualifier value depends on whether the
 * message is Assedic. EN4Unite2 keeps the same layout with a conditional record status, and
 * replaces the qualifier value set by the base constructor.
 */
using AlteTra.GenerationCOPLAT.Main;
using AlteTra.GenerationCOPLAT.Donnees;

namespace AlteTra.GenerationCOPLAT.Cahier
{
    #region Enregistrement Unite 4 : Zone de données statistiques
    /// <summary>
    /// Déclaration de l'interface IEN4Unite
    /// </summary>
    public interface IEN4Unite
    {
        #region Propriétés de l'enregistrement
        /// <summary>
        /// Quantities are kept as strings; EN4Unite declares them numeric, so formatting happens
        /// only when the line is written.
        /// </summary>
        [AttributeChampsLigneCOPLAT]
        string Quantite1
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite2
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite3
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite4
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite5
        { get;set;}
        
        [AttributeChampsLigneCOPLAT]
        string Quantite6
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite7
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite8
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite9
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite10
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite11
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite12
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite13
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite14
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite15
        { get;set;}

        [AttributeChampsLigneCOPLAT]
        string Quantite16
        { get;set;}

        /// <summary>
        /// The interface exposes the qualifier for reading only. The EN4Unite and EN4Unite2
        /// constructors fill it themselves from the message kind.
        /// </summary>
        string QualifiantEffectifs
        { get;}

        [AttributeChampsLigneCOPLAT]
        string Remplissage1
        { get;set;}
        #endregion
    }
    /// <summary>
    /// Classe de l'enregistrement EN4 qui représente la zone des données statistiques
    /// </summary>
    public class EN4Unite : EnregBase, IEN4Unite
    {
        #region Implementation de l'interface IEN4Unite
        /// <summary>
        /// Quantite1 is the second field in the list and spans characters 3 to 17, right after the
        /// code. On output, FormatNumerique drops a minus sign and pads with zeros on the left, so
        /// "-1234" is written as "000000000001234". A value longer than 15 characters is cut to its
        /// first 15.
        /// </summary>
        [AttributeChampsLigneCOPLAT]
        public string Quantite1
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite1].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite1].Valeur; }
        }

        /// <summary>
        /// Quantite2 spans characters 18 to 32. Together with Quantite1, it is the only quantity
        /// still written with a value for Urssaf messages.
        /// </summary>
        [AttributeChampsLigneCOPLAT]
        public string Quantite2
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite2].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite2].Valeur; }
        }

        /// <summary>
        /// For Urssaf this field is marked unused, so AsString writes 15 spaces instead of its
        /// value. A value stored here still counts in EnregEstVide, though, so it can keep an
        /// optional record from being seen as empty.
        /// </summary>
        [AttributeChampsLigneCOPLAT]
        public string Quantite3
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite3].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite3].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite4
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite4].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite4].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite5
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite5].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite5].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite6
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite6].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite6].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite7
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite7].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite7].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite8
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite8].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite8].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite9
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite9].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite9].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite10
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite10].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite10].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite11
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite11].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite11].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite12
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite12].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite12].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite13
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite13].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite13].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite14
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite14].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite14].Valeur; }
        }

        [AttributeChampsLigneCOPLAT]
        public string Quantite15
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite15].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite15].Valeur; }
        }

        /// <summary>
        /// The last quantity spans characters 228 to 242.
        /// </summary>
        [AttributeChampsLigneCOPLAT]
        public string Quantite16
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Quantite16].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Quantite16].Valeur; }
        }

        /// <summary>
        /// There is no setter here. The constructors put the value straight into the list, and
        /// because the getter is virtual, a derived record can read it differently.
        /// </summary>
        [AttributeChampsLigneCOPLAT]
        public virtual string QualifiantEffectifs
        {
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_QualifiantEffectifs].Valeur; }
        }

        /// <summary>
        /// The filler closes the line at characters 245 to 254. As an alpha field, it is padded
        /// with spaces on the right, so it comes out blank when left null.
        /// </summary>
        [AttributeChampsLigneCOPLAT]
        public string Remplissage1
        {
            set { ListeProprietes[EnregDUCSCst.Intervenant4_Filler1].Valeur = value; }
            get { return ListeProprietes[EnregDUCSCst.Intervenant4_Filler1].Valeur; }
        }
        #endregion

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="contexte">Contexte DUCS associé</param>
        public EN4Unite(DUCSContexte contexte, TypeStatutEnregPropriete statut)
            : base(contexte, DUCSCst.CodeEnrUnite4, statut)
        {
            // Fields must be added in exactly this order. AjoutePropriete places each one after
            // the sum of the lengths already in the list, so Quantite1 starts at 3 and Quantite2
            // at 18. The accessors index the list by the same constants, so moving a call would
            // shift positions on the line and pair accessors with the wrong fields.
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite1,15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite2, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite3, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite4, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite5, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite6, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite7, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite8, 15,  TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite9, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite10, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite11, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite12, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite13, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite14, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite15, 15, TypeFormatageChamp.Formatage_numerique);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Quantite16, 15,  TypeFormatageChamp.Formatage_numerique);
            // The qualifier starts at 3 + 16 × 15 = 243. The filler follows at 245 and ends the
            // line at 255, which is LongueurLigneCOPLAT.
            AjoutePropriete(EnregDUCSCst.Intervenant4_QualifiantEffectifs, 2, TypeFormatageChamp.Formatage_Alpha);
            AjoutePropriete(EnregDUCSCst.Intervenant4_Filler1, 10, TypeFormatageChamp.Formatage_Alpha);

            // Setting Statut_NonUtilise only changes how a field is written; the field stays in
            // the list, so positions and line length do not move. ChangeProprieteUtilisee finds
            // each field by IdChamp and returns false when it is absent, and those results are not
            // checked here.
            if (contexte.Message == MessageDUCS_Cahier.Urssaf)
            {
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite3, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite4, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite5, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite6, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite7, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite8, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite9, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite10, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite11, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite12, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite13, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite14, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite15, TypeStatutEnregPropriete.Statut_NonUtilise);
                ChangeProprieteUtilisee(EnregDUCSCst.Intervenant4_Quantite16, TypeStatutEnregPropriete.Statut_NonUtilise);
            }
            // Contexte holds the DUCSContexte passed to this constructor, so the cast succeeds.
            // When the message is not Assedic, an empty string is stored, and as an alpha field it
            // is written as two spaces.
            if ((Contexte as DUCSContexte).Message == MessageDUCS_Cahier.Assedic)
                ListeProprietes[EnregDUCSCst.Intervenant4_QualifiantEffectifs].Valeur = DUCSCst.EN4_QualifiantEffectif;
            else
                ListeProprietes[EnregDUCSCst.Intervenant4_QualifiantEffectifs].Valeur = string.Empty;
        }
    }
    #endregion

    /// <summary>
    /// Classe EN4 alias pour distinguer l'utilisation des deux enregistrement concernant 
    /// les données statistiques, servant au calcul de lignes cotisations dans l'enregistrement 1
    /// </summary>
    public class EN4Unite2 : EN4Unite
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="contexte">Contexte DUCS associé</param>
        public EN4Unite2(DUCSContexte contexte)
            : base(contexte, TypeStatutEnregPropriete.Statut_Conditionnel)
        {
            // This runs after the EN4Unite constructor has already set the qualifier, so the value
            // here replaces it. The rest of the layout, including the Urssaf changes, is inherited
            // unchanged; only the record status differs, as Statut_Conditionnel is passed to the
            // base.
            if ((Contexte as DUCSContexte).Message == MessageDUCS_Cahier.Assedic)
                ListeProprietes[EnregDUCSCst.Intervenant4_QualifiantEffectifs].Valeur = DUCSCst.EN4_QualifiantEffectif2;
            else
                ListeProprietes[EnregDUCSCst.Intervenant4_QualifiantEffectifs].Valeur = string.Empty;
        }
    }

}
