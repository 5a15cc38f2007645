using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G47_00_001_009 : SxxDonnee
    {
        public S65_G47_00_001_009(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

		/// <summary>
		/// Scans the selected groups and returns true on the first "02" or "03". A missing
		/// ancestor, no group with S47.G05.05, or codes like "01" leave the field optional.
		/// </summary>
		protected override Boolean EstObligatoireConditionnelBis(
			RubriqueBase	    rubrique      ,
            MessageDADSU_Cahier	message       ,
            List<RubriqueBase>	rubriquesFiltrees  ,
            SxxBase.Action      action        ,
            Boolean pourEclatement)
		{
            RubriqueGroupe rubriqueDsnP20 =
               rubrique.FindAncetre("S30.G01.00");
            if (rubriqueDsnP20 != null)
            {
                List<RubriqueGroupe> rubriquesS40 =
                    rubriqueDsnP20.FindGroupesDescendantsContenantSousGroupe(
                        "S40.G01.00" ,
                        "S47.G05.05" ,
                        message      ,
                        rubriquesFiltrees   ,
                        action);

                foreach (RubriqueGroupe rubriqueS40 in rubriquesS40)
                {
                    // La convention est obligatoirement renseignée lorsqu'il s'agit
                    // d'une rupture conventionnelle
                    String cdMtvRuptConv = rubriqueS40.FindValeurDonneeDescendant_AsString("S40.G15.10.013.002",
                        message,
                        rubriquesFiltrees,
                        action);
                    // Only these two exact strings count; a null or empty code does not.
                    if (cdMtvRuptConv ==  "02" || cdMtvRuptConv ==  "03")
                    {
                        return true;
                    }
                }
            }
			return false;
		}

        #region Controles
        #region CCH
        #region CCH11
        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(
                SxxDonnee rubrique
                )
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }

            protected override bool Validation(
                String valeur,
                ref RubriqueErreur rubriqueErreur,
                RubriqueBase rubrique,
                MessageDADSU_Cahier message,
                SxxBase.Action action,
                Boolean pourEclatement)
            {
                // Nothing is checked for an empty or null value, which always passes.
                if (!String.IsNullOrEmpty(valeur))
                {
                    RubriqueGroupe rubriqueDsnP20
                        = rubrique.FindAncetre("S30.G01.00");
                    if (rubriqueDsnP20 !=  null)
                    {
                        List<RubriqueGroupe> rubriquesP40
                            = rubriqueDsnP20.FindGroupesDescendantsContenantSousGroupe(
                            "S40.G01.00" ,
                            "S47.G05.05" ,
                            message      ,
                            null         ,
                            action);

                        // Without any S40 group holding S47.G05.05 the filled value is accepted.
                        if (rubriquesP40.Count > 0)
                        {
                            foreach (RubriqueGroupe rubriqueP40 in rubriquesP40)
                            {
                                // La convention est obligatoirement renseignée lorsqu'il s'agit
                                // d'une rupture conventionnelle
                                String conventionType = rubriqueP40.FindValeurDonneeDescendant_AsString("S40.G15.10.013.002",
                                    message,
                                    rubrique,
                                    action);
                                // The first group carrying either code accepts the value; later
                                // groups are not read.
                                if (conventionType ==  "02" || conventionType ==  "03")
                                {
                                    return true;
                                }
                            }

                            // For example, two groups with "01" and an empty code both fail to
                            // match, so the filled value is refused here.
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;

                        }
                    }
                }
                return true;
            }
        }
        #endregion CCH1
        #endregion CCH
        #endregion Controles
    }
}
