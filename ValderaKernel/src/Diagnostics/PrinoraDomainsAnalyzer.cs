/*
 * Parses a semicolon-separated domain filter. An entry starting with "-" excludes that exact name;
 * any other entry activates a domain together with its dotted descendants. For example,
 * "Data;-Data.Cache" makes "Data.Sql" active, "Data.Cache" inactive, "Data.Cache.X" active because
 * exclusion is exact only, and "Ui" inactive. An empty or null definition leaves every domain
 * active.
 */
using System;
using System.Collections.Generic;

namespace Valdera.Kernel.Diagnostics
{
    public class PrinoraDomainsAnalyzer
    {
        private List<string> _excludedDomains = new List<string>();
        private List<string> _activeDomains = new List<string>();

        internal PrinoraDomainsAnalyzer(string domainDefinition)
        {
            if (!string.IsNullOrEmpty(domainDefinition))
            {
                string[] domains = domainDefinition.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string domain in domains)
                {
                    if (domain.StartsWith("-"))
                        _excludedDomains.Add(domain.Substring(1));
                    else
                        _activeDomains.Add(domain);
                }
            }
        }

        internal bool IsDomainActive(string domain)
        {
            // A null or empty domain is always active. Exclusion is checked before activation, and
            // with no active entries every non-excluded domain is active.
            if (string.IsNullOrEmpty(domain))
                return true;
            if (_isExcluded(domain))
                return false;
            if (_activeDomains.Count == 0)
                return true;
            foreach (string activeDomain in _activeDomains)
            {
                if (_isDomainActive(activeDomain, domain))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the last dotted segment and recurses until a match is found or one segment is
        /// left. For example, "A.B.C" against "A" tries "A.B.C", then "A.B", then "A", and returns
        /// true.
        /// </summary>
        private static bool _isDomainActive(string domainDefinition, string domain)
        {
            if (domain == domainDefinition)
                return true;
            string[] domains = domain.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (domains.Length > 1)
            {
                if (_isDomainActive(domainDefinition, string.Join(".", domains, 0, domains.Length - 1)))
                    return true;
            }
            return false;
        }

        private bool _isExcluded(string domain)
        {
            return _excludedDomains.Contains(domain);
        }
    }
}
