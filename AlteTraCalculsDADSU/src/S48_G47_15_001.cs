using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G47.15.001 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Currency code field with five controls; Indice 1 to 5 follow the order they are added in the
	/// constructor.
	/// </summary>
	[Serializable]
	public class S48_G47_15_001 : SxxDonnee
	{
     /// <summary>
     /// Constructeur paramétré, utilisé uniquement lors du parsing.
     /// C'est la seule méthode appelée par le parseur
     /// </summary>
	   public  S48_G47_15_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
      // Contrôles CCH
      Controles.Add(new CCH11(this));
      Controles.Add(new CCH12(this));
      Controles.Add(new CCH13(this));
      Controles.Add(new CCH14(this));
      Controles.Add(new CCH15(this));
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
        // An empty value is never checked for duplicates, so several empty codes are accepted.
        if (!string.IsNullOrEmpty(valeur))
        {
          // Unicité des éléments
          RubriqueGroupe declaration = rubrique.FindAncetre("S48.G10.00"); // Recherche parmi les ancêtres
          // With no S48.G10.00 ancestor the uniqueness rule cannot be applied and the value
          // passes.
          if (declaration != null)
          {
            // On cherche un groupe sur lequel il y a un doublon à cause de la valeur
            List<RubriqueGroupe> groupesDoublons = declaration.FindGroupesDescendantsContenantValeur("S48.G47.15", rubrique.Numero, valeur, message, null, action);
            if (groupesDoublons.Count > 1)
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
        // Codes 205 and 206 exclude each other within one S48.G10.00; any other code skips this
        // control.
        if (valeur == "205" || valeur == "206")
        {
          // Les deux valeurs de code monnaie se contredisent
          RubriqueGroupe statutAgent = rubrique.FindAncetre("S48.G10.00"); // Recherche parmi les ancêtres
          if (statutAgent != null)
          {
            // On cherche un groupe contenant l'autre code monnaie
            string valeurNouveauCodeMonnaie = valeur == "205" ? "206" : "205";
            if (statutAgent.ExistsGroupeDescendantContenantValeur("S48.G47.15", rubrique.Numero, valeurNouveauCodeMonnaie, message, null, action))
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
	  } // Fin de la classe CCH12.00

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
        // Code 205 is rejected when the enclosing S40.G01.00 already has an S40.G28.15 group whose
        // S40.G28.15.001 is 205.
        if (valeur == "205")
        {
          RubriqueGroupe progElementSalaire = rubrique.FindAncetre("S40.G01.00"); // Recherche parmi les ancêtres
          if (progElementSalaire != null)
          {
            // On cherche un groupe S40.G28.15 dont le code type de rubrique vaut 205
            if (progElementSalaire.ExistsGroupeDescendantContenantValeur("S40.G28.15", "S40.G28.15.001", "205", message, null, action))
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
	  } // Fin de la classe CCH13.00

    /// <summary>
    /// Contrôle CCH14.00
    /// </summary>
    [Serializable]
    private class CCH14 : SxxControleDonnee
    {
	    internal CCH14(SxxDonnee rubrique) : base(rubrique)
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
		    get {	return 4; }
	    }

	    protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
	    {
        // Same rule as CCH13 for code 206 against S40.G28.15.001.
        if (valeur == "206")
        {
          RubriqueGroupe progElementSalaire = rubrique.FindAncetre("S40.G01.00"); // Recherche parmi les ancêtres
          if (progElementSalaire != null)
          {
            // On cherche un groupe S40.G28.15 dont le code type de rubrique vaut 206
            if (progElementSalaire.ExistsGroupeDescendantContenantValeur("S40.G28.15", "S40.G28.15.001", "206", message, null, action))
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
	  } // Fin de la classe CCH14.00

    /// <summary>
    /// Contrôle CCH15.00
    /// </summary>
    [Serializable]
    private class CCH15 : SxxControleDonnee
    {
	    internal CCH15(SxxDonnee rubrique) : base(rubrique)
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
		    get {	return 5; }
	    }

	    protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur,
        RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
	    {
        // Same rule as CCH13 for code 215 against S40.G28.15.001.
        if (valeur == "215")
        {
          RubriqueGroupe progElementSalaire = rubrique.FindAncetre("S40.G01.00"); // Recherche parmi les ancêtres
          if (progElementSalaire != null)
          {
            // On cherche un groupe S40.G28.15 dont le code type de rubrique vaut 215
            if (progElementSalaire.ExistsGroupeDescendantContenantValeur("S40.G28.15", "S40.G28.15.001", "215", message, null, action))
            {
              rubriqueErreur = CreateRubriqueErreur(rubrique);
              return false;
            }
          }
        }
        return true;
      }
	  } // Fin de la classe CCH15.00
  } // Fin de la classe S48_G47_15_001
} // fin du namespace AlteTra.CalculsDADSU.Cahier
