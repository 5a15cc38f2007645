/*
 * Exposes a group through its NIC, read from the value memorised under S70.G05.00.001. Its
 * RaisonSociale and Label come from the establishment that DADSUBase finds for that NIC, and a
 * list of beneficiaries is filled from inside the assembly through AddBeneficiaireHonoraires.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Fiches
{
    /// <summary>
    /// Établissement versant des honoraires et liste de ses bénéficiaires.
    /// </summary>
    [System.SerializableAttribute()]
    public class FEtablissementVersantHonoraires : FAncetre
    {
        public const string ListeBeneficiairesHonoraires_Name = "BeneficiairesHonoraires";

        List<FBeneficiaireHonoraires> _beneficiairesHonoraires = new List<FBeneficiaireHonoraires>();

        public FEtablissementVersantHonoraires(DADSUBase dadsu, RubriqueGroupe groupe)
            : base(dadsu, groupe)
        {
        }

        public String Nic
        {
            get
            {
                return GetValeur("S70.G05.00.001");
            }
        }

        public String RaisonSociale
        {
            get 
            {
                // Each read recomputes the NIC and repeats the lookup; when no establishment
                // matches, RaisonSociale and therefore Label are null.
                FEtablissement etablissement = Dadsu.GetEtablissementOfNic(Nic);
                if (etablissement != null)
                    return etablissement.RaisonSociale;
                else
                    return null;
            }
        }

        public override string Label
        {
            get { return this.RaisonSociale; }
        }

        internal void AddBeneficiaireHonoraires(FBeneficiaireHonoraires beneficiaire)
        {
            _beneficiairesHonoraires.Add(beneficiaire);
        }

        public List<FBeneficiaireHonoraires> BeneficiairesHonoraires
        {
            // Returns the live list, so changes made by callers show up in this object.
            get { return _beneficiairesHonoraires; }
        }
    }
}
