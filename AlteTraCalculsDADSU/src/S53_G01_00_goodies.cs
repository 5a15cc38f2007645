using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
// message:S53, groupe:G01, ligne:00, index:006, numero:S53.G01.00.006, description:'MA - Date de liquidation de l'attestation congés payés'
[System.SerializableAttribute]
public class S53_G01_00_006 : SxxDonnee
{
    public S53_G01_00_006(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}

// message:S53, groupe:G01, ligne:00, index:007_001, numero:S53.G01.00.007.001, description:'MA - Identification de l'organisme exploitant la marque '
[System.SerializableAttribute]
public class S53_G01_00_007_001 : SxxDonnee
{
    /// <summary>
    /// The CSL check on the SIREN part of the organisation identifier, with index 2.
    /// </summary>
    public S53_G01_00_007_001(SxxGroupe parent, XmlElement element) : base(parent, element)
    {
        Controles.Add(new CSL12(this));
    }

    [System.SerializableAttribute]
    private class CSL12 : SxxControleSiren
    {
        internal CSL12(SxxDonnee rubrique) : base(rubrique) {}

        internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
        internal override int Gravite { get { return 1; } }
        protected override int Indice { get { return 2; } }
    }

}

// message:S53, groupe:G01, ligne:00, index:007_002, numero:S53.G01.00.007.002, description:'MA - Identification de l'organisme exploitant la marque '
[System.SerializableAttribute]
public class S53_G01_00_007_002 : SxxDonnee
{
    public S53_G01_00_007_002(SxxGroupe parent, XmlElement element) : base(parent, element)
    {
        Controles.Add(new CCH11(this));
    }

    [System.SerializableAttribute]
    private class CCH11 : SxxControleNic
    {
        internal CCH11(SxxDonnee rubrique) : base(rubrique) {}

        internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
        internal override int Gravite { get { return 1; } }
        protected override int Indice { get { return 1; } }
        protected override string NumeroRubriqueSiren { get { return "S53.G01.00.007.001"; } }
    }

}
// message:S53, groupe:G01, ligne:00, index:012, numero:S53.G01.00.012, description:'MA - Identification de l'utilisateur mandité'
[System.SerializableAttribute]
public class S53_G01_00_012 : SxxDonnee
{
    public S53_G01_00_012(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}

// message:S53, groupe:G01, ligne:00, index:020, numero:S53.G01.00.020, description:'MA - Auteur du message'
[System.SerializableAttribute]
public class S53_G01_00_020 : SxxDonnee
{
    public S53_G01_00_020(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}
}
