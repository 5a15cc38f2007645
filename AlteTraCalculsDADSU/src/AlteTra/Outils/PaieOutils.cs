using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;



namespace AlteTra.Outils
{
    /// <summary> Classe d'outils relatifs à la paie </summary>
    static public class PaieOutils
    {

        #region FORMATS DATE

        /// <summary> Renvoie le libellé d'un mois et d'une année, correspondants au mois et à l'année de la date fournie</summary>
        /// <param name="date">la date</param>
        /// <returns>le libellé du mois et de l'année, correspondants au mois et à l'année de la date fournie</returns>
        private static string _libelleMoisAnnee(DateTime date)
        {
            // Title-cases the month and year in the current UI culture, so a lowercase month name
            // comes out capitalised.
            return System.Globalization.CultureInfo.CurrentUICulture.TextInfo.ToTitleCase(date.ToString("MMMM yyyy", System.Globalization.CultureInfo.CurrentUICulture));
        }

        /// <summary> Renvoie le libellé court d'un mois et d'une année, correspondants au mois et à l'année de la date fournie</summary>
        /// <param name="date">la date</param>
        /// <returns>le libellé court du mois et de l'année, correspondants au mois et à l'année de la date fournie</returns>
        private static string _libelleCourtMoisAnnee(DateTime date)
        {
            return System.Globalization.CultureInfo.CurrentUICulture.TextInfo.ToTitleCase(date.ToString("MMM yy", System.Globalization.CultureInfo.CurrentUICulture));
        }

        /// <summary> Renvoie le libellé d'un mois, correspondant au mois de la date fournie</summary>
        /// <param name="date">la date</param>
        /// <returns>le libellé du mois, correspondant au mois de la date fournie</returns>
        private static string _libelleMois(DateTime date) {
            return System.Globalization.CultureInfo.CurrentUICulture.TextInfo.ToTitleCase(date.ToString("MMMM", System.Globalization.CultureInfo.CurrentUICulture));
        }

        /// <summary> Renvoie le libellé court d'un mois, correspondant au mois de la date fournie</summary>
        /// <param name="date">la date</param>
        /// <returns>le libellé court du mois, correspondant au mois de la date fournie</returns>
        private static string _libelleCourtMois(DateTime date) {
            return System.Globalization.CultureInfo.CurrentUICulture.TextInfo.ToTitleCase(date.ToString("MMM", System.Globalization.CultureInfo.CurrentUICulture));
        }

        /// <summary> Renvoie le libellé d'un mois et d'une année, correspondants au mois et à l'année de la date fournie</summary>
        /// <param name="date">la date (facultative)</param>
        /// <returns>le libellé du mois et de l'année, correspondants au mois et à l'année de la date fournie</returns>
        public static string LibelleMoisAnnee(DateTime? date)
        {
            if (date.HasValue) {
                return _libelleMoisAnnee(date.Value);
            }
            else {
                return String.Empty;
            }
        }


        /// <summary> Renvoie le libellé d'un mois et d'une année, correspondants au mois et à l'année de la date fournie</summary>
        /// <param name="date">la date</param>
        /// <returns>le libellé du mois et de l'année, correspondants au mois et à l'année de la date fournie</returns>
        public static string LibelleMoisAnnee(DateTime date)
        {
            return _libelleMoisAnnee(date);
        }


        /// <summary> Renvoie le libellé court d'un mois, pris dans l'année actuelle</summary>
        /// <param name="mois">le numéro du mois</param>
        /// <returns>le libellé court du mois</returns>
        public static string LibelleCourtMois(int mois)
        {
            // mois must be 1 to 12 or the DateTime constructor throws; the current year only
            // serves to build a valid date.
            return _libelleCourtMois(new DateTime(System.DateTime.Now.Year, mois, 1));
        }
        /// <summary>Formate une date sous la forme jj/MM/aaaa</summary>
        /// <param name="date">la date à formater</param>
        /// <returns>La date sous la forme jj/MM/aaaa</returns>
        public static string DateCourte(DateTime date)
        {
            // In a custom format "/" is the date separator of the culture passed, so the output
            // may not contain slashes in every culture.
            return date.ToString("dd/MM/yyyy",System.Globalization.CultureInfo.CurrentUICulture);
        }
        
        #endregion
        
        #region FORMAT DECIMALE

        /// <summary>Tronque la valeur à la valeur entière inférieure</summary>
        /// <param name="valeur">a valeur à tronquer</param>
        /// <returns>Renvoie la valeur entière inférieure à la valeur fournie</returns>
        public static decimal TronqueDecimales(decimal valeur) {
            // Floor rounds toward negative infinity: 2.7 gives 2, but -2.5 gives -3, not -2.
            return decimal.Floor(valeur);
        }

