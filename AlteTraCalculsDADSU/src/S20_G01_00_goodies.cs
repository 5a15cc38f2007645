/*
 * Binds the S20.G01.00 group and its items to the DADS-U model. Creating a fiche for the group
 * registers that fiche with the DADSU object as a declaration. The SIREN item carries two CSL
 * checks. The NIC item copies its value onto the enclosing S20.G01.00 group whenever it changes.
 * The end-of-period date item has no behaviour here, but the S42.G05.10.002 check reads its year.
 */
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
// message:S20, groupe:G01, ligne:00, index:, numero:S20.G01.00, description:'MA - Structure technique expéditeur (Etablissement)'
[System.SerializableAttribute]
public class S20_G01_00 : SxxGroupe
{
    public S20_G01_00(SxxGroupe parent, XmlElement element) : base(parent, element) {}

    internal override void CreationFiche(AlteTra.CalculsDADSU.Main.DADSUBase dadsu, AlteTra.CalculsDADSU.Donnees.RubriqueGroupe groupe)
    {
        dadsu.AddDeclaration(groupe);
    }
    
}

// message:S20, groupe:G01, ligne:00, index:001, numero:S20.G01.00.001, description:'MA - SIREN (de l'Etablissement ou du Fournisseur)'
[System.SerializableAttribute]
public class S20_G01_00_001 : SxxDonnee
{
    public S20_G01_00_001(SxxGroupe parent, XmlElement element) : base(parent, element)
    {
        // Indice 1 and 2 tell apart the two CSL checks on this item; both have Gravite 1.
        Controles.Add(new CSL11(this));
        Controles.Add(new CSL12(this));
    }

    [System.SerializableAttribute]
    private class CSL11 : SxxControleSiren
    {
        internal CSL11(SxxDonnee rubrique) : base(rubrique) {}

        internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
        internal override int Gravite { get { return 1; } }
        protected override int Indice { get { return 1; } }
    }

    [System.SerializableAttribute]
    private class CSL12 : SxxControleChaineAZero
    {
        internal CSL12(SxxDonnee rubrique) : base(rubrique) {}

        internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
        internal override int Gravite { get { return 1; } }
        protected override int Indice { get { return 2; } }
    }

}

// message:S20, groupe:G01, ligne:00, index:002, numero:S20.G01.00.002, description:'MA - NIC (de l'Etablissement ou du Fournisseur)'
[System.SerializableAttribute]
public class S20_G01_00_002 : SxxDonnee
{
    public S20_G01_00_002(SxxGroupe parent, XmlElement element) : base(parent, element) {}

    public override void OnValeurChanged(AlteTra.CalculsDADSU.Donnees.RubriqueDonnee rubrique, string oldValeur, string newValeur)
    {                  
        // If the item is not under an S20.G01.00 group, the change is not memorised.
        AlteTra.CalculsDADSU.Donnees.RubriqueGroupe groupe = rubrique.FindAncetre("S20.G01.00");
        if (groupe != null)
            groupe.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
    }
}

// message:S20, groupe:G01, ligne:00, index:003_001, numero:S20.G01.00.003.001, description:'MA - Date de fin de la période'
[System.SerializableAttribute]
public class S20_G01_00_003_001 : SxxDonnee
{
    /// <summary>
    /// The year check on S42.G05.10.002 reads this value as a DateTime to bound the year it
    /// accepts.
    /// </summary>
    public S20_G01_00_003_001(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}
}
