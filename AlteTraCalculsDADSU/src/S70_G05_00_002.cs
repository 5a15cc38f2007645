using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G05_00_002 : SxxDonnee
  {
    public S70_G05_00_002(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      Controles.Add(new CCH11(this));
    }

    // CCH-11
    [Serializable]
    class CCH11 : SxxControleDonnee
    {
      // Si la rubrique contient une date, son année doit être inférieure ou égale à l'année des dates
      // collectées dans S20.G01.00.006.002 et S20.G01.00.003.002

      internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

      internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
      internal override int Gravite { get { return 1; } }
      protected override int Indice { get { return 1; } }

      protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
      {
        // A value that yields no date is accepted, so empty or unparsable input skips the check.
        DateTime? dtEvenement = DADSUDateHelper.StringToNullableDateTime(valeur);
        if (dtEvenement.HasValue)
        {
          RubriqueGroupe etablissement = rubrique.FindAncetre("S20.G01.00");
          if (etablissement != null)
          {
            DateTime? finReference = etablissement.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.006.002", message, null, action);
            // Only years are compared. An event in year N+1 against a reference in year N fails,
            // while any day within year N passes.
            if (finReference.HasValue && dtEvenement.Value.Year > finReference.Value.Year)
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
            // The second reference is checked only if the first one passed. Either reference, when
            // missing, is simply skipped, and both failures produce the same error.
            DateTime? debutReference = etablissement.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.003.002", message, null, action);
            if (debutReference.HasValue && dtEvenement.Value.Year > debutReference.Value.Year)
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
    }
  }
}
