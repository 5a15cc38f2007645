/*
 * Defines the configuration section that holds the file group entries, exposing them as one
 * unnamed, required default collection so group elements sit directly inside the section element.
 */
using System.Configuration;

namespace Valdera.Kernel.VFile
{
    internal class PrinoraVFileConfigurationSection : ConfigurationSection 
    {
        private static readonly ConfigurationPropertyCollection _proprietes;
        private static readonly ConfigurationProperty _listes;

         static PrinoraVFileConfigurationSection()
        {
            // The empty name together with IsDefaultCollection lets child elements appear without
            // a wrapping collection element.
            _listes      = new ConfigurationProperty("",typeof(PrinoraVFileGroupCollectionConfiguration),null,ConfigurationPropertyOptions.IsDefaultCollection|ConfigurationPropertyOptions.IsRequired);
            _proprietes = new ConfigurationPropertyCollection();
            _proprietes.Add(_listes);
        }

        public PrinoraVFileGroupCollectionConfiguration Listes
        {
            get
            {
                return (PrinoraVFileGroupCollectionConfiguration)base[_listes];
            }
        }

        public PrinoraVFileGroupConfigurationElement this[string nom]
        {
            get
            {
                // Returns null when no configured group has that name.
                return Listes[nom];
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return _proprietes;
            }
        }
    }

}
