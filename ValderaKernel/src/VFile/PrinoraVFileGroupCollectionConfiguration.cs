/*
 * Configuration collection of file group elements written as vFileGroup entries and keyed by each
 * element's Name, so lookup by name uses the base class key index.
 */
using System.Configuration;

namespace Valdera.Kernel.VFile
{
    internal class PrinoraVFileGroupCollectionConfiguration : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap lists the entries directly under their element name, without add,
                // remove or clear directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override string ElementName
        {
            get
            {
                return "vFileGroup";
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return new ConfigurationPropertyCollection();
            }
        }

        public PrinoraVFileGroupConfigurationElement this[int index]
        {
            get
            {
                return (PrinoraVFileGroupConfigurationElement)BaseGet(index);
            }
            set
            {
                // The index setter drops any element at that position before inserting the new one
                // there, so it acts as a replacement.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public PrinoraVFileGroupConfigurationElement this[string nom]
        {
            get
            {
                return (PrinoraVFileGroupConfigurationElement)BaseGet(nom);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PrinoraVFileGroupConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // A null element yields a null key rather than a cast error.
            if (element == null) return null;
            return ((PrinoraVFileGroupConfigurationElement)element).Name;
        }
    }
}
