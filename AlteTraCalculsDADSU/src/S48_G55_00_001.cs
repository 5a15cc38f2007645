using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G55.00.001 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Declaration type field; type 01 restricts the shape of the enclosing S48.G55.00 group.
	/// </summary>
	[Serializable]
	public class S48_G55_00_001 : SxxDonnee
	{
     /// <summary>
     /// Constructeur paramétré, utilisé uniquement lors du parsing.
     /// C'est la seule méthode appelée par le parseur
     /// </summary>
	   public  S48_G55_00_001(SxxGroupe parent, XmlElement element) : base(parent, element)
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
        // Type "01" : un seul sous-groupe S48.G55.10 et aucune des rubriques S48.G55.00.002.002, S48.G55.00.003, S48.G55.00.004 renseignée
        if (valeur == "01")
        {
          // Zero subgroups also fail the test, not only two or more.
          List<RubriqueGroupe> sousGroupesS48_G55_10 = rubrique.FindGroupesDescendants("S48.G55.10", message, null, action);
          if (sousGroupesS48_G55_10.Count == 1)
          {
            // The variable name says 002_001, but the value read is the sibling
            // S48.G55.00.002.002.
            string strS48_G55_00_002_001 = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.00.002.002", message, null, action);
            if (string.IsNullOrEmpty(strS48_G55_00_002_001))
            {
              string strS48_G55_00_003 = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.00.003", message, null, action);
              if (string.IsNullOrEmpty(strS48_G55_00_003))
              {
                string strS48_G55_00_004 = rubrique.FindValeurDonneeSoeur_AsString("S48.G55.00.004", message, null, action);
                if (string.IsNullOrEmpty(strS48_G55_00_004))
                {
                 return true;
                }
              }
            }
          }
          rubriqueErreur = CreateRubriqueErreur(rubrique);
          return false;
        }
        // Types other than 01 are not checked here.
        return true;
      }
	  } // Fin de la classe CCH11.00
  } // Fin de la classe S48_G55_00_001
} // fin du namespace AlteTra.CalculsDADSU.Cahier
