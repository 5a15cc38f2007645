namespace AlteTra.CalculsDADSU.Cahier
{
    using Donnees;
    using Main;
    using System;
    using System.Xml;

    /// <summary>
    /// </summary>
    [Serializable()]
    public class S47_G15_05 : SxxGroupe
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S47_G15_05(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #region SxxGroupe Members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="rubrique"></param>
        /// <param name="message"></param>
        /// <param name="rubriquesFiltrees"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        protected override Boolean EstDansMessageConditionnel(RubriqueBase rubrique, MessageDADSU_Cahier message, System.Collections.Generic.List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
			RubriqueGroupe groupeActivite = rubrique.FindAncetre("S40.G01.00");
			if (groupeActivite != null)
			{
				String code = groupeActivite.FindValeurDonneeDescendant_AsString("S40.G01.00.004.001", message, rubriquesFiltrees, action);
				// Exact string equality is used, so a value such as "0134" or " 134" does not
				// match.
				if (code == "134" || code == "136")
				{
					return true;
				}
			}

			return false;
		}
        #endregion
    }
}
