/*
 * Entity domain contract: a named domain whose instances are addressed by string identity values.
 * It exposes property metadata, derived domains and its owning model, and offers instance lookup,
 * enumeration, deletion and counting, plus expression compilation and transaction creation.
 */
using System.Collections;

namespace Sage.Shared.MetaModel
{
    public interface IMetaEntityDomain : IMetaDomain, IMetaNamed
    {
        ICollection Properties { get; }
        ICollection IdentityProperties { get; }
        bool IsAbstract { get; }
        ICollection DerivedEntityDomains { get; }
        IMetaModel Model { get; }
        IMetaCompilationContext CreateCompilationContext();
        IMetaEvaluationContext CreateEvaluationContext();
        IMetaInstance GetInstance(string identityValue);
        bool InstanceExists(string identityValue);
        IMetaExpression CompileExpression(IMetaCompilationContext compilationContext, string str);
        IMetaTransaction CreateTransaction();
        void DeleteIdentity(string identityValue);
        /// <summary>
        /// Three enumeration entry points: one takes query strings plus an interactive flag, one a
        /// start key and maximum count, one returns every identity.
        /// </summary>
        IMetaIdentityEnumerator GetIdentities(string suchThat, string sortedBy, string distinctOn, bool interactive);
        IMetaIdentityEnumerator GetIdentities(string startKey, int max);
        IMetaIdentityEnumerator GetAllIdentities();
        object GetPropertyValue(IMetaInstance instance, IMetaProperty property);
        void SetPropertyValue(IMetaInstance instance, IMetaProperty property, object val);
        IMetaProperty LookupProperty(string name);
        bool AcceptsInstance(IMetaInstance instance);
        int InstanceCount { get; }
        string GetIdentityDescription(string identityValue);
    }
}
