using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G55.00.004 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Date field mandatory only for declaration types 11, 12 and 14.
	/// </summary>
	[Serializable]
	public class S48_G55_00_004 : SxxDonnee
  {
    /// <summary>
    /// Constructeur paramétré, utilisé uniquement lors du parsing.
    /// C'est la seule méthode appelée par le parseur
    /// </summary>
    public S48_G55_00_004(SxxGroupe parent, XmlElement element) : base(parent, element)
    {
      // Contrôles CCH
      Controles.Add(new CCH11(this));
      // There is no CCH12 here; CCH13 keeps Indice 3.
      Controles.Add(new CCH13(this));
    }

    /// <summary>
    /// I/ est renseigné si la rubrique S48.G55.00.001 a l'une de ces valeurs : "11,12,14"
    /// </summary>
    protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, 
      List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
    {
      string typeDADSU = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.00.001", message, null, action);
      return typeDADSU == "11" || typeDADSU == "12" || typeDADSU == "14";
    }

    /// <summary>
    /// Contrôle CCH11.00
    /// </summary>
    [Serializable]
    private class CCH11 : SxxControleDonnee
    {
	    internal CCH11(SxxDonnee rubrique) : base(rubrique)
		  {}

      internal override ControleGenerique TypeControle
      {
		    get { return ControleGenerique.CCH; }
	    }

      internal override int Gravite
      {
		    get {return 1;}
      }

	    protected override int Indice
	    {
		    get {	return 1; }
	    }

	    protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
	    {
        DateTime? dateCreationDADSU = DADSUDateHelper.StringToNullableDateTime(valeur);
        if (dateCreationDADSU != null)
        {
          DateTime? datePlusAncienneDADSU = rubrique.FindValeurDonneeSoeur_AsDateTime("S48.G55.00.002.002", message, null, action);
          if (datePlusAncienneDADSU != null && dateCreationDADSU > datePlusAncienneDADSU)
          {
            rubriqueErreur = CreateRubriqueErreur(rubrique);
            return false;
          }
        }
        return true;
      }
	  } // Fin de la classe CCH11.00

    /// <summary>
    /// Contrôle CCH13.00
    /// </summary>
    [Serializable]
    private class CCH13 : SxxControleDonnee
    {
	    internal CCH13(SxxDonnee rubrique) : base(rubrique)
		  {}

      internal override ControleGenerique TypeControle
      {
		    get { return ControleGenerique.CCH; }
	    }

      internal override int Gravite
      {
		    get {return 1;}
      }

	    protected override int Indice
	    {
		    get {	return 3; }
	    }

	    protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
	    {
        DateTime? dateCreationDADSU = DADSUDateHelper.StringToNullableDateTime(valeur);
        // Date la plus ancienne des salariés
        if (dateCreationDADSU != null)
        {
          DateTime? datePlusAncienneSalaire = null;
          // On prend le parent pour sélectionner les sous-groupes S48.G55.05
          List<RubriqueGroupe> sousGroupesS48_G55_05 = rubrique.Parent.FindGroupesDescendants("S48.G55.05", message, null, action);
          foreach (RubriqueGroupe sousGroupeS48_G55_05 in sousGroupesS48_G55_05)
          {
            DateTime? dateDebutPeriodePaie = sousGroupeS48_G55_05.FindValeurDonneeDescendant_AsDateTime("S48.G55.05.002.001", message, null, action);
            if (dateDebutPeriodePaie != null)
            {
              // Keeps the smallest period start seen so far; null dates are ignored.
              if (datePlusAncienneSalaire == null || (datePlusAncienneSalaire != null && datePlusAncienneSalaire > dateDebutPeriodePaie))
              {
                datePlusAncienneSalaire = dateDebutPeriodePaie;
              }
            }
          }
          if (datePlusAncienneSalaire != null)
          {
            // Unlike S48.G55.00.003, equality with the earliest period start is allowed; only
            // strictly later fails.
            if (dateCreationDADSU > datePlusAncienneSalaire)
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
	  } // Fin de la classe CCH13.00
  } // Fin de la classe S48_G55_00_004
} // fin du namespace AlteTra.CalculsDADSU.Cahier
