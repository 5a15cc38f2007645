/*
 * Names a property of a domain that may still be unresolved. The domain is given either directly
 * or as a VallaraDomainThunk built from a world and a domain name. ResolveThunk is called on every
 * access instead of the result being stored.
 */
using System;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("PropertyThunk {_domainOrThunk}/{_propertyName}")]
    public sealed class VallaraPropertyThunk
    {
        private readonly VallaraDomain _domainOrThunk;
        private readonly string _propertyName;

        public VallaraPropertyThunk(
            VallaraBaseWorld world,
            string domainName,
            string propertyName
            )
            : this(new VallaraDomainThunk(world, domainName), propertyName)
        {
        }

        public VallaraPropertyThunk(
            VallaraDomain domainOrThunk,
            string propertyName
            )
        {
            _domainOrThunk = domainOrThunk;
            _propertyName = propertyName;
        }

        public VallaraDomain Domain
        {
            get
            {
                // A collection domain is replaced by its element domain, so the property is looked
                // up on the element type.
                VallaraDomain result = _domainOrThunk.ResolveThunk();
                VallaraCollection.Domain cd = result as VallaraCollection.Domain;
                if (cd != null) result = cd.ElementDomain;
                return result;
            }
        }

        public VallaraProperty Property
        {
            // The property is looked up by name on every access, through the resolved domain.
            get { return Domain.FindPropertyByName(_propertyName); }
        }
    }
}
