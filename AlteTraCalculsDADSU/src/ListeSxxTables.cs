/*
 * List of tables with a lookup returning the first table of that name, or null.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
    [System.Serializable]
    public class ListeSxxTables : System.Collections.Generic.List<SxxTable>
    {
        public ListeSxxTables()
        {
        }

        public SxxTable FindTableByNom(string nom)
        {
            return this.Find(item => item.Nom == nom);
        }
    }
}
