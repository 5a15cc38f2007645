/*
 * Links this field to a non-empty S40.G10.10.006 in certain S40.G01.00 groups: those under the
 * S30.G01.00 ancestor that contain an S47.G05.05 subgroup. The obligation override requires the
 * field when at least one such group has that code filled. The CCH11 control, of gravity 1 and
 * Indice 1, refuses a filled value when such groups exist but none has the code. The obligation
 * search passes rubriquesFiltrees, while the control passes null and the field itself.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G47_00_001_002 : SxxDonnee
    {
        public S65_G47_00_001_002(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        /// <summary>
        /// Returns true at the first selected S40 group with a non-empty S40.G10.10.006. A missing
        /// ancestor, an empty list or codes that are all empty give false.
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
                    rubriqueDsnP20.FindGroupesDescendantsContenantSousGroupe("S40.G01.00",
                    "S47.G05.05" ,
                    message         ,
                    rubriquesFiltrees    ,
                    action);

                foreach (RubriqueGroupe rubriqueS40 in rubriquesS40)
                {
                    // Le montant de base n'est renseigné que si le code type de rupture est renseigné
                    String cdtypRupt = rubriqueS40.FindValeurDonneeDescendant_AsString("S40.G10.10.006", message, rubriquesFiltrees, action);
                    if (!String.IsNullOrEmpty(cdtypRupt))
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
                // An empty or null value is accepted at once; only a filled value is checked.
                if (!String.IsNullOrEmpty(valeur))
                {
                    RubriqueGroupe rubriqueDsnP20
                        = rubrique.FindAncetre("S30.G01.00");
                    if (rubriqueDsnP20 != null)
                    {
                        List<RubriqueGroupe> rubriquesP40
                            = rubriqueDsnP20.FindGroupesDescendantsContenantSousGroupe("S40.G01.00",
                            "S47.G05.05",
                            message,
                            null,
                            action);

                        // With no S40 group holding S47.G05.05 the filled value is accepted, so
                        // the error below needs at least one such group.
                        if (rubriquesP40.Count > 0)
                        {
                            foreach (RubriqueGroupe rubriqueP40 in rubriquesP40)
                            {
                                // Le montant de base n'est renseigné que si le code type de rupture est renseigné
                                String cdtypRupt = rubriqueP40.FindValeurDonneeDescendant_AsString("S40.G10.10.006", message, rubrique, action);
                                // One group with a filled code is enough to accept the value.
                                if (!String.IsNullOrEmpty(cdtypRupt))
                                {
                                    return true;
                                }
                            }

                            // Reached when groups exist but every one has an empty S40.G10.10.006.
                            // For example, two groups both lacking the code make a filled value
                            // fail.
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;

                        }
                    }
                }
                return true;
            }
        }
        #endregion CCH11
        #endregion CCH

        #endregion Controles
    }
}
