/*
 * Defines the rubric classes of the emitter group S10.G01.00 and of the S10.G01.01 and S10.G01.05
 * rubrics. Several emitter rubrics override OnValeurChanged, so each new value is copied onto the
 * DADSUBase object as the emitter SIREN, NIC or company name. The group itself hands its
 * RubriqueGroupe to SetEmetteur when fiches are created. Other rubrics replace the value written
 * to the message, or the technical value, with a constant or with state read from the DADSUBase.
 * Identifier rubrics register SIREN, NIC and zero-string controls in their constructors, and each
 * NIC check is given the number of the rubric that holds its SIREN.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S10_G01_00 : SxxGroupe
    {
        public S10_G01_00(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        /// <summary>
        /// For this group, creating the fiche consists only of handing the group to SetEmetteur on
        /// the declaration object; nothing is returned or kept here.
        /// </summary>
        internal override void CreationFiche(DADSUBase dadsu, AlteTra.CalculsDADSU.Donnees.RubriqueGroupe groupe)
        {
            dadsu.SetEmetteur(groupe);
        }
    }

    [Serializable]
    public class S10_G01_00_001_001 : SxxDonnee
    {
        public S10_G01_00_001_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Both checks take their logic from their base classes. As both carry the CSL type,
            // the Indice values 1 and 2 are what tell them apart.
            Controles.Add(new CSL11(this));
            Controles.Add(new CSL12(this));
        }

        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            // Each change overwrites SirenEmetteur with the new value, whatever it is, and the old
            // value is not consulted.
            rubrique.Dadsu.SirenEmetteur = newValeur;
        }

        [Serializable]
        class CSL11 : SxxControleSiren
        {
            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CSL;

            internal override int Gravite => 1;

            protected override int Indice => 1;
        }

        [Serializable]
        class CSL12 : SxxControleChaineAZero
        {
            internal CSL12(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CSL;

            internal override int Gravite => 1;

            protected override int Indice => 2;
        }
    }

    [Serializable]
    public class S10_G01_00_001_002 : SxxDonnee
    {
        public S10_G01_00_001_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // The NIC control and the zero-string control both use Indice 1 but carry different
            // types, CCH and CSL.
            Controles.Add(new CCH11(this));
            Controles.Add(new CSL11(this));
        }

        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            // Keeps NicEmetteur in step with this rubric, as the SIREN rubric does for
            // SirenEmetteur.
            rubrique.Dadsu.NicEmetteur = newValeur;
        }

        // Rappel : le cahier c'est contredit : il ne faut pas de contrôle CFZ en Rappel envoi erroné
        [Serializable]
        class CCH11 : SxxControleNic
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CCH;

            internal override int Gravite => 1;

            protected override int Indice => 1;

            /// <summary>
            /// Gives SxxControleNic the number of the emitter SIREN rubric S10.G01.00.001.001.
            /// Renumbering that rubric means changing this string as well.
            /// </summary>
            protected override string NumeroRubriqueSiren => "S10.G01.00.001.001";
        }

        [Serializable]
        class CSL11 : SxxControleChaineAZero
        {
            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            { }

            /// <summary>
            /// Shares Indice 1 with the NIC check above and is told apart from it only by its CSL
            /// type.
            /// </summary>
            internal override ControleGenerique TypeControle => ControleGenerique.CSL;

            internal override int Gravite => 1;

            protected override int Indice => 1;
        }
    }

    [Serializable]
    public class S10_G01_00_002 : SxxDonnee
    {
        public S10_G01_00_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            // Copies the company name onto RaisonSocialeEmetteur on every change, whatever the new
            // value.
            rubrique.Dadsu.RaisonSocialeEmetteur = newValeur;
        }
    }

    /// <summary>
    /// Each emitter address class only binds its rubric number; all its behaviour comes from the
    /// SxxDonneeAdresse base class it derives from.
    /// </summary>
    [Serializable]
    public class S10_G01_00_003_001 : SxxDonneeAdresseComplement
    {
        public S10_G01_00_003_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_003_006 : SxxDonneeAdresseVoie
    {
        public S10_G01_00_003_006(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_003_007 : SxxDonneeAdresseInseeCommune
    {
        public S10_G01_00_003_007(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_003_009 : SxxDonneeAdresseServiceDistribution
    {
        public S10_G01_00_003_009(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_003_010 : SxxDonneeAdresseCodePostal
    {
        public S10_G01_00_003_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_003_012 : SxxDonneeAdresseLocalite
    {
        public S10_G01_00_003_012(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_003_013 : SxxDonneeAdresseCodePays
    {
        public S10_G01_00_003_013(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_003_016 : SxxDonneeAdresseCodeDistributionEtranger
    {
        public S10_G01_00_003_016(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_003_017 : SxxDonneeAdresseIdentiteDestinataire
    {
        public S10_G01_00_003_017(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_004 : SxxDonnee
    {
        public S10_G01_00_004(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_005 : SxxDonnee
    {
        public S10_G01_00_005(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_006 : SxxDonnee
    {
        public S10_G01_00_006(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_007 : SxxDonnee
    {
        public S10_G01_00_007(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_008 : SxxDonnee
    {
        public S10_G01_00_008(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_00_009 : SxxDonnee
    {
        public S10_G01_00_009(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        /// <summary>
        /// The technical value is fixed at 40, whatever the rubric holds.
        /// </summary>
        public override string ValeurCahierTechnique()
        {
            return "40";
        }
    }

    [Serializable]
    public class S10_G01_00_010 : SxxDonnee
    {
        public S10_G01_00_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        /// <summary>
        /// Ignores the stored value and decides from the declaration object alone. A declaration
        /// never sent for real, of any type other than AnnuleRemplace, gives 01. An AnnuleRemplace
        /// declaration gives 02 even if it was never sent, and any declaration already sent for
        /// real gives 02.
        /// </summary>
        public override string ValeurPourMessage(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message, bool pourEclatement)
        {
            // Si le document n'a jamais été envoyé, il doit être envoyé réellement
            if (rubrique.Dadsu.EnvoiReel == false &&
                rubrique.Dadsu.TypeDeclaration != TypeDeclarationDADSU_Cahier.AnnuleRemplace)
            {
                return "01";
            }
            return "02";
        }
    }

    [Serializable]
    public class S10_G01_00_011 : SxxDonnee
    {
        public S10_G01_00_011(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        public override string ValeurPourMessage(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message, bool pourEclatement)
        {
            // The version comes from the declaration object, turned into text by its ToString; the
            // value passed in is not used.
            return rubrique.Dadsu.Version.ToString();
        }
    }

    [Serializable]
    public class S10_G01_00_012 : SxxDonnee
    {
        public S10_G01_00_012(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        public override string ValeurCahierTechnique()
        {
            // Fixed technical value 01, independent of the rubric content.
            return "01";
        }
    }

    [Serializable]
    public class S10_G01_01_001_001 : SxxDonnee
    {
        public S10_G01_01_001_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_01_001_002 : SxxDonneeIdentiteNom
    {
        public S10_G01_01_001_002(SxxGroupe parent, XmlElement element)
            : base(parent, element, false, false)
        { }
    }

    [Serializable]
    public class S10_G01_01_002 : SxxDonnee
    {
        public S10_G01_01_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_01_005 : SxxDonnee
    {
        public S10_G01_01_005(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_01_006 : SxxDonnee
    {
        public S10_G01_01_006(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_01_007 : SxxDonnee
    {
        public S10_G01_01_007(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S10_G01_05_013_001 : SxxDonnee
    {
        public S10_G01_05_013_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Carries the same SIREN and zero-string checks as the emitter SIREN rubric. With no
            // OnValeurChanged override here, this value is not copied onto the declaration object.
            Controles.Add(new CSL11(this));
            Controles.Add(new CSL12(this));
        }

        [Serializable]
        class CSL11 : SxxControleSiren
        {
            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CSL;

            internal override int Gravite => 1;

            protected override int Indice => 1;
        }

        [Serializable]
        class CSL12 : SxxControleChaineAZero
        {
            internal CSL12(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CSL;

            internal override int Gravite => 1;

            protected override int Indice => 2;
        }
    }

    [Serializable]
    public class S10_G01_05_013_002 : SxxDonnee
    {
        public S10_G01_05_013_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CSL11(this));
        }

        [Serializable]
        class CCH11 : SxxControleNic
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CCH;

            internal override int Gravite => 1;

            protected override int Indice => 1;

            protected override string NumeroRubriqueSiren => "S10.G01.05.013.001";
        }

        [Serializable]
        class CSL11 : SxxControleChaineAZero
        {
            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            { }

            /// <summary>
            /// As in the emitter NIC rubric, this zero-string check shares Indice 1 with the NIC
            /// check and differs only by its CSL type.
            /// </summary>
            internal override ControleGenerique TypeControle => ControleGenerique.CSL;

            internal override int Gravite => 1;

            protected override int Indice => 1;
        }
    }

    [Serializable]
    public class S10_G01_05_015_001 : SxxDonnee
    {
        public S10_G01_05_015_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }
}
