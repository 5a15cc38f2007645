/*
 * Enumerations give the DADSU run mode and the declaration's message criterion, periodicity, type,
 * version and data source, all with explicit numeric values rather than implicit ordering.
 */
namespace AlteTra.CalculsDADSU.Main
{
    public enum DADSUMode
    {
        Generation = 0,
        Actualisation = 1,
        Modification = 2,
        Transfert = 3
    }

    /// <summary>
    /// Aucun = 0 is also what an unset field of this short-backed type holds.
    /// </summary>
    public enum MessageDADSU_Cahier : short
    {
        Aucun = 0,
        Complete = 1,
        TDS = 2,
        HonorairesSeuls = 3,
        IRC = 4,
        IP = 5,
        CaissesCongesIntemperiesBTP = 6,
        MSA = 7,
        AttestationEmployeur = 8,
    }

    /// <summary>
    /// The period-code parser reads only the first letter (A, M, T, S or E) and falls back to
    /// Annuelle, which is also the zero default.
    /// </summary>
    public enum PeriodiciteDADSU_Cahier : short
    {
        Annuelle = 0,
        Mensuelle = 1,
        Trimestrielle = 2,
        Semestrielle = 3,
        Evenementielle = 4
    }

    /// <summary>
    /// The values are not contiguous, so casting an arbitrary short to this type can yield an
    /// undefined member.
    /// </summary>
    public enum TypeDeclarationDADSU_Cahier : short
    {
        Normale = 51,
        Complementaire = 52,
        Neant = 55,
        AnnuleRemplace = 59,
        Corrective = 60
    }

    public enum VersionDADSU_Cahier : short
    {
        V08R10 = 0,
        V01X06 = 1
    }

    public enum SourceDADSU_Cahier : short
    {
        Aucune = 0,
        Emetteur = 1,
        Declaration = 2,
        Salarie = 3,
        SalariePeriodeActivite = 4,
        SalariePeriodeInactivite = 5,
        Etablissement = 6,
        Honoraires = 7,
        HonoraireBeneficiaire = 8,
        SalarieContrat = 9,
        SalarieContratEvenement = 10,
        SalarieContratPeriode = 11
    }
}
