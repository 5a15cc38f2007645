/*
 * Looks up the S41.G01.00 ancestor group of a given item through its FindAncetre method.
 */
namespace AlteTra.CalculsDADSU.Donnees
{
    internal static class RubriqueHelper
    {
        public static RubriqueGroupe PeriodeActivite_S41_Parent(RubriqueBase rubrique)
        {
            return rubrique.FindAncetre("S41.G01.00");
        }
    }
}
