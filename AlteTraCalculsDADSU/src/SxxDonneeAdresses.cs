/*
 * Address fields are checked here and decided to be French or foreign. The shared base works out
 * the numbers of sibling fields in the same address group, limits which characters are allowed and
 * where separators may go, and reads the sibling country code to tell a French address from a
 * foreign one. Each field-specific subclass adds its controls in its constructor. Those controls
 * make the field mandatory or forbidden depending on that French/foreign result. The numbered
 * S30_G01_00_008_xxx classes only inherit from those bases. The country-code field also leaves
 * French codes out of the output and refuses a regular expression when its element is read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Base for every address field; the sibling-number properties below only work when this
    /// field's own number sits one dot-level below its address group.
    /// </summary>
    [Serializable]
    public class SxxDonneeAdresse : SxxDonnee
    {
        protected string NumeroRubriqueAdresse
        {
            get
            {
                string numero = this.Numero;
                int pos = this.Numero.LastIndexOf('.');
                if (pos > 0)
                {
                    numero = this.Numero.Substring(0, pos);
                }

                return numero;
            }
        }

        internal string NumeroRuriqueAdresseComplement
        {
            get { return this.NumeroRubriqueAdresse + ".001"; }
        }

        internal string NumeroRuriqueAdresseVoie
        {
            get { return this.NumeroRubriqueAdresse + ".006"; }
        }

        internal string NumeroRuriqueAdresseInseeCommune
        {
            get { return this.NumeroRubriqueAdresse + ".007"; }
        }

        internal string NumeroRuriqueAdresseServiceDistribution
        {
            get { return this.NumeroRubriqueAdresse + ".009"; }
        }

        internal string NumeroRuriqueAdresseCodePostal
        {
            get { return this.NumeroRubriqueAdresse + ".010"; }
        }

        internal string NumeroRuriqueAdresseLocalite
        {
            get { return this.NumeroRubriqueAdresse + ".012"; }
        }

        /// <summary>
        /// Used by EstAdresseFrancaise, so every French/foreign decision in this file goes through
        /// the sibling ending in ".013".
        /// </summary>
        internal string NumeroRuriqueAdresseCodePays
        {
            get { return this.NumeroRubriqueAdresse + ".013"; }
        }

        internal string NumeroRuriqueAdresseNomPays
        {
            get { return this.NumeroRubriqueAdresse + ".014"; }
        }

        internal string NumeroRuriqueAdresseCodeDistributionEtranger
        {
            get { return this.NumeroRubriqueAdresse + ".016"; }
        }

        internal string NumeroRuriqueAdresseIdentiteDestinataire
        {
            get { return this.NumeroRubriqueAdresse + ".017"; }
        }

        public SxxDonneeAdresse(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        /// <summary>
        /// Address fields share one allowed-character set; the locality field swaps in its own set
        /// further down.
        /// </summary>
        protected override List<char> GetListeCaracteresAutorises()
        {
            return CaracteresAutorisesAdresses.Instance;
        }

        /// <summary>
        /// Apostrophe, space, hyphen and dot may not start or end the value, or appear next to each
        /// other ("." followed by space is passed to the helper as an extra pair). The checks run
        /// in order and the first failure sets rubriqueErreur and returns false, so only one error
        /// is reported per value.
        /// </summary>
        protected override bool ValideChaineSpecifique(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
        {
            List<char> listeSeparateurs = new List<char>();
            listeSeparateurs.Add('\'');
            listeSeparateurs.Add(' ');
            listeSeparateurs.Add('-');
            listeSeparateurs.Add('.');

            if (DADSUChaineHelper.PremierCaractereInterdit(valeur, listeSeparateurs))
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurAdressePremierCaractereInvalide, DADSUMessages.AdressePremierCaractereInvalide);
                return false;
            }

            if (DADSUChaineHelper.DernierCaractereInterdit(valeur, listeSeparateurs))
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurAdresseDernierCaractereInvalide, DADSUMessages.AdresseDernierCaractereInvalide);
                return false;
            }
            
            if (DADSUChaineHelper.DeuxCaracteresInterditsConsecutifs(valeur, listeSeparateurs, new string[]{". "}))
            {
                rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurAdresseCaracteresConsecutifsInvalide, DADSUMessages.AdresseCaracteresConsecutifInvalide);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delegates to DADSUAdresseHelper so the controls and the country-code field use the same
        /// test.
        /// </summary>
        internal bool EstCodePaysFrance(string codePays)
        {
            return DADSUAdresseHelper.EstCodePaysFrance(codePays);
        }

        /// <summary>
        /// Reads the value of the sibling country-code field relative to the rubrique being
        /// checked. The French/foreign result is whatever DADSUAdresseHelper says about that value.
        /// </summary>
        internal bool EstAdresseFrancaise(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            string code = rubrique.FindValeurDonneeSoeur_AsString(this.NumeroRuriqueAdresseCodePays, message, rubriquesFiltrees, action);
            return EstCodePaysFrance(code);
        }

        /// <summary>
        /// Plain negation, so any country code the helper does not call French counts as foreign.
        /// </summary>
        internal bool EstAdresseEtrangere(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            return !EstAdresseFrancaise(rubrique, message, rubriquesFiltrees, action);
        }
    }

    /// <summary>
    /// Adds no controls; only the base character and separator rules apply.
    /// </summary>
    [Serializable]
    public class SxxDonneeAdresseComplement : SxxDonneeAdresse
    {
        public SxxDonneeAdresseComplement(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
    }
    [Serializable]
    public class S30_G01_00_008_001 : SxxDonneeAdresseComplement
	{
        public S30_G01_00_008_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
    }

    [Serializable]
    public class SxxDonneeAdresseVoie : SxxDonneeAdresse
    {
        public SxxDonneeAdresseVoie(SxxGroupe parent, XmlElement element)
            : base(parent, element) { }
    }

    [Serializable]
    public class S30_G01_00_008_006 : SxxDonneeAdresseVoie
    {
        public S30_G01_00_008_006(SxxGroupe parent, XmlElement element)
            : base(parent, element) { }
    }

    /// <summary>
    /// The commune code gets one control, which forbids it on foreign addresses.
    /// </summary>
    [Serializable]
    public class SxxDonneeAdresseInseeCommune : SxxDonneeAdresse
    {
        public SxxDonneeAdresseInseeCommune(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
            //Ajout Controles Generiques
            this.Controles.Add(new CCH01(this));
        }

        /// <summary>
        /// Gravite 0 and Indice 1; the error code comes from SxxControleAdresse as "Adresse." plus
        /// CodeControle.
        /// </summary>
        [Serializable]
        private class CCH01 : SxxControleAdresse
        {
            internal CCH01(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 0; } }
            protected override int Indice { get { return 1; } }

            /// <summary>
            /// An empty value always passes. A filled value fails only when the sibling country
            /// code marks the address as foreign. Null is passed for the filtered-rubrique list.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if(!String.IsNullOrEmpty(valeur))
                {
                    SxxDonneeAdresse R = this.Rubrique as SxxDonneeAdresse;
                    if (R.EstAdresseEtrangere(rubrique, message, null, action))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
                        return false;
                    }
                }
            
                return true;
            }
        }
    }
    
    /// <summary>
    /// Shared base for the address controls; it puts "Adresse." in front of each control's code, so
    /// errors from different fields stay apart by their CodeControle.
    /// </summary>
    [Serializable]
    internal abstract class SxxControleAdresse : SxxControleDonnee
    {
        internal override string CodeErreur { get { return "Adresse." + this.CodeControle; } }
        internal SxxControleAdresse(SxxDonnee rubrique) : base(rubrique) { }
    }

    [Serializable]
    public class S30_G01_00_008_007 : SxxDonneeAdresseInseeCommune
	{
        public S30_G01_00_008_007(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
    }
    
    [Serializable]
    public class SxxDonneeAdresseServiceDistribution : SxxDonneeAdresse
    {
        public SxxDonneeAdresseServiceDistribution(SxxGroupe parent, XmlElement element)
            : base(parent, element) { }
    }

    [Serializable]
    public class S30_G01_00_008_009 : SxxDonneeAdresseServiceDistribution
	{
        public S30_G01_00_008_009(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
    }

    /// <summary>
    /// The postal code is mandatory for a French address (CCH02) and forbidden for a foreign one
    /// (CCH05).
    /// </summary>
    [Serializable]
    public class SxxDonneeAdresseCodePostal : SxxDonneeAdresse
    {
        public SxxDonneeAdresseCodePostal(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
            this.Controles.Add(new CCH02(this));
            this.Controles.Add(new CCH05(this));
		}

        [Serializable]
        private class CCH02 : SxxControleAdresse
        {
            internal CCH02(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 0; } }
            protected override int Indice { get { return 2; } }

            /// <summary>
            /// Only an empty value can fail: an empty postal code on a French address yields a
            /// mandatory-value error, and a filled one always passes here.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if(String.IsNullOrEmpty(valeur) )
                {
                    SxxDonneeAdresse R = this.Rubrique as SxxDonneeAdresse;
                    if (R.EstAdresseFrancaise(rubrique, message, null, action))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                        return false;
                    }
                }
            
                return true;
            }
        }
        [Serializable]
        private class CCH05 : SxxControleAdresse
        {
            internal CCH05(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 0; } }
            protected override int Indice { get { return 5; } }

            /// <summary>
            /// A filled postal code is rejected first when the address is foreign. It is then
            /// rejected when the sibling foreign distribution code (".016") is also filled, so both
            /// cannot be present together. Both cases give the same not-allowed error, and an empty
            /// value passes.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!String.IsNullOrEmpty(valeur))
                {
                    SxxDonneeAdresse R = this.Rubrique as SxxDonneeAdresse;
                    if (R.EstAdresseEtrangere(rubrique, message, null, action))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
                        return false;
                    }

                    String codeDistrib = rubrique.FindValeurDonneeSoeur_AsString(R.NumeroRuriqueAdresseCodeDistributionEtranger, message, null, action);
                    if (!String.IsNullOrEmpty(codeDistrib))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
                        return false;
                    }
                }

                return true;
            }
        }
	}

    [Serializable]
    public class S30_G01_00_008_010 : SxxDonneeAdresseCodePostal
    {
        public S30_G01_00_008_010(SxxGroupe parent, XmlElement element)
            : base(parent, element) { }
    }

    /// <summary>
    /// The locality uses its own allowed-character set and is mandatory when the address is French.
    /// </summary>
    [Serializable]
    public class SxxDonneeAdresseLocalite : SxxDonneeAdresse
    {
        public SxxDonneeAdresseLocalite(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
            this.Controles.Add(new CCH01(this));
        }

        protected override List<char> GetListeCaracteresAutorises()
        {
            return CaracteresAutorisesAdressesLocalites.Instance;
        }

        [Serializable]
        private class CCH01 : SxxControleAdresse
        {
            internal CCH01(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 0; } }
            protected override int Indice { get { return 1; } }

            /// <summary>
            /// An empty locality fails only on a French address; a filled one always passes this
            /// control.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if(String.IsNullOrEmpty(valeur) )
                {
                    SxxDonneeAdresse R = this.Rubrique as SxxDonneeAdresse;
                    if (R.EstAdresseFrancaise(rubrique, message, null, action))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                        return false;
                    }
                }
            
                return true;
            }
        }
    }

    [Serializable]
    public class S30_G01_00_008_012 : SxxDonneeAdresseLocalite
	{
        public S30_G01_00_008_012(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{ }
    }

    /// <summary>
    /// The country code is itself the field that the other address controls read to decide French
    /// versus foreign.
    /// </summary>
    [Serializable]
    public class SxxDonneeAdresseCodePays : SxxDonneeAdresse
    {
        public SxxDonneeAdresseCodePays(SxxGroupe parent, XmlElement element) : base(parent, element) {}

        /// <summary>
        /// A French country code is written as null, so French addresses leave this field out of
        /// the output; any other code is written unchanged.
        /// </summary>
        protected override string ValeurPourFichierSpecifique(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message)
        {
            if (DADSUAdresseHelper.EstCodePaysFrance(valeur))
            {
                return null;
            }

            return valeur;
        }

        /// <summary>
        /// Throws when the field has a regular expression once its element is read, which stops
        /// setup of this field instead of letting it run with a pattern.
        /// </summary>
        protected override void ElementLu(XmlElement element)
        {
            if (!String.IsNullOrEmpty(this.ExpressionReguliere))
            {
                throw new Exception("La rubrique " + this.Numero + " (code pays) ne devrait pas avoir d'expression régulière");
            }
        }
	}

    [Serializable]
    public class S30_G01_00_008_013 : SxxDonneeAdresseCodePays
	{
        public S30_G01_00_008_013(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
    }

    /// <summary>
    /// This mirrors the postal code: mandatory for a foreign address (CCH01) and forbidden for a
    /// French one (CCH02).
    /// </summary>
    [Serializable]
    public class SxxDonneeAdresseCodeDistributionEtranger : SxxDonneeAdresse
    {
        public SxxDonneeAdresseCodeDistributionEtranger(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            this.Controles.Add(new CCH01(this));
            this.Controles.Add(new CCH02(this));
        }

        [Serializable]
        private class CCH01 : SxxControleAdresse
        {
            internal CCH01(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 0; } }
            protected override int Indice { get { return 1; } }

            /// <summary>
            /// Only an empty value can fail, and only when the address is foreign.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (String.IsNullOrEmpty(valeur))
                {
                    SxxDonneeAdresse R = this.Rubrique as SxxDonneeAdresse;
                    if (R.EstAdresseEtrangere(rubrique, message, null, action))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                        return false;
                    }
                }

                return true;
            }
        }

        [Serializable]
        private class CCH02 : SxxControleAdresse
        {
            internal CCH02(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 0; } }
            protected override int Indice { get { return 2; } }

            /// <summary>
            /// Only a filled value can fail, and only when the address is French.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!String.IsNullOrEmpty(valeur))
                {
                    SxxDonneeAdresse R = this.Rubrique as SxxDonneeAdresse;
                    if (R.EstAdresseFrancaise(rubrique, message, null, action))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
                        return false;
                    }
                }

                return true;
            }
        }
    }

    [Serializable]
    public class S30_G01_00_008_016 : SxxDonneeAdresseCodeDistributionEtranger
	{
        public S30_G01_00_008_016(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}		
    }

    /// <summary>
    /// Adds no controls; only the base address character and separator rules apply.
    /// </summary>
    [Serializable]
    public class SxxDonneeAdresseIdentiteDestinataire : SxxDonneeAdresse
    {
        public SxxDonneeAdresseIdentiteDestinataire(SxxGroupe parent, XmlElement element)
            : base(parent, element) { }
    }

    [Serializable]
    public class S30_G01_00_008_017 : SxxDonneeAdresseIdentiteDestinataire
	{
        public S30_G01_00_008_017(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{}
    }
}
