/*
 * Base for NIC controls. A filled value is appended after a SIREN found near the item, and the
 * result is checked as a French SIRET. Subclasses supply NumeroRubriqueSiren and may override
 * NumeroGroupeContientSiren to search under an ancestor group instead of among sisters.
 */
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core.Helper;
namespace AlteTra.CalculsDADSU.Cahier
{
[Serializable]
internal abstract class SxxControleNic : SxxControleDonnee
{
protected abstract string NumeroRubriqueSiren { get; }
internal override string CodeErreur
{
get
{
return DADSUMessages.CodeErreurNICInvalide;
}
}
protected virtual string NumeroGroupeContientSiren
{
get
{
return null;
}
}
internal SxxControleNic(SxxDonnee rubrique) : base(rubrique) { }
protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
{
if (!string.IsNullOrEmpty(valeur))
{
string text = this.FindSiren(rubrique, message, null, action);
// If no SIREN is found, or it is empty, the NIC is accepted unchecked.
if (!string.IsNullOrEmpty(text))
{
// The SIREN comes first and the NIC second, forming the SIRET that is then verified.
string x = text + valeur;
if (!VallaraString.VerifyFrenchSIRET(x))
{
rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.NICInvalide);
return false;
}
}
}
return true;
}
protected virtual string FindSiren(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
{
string result = null;
// A null group number, which is the default, means the SIREN is looked for among this item's
// sisters. Otherwise it is looked for among the descendants of the named ancestor, and a missing
// ancestor leaves the result null.
if (this.NumeroGroupeContientSiren != null)
{
RubriqueGroupe rubriqueGroupe = rubrique.FindAncetre(this.NumeroGroupeContientSiren);
if (rubriqueGroupe != null)
{
RubriqueDonnee rubriqueDonnee = rubriqueGroupe.FindDonneeDescendant(this.NumeroRubriqueSiren, message, rubriquesFiltrees, action);
if (rubriqueDonnee != null)
{
result = rubriqueDonnee.Valeur;
}
}
}
else
{
RubriqueDonnee rubriqueDonnee2 = rubrique.FindDonneeSoeur(this.NumeroRubriqueSiren, message, rubriquesFiltrees, action);
if (rubriqueDonnee2 != null)
{
result = rubriqueDonnee2.Valeur;
}
}
return result;
}
}
}