        /// <summary>Arrondit la valeur selon la précision requise</summary>
        /// <param name="valeur">a valeur à à arrondir</param>
        /// <param name="scale">la précision requise</param>
        /// <returns>Renvoie la valeur arrondie selon la précision requise</returns>
        public static decimal ArrondiDecimales(decimal valeur, int scale)
        {
            // AwayFromZero rounds midpoints outward: 2.345 at scale 2 gives 2.35 and -2.345 gives
            // -2.35, where the default banker's rounding would give 2.34.
            return decimal.Round(valeur, scale, MidpointRounding.AwayFromZero);
        }

        #endregion

        #region FORMAT CHAINE DE CARACTERES

        /// <summary>
        /// FormD splits an accented letter into its base letter plus a combining mark. Dropping
        /// NonSpacingMark characters keeps only the base letter, so "é" becomes "e". A null
        /// argument throws.
        /// </summary>
        private static String _removeDiacritics(String stArg)
        {
            String stFormD = stArg.ToString().Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            for (int ich = 0; ich < stFormD.Length; ich++)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
                if (uc != UnicodeCategory.NonSpacingMark) {
                    sb.Append(stFormD[ich]);
                }
            }
            return (sb.ToString());
        }

        /// <param name="chaine">chaine dont on souhaite retirer les accents</param>
        /// <returns>Retourne une chaine en maj. et sans accents</returns>
        public static String MajusculesSansAccents(String chaine)
        {
            // Upper-casing after the accents are removed, and with the invariant culture, makes
            // the result independent of the current culture; "Élève" gives "ELEVE".
            return _removeDiacritics(chaine).ToUpperInvariant();
        }


        /// <summary>Aligne la chaine de caractères selon la longueur et l'alignement fournis</summary>
        /// <param name="chaine">la chaîne de caractères à aligner</param>
        /// <param name="longueur">la longueur de la chaîne de caractères résultante</param>
        /// <param name="alignement">l'alignement</param>
        /// <returns>Retourne une tring de caractères représentant la chaîne fournie tenant compte de la longueur et de l'alignement fournis en paramètre. Les caractères supplémentaires (à droite pour un alignement à gauche et inversement) de la chaîne sont tronqués</returns>
        public static string FormateChaine(string chaine, int longueur, FormatChaineAlignement alignement) {
            // A null string still gives a result exactly longueur spaces wide.
            if (chaine==null) {
                //Cas d'une chaîne nulle : on renvoie une chaîne bien formée (ou Input string was not in a correct format)
                return (alignement==FormatChaineAlignement.Droite) ? "".PadRight(longueur, (char)0x0020) : "".PadLeft(longueur, (char)0x0020);
            }
            else {
                // A string that is too long keeps its leftmost longueur characters whatever the
                // alignment: "ABCDEF" with 4 gives "ABCD".
                if (chaine.Length > longueur) {
                    //Cas d'une chaîne trop longue : on tronque la chaîne pour avoir un résultat bien formée
                    return chaine.Substring(0,longueur);
                }
                else {
                    //Cas normal
                return (alignement==FormatChaineAlignement.Droite) ? chaine.PadRight(longueur, (char)0x0020) : chaine.PadLeft(longueur, (char)0x0020);
            }
        }
        }

        /// <summary>
        /// Droite adds the spaces after the text, so the text sits at the left; Gauche adds them
        /// before it.
        /// </summary>
        public enum FormatChaineAlignement
        {
            Droite,
            Gauche
        }

        #endregion

