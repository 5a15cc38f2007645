/*
 * Enumerations for typology and payment mode, each using -1 for none, plus booleans as integer
 * constants 0 and 1 and a set of task kinds.
 */
namespace Eai.Services.Declarations.Desktop
{
    public enum EdiTvaTypologie
    {
        Aucun = -1,
        T1 = 1,
        T2 = 2,
        T3 = 3,
        T4 = 4,
    }
    public enum EdiTvaModePaiement
    {
        /// <summary>Aucun mode de paiement</summary>
        Aucun = -1,
        Prelevement = 1,
        Virement = 2,
        Cheque = 3,
        Espece = 4,
    }
    
   
    static class EdiTvaAxBool
    {
        public const int FALSE = 0;
        public const int TRUE = 1;
    }


    enum TaskEnum
    {
        SendDeclaration,
        SendDadsuInscription,
        GetStatus,
        RefreshAll,
        Init
    }
}
