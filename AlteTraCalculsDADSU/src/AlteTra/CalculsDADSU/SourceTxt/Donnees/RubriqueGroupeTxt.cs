/*
 * Group record for text-source declarations. It forwards the DADSUTxt instance, parent, definition
 * and period bounds to RubriqueGroupe and adds no behavior of its own.
 */
using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.SourceTxt.Donnees
{
    public class RubriqueGroupeTxt : AlteTra.CalculsDADSU.Donnees.RubriqueGroupe
    {
        public RubriqueGroupeTxt(DADSUTxt dadsu, AlteTra.CalculsDADSU.Donnees.RubriqueGroupe parent, SxxBase rubriqueCahierTechnique,
            System.DateTime? debutPeriode, System.DateTime? finPeriode, string cle)
            : base(dadsu, parent, rubriqueCahierTechnique, debutPeriode, finPeriode)
        {
        }
    }

}
