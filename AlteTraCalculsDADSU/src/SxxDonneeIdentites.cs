/*
 * Name and first-name fields are checked here. The shared base restricts the allowed characters
 * and which separators may start or end the value. The name subclass adds rules on consecutive
 * separators, an optional allowance for one "--" double-name joint, and an optional ban on leading
 * civility titles. The first-name subclass adds only the consecutive-separator rule. Some numbered
 * fields, whenever their value changes, copy it into their "S30.G01.00" ancestor group.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
	public class SxxDonneeIdentite : SxxDonnee
	{
		public SxxDonneeIdentite(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}

        protected override List<char> GetListeCaracteresAutorises()
        {
            return CaracteresAutorisesIdentites.Instance;
        }

        /// <summary>
        /// The separator list grows between the two checks. Hyphen or space may not start the
        /// value, and hyphen, space or apostrophe may not end it. So "'ABC" passes the first check,
        /// while "ABC'" fails the second.
        /// </summary>
        protected override bool ValideChaineSpecifique(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            List<char> listeSeparateurs = new List<char>();
            listeSeparateurs.Add('-');
            listeSeparateurs.Add(' ');
            if (DADSUChaineHelper.PremierCaractereInterdit(valeur, listeSeparateurs))
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurIdentitePremierCaractereInvalide);
                return false;
            }

            listeSeparateurs.Add('\'');
            if (DADSUChaineHelper.DernierCaractereInterdit(valeur, listeSeparateurs))
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurIdentiteDernierCaractereInvalide);
                return false;
            }

            return true;
        }
	}

    [Serializable]
    public class SxxDonneeIdentiteNom : SxxDonneeIdentite
    {
        /// <summary>
        /// Set once by the constructor. They choose whether a single "--" is accepted and whether
        /// civility prefixes are refused.
        /// </summary>
        private bool doubleNom;
        private bool debutCiviliteInterdit;

        public SxxDonneeIdentiteNom(SxxGroupe parent, XmlElement element, bool doubleNom, bool debutCiviliteInterdit)
            : base(parent, element)
        {
            this.doubleNom = doubleNom;
            this.debutCiviliteInterdit = debutCiviliteInterdit;
        }

        /// <summary>
        /// The base start/end checks run first, and their error is kept if they fail. The rules
        /// below only apply to values that pass them.
        /// </summary>
        protected override bool ValideChaineSpecifique(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            List<char> listeSeparateurs = new List<char>();
            listeSeparateurs.Add(' ');
            listeSeparateurs.Add('-');
            listeSeparateurs.Add('\'');
            
            if (!base.ValideChaineSpecifique(valeur, ref rubriqueErreur, rubrique, message))
                return false;

            if (this.doubleNom)
            {
                // With double names allowed, "--" is passed to the helper as an extra pair
                // alongside the separators. The split then counts joints: "DUPONT--DURAND" gives 2
                // parts and passes, while "A--B--C" gives 3 parts and fails with the same error
                // code.
                if (DADSUChaineHelper.DeuxCaracteresInterditsConsecutifs(valeur, listeSeparateurs, new string[] { "--" }))
                {
                    rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurIdentiteNomCaracteresConsecutifsInvalide);
                    return false;
                }

                string[] liste = valeur.Split(new string[] { "--" }, StringSplitOptions.None);
                if (liste.Length > 2)
                {
                    rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurIdentiteNomCaracteresConsecutifsInvalide);
                    return false;
                }
            }
            else
            {
                // Without the double-name option no pair is passed, so the helper gets only the
                // separator list.
                if (DADSUChaineHelper.DeuxCaracteresInterditsConsecutifs(valeur, listeSeparateurs))
                {
                    rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurIdentiteNomCaracteresConsecutifsInvalide);
                    return false;
                }
            }

            if (this.debutCiviliteInterdit)
            {
                // Each prefix ends with a space, so "MR DUPONT" matches "MR " but "MRAZ" does not.
                List<string> listeDebutSansEspace = new List<string>();
                listeDebutSansEspace.Add("MR ");
                listeDebutSansEspace.Add("MME ");
                listeDebutSansEspace.Add("MLLE ");
                listeDebutSansEspace.Add("MLE ");
                listeDebutSansEspace.Add("MONSIEUR ");
                listeDebutSansEspace.Add("MADAME ");
                listeDebutSansEspace.Add("MADEMOISELLE ");
                if (DADSUChaineHelper.DebutChaineInterdit(valeur, listeDebutSansEspace, true))
                {
                    rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurIdentiteNomDebutCiviliteInvalide);
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A surname with double names and the civility ban both switched on.
    /// </summary>
    [Serializable]
    public class S30_G01_00_002 : SxxDonneeIdentiteNom
    {
        public S30_G01_00_002(SxxGroupe parent, XmlElement element) 
			: base(parent, element, true, true)
		{}

        /// <summary>
        /// Stores this field's current value in the "S30.G01.00" ancestor under the field number.
        /// It reads rubrique.Valeur rather than the newValeur argument, and does nothing when there
        /// is no such ancestor.
        /// </summary>
        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            RubriqueGroupe G01_00 = rubrique.FindAncetre("S30.G01.00");
            if (G01_00 != null)
            {
                G01_00.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
            }
        }
    }

    [Serializable]
    public class SxxDonneeIdentitePrenom : SxxDonneeIdentite
    {
        public SxxDonneeIdentitePrenom(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        /// <summary>
        /// The base start/end checks run first. Then no two of space, hyphen and apostrophe may
        /// appear next to each other; first names get no double-name or civility option.
        /// </summary>
        protected override bool ValideChaineSpecifique(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            List<char> listeSeparateurs = new List<char>();
            listeSeparateurs.Add(' ');
            listeSeparateurs.Add('-');
            listeSeparateurs.Add('\'');
            if (!base.ValideChaineSpecifique(valeur, ref rubriqueErreur, rubrique, message))
                return false;
            if (DADSUChaineHelper.DeuxCaracteresInterditsConsecutifs(valeur, listeSeparateurs))
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurIdentiteNomCaracteresConsecutifsInvalide);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A first name that also copies its value into the "S30.G01.00" ancestor on each change.
    /// </summary>
    [Serializable]
    public class S30_G01_00_003 : SxxDonneeIdentitePrenom
	{
        public S30_G01_00_003(SxxGroupe parent, XmlElement element) 
			: base(parent, element)
		{}

        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            RubriqueGroupe G01_00 = rubrique.FindAncetre("S30.G01.00");
            if (G01_00 != null)
            {
                G01_00.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
            }
        }
	}

    [Serializable]
    public class S30_G01_00_004 : SxxDonneeIdentiteNom
	{
        public S30_G01_00_004(SxxGroupe parent, XmlElement element) : base(parent, element, true, true)
		{}

        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            RubriqueGroupe G01_00 = rubrique.FindAncetre("S30.G01.00");
            if (G01_00 != null)
            {
                G01_00.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
            }
        }
	}

    /// <summary>
    /// A first name with the standard checks only; unlike 003, it does not copy its value to the
    /// ancestor group.
    /// </summary>
    [Serializable]
    public class S30_G01_00_005 : SxxDonneeIdentitePrenom
	{
        public S30_G01_00_005(SxxGroupe parent, XmlElement element) 
			: base(parent, element)
		{}
	}

    [Serializable]
	public class S30_G01_00_006 : SxxDonneeIdentiteNom
	{
        public S30_G01_00_006(SxxGroupe parent, XmlElement element)
			: base(parent, element, true, true)
		{}
	}

    /// <summary>
    /// Derives straight from SxxDonnee, so none of the identity character or separator rules apply
    /// to this field.
    /// </summary>
    [Serializable]
	public class S30_G01_00_007 : SxxDonnee
	{
        public S30_G01_00_007(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }
}