        /// <summary>
        /// Transforme le montant en chaine de caractere
        /// </summary>
        public static string MontantEnLettre(decimal chiffre)
        {
            // Writes the integer part in French words, one three-digit group at a time from
            // billions down to units, then the cents on the same pattern, and ends with "euros"
            // and optionally "centime(s)".
            int u, d, c, i, milliers;
            bool dix = false;
            bool swDEtCMontants = false;
            string chaineEntiers = "";

            // on prend la partie entiere
            i = (int)chiffre / 1;

            // j takes the values 1000000000, 1000000, 1000 and 1, one pass per three-digit group.
            for (int j = 1000000000; j >= 1; j /= 1000)
            {
                //on recupere le nombre concernant le millier
                // lors d'un premier passage on fait entier/ 1000000000 on recupere donc le nombre correspondant aux milliards
                milliers = i / j;

                if (milliers != 0)
                {
                    // Splits the group into hundreds, tens and units: 345 gives c=3, d=4, u=5.
                    c = milliers / 100;
                    d = (milliers - c * 100) / 10;
                    u = (milliers - c * 100 - d * 10);
                    switch (c)
                    {
                        case 0:
                            break;
                        case 1:
                            chaineEntiers += "cent ";
                            break;
                        case 2:
                            // "cents" takes the plural only when nothing follows in the group: 200
                            // gives "deux cents", 201 gives "deux cent un".
                            if (d == 0 && u == 0)
                                chaineEntiers += "deux cents ";
                            else
                                chaineEntiers += "deux cent ";
                            break;
                        case 3:
                            if (d == 0 && u == 0)
                                chaineEntiers += "trois cents ";
                            else
                                chaineEntiers += "trois cent ";
                            break;
                        case 4:
                            if (d == 0 && u == 0)
                                chaineEntiers += "quatre cents ";
                            else
                                chaineEntiers += "quatre cent ";
                            break;
                        case 5:
                            if (d == 0 && u == 0)
                                chaineEntiers += "cinq cents ";
                            else
                                chaineEntiers += "cinq cent ";
                            break;
                        case 6:
                            if (d == 0 && u == 0)
                                chaineEntiers += "six cents ";
                            else
                                chaineEntiers += "six cent ";
                            break;
                        case 7:
                            if (d == 0 && u == 0)
                                chaineEntiers += "sept cents ";
                            else
                                chaineEntiers += "sept cent ";
                            break;
                        case 8:
                            if (d == 0 && u == 0)
                                chaineEntiers += "huit cents ";
                            else
                                chaineEntiers += "huit cent ";
                            break;
                        case 9:
                            if (d == 0 && u == 0)
                                chaineEntiers += "neuf cents ";
                            else
                                chaineEntiers += "neuf cent ";
                            break;

                        default: break;
                    }

                    switch (d)
                    {
                        case 0:
                            break;
                        case 1:
                            // Tens 1, 7 and 9 set dix so the units use the 10 to 19 words: 17
                            // gives "dix-sept", 97 gives "quatre-vingt dix-sept".
                            dix = true;
                            break;
                        case 2:
                            chaineEntiers += "vingt ";
                            break;
                        case 3:
                            chaineEntiers += "trente ";
                            break;
                        case 4:
                            chaineEntiers += "quarante ";
                            break;
                        case 5:
                            chaineEntiers += "cinquante ";
                            break;
                        case 6:
                            chaineEntiers += "soixante ";
                            break;
                        case 7:
                            dix = true;
                            // Adds the "et" of 71: "soixante" followed by "et onze".
                            swDEtCMontants = true;
                            chaineEntiers += "soixante ";
                            break;
                        case 8:
                            chaineEntiers += "quatre-vingt ";
                            break;
                        case 9:
                            dix = true;
                            chaineEntiers += "quatre-vingt ";
                            break;

                        default: break;
                    }

                    switch (u)
                    {
                        case 0:
                            if (dix == true)
                                chaineEntiers += "dix ";
                            break;
                        case 1:
                            // "et un" is used after tens 2 to 6 and 8, so 21 gives "vingt et un";
                            // after no tens or after dix it is plain "un".
                            if (swDEtCMontants == true)
                                chaineEntiers += "et onze ";
                            else if (dix == true)
                                chaineEntiers += "onze ";
                            else if (d != 1 && d != 0)
                                chaineEntiers += "et un ";
                            else
                                chaineEntiers += "un ";
                            break;
                        case 2:
                            if (dix == true)
                                chaineEntiers += "douze ";
                            else
                                chaineEntiers += "deux ";
                            break;
                        case 3:
                            if (dix == true)
                                chaineEntiers += "treize ";
                            else
                                chaineEntiers += "trois ";
                            break;
                        case 4:
                            if (dix == true)
                                chaineEntiers += "quatorze ";
                            else
                                chaineEntiers += "quatre ";
                            break;
                        case 5:
                            if (dix == true)
                                chaineEntiers += "quinze ";
                            else
                                chaineEntiers += "cinq ";
                            break;
                        case 6:
                            if (dix == true)
                                chaineEntiers += "seize ";
                            else
                                chaineEntiers += "six ";
                            break;
                        case 7:
                            if (dix == true)
                                chaineEntiers += "dix-sept ";
                            else
                                chaineEntiers += "sept ";
                            break;
                        case 8:
                            if (dix == true)
                                chaineEntiers += "dix-huit ";
                            else
                                chaineEntiers += "huit ";
                            break;
                        case 9:
                            if (dix == true)
                                chaineEntiers += "dix-neuf ";
                            else
                                chaineEntiers += "neuf ";
                            break;

                        default: break;
                    }

                    // Appends the scale word after the group. "mille" never takes the plural;
                    // million and milliard do when the group is above 1.
                    switch (j)
                    {
                        case (1000000):
                            if (milliers > 1)
                                chaineEntiers += "millions ";
                            else
                                chaineEntiers += "million ";
                            break;
                        case (1000):
                            chaineEntiers += "mille ";
                            break;
                        case (1000000000):
                            if (milliers > 1)
                                chaineEntiers += "milliards ";
                            else
                                chaineEntiers += "milliard ";
                            break;
                        default:
                            break;
                    }
                }

                // Removes the group just written and resets both flags so they do not carry into
                // the next group.
                i -= milliers * j;
                dix = false;
                swDEtCMontants = false;
            }

            // An integer part of zero is written "zéro".
            if (chaineEntiers.Length == 0)
                chaineEntiers += "zéro";

            //affichage des centimes
            decimal virgule = (chiffre * 100) % 100;
            Console.WriteLine(virgule);

            //on recupere les dizaines en effectuant la division de la variable que contient les centimes par 10 en nombre entier
            c = (int)virgule / 10;
            //on recupere les unitées en soustrayant le resultat de la division precedente que l'on multiplie par 10 afin de revenir aux centaines a la variable que contient les centimes
            u = (int)virgule - c * 10;

            string chaineDecimales =  "";

            // Cents use the same tens and units words, without hundreds: 0.34 gives c=3, u=4,
            // "trente quatre".
            switch (c)
            {
                case 0:
                    break;
                case 1:
                    dix = true;
                    break;
                case 2:
                    chaineDecimales += "vingt ";
                    break;
                case 3:
                    chaineDecimales += "trente ";
                    break;
                case 4:
                    chaineDecimales += "quarante ";
                    break;
                case 5:
                    chaineDecimales += "cinquante ";
                    break;
                case 6:
                    chaineDecimales += "soixante ";
                    break;
                case 7:
                    dix = true;
                    swDEtCMontants = true;
                    chaineDecimales += "soixante ";
                    break;
                case 8:
                    chaineDecimales += "quatre-vingt ";
                    break;
                case 9:
                    dix = true;
                    chaineDecimales += "quatre-vingt ";
                    break;

                default: break;
            }

            switch (u)
            {
                case 0:
                    if (dix == true)
                        chaineDecimales += "dix ";
                    break;
                case 1:
                    if (swDEtCMontants == true)
                        chaineDecimales += "et onze ";
                    else if (dix == true)
                        chaineDecimales += "onze ";
                    else if (c != 1 && c != 0)
                        chaineDecimales += "et un ";
                    else
                        chaineDecimales += "un ";
                    break;
                case 2:
                    if (dix == true)
                        chaineDecimales += "douze ";
                    else
                        chaineDecimales += "deux ";
                    break;
                case 3:
                    if (dix == true)
                        chaineDecimales += "treize ";
                    else
                        chaineDecimales += "trois ";
                    break;
                case 4:
                    if (dix == true)
                        chaineDecimales += "quatorze ";
                    else
                        chaineDecimales += "quatre ";
                    break;
                case 5:
                    if (dix == true)
                        chaineDecimales += "quinze ";
                    else
                        chaineDecimales += "cinq ";
                    break;
                case 6:
                    if (dix == true)
                        chaineDecimales += "seize ";
                    else
                        chaineDecimales += "six ";
                    break;
                case 7:
                    if (dix == true)
                        chaineDecimales += "dix-sept ";
                    else
                        chaineDecimales += "sept ";
                    break;
                case 8:
                    if (dix == true)
                        chaineDecimales += "dix-huit ";
                    else
                        chaineDecimales += "huit ";
                    break;
                case 9:
                    if (dix == true)
                        chaineDecimales += "dix-neuf ";
                    else
                        chaineDecimales += "neuf ";
                    break;
            }


            // Leading "un mille" loses its "un " so 1000 reads "mille euros".
            if (chaineEntiers.StartsWith("un mille"))
            {
                chaineEntiers = chaineEntiers.Remove(0, 3);
            }

            // With no cents, the text ends with "euros" only.
            if (chaineDecimales.Equals(""))
            {
                return chaineEntiers + "euros";
            }
            else
            {
                // Singular "centime" only for exactly one cent.
                if (c.Equals(0) && u.Equals(1))
                    return chaineEntiers + "euros et " + chaineDecimales + "centime";
                else
                    return chaineEntiers + "euros et " + chaineDecimales + "centimes";
            }
        }


