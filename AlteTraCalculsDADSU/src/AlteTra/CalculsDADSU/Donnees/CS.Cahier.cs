/*
 * Declares the contract for a group that pairs one nature rubric, exposed through its code and
 * label, with a list of amount rubrics. The amounts are surfaced as five string slots, with labels
 * and tooltips looked up by index. An enum selects whether a nature list is Activite, Inactivite
 * or Honoraire.
 */
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Donnees
{
    public interface IRubriqueGroupeNature
    {
        SxxRubriqueNature SxxRubriqueNature { get; }

        RubriqueDonnee RubriqueNature { get; set; }
        List<RubriqueDonnee> RubriquesMontant { get; }

        string CodeNature { get; }
        string LibelleNature { get; }

        int NbMontants { get; }
        string Montant1 { get; set; }
        string Montant2 { get; set; }
        string Montant3 { get; set; }
        string Montant4 { get; set; }
        string Montant5 { get; set; }
        string GetLibelleMontant(int indice);
        string GetToolTipMontant(int indice);
        string LibelleMontant1 { get; }
        string LibelleMontant2 { get; }
        string LibelleMontant3 { get; }
        string LibelleMontant4 { get; }
        string LibelleMontant5 { get; }
    }
}

namespace AlteTra.CalculsDADSU.Cahier
{
    public enum TypeListeRubriqueNature
    {
        Activite,
        Inactivite,
        Honoraire
    }
}
