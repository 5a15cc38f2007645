using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S45_G01_00 : SxxGroupe
    {
        #region Constructeurs

        public S45_G01_00(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
            
        #endregion
	
        #region Redefinitions

        /// <summary>Complément de la régle L31</summary>
        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            // EstDansMessageConditionnelBis possède 2 appels : pendant le parcours du cahier pour rechercher l'appartenance :(
            // a) d'une rubrique aux rubriques a controler
            // b) d'une rubrique aux rubriques à compléter
            // c'est pas joli mais moins pire que modifier toute la smécanique pour ajouter les rubriquesFiltrees qui est null quelquesoit l'appel
            if (action == SxxBase.Action.Envoi || action == SxxBase.Action.Controle)
            {
                // During Envoi and Controle the field belongs to the message only if a descendant
                // S45.G05.00 group holds a value for S45.G05.00.005; other actions always include
                // it.
                return rubrique.ExistsGroupeDescendantContenantValeurPresente("S45.G05.00", "S45.G05.00.005", message, rubriquesFiltrees, action);
            }
            // For Edition and Completion, rubriquesFiltrees is not used and the rubrique always
            // counts as in the message.
            return true;
        }
           
        /// <summary> Vérifie si la rubrique est obligatoire ou pas quand elle n'a pas de scenario défini</summary>
        /// <param name="rubrique">rubrique à tester</param>
        /// <param name="message">message contenant cette rubrique</param>
        /// <param name="rubriquesFiltrees">liste déjà filtrées de rubriques (à fournir quand nécessaire pour des questions de performances)</param>
        /// <param name="action">action : Envoi, Edition, Controle ou Completion</param>
        /// <returns>indication si la rubrique est obligatoire ou pas</returns>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            //obligatoire si un groupe de type S45.G05.00.005 sous S45.G01.00 existe avec des valeurs non vides
            return rubrique.ExistsGroupeDescendantContenantValeurPresente("S45.G05.00", "S45.G05.00.005", message, rubriquesFiltrees, action);
        }
            
        #endregion
	}
}
