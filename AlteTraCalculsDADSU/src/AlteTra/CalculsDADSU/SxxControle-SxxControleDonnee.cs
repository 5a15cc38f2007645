/*
 * Base classes for the specific controls that a data rubrique registers. A control keeps its
 * owning rubrique and builds its identity from TypeControle, Gravite and Indice. CompareTo orders
 * controls by Gravite, then Indice, and the owner sorts and runs them in that order.
 * SxxControleDonnee adds the value check: Valide fixes the action to Controle, computes
 * pourEclatement and hands off to the subclass's Validation, which reports a failure through the
 * CreateRubriqueErreur helpers.
 */
using System;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU
{
    namespace Cahier
    {

        [Serializable()]
        internal abstract class SxxControle : IComparable
        {
            /// <summary>
            /// Owning rubrique; it supplies the Numero prefix of CodeErreur.
            /// </summary>
            private SxxBase _rubrique;

            /// <summary>
            /// Because it is private, subclasses cannot chain to it, so each one must go through
            /// the constructor that takes a rubrique.
            /// </summary>
            private SxxControle()
            {
            }

            internal virtual ControleGenerique TypeControle
            {
                get { return ControleGenerique.CUnknown; }
            }

            internal abstract int Gravite { get; }
            protected abstract int Indice { get; }

            internal virtual string CodeControle
            {
                // The enum name, a dash, then Gravite and Indice with no separator between them:
                // CCH with gravity 1 and index 1 gives "CCH-11".
                get { return this.TypeControle.ToString() + "-" + this.Gravite.ToString() + this.Indice.ToString(); }
            }

            internal virtual string CodeErreur
            {
                get
                {
                    // The owner's Numero, a dot, then CodeControle, e.g. "X.CCH-11" for a rubrique
                    // numbered X.
                    return this.Rubrique.Numero + "." + this.CodeControle;
                }
            }

            protected SxxBase Rubrique
            {
                get { return _rubrique; }
            }

            internal SxxControle(SxxBase rubrique)
            {
                this._rubrique = rubrique;
            }

            /// <summary>
            /// The error is built for the rubrique passed in, while CodeErreur comes from the
            /// owning rubrique.
            /// </summary>
            internal RubriqueErreur CreateRubriqueErreur(RubriqueBase rubrique)
            {
                return new RubriqueErreur(rubrique, this.CodeControle, this.CodeErreur);
            }

            internal RubriqueErreur CreateRubriqueErreur(RubriqueBase rubrique, string messageErreur)
            {
                return new RubriqueErreur(rubrique, this.CodeControle, this.CodeErreur, messageErreur);
            }

            /// <summary>
            /// These two overloads take the error code from the caller instead of CodeErreur;
            /// CodeControle is still attached.
            /// </summary>
            internal RubriqueErreur CreateRubriqueErreur(RubriqueBase rubrique, string codeErreur, string messageErreur)
            {
                return new RubriqueErreur(rubrique, this.CodeControle, codeErreur, messageErreur);
            }

            internal RubriqueErreur CreateRubriqueErreur(RubriqueBase rubrique, string codeErreur, string messageErreur, params object[] args)
            {
                return new RubriqueErreur(rubrique, this.CodeControle, codeErreur, messageErreur, args);
            }

            public int CompareTo(object obj)
            {
                if (obj is SxxControle)
                {
                    SxxControle controle = (SxxControle)obj;
                    int comparaison;
                    comparaison = this.Gravite.CompareTo(controle.Gravite);
                    if (comparaison != 0)
                    {
                        return comparaison;
                    }
                    return this.Indice.CompareTo(controle.Indice);
                }
                // Any other argument, null included, throws instead of being compared.
                throw new Exception("Invalid type : '" + obj + "', is not a SxxControl.");
            }
        }

        [Serializable()]
        internal abstract class SxxControleDonnee : SxxControle
        {
            internal SxxControleDonnee(SxxDonnee rubrique) : base(rubrique) { }

            /// <summary>
            /// Contract: return false and set rubriqueErreur on failure, or return true; the caller
            /// stops at the first false.
            /// </summary>
            protected abstract bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement);

            internal bool Valide(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
            {
                // rubrique and its Dadsu are dereferenced here, so neither may be null.
                return this.Validation(valeur, ref rubriqueErreur, rubrique, message, SxxBase.Action.Controle, rubrique.Dadsu.PourEclatement(message));
            }
        }
    }
}
