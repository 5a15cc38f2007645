using System;
using System.Xml;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G55.00.002.001 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Date field checked against the period start date S40.G01.00.001 of the enclosing salary
	/// element.
	/// </summary>
	[Serializable]
	public class S48_G55_00_002_001 : SxxDonnee
	{
     /// <summary>
     /// Constructeur paramétré, utilisé uniquement lors du parsing.
     /// C'est la seule méthode appelée par le parseur
     /// </summary>
	   public  S48_G55_00_002_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
      // Contrôles CCH
      Controles.Add(new CCH11(this));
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
        // Date supérieure à la date de la première paie
        DateTime? dateCreationDADSU = DADSUDateHelper.StringToNullableDateTime(valeur);
        // An empty or unparsable date, or no S40.G01.00 ancestor, lets the value pass.
        if (dateCreationDADSU != null)
        {
          RubriqueGroupe elementSalaire = rubrique.FindAncetre("S40.G01.00");
          if (elementSalaire != null)
          {
            DateTime? dateDebutPeriode = elementSalaire.FindValeurDonneeDescendant_AsDateTime("S40.G01.00.001", message, null, action);
            // Error only when this date is strictly later than the period start; equal dates pass.
            if (dateDebutPeriode != null && dateCreationDADSU != null && dateCreationDADSU > dateDebutPeriode)
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
	  } // Fin de la classe CCH11.00
  } // Fin de la classe S48_G55_00_002_001
} // fin du namespace AlteTra.CalculsDADSU.Cahier