        /// <summary>Effectue la concaténation d'une liste de chaînes de caractères en insérant un séparateur entre chaque chaîne</summary>
        /// <param name="liste">la liste de chaînes de caractères</param>
        /// <param name="separateur">le caractère séparateur</param>
        /// <returns>Une chaîne de caractères contenant les chaînes fournies en paramètre séparées par le caractère séparateur fournit en paramètre</returns>
        public static string UnSplit(string[] liste, char separateur)
        {
            // An empty array returns null; a single element is returned as it is, with no
            // separator.
            string chaine = null;
            for (int i = 0; i < liste.Length; i++) {
                if(i==0) {
                    chaine = liste[i];
                }
                else {
                    chaine = chaine + separateur + liste[i];
                }
            }
            return chaine;
        }

        /// <summary>Extrait le SIREN d'un SIRET</summary>
        /// <param name="siret">le SIRET</param>
        /// <returns>le SIREN</returns>
        public static String GetSirenFromSiret(String siret)
        {
            // The SIREN is the first nine characters; null or shorter input gives null.
            if (siret != null && siret.Length >= 9)
            {
                return siret.Substring(0, 9);
            }
            else
            {
                return null;
            }
        }


        /// <summary>Reconstitue le SIRET d'un SIRET</summary>
        /// <param name="siren">le SIREN</param>
        /// <param name="siret">le SIRET</param>
        /// <returns>le SIRET à partir du SIREN et du SIRET</returns>
        public static String GetSiretFromSiren(String siren, String siret)
        {
            if (!String.IsNullOrEmpty(siren))
            {
                // Rebuilds a SIRET from the given SIREN and the NIC taken from siret.
                return String.Format("{0:d9}{1}", siren, GetNicFromSiret(siret));
            }
            else
            {
                return siret;
            }
        }


