using System;
using System.IO;
using System.Collections.Generic;
using AlteTra.GenerationCOPLAT.Main;
using AlteTra.GenerationCOPLAT.Cahier;
using AlteTra.GenerationCOPLAT.Donnees;

namespace AlteTra.GenerationCOPLAT.Cahier
{
    #region Classe de base des enregistrements
    /// <summary>
    /// Base of every fixed-width record. Fields are kept in ListeProprietes in output order, and
    /// each field's position is the sum of the lengths added before it, so a record's line is the
    /// concatenation of its fields.
    /// </summary>
    public abstract class EnregBase
    {
        #region Attribut
        private EnregContexte _contexte;     // Contexte qui permet d'atteindre les fonctionnalités de DUCS et de Unité
        /// <summary>
        /// The list index equals the field's IdChamp only while fields are added in the order of
        /// the EnregDUCSCst indexes, because the typed properties of subclasses index this list
        /// directly by those constants.
        /// </summary>
        private ListeChamps _listeProprietes; // Ensemble des propriétés de l'enregistrement - la liste prend en compte l'ordre des champs dans l'enregistrement
        // True si enregistrement est initialisé à partir d'une ligne de COPLAT False sinon - conséquence directe d'une possibilité de lecture des enregistrements issus d'un fichier COPLAT
        // pour ce service de génération on aura systématiquement EstInitialiser<-false
        private bool _estInitialiser;
        private TypeStatutEnregPropriete _statut;  // Statut de l'enregistrement 
        private string _codeEnregistrement;  // Code enregistrement - propriété identifiant l'enregistrement
        private string _filler; // Filler à droite de l'enregistrement
        #endregion

        #region Propriétés
        public EnregContexte Contexte
        {
            get { return _contexte; }
            set { _contexte = value; }
        }

        //Liste des champs de l'enregistrement
        public ListeChamps ListeProprietes
        {
            get { return _listeProprietes; }
            set { _listeProprietes = value; }
        }

        public bool EstInitialiser
        {
            get { return _estInitialiser; }
            set { _estInitialiser = value; }
        }

        public TypeStatutEnregPropriete Statut
        {
            get { return _statut; }
            set { _statut = value; }
        }

        public string CodeEnregistrement
        {
            get { return _codeEnregistrement; }
            set { _codeEnregistrement = value; }
        }
        #endregion

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="contexte">Contexte de l'enregistrement Cprgen/Unité/DUCS</param>
        /// <param name="codeEnregistrement">Code enregistrement au sens DOS traitement</param>
        /// <param name="statut">Statut de l'enregistrement en fonction de son utilité dans le lot</param>
        public EnregBase(EnregContexte contexte, string codeEnregistrement, TypeStatutEnregPropriete statut)
        {
            Contexte = contexte;
            Statut = statut;
            CodeEnregistrement = codeEnregistrement;
            // Only the Importation and Generation operations may write. Any other operation leaves
            // the record unwritable until Initialise reads a valid line into it.
            EstInitialiser = (contexte.TypeOperation == TypeOperationDUCS.Importation || contexte.TypeOperation == TypeOperationDUCS.Generation) ? true : false;
            ListeProprietes = new ListeChamps();
            //Toujours le code enregistrement
            AjoutePropriete(0, 3, TypeFormatageChamp.Formatage_Alpha);
            // Index 0 is the code field just added, so indexing by position is correct here.
            ListeProprietes[0].Valeur = CodeEnregistrement;
        }


        /// <summary>
        /// AjoutePropriete
        ///     Ajoute une propriété en fin de liste - bien ordonner l'ajout des propriétés dans le constructeur des enregistrements 
        ///     au sens du nouvel ordre défini pour la COPLAT.
        /// </summary>
        /// <param name="idChamp">Index du champs défini comme constante</param>
        /// <param name="longueur">Longueur du champs</param>
        /// <param name="format">Format d'écriture du champs</param>
        /// <returns></returns>
        public EnregChamp AjoutePropriete(int idChamp, int longueur, TypeFormatageChamp format)
        {
            //Calcul de la position suivant la longueur des propriétés qui précèdent
            int pos = 0;
            // The position sums every field, including those later switched to unused. This holds
            // because unused fields are still written as blanks of the same length.
            foreach (EnregChamp prop in ListeProprietes)
                pos += prop.Lg;
            EnregChamp proprieteAjout = new EnregChamp(idChamp, pos, longueur, format);
            ListeProprietes.Add(proprieteAjout);
            return proprieteAjout;
        }

