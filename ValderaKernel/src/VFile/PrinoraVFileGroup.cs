using System.Configuration;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.VFile
{
    internal class PrinoraVFileGroupConfigurationElement : ConfigurationElement
    {
        // liste des propriétés de l'élément
        static readonly ConfigurationPropertyCollection _proprietes = new ConfigurationPropertyCollection();

        // liste des property disponible
        private static readonly ConfigurationProperty _name;
        private static readonly ConfigurationProperty _provider;
        private static readonly ConfigurationProperty _storageInfos;
        private static readonly ConfigurationProperty _world;

        static PrinoraVFileGroupConfigurationElement()
        {
            // The key is not marked required, so a missing name gives null, and that group then
            // becomes the default group.
            _name = new ConfigurationProperty("name", typeof(string), null, ConfigurationPropertyOptions.IsKey);
            _provider = new ConfigurationProperty("provider", typeof(string), null, ConfigurationPropertyOptions.IsRequired);
            _storageInfos = new ConfigurationProperty("storageInfos", typeof(string), null, ConfigurationPropertyOptions.IsRequired);
            // Optional attribute: without it, World is null.
            _world = new ConfigurationProperty("world", typeof(string), null, ConfigurationPropertyOptions.None);

            // construction de  la liste de tt les propriétées connu
            _proprietes.Add(_name);
            _proprietes.Add(_provider);
            _proprietes.Add(_storageInfos);
            _proprietes.Add(_world);
        }

        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        public string Provider
        {
            get { return (string)this["provider"]; }
            set { this["provider"] = value; }
        }

        public string StorageInfos
        {
            get { return (string)this["storageInfos"]; }
            set { this["storageInfos"] = value; }
        }

        public string World
        {
            get { return (string)this["world"]; }
            set { this["world"] = value; }
        }

        /// <summary>
        /// Only these four attributes are recognized. Any other attribute on the element makes
        /// loading the configuration fail.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return _proprietes; }
        }
    }

    /// <summary>
    ///     Represente un groupe de fichier, notamment (pas obligatoirement) les fichiers
    ///     associer à une entité.
    /// </summary>
    public class PrinoraVFileGroup
    {
        private IPrinoraVFileStorage _storage;

        internal PrinoraVFileGroup(string name, IPrinoraVFileProvider provider, string storageInfos, string worldName)
        {
            Name = name;
            WorldName = worldName;
            Provider = provider;
            StorageInfos = storageInfos;
            // Both a null and an empty name mark the default group, so at most one such entry
            // should be configured.
            IsDefault = string.IsNullOrEmpty(name);
        }

        /// <summary>
        ///     Nom du group.  Toute valeur non renseigné representera le group par défaut.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///     Fournisseur de service de stockage
        /// </summary>
        public IPrinoraVFileProvider Provider { get; private set; }

        /// <summary>
        ///     Support de stockage
        /// </summary>
        public IPrinoraVFileStorage Storage
        {
            get
            {
                // on cree le storage au moment du 1er acces
                if (_storage == null)
                {
                    // Provider is not checked when the group is built. A null provider only fails
                    // here, on the first access to Storage.
                    _storage = Provider.CreateStorage(PrinoraVFileStorageProperties.Build(StorageInfos));
                }

                return _storage;
            }
        }

        /// <summary>
        ///     Information specifique à la connexion au support de stockage
        /// </summary>
        public string StorageInfos { get; private set; }

        /// <summary>
        ///     vrai s'il s'agit du groupe par défaut
        /// </summary>
        public bool IsDefault { get; private set; }

        /// <summary>
        ///     Monde associer au groupe de fichier. Sera utilisé lors du parcours pour
        ///     la restitution des chemin algorithmique.
        /// </summary>
        public string WorldName { get; private set; }
    }
}
