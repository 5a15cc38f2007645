using System;

namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// A convenience wrapper around the meta model APIs for those who want to write
    /// dynamic clients and so forth that are model-driven.
    /// </summary>
    public class MetaHelper
    {
        /// <summary>
        /// The target namespace for meta services.
        /// </summary>
        public const string FrameworkNamespace = "http://www.sage.com/PRINORA/v1";

        private MetaHelper()
        {
        }

        /// <summary>
        /// Finds the domain in the specified model for the specified type.
        /// If none is found, an exception is thrown.
        /// </summary>
        /// <param name="model">The model to search.</param>
        /// <param name="type">The domain type to look for.</param>
        /// <returns>The domain.</returns>
        public static IMetaDomain FindDomain(IMetaModel model, Type type)
        {
            // LookupDomain may return null, which this method turns into an exception.
            IMetaDomain domain = model.LookupDomain(type);
            if (domain == null)
            {
                throw new System.ApplicationException(MetaStrings.NoDomainForType(type));
            }

            return domain;
        }

        /// <summary>
        /// Looks up an entity domain for the specified entity domain name.
        /// </summary>
        /// <param name="model">The model to search.</param>
        /// <param name="name">The entity domain name.</param>
        /// <returns>The entity domain.</returns>
        public static IMetaEntityDomain LookupEntity(IMetaModel model, string name)
        {
            // Returns null when the name is unknown; use FindEntity to throw instead.
            return model.LookupEntityDomain(name);
        }

        /// <summary>
        /// Finds an entity domain for the specified entity domain name.
        /// If none is found, an exception is thrown.
        /// </summary>
        /// <param name="model">The model to search.</param>
        /// <param name="name">The entity domain name.</param>
        /// <returns>The entity domain.</returns>
        public static IMetaEntityDomain FindEntity(IMetaModel model, string name)
        {
            IMetaEntityDomain entityDomain = LookupEntity(model, name);
            if ( entityDomain == null )
            {
                // The message comes from the ModelEntityNotFound resource formatted with the
                // requested name.
                throw new System.ApplicationException(MetaStrings.ModelEntityNotFound(name));
            }

            return entityDomain;
        }

        /// <summary>
        /// Finds a property for the specified entity domain.
        /// If none is found, an exception is thrown.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <returns>The property requested.</returns>
        public static IMetaProperty FindProperty(IMetaEntityDomain entityDomain, string name)
        {
            // entityDomain must not be null, because it is dereferenced without a check.
            IMetaProperty property = entityDomain.LookupProperty(name);
            if ( property == null )
            {
                // The message names the property as "Entity.Property", for example
                // "Customer.Name".
                throw new System.ApplicationException(MetaStrings.PropertyNotFound(entityDomain.Name + "." + name));
            }

            return property;
        }

        /// <summary>
        /// Finds an instance for the specified entity.
        /// If none is found, an exception is thrown.
        /// </summary>
        /// <param name="domain">The entity domain to search.</param>
        /// <param name="identityValue">The entity instance identity.</param>
        /// <returns>The entity.</returns>
        public static IMetaInstance FindInstance(IMetaEntityDomain domain, string identityValue)
        {
            // A null return from GetInstance means no instance has that identity and is reported
            // by the exception below.
            IMetaInstance instance = domain.GetInstance(identityValue);
            if ( instance == null )
            {
                throw new System.ApplicationException(MetaStrings.InstanceNotFound(domain.Name, identityValue));
            }

            return instance;
        }

        /// <summary>
        /// Combines two filters beneath an 'and' operator.
        /// </summary>
        /// <param name="filter1">The first filter.</param>
        /// <param name="filter2">The second filter.</param>
        /// <returns>filter1 and filter2</returns>
        public static string CombineFilters(string filter1, string filter2)
        {
            // A null or empty filter counts as no filter, so the other one is returned unchanged;
            // it may itself be null.
            if ( filter1 == null || filter1.Length == 0)
            {
                return filter2;
            }
            else if ( filter2 == null || filter2.Length == 0)
            {
                return filter1;
            }
            else
            {
                // Each side is parenthesized to keep its own precedence, for example "a or b" and
                // "c" becomes "(a or b) and (c)".
                return "(" + filter1 + ") and (" + filter2 + ")";
            }
        }
        
        /// <summary>
        /// Puts a filter in a string format that is suitable for passing to APIs that accept filters.
        /// This is because many APIs take a filter as a string, and many modelers declare filter properties
        /// as strings.  Before calling these APIs, pass the filter string through this method to produce a
        /// version of the string that will produce the desired filter query. There is not much filter validation
        /// that occurs normally--and in interactive scenarios, this is typically done through a filter parser of
        /// some kind, allowing for syntax checking and so forth.  But in non-interactive scenarios where we are using
        /// filters, this might cause a problem.
        /// </summary>
        /// <param name="filter">The filter to stringify.</param>
        /// <returns>The stringified filter, or 'null' for a null filter.</returns>
        public static string StringifyFilter(string filter)
        {
            string st = filter;
            if ( st == null )
            {
                // Null becomes the unquoted literal null, so a missing filter stays distinct from
                // the quoted string "null".
                st = "null";
            }
            else
            {
                // Only double quotes are escaped, for example say "hi" becomes "say \"hi\"" with
                // surrounding quotes; backslashes are left as they are.
                st = "\"" + st.Replace("\"", "\\\"") + "\"";
            }

            return st;
        }
    }
}
