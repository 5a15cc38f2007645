using System;
using System.Xml;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G47.06.003.002 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// End date field; its single control compares it with the sibling start date
	/// S48.G47.06.003.001.
	/// </summary>
	[Serializable]
	public class S48_G47_06_003_002 : SxxDonnee
	{
     /// <summary>
     /// Constructeur paramétré, utilisé uniquement lors du parsing.
     /// C'est la seule méthode appelée par le parseur
     /// </summary>
	   public  S48_G47_06_003_002(SxxGroupe parent, XmlElement element) : base(parent, element)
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
        // Date de fin doit être supérieure ou égale à la date de début s'il y en a une
        DateTime? dateFin = DADSUDateHelper.StringToNullableDateTime(valeur);
        // An empty or unparsable end date skips the check, so only a present date can fail.
        if (dateFin != null)
        {
          DateTime? dateDebut = rubrique.FindValeurDonneeSoeur_AsDateTime("S48.G47.06.003.001", message, null, action);
          // Equal dates pass; only an end strictly before the start is an error, and a missing
          // start passes.
          if (dateDebut != null && dateFin < dateDebut) {
            rubriqueErreur = CreateRubriqueErreur(rubrique);
            return false;
          }
        }
        return true;
      }
	  } // Fin de la classe CCH11.00
  } // Fin de la classe S48_G47_06_003_002
} // fin du namespace AlteTra.CalculsDADSU.Cahier
