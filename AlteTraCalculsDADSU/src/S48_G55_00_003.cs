using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G55.00.003 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Date field mandatory for a list of declaration types, with two date controls.
	/// </summary>
	[Serializable]
	public class S48_G55_00_003 : SxxDonnee
  {
    /// <summary>
    /// Constructeur paramétré, utilisé uniquement lors du parsing.
    /// C'est la seule méthode appelée par le parseur
    /// </summary>
    public S48_G55_00_003(SxxGroupe parent, XmlElement element) : base(parent, element)
    {
      // Contrôles CCH
      Controles.Add(new CCH11(this));
      Controles.Add(new CCH12(this));
    }

    /// <summary>
    /// I/ est renseigné si la rubrique S48.G55.00.001 a l'une de ces valeurs : "11,12,14,15,20,25,34,36,59,82,83,87,88,89,94,95,96,97"
    /// </summary>
    protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, 
      List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
    {
      // Reads the sibling declaration type; an empty or unknown type makes this field optional.
      string typeDADSU = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.00.001", message, null, action);
      return typeDADSU == "11" || typeDADSU == "12" || typeDADSU == "14" || typeDADSU == "15" || typeDADSU == "20" || typeDADSU == "25" ||
             typeDADSU == "34" || typeDADSU == "36" || typeDADSU == "59" || typeDADSU == "82" || typeDADSU == "83" || typeDADSU == "87" ||
             typeDADSU == "88" || typeDADSU == "89" || typeDADSU == "94" || typeDADSU == "95" || typeDADSU == "96" || typeDADSU == "97";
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
        // Date de création de la déclaration antérieure à la date de début de période de la 1ère versée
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
              // Keeps the smaller date; for 2020-03-01 then 2020-01-15 the result is 2020-01-15.
              if (datePlusAncienneSalaire == null || (datePlusAncienneSalaire != null && datePlusAncienneSalaire > dateDebutPeriodePaie))
              {
                datePlusAncienneSalaire = dateDebutPeriodePaie;
              }
            }
          }
          // With no dated subgroup there is nothing to compare and the value passes.
          if (datePlusAncienneSalaire != null)
          {
            // Strict rule: a date equal to the earliest period start is already an error.
            if (dateCreationDADSU >= datePlusAncienneSalaire)
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
	  } // Fin de la classe CCH11.00

    /// <summary>
    /// Contrôle CCH12.00
    /// </summary>
    [Serializable]
    private class CCH12 : SxxControleDonnee
    {
	    internal CCH12(SxxDonnee rubrique) : base(rubrique)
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
		    get {	return 2; }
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
	  } // Fin de la classe CCH12.00
  } // Fin de la classe S48_G55_00_003
} // fin du namespace AlteTra.CalculsDADSU.Cahier
