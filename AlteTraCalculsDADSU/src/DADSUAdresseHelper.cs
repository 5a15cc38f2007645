namespace AlteTra.CalculsDADSU.Cahier
{
    public static class DADSUAdresseHelper
    {
        /// <summary>
        /// Indique si un code pays correspond à la France
        /// </summary>
        /// <param name="codePays">Code pays</param>
        /// <returns>Booléen indiquant si code pays est la France</returns>
        public static bool EstCodePaysFrance(string codePays)
        {
            // Null or empty counts as France, as do FR and the other listed codes, MC included.
            return codePays == "FR" || codePays == "GP" || codePays == "BL" || codePays == "MF" || codePays == "MQ" ||
                   codePays == "GF" || codePays == "RE" || codePays == "PM" || codePays == "YT" || codePays == "WF" ||
                   codePays == "PF" || codePays == "NC" || codePays == "MC" || string.IsNullOrEmpty(codePays);
        }        
    }
}
