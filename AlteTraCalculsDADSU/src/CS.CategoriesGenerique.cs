namespace AlteTra.CalculsDADSU.Cahier
{
    // Categories de controles génériques DADSU-C V01X05
    public enum ControleGenerique
    {
        /// <summary>
        /// CUnknown is the first member and so takes value 0, the default for an uninitialised
        /// field.
        /// </summary>
        CUnknown,
        CST, // Contrôles de taille
        CSL, // Contrôles de lecture
        CCH, // Contrôles de cohérence
        CRE, // Contrôles de vraisemblance
        CME, // Contrôles de message
        CID  // Contrôles d'identification
    }
}
