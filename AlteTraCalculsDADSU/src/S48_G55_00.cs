using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G55.00 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Group that becomes mandatory depending on the salary element type of the enclosing
	/// S40.G01.00.
	/// </summary>
	[Serializable]
	public class S48_G55_00 : SxxGroupe
  {
    /// <summary>
    /// Constructeur paramétré, utilisé uniquement lors du parsing.
    /// C'est la seule méthode appelée par le parseur
    /// </summary>
    public S48_G55_00(SxxGroupe parent, XmlElement element) : base(parent, element) { }

    /// <summary>
    /// I/ sont renseignés si la rubrique S40.G01.00.004.001 de l'élément de salaire 
    /// a l'une de ces valeurs : "008,010,012,014,134,136,138"
    /// </summary>
    protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, 
          List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
    {
      // On récupère l'élément de salaire dans lequel se trouve le groupe pour connaitre le type d'élément de salaire
      RubriqueGroupe programmeElementSalaire = rubrique.FindAncetre("S40.G01.00");  // Recherche parmi les ancêtres
      // Outside an S40.G01.00 ancestor the group is never conditionally mandatory.
      if (programmeElementSalaire != null)
      {
        string typeElementSalaire = programmeElementSalaire.FindValeurDonneeDescendant_AsString("S40.G01.00.004.001", message, rubriquesFiltrees, action);
        // Only these seven type codes make the group mandatory; an empty or other type returns
        // false.
        if (typeElementSalaire == "008" || typeElementSalaire == "010" || typeElementSalaire == "012" ||
            typeElementSalaire == "014" || typeElementSalaire == "134" || typeElementSalaire == "136" ||
            typeElementSalaire == "138")
        {
          // L'obligatoire de cette rubrique (son statut d'obligatoire conditionnel) est traité
          return true;
        }
      }
      return false;
    }
  } // Fin de la classe S48_G55_00
} // fin du namespace AlteTra.CalculsDADSU.Cahier
