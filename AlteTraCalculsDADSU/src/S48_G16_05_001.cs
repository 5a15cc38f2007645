using System;
using System.Xml;

using AlteTra.CalculsDADSU.Tools;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

// ATTENTION : DADSU Cahier S48.G16.05.001 n'a pas de GUID
// NE PAS L'AJOUTER QUAND LA ROUTINE generateCodeRubrique.js SERA RELANCEE

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Field with no checks of its own: the constructor only hands the XML element to the base
	/// class, so any validation comes from the base type.
	/// </summary>
	[Serializable]
	public class S48_G16_05_001 : SxxDonnee
	{
     /// <summary>
     /// Constructeur paramétré, utilisé uniquement lors du parsing.
     /// C'est la seule méthode appelée par le parseur
     /// </summary>
	   public  S48_G16_05_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{}
 
   
	  } // Fin de la classe S48_G16_05_001
} // fin du namespace AlteTra.CalculsDADSU.Cahier
