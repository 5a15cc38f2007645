using System;
using System.Xml;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G55.00.002.002 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Date field that must not precede the sibling S48.G55.00.002.001.
	/// </summary>
	[Serializable]
	public class S48_G55_00_002_002 : SxxDonnee
	{
     /// <summary>
     /// Constructeur paramétré, utilisé uniquement lors du parsing.
     /// C'est la seule méthode appelée par le parseur
     /// </summary>
	   public  S48_G55_00_002_002(SxxGroupe parent, XmlElement element) : base(parent, element)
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
        DateTime? dateFinDADSU = DADSUDateHelper.StringToNullableDateTime(valeur);
        if (dateFinDADSU != null)
        {
          DateTime? dateCreationDADSU = rubrique.FindValeurDonneeSoeur_AsDateTime("S48.G55.00.002.001", message, null, action);
          if (dateCreationDADSU != null && dateFinDADSU < dateCreationDADSU)
          {
            rubriqueErreur = CreateRubriqueErreur(rubrique);
            return false;
          }
        }
        return true;
      }
	  } // Fin de la classe CCH11.00
  } // Fin de la classe S48_G55_00_002_002
} // fin du namespace AlteTra.CalculsDADSU.Cahier
