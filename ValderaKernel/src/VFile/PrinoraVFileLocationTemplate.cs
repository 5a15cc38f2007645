using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.VFile
{
    /// <summary>
    ///     représente un modèle d'algorithme de création de chemin physique pour les fichier contenu par les
    ///     objet métiers.
    /// </summary>
    public class PrinoraVFileLocationTemplate
    {
        /// <summary>
        /// The delegate is stored as given with no null check, so Execute may be null.
        /// </summary>
        public PrinoraVFileLocationTemplate(string name, PrinoraVFileLocationTemplateDelegate fun)
        {
            Name = name;
            Execute = fun;
        }

        /// <summary>
        ///     Nom du modèle.  Ce nom est utilisé dans la config pour permettre à une entité
        ///     de raccordée un groupe de fichier, un nom de monde et un modèle.  Combinaison qui
        ///     doit être unique pour un chemin donnée.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///     Algorithme de connexion.
        /// </summary>
        public PrinoraVFileLocationTemplateDelegate Execute { get; private set; }
    }

    public class PrinoraVFileLocationTemplateArgs
    {
        /// <summary>
        /// File can only be set here. Name and DateCreate stay writable inside the assembly after
        /// construction.
        /// </summary>
        internal PrinoraVFileLocationTemplateArgs(string name, PrinoraVFile file, VallaraTimestamp date)
        {
            Name = name;
            File = file;
            DateCreate = date;
        }

        /// <summary>
        /// Without a name, Name is the empty string, not null.
        /// </summary>
        internal PrinoraVFileLocationTemplateArgs(PrinoraVFile file, VallaraTimestamp date) : this("", file, date)
        {
        }

        /// <summary>
        ///     Nom algorithmique (servira pour le sous repertoire de "fileGroup")
        ///     Exemple :
        ///     fichier pour une fiche dossier le nom sera "dossier"
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        ///     Fichier en cours de traitement
        /// </summary>
        public PrinoraVFile File { get; private set; }

        /// <summary>
        ///     Groupe de fichier utilisé pour cette opération
        /// </summary>
        public PrinoraVFileGroup FileGroup
        {
            // These accessors read through File on every call, so they follow the file's current
            // state. With a null File they throw on access instead of at construction.
            get { return File.FileGroup; }
        }

        /// <summary>
        ///     Entité attaché à cet opération (souvent depuis la sauvegarde du fichier en cours)
        /// </summary>
        public VallaraBaseObject Entity
        {
            get { return File.Entity; }
        }

        /// <summary>
        ///     Propertéé attaché a cette opération (souvent depuis la sauvegarde du fichier en cours)
        /// </summary>
        public VallaraProperty Property
        {
            get { return File.Property; }
        }

        /// <summary>
        ///     qd cet opération à eu lieu.
        /// </summary>
        public VallaraTimestamp DateCreate { get; internal set; }
    }
}
