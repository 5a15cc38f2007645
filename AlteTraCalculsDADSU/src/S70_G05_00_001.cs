/*
 * Defines S70.G05.00.001, which copies each new value onto its S70.G05.00 ancestor group. It
 * carries one control, named after rule S80.G01.00.001.002.CCH-13, which requires a filled value
 * to appear in exactly one S80.G01.00 group under the item's S20.G01.00 ancestor.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
  [Serializable]
  public class S70_G05_00_001 : SxxDonnee
  {
    public S70_G05_00_001(SxxGroupe parent, XmlElement element)
      : base(parent, element)
    {
      Controles.Add(new S80_G01_00_001_002_CCH13(this));
    }

    /// <summary>
    /// Stores rubrique.Valeur under rubrique.Numero; oldValeur and newValeur are not read. Nothing
    /// is stored when there is no S70.G05.00 ancestor.
    /// </summary>
    public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
    {
      RubriqueGroupe groupeSalarie = rubrique.FindAncetre("S70.G05.00");
      if (groupeSalarie != null)
        groupeSalarie.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
    }

    // S80.G01.00.001.002.CCH-13
    [Serializable]
    class S80_G01_00_001_002_CCH13 : SxxControleDonnee
    {
      // Si la rubrique est alimentée, sa valeur doit figurer dans une seule rubrique S80.G01.00.001.002 de l'établissement

      internal S80_G01_00_001_002_CCH13(SxxDonnee rubrique) : base(rubrique) { }

      internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
      internal override int Gravite { get { return 1; } }
      protected override int Indice { get { return 3; } }

      protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
      {
        if (!string.IsNullOrEmpty(valeur))
        {
          // Empty values, and items without an S20.G01.00 ancestor, pass without any search.
          RubriqueGroupe etablissement = rubrique.FindAncetre("S20.G01.00");
          if (etablissement != null)
          {
            List<RubriqueGroupe> rubriquesTrouvees = etablissement.FindGroupesDescendantsContenantValeur("S80.G01.00", "S80.G01.00.001.002", valeur, message, null, action);
            // A null result, zero matches, or two or more matches all fail. For example, a value
            // found in two S80.G01.00 groups fails.
            if (rubriquesTrouvees == null || rubriquesTrouvees.Count != 1)
            {
              // Unlike the other controls in these items, the error is built with an explicit rule
              // name string.
              rubriqueErreur = CreateRubriqueErreur(rubrique, "S80.G01.00.001.002.CCH-13");
              return false;
            }
          }
        }
        return true;
      }
    }
  }
}