        /// <summary>
        /// TrouvePropriete
        ///     Rechercher dans une liste et pour un identifiant associé la propriété concernée.
        ///     
        /// </summary>
        /// <param name="idChamp">Identifiant du champs associé à la propriété</param>
        /// <returns></returns>
        public EnregChamp TrouvePropriete(int idChamp)
        {
            foreach (EnregChamp prop in ListeProprietes)
                if (prop.IdChamp.Equals(idChamp))
                    return prop;
            return null;
        }


        /// <summary>
        /// ChangeProprieteUtilisee
        ///     Permet de changer le status d'utilisation d'une proriété dans l'enregistrement pour être prise en compte ou non lors
        ///     du formattage des sorties - ce qui permet au même enregistrement de varier au gré des contextes.
        /// </summary>
        /// <param name="idChamp">Identifiant du champs</param>
        /// <param name="statut">Le nouveau status du champs</param>
        /// <returns></returns>
        public bool ChangeProprieteUtilisee(int idChamp, TypeStatutEnregPropriete statut)
        {
            EnregChamp prop = TrouvePropriete(idChamp);
            if (prop != null)
            {
                prop.Statut = statut;
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Formattage des entiers
        /// </summary>
        /// <param name="montant"></param>
        /// <param name="longueur"></param>
        /// <returns></returns>
        public static string FormatNumerique(string montant, int longueur)
        {
            if (montant == null)
                montant = string.Empty;
            //Enlever le signe moins s'il est présent
            if (montant.IndexOf('-') >= 0)
                montant = montant.Remove(montant.IndexOf('-'), 1);
            montant = montant.PadLeft(longueur, '0');
            if (montant.Length > longueur)
                montant = montant.Substring(0, longueur);

            return montant;
        }

        /// <summary>
        /// Formattage des alphanumeriques
        /// </summary>
        /// <param name="alpha"></param>
        /// <param name="longueur"></param>
        /// <returns></returns>
        public static string FormatAlpha(string alpha, int longueur)
        {
            if (alpha == null)
                alpha = string.Empty;
            alpha = alpha.PadRight(longueur, ' ');
            if (alpha.Length > longueur)
                alpha = alpha.Substring(0, longueur);

            return alpha;
        }

        /// <summary>
        /// FormatProprieteAsString
        ///     Permet de formatter les champs et de construire la ligne correspondante dans le fichier
        ///     COPLAT  au format attendu
        /// </summary>
        /// <param name="idChamp"></param>
        /// <param name="alpha"></param>
        /// <param name="longueur"></param>
        /// <returns></returns>
        public string FormatProprieteAsString(int idChamp, string alpha, int longueur)
        {
            string cp = string.Empty;
            EnregChamp prop = TrouvePropriete(idChamp);
            // Si le champ est trouve
            if (prop != null)
            {
                if (prop.Statut != TypeStatutEnregPropriete.Statut_NonUtilise)
                {
                    if (prop.Statut != TypeStatutEnregPropriete.Statut_Conditionnel || ConditionValide(prop))
                    {
                        switch (prop.Format)
                        {
                            case TypeFormatageChamp.Formatage_Alpha:
                                cp = FormatAlpha(alpha, prop.Lg);
                                break;
                            case TypeFormatageChamp.Formatage_numerique:
                                cp = FormatNumerique(alpha, prop.Lg);
                                break;
                            case TypeFormatageChamp.Formatage_Taux:
                                // The rate width is fixed at 8 whatever prop.Lg is, and a longer
                                // value is not truncated.
                                cp = FormatTaux(alpha);
								break;
                        }
                    }
                    else
                        cp = FormatAlpha(null, prop.Lg);
                }
                else
                    cp = FormatAlpha(null, prop.Lg);
            }
            else
                cp = FormatAlpha(null, longueur);
            return cp;
        }

        /// <summary>
        /// Converti un montant type string en valeur decimale
        /// </summary>
        /// <param name="montant"></param>
        /// <returns></returns>
        public static decimal ConvertToDecimal(string montant)
        {
            if (string.IsNullOrEmpty(montant))
                montant = "0";
            return Convert.ToDecimal(montant);
        }

        /// <summary>
        /// Formatte un taux pour l'enregistrement au sein de la ligne COPLAT
        /// </summary>
        /// <param name="taux"></param>
        /// <returns></returns>
        public static string FormatTaux(string taux)
        {
            if (taux == null)
                taux = string.Empty;
            if (taux.Length < 8)
                return taux.PadLeft(8, '0');
            return taux;
        }

        #region Overriding processing 
        public string Filler
        {
            set { _filler = value; }
            get { return _filler; }
        }

        #region Traitements standard de lecture/écriture fonction des propriétés
        /// <summary>
        /// Builds the line from every field in list order. Unused fields, and conditional fields
        /// whose ConditionValide is false, are written as spaces of their length so that later
        /// positions do not move. For example, an EN4 record gives 3 + 16×15 + 2 + 10 = 255
        /// characters.
        /// </summary>
        public virtual string AsString()
        {
            string enreg = string.Empty;
            //Pour chaque propriété de l'enregistrement
            foreach (EnregChamp champProp in ListeProprietes)
            {
                if (champProp.Statut != TypeStatutEnregPropriete.Statut_NonUtilise)
                {
                    if (champProp.Statut != TypeStatutEnregPropriete.Statut_Conditionnel || ConditionValide(champProp))
                    {
                        switch (champProp.Format)
                        {
                            case TypeFormatageChamp.Formatage_Alpha:
                                enreg += FormatAlpha(champProp.Valeur, champProp.Lg);
                                break;
                            case TypeFormatageChamp.Formatage_numerique:
                                enreg += FormatNumerique(champProp.Valeur, champProp.Lg);
                                break;
                            case TypeFormatageChamp.Formatage_Taux:
                                enreg += FormatTaux(champProp.Valeur);
                                break;
                        }
                    }
                    else
                        enreg += FormatAlpha(null, champProp.Lg);
                }
                else
                    enreg += FormatAlpha(null, champProp.Lg);
            }
            return enreg;
        }

        /// <summary>
        /// A line whose length is not exactly LongueurLigneCOPLAT is ignored, and the record keeps
        /// its previous values and state. Otherwise each field takes the substring at its Pos and
        /// Lg, including the record code.
        /// </summary>
        public void Initialise(string ligneCoplat)
        {
            //Controler que la ligne a la longueur d'une ligne COPLAT
            if (ligneCoplat.Length == EnregDUCSCst.LongueurLigneCOPLAT)
            {
                EstInitialiser = true;
                //Pour chaque propriété de l'enregistrement
                foreach (EnregChamp champProp in ListeProprietes)
                    champProp.Valeur = ligneCoplat.Substring(champProp.Pos, champProp.Lg);
            }
        }
        #endregion

        /// <summary>
        /// ControleEnregistrement
        ///     Permet de controler les proprietes de l'enregistrement, pour savoir si 
        ///     leur formattages sont correctes
        /// </summary>
        /// <returns>Statut de controle positif ou negatif</returns>
        public virtual bool ControleEnregistrement(StreamWriter streamRapport)
        {
            return true;
        }

        /// <summary>
        /// A subclass override decides whether a Statut_Conditionnel field is written or blanked.
        /// The base accepts every field.
        /// </summary>
        public virtual bool ConditionValide(EnregChamp propriete)
        {
            return true;
        }

        public virtual bool Sauve(StreamWriter coplatStreamWriter)
        {
            if (EstInitialiser && coplatStreamWriter != null)
            {
                // An optional record with no field value is skipped, but it still returns true,
                // meaning the record could be written, not that a line was produced.
                if (Statut != TypeStatutEnregPropriete.Statut_Facultatif || !EnregEstVide())
                    coplatStreamWriter.WriteLine(AsString());
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Teste si l'enregistrement est vide
        /// </summary>
        /// <returns></returns>
        public bool EnregEstVide()
        {
            // Field 0, the record code, is ignored, so a record holding only its code counts as
            // empty. Values of spaces are not empty, since only null or "" count as empty.
            if (ListeProprietes.Count > 0)
            {
                foreach (EnregChamp ch in ListeProprietes)
                    if (ch.IdChamp != 0 && !string.IsNullOrEmpty(ch.Valeur))
                        return false;
            }
            return true;
        }

    }
    #endregion
}
