using System.Xml;
using System.Collections.Generic;

namespace AlteTra.CalculsDADSU.Cahier
{
// message:S42, groupe:G05, ligne:05, index:, numero:S42.G05.05, description:'EAD - Versement employeur à un organisme extérieur'
[System.SerializableAttribute]
public class S42_G05_05 : SxxGroupe
{
    public S42_G05_05(SxxGroupe parent, XmlElement element) : base(parent, element) {}

    protected override bool EstDansMessageConditionnelBis(AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
    {
        if (action == Action.Controle || action == Action.Envoi)
        {
            string valeur = rubrique.FindValeurDonneeDescendant_AsString("S42.G05.05.001.002", message, rubriquesFiltrees, action);
            return (!string.IsNullOrEmpty(valeur));
        }
        else
            return true;
    }
    
    protected override bool EstObligatoireConditionnelBis(AlteTra.CalculsDADSU.Donnees.RubriqueBase rubrique, AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier message, List<AlteTra.CalculsDADSU.Donnees.RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
    {
       string valeur = rubrique.FindValeurDonneeDescendant_AsString("S42.G05.05.001.002", message, rubriquesFiltrees, action);
       return (!string.IsNullOrEmpty(valeur));
    }
    
}

// message:S42, groupe:G05, ligne:05, index:001_002, numero:S42.G05.05.001.002, description:'EAD - Montant des versements aux organismes extérieurs '
[System.SerializableAttribute]
public class S42_G05_05_001_002 : SxxDonnee
{
    public S42_G05_05_001_002(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}

// message:S42, groupe:G05, ligne:05, index:008_001, numero:S42.G05.05.008.001, description:'EAD - Duree de travail figurant sur le bulletin'
[System.SerializableAttribute]
public class S42_G05_05_008_001 : SxxDonnee
{
    public S42_G05_05_008_001(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}

// message:S42, groupe:G05, ligne:05, index:008_002, numero:S42.G05.05.008.002, description:'EAD - Duree retenue pour l'assiette'
[System.SerializableAttribute]
public class S42_G05_05_008_002 : SxxDonnee
{
    public S42_G05_05_008_002(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}

// message:S42, groupe:G05, ligne:05, index:009, numero:S42.G05.05.009, description:'EAD - Catégorie de salariés'
[System.SerializableAttribute]
public class S42_G05_05_009 : SxxDonnee
{
    public S42_G05_05_009(SxxGroupe parent, XmlElement element) : base(parent, element) {}
}

}
