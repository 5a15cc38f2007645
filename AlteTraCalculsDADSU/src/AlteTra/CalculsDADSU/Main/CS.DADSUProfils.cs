/*
 * Enumerations classify profile rubrics by kind, usage requirement, value type and origin, whether
 * Logiciel or DADSU.
 */
namespace AlteTra.CalculsDADSU.Main
{
    public enum TypeProfilRubrique
    {
        Groupe,
        Donnee,
        Separateur
    }

    public enum TypeUsage
    {
        Obligatoire,
        Conditionnel,
        Facultatif,
        Supprime
    }

    public enum TypeNature
    {
        Chaine,
        Date,
        DateLibre,
        Numerique
    }

    public enum TypeOrigineRubrique
    {
        Logiciel,
        DADSU
    }
}