        /// <summary>Extrait le NIC d'un SIRET</summary>
        /// <param name="siret">le SIRET</param>
        /// <returns>le NIC</returns>
        public static String GetNicFromSiret(String siret)
        {
            // A NIC is returned only for a 14-character SIRET; any other length gives null.
            if (siret != null && siret.Length == 14)
            {
                return siret.Substring(9, 5);
            }
            else
            {
                return null;
            }
        }


        /// <summary>Reconstitue le SIRET d'un SIRET</summary>
        /// <param name="nic">le NIC</param>
        /// <param name="siret">le SIRET</param>
        /// <returns>le SIRET à partir du NIC et du SIRET</returns>
        public static String GetSiretFromNic(String nic, String siret)
        {
            if (!String.IsNullOrEmpty(nic))
            {
                return String.Format("{0}{1:d5}", GetSirenFromSiret(siret), nic);
            }
            else
            {
                return siret;
            }
        }

        #region methodes de comparaison etde verification

        /// <summary> Renvoie la comparaison de 2 objets nullables</summary>
        /// <param name="obj1">l'objet 1</param>
        /// <param name="obj2">l'objet 2</param>
        /// <returns>la comparaison de 2 objets nullables</returns>
        public static Boolean NullablePropertEquality(object obj1, object obj2)
        {
            // Returns true when both objects are null, or both are non-null and Equals holds.
            if (obj1 == null && obj2 == null)
            {
                return true;
            }
            else if (obj1 == null && obj2 != null)
            {
                return false;
            }
            else if (obj1 != null && obj2 == null)
            {
                return false;
            }
            else
            {
                return obj1.Equals(obj2);
            }
        }

        /// <summary> Renvoie la comparaison de 2 objets nullables</summary>
        /// <param name="prop1">l'objet 1</param>
        /// <param name="prop2">l'objet 2</param>
        /// <returns>la comparaison de 2 objets nullables</returns>
        public static Int32 CompareNullableProperty(IComparable prop1, IComparable prop2)
        {
            // Null sorts before any value; two nulls compare equal.
            if (prop1 == null && prop2 == null)
            {
                return 0;
            }
            else if (prop1 == null && prop2 != null)
            {
                return -1;
            }
            else if (prop1 != null && prop2 == null)
            {
                return 1;
            }
            else
            {
                return prop1.CompareTo(prop2);
            }
        }

        #endregion

        #region methodes applicatives

        
        public static string GetApplicationBinPath()
        {
            // Uses PrivateBinPath when it is set, otherwise the application base directory.
            if (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath != null)
            {
                return AppDomain.CurrentDomain.SetupInformation.PrivateBinPath;
            }
            else
            {
                return AppDomain.CurrentDomain.BaseDirectory; 
            }
        }


        public static string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        #endregion
    }
}
