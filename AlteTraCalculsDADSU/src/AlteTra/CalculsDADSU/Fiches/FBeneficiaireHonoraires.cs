/*
 * Wraps a data group as one fee beneficiary record. The constructor finds the fee-paying
 * establishment from the ancestor group "S70.G05.00" and hands this record to it. Each identity
 * property reads one rubric value by its code. Label and the two classification methods are then
 * derived from which of those values are filled in. A natural person is identified by name fields
 * only, and a legal person by SIREN, NIC or company-name fields only.
 */
using System;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.Fiches
{
    [Serializable()]
    public class FBeneficiaireHonoraires : FAncetre
    {
        #region Propriétés membres

        private FEtablissementVersantHonoraires _etablissementVersantHonoraires;

        #endregion

        #region Propriétés

        public FEtablissementVersantHonoraires EtablissementVersantHonoraires
        {
            get
            {
                return _etablissementVersantHonoraires;
            }
        }

        #endregion

        #region Constructeurs

        public FBeneficiaireHonoraires(DADSUBase dadsu, RubriqueGroupe groupe)
            : base(dadsu, groupe)
        {
            // The establishment is resolved from the enclosing S70.G05.00 group rather than from
            // this group itself. The next line calls a method on the object found here, so this
            // lookup has to come first.
            _etablissementVersantHonoraires = dadsu.GetEtablissementVersantHonorairesOfGroupe(groupe.FindAncetre("S70.G05.00"));
            // The establishment is given this beneficiary during construction, so it sees the
            // record as soon as the object exists.
            _etablissementVersantHonoraires.AddBeneficiaireHonoraires(this);
        }

        #endregion

        #region Propriétés

        public String Siren
        {
            get
            {
                return this.GetValeur("S70.G10.00.003.001");
            }
        }

        public String Nic
        {
            get
            {
                return this.GetValeur("S70.G10.00.003.002");
            }
        }

        public String Siret
        {
            get
            {
                // Plain concatenation with no separator. If Nic is empty, the result is just the
                // SIREN. String.Format renders a null argument as an empty string.
                return String.Format("{0}{1}", this.Siren, this.Nic);
            }
        }

        public String RaisonSociale
        {
            get
            {
                return this.GetValeur("S70.G10.00.003.003");
            }
        }

        public String Nom
        {
            get
            {
                return this.GetValeur("S70.G10.00.002.001");
            }
        }

        public String Prenom
        {
            get
            {
                return this.GetValeur("S70.G10.00.002.002");
            }
        }

        // Raison sociale, ou à défaut nom et prénom
        public override String Label
        {
            get
            {
                // Falls back to "Nom Prenom" joined by one space. If both are empty as well, the
                // label is a single space.
                if (String.IsNullOrEmpty(this.RaisonSociale))
                    return String.Format("{0} {1}", this.Nom, this.Prenom);

                return this.RaisonSociale;
            }
        }

        #endregion
        #region Méthodes

        /// <summary>
        /// True only if at least one name field is filled and all three company identifiers are
        /// empty. A record with every field empty is neither a natural nor a legal person. So is a
        /// record that mixes a name with a SIREN.
        /// </summary>
        public Boolean EstPersonnePhysique()
        {
            // Absence de construction du numéro en SIREN + NIC
            if (    !String.IsNullOrEmpty(this.Nom)
                ||  !String.IsNullOrEmpty(this.Prenom)
            )
                if (    String.IsNullOrEmpty(this.Siren)
                    &&  String.IsNullOrEmpty(this.Nic)
                    &&  String.IsNullOrEmpty(this.RaisonSociale)
                )
                    return true;

            return false;
        }

        /// <summary>
        /// Mirrors EstPersonnePhysique: at least one of SIREN, NIC or company name must be filled,
        /// and both name fields must be empty.
        /// </summary>
        public Boolean EstPersonneMorale()
        {
            // Absence de nom et prénom
            if (    !String.IsNullOrEmpty(this.Siren)
                ||  !String.IsNullOrEmpty(this.Nic)
                ||  !String.IsNullOrEmpty(this.RaisonSociale)
            )
                if (    String.IsNullOrEmpty(this.Nom)
                    &&  String.IsNullOrEmpty(this.Prenom)
                )
                    return true;

            return false;
        }

        #endregion
    }
}
