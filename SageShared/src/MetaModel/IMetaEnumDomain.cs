using System.Collections;

namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// Models an enumerated domain, which contains values of enumerated types.
    /// </summary>
    public interface IMetaEnumDomain : IMetaDomain, IMetaNamed
    {
        /// <summary>
        /// Gets the enumerated values for this domain.
        /// </summary>
        ICollection Values { get; }
    }

    /// <summary>
    /// Models one value of an enumerated domain.
    /// </summary>
    public interface IMetaEnumValue
    {
        /// <summary>
        /// Gets the actual value.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Gets the description of the enum value.
        /// </summary>
        string Description { get; } 
    }
}
