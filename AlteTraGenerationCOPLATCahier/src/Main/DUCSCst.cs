namespace AlteTra.GenerationCOPLAT.Main
{
    /// <summary>
    /// Codes des enregistrements COPLAT (3 caractères) et valeurs fixes de leurs champs
    /// </summary>
    public static class DUCSCst
    {
        /// <summary>Code de l'enregistrement des données statistiques (Intervenant_4)</summary>
        public static string CodeEnrUnite4 = "EN4";
        /// <summary>Code de l'enregistrement de l'adresse mél (Intervenant_3)</summary>
        public static string CodeEnrIntervenant3 = "IN3";
        /// <summary>Qualifiant des effectifs (2 caractères) de l'enregistrement EN4, Assedic</summary>
        public static string EN4_QualifiantEffectif = "01";
        /// <summary>Qualifiant des effectifs du second enregistrement EN4 (EN4Unite2), Assedic</summary>
        public static string EN4_QualifiantEffectif2 = "02";
    }
}
