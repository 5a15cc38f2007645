/*
 * List of table rows with lookup by code and "any row has" checks over the rows' include and
 * exclude lists.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class ListeSxxLignesTable : System.Collections.Generic.List<SxxLigneTable>
    {
        public ListeSxxLignesTable()
        {
        }

        public SxxLigneTable FindByCode(string code)
        {
            // Returns the first row with that exact code, or null.
            return this.Find(item => item.Code == code);
        }

        public bool PresenceRubriquesInclues()
        {
            // True as soon as one row has a non-empty inclusion list.
            return this.Find(item => item.PresenceRubriquesInclues()) != null;
        }

        public bool PresenceRubriqueInclue(string numeroRubrique)
        {
            // True if at least one row includes the given item number.
            return this.Find(item => item.PresenceRubriqueInclue(numeroRubrique)) != null;
        }

        public bool PresenceRubriquesExclues()
        {
            return this.Find(item => item.PresenceRubriquesExclues()) != null;
        }

        public bool PresenceRubriqueExclue(string numeroRubrique)
        {
            return this.Find(item => item.PresenceRubriqueExclue(numeroRubrique)) != null;
        }
    }
}
