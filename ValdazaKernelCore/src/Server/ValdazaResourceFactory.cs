namespace Valdaza.Kernel.Core.Server
{
	using System.Text;
	using Valdaza.Kernel.Core.Core;

	/// <summary>
	/// Spécialisation de la fabrique servant à instancier un objet spécifique à
	/// une ressource spécifique
	/// <description>Seuls les serveurs ont de tels objets</description>
	/// </summary>
	public sealed class ValdazaResourceFactory : ValdazaFactory
	{
		private string _resourceName;
		private string _resourcePrefix;

		/// <summary>
		/// Constructeur par recopie
		/// </summary>
		/// <param name="factory">La fabrique à recopier</param>
		public ValdazaResourceFactory(ValdazaResourceFactory factory)
			: base(factory)
		{
			// Copies both names from the source; the base copy constructor handles the inherited
			// state.
			_resourceName = factory._resourceName;
			_resourcePrefix = factory._resourcePrefix;
		}

		/// <summary>
		/// Constructeur paramètrée
		/// </summary>
		/// <param name="resourceName">nom de la ressource</param>
		/// <param name="resourcePrefix">préfix de la ressource</param>
		/// <param name="packagePath">chemin de l'emplacement du jar ou du binaire de la ressource</param>
		/// <param name="classPrefix">préfixe des clases de la ressource</param>
		public ValdazaResourceFactory(string resourceName, string resourcePrefix, string packagePath, string classPrefix)
			: base(packagePath, classPrefix)
		{
			_resourceName = resourceName;
			_resourcePrefix = resourcePrefix;
		}

		/// <summary>
		/// Constructeur paramètrée
		/// </summary>
		/// <param name="resourceName">nom de la ressource</param>
		/// <param name="packagePath">chemin de l'emplacement du jar ou du binaire de la ressource</param>
		/// <param name="classPrefix">préfixe des clases de la ressource</param>
		public ValdazaResourceFactory(string resourceName, string packagePath, string classPrefix)
			: base(packagePath, classPrefix)
		{
			// This overload leaves the prefix null; ToString then prints an empty value after the
			// label.
			_resourceName = resourceName;
		}

		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		public ValdazaResourceFactory()
		{
			// Both names start null here, so callers must set ResourceName before relying on it.
			_resourceName = null;
			_resourcePrefix = null;
		}

		/// <summary>
		/// Retourne la description de la fabrique sous forme de chaîne.
		/// Uniquement utiliser dans le cadre du debug. 
		/// </summary>
		public override string ToString()
		{
			// The capacity of 500 is only an initial size; longer names still grow the builder.
			StringBuilder sb = new StringBuilder( 500 );
			// Only the two resource fields are described here, without the base factory state, so
			// the debug output leaves out the package path and class prefix.
			sb.Append( "resourceName        : " );
			sb.Append( _resourceName );
			sb.Append( "\n" );
			sb.Append( "resourcePrefix      : " );
			sb.Append( _resourcePrefix );
			sb.Append( "\n" );
			return (sb.ToString());
		}
		/// <summary>
		/// Retourne ou modifie le nom de la ressource
		/// </summary>
		public string ResourceName
		{
			get
			{
				return (_resourceName);
			}
			set
			{
				_resourceName = value;
			}
		}

		/// <summary>
		/// Retourne ou modifie le préfixe de la ressource
		/// </summary>
		public string ResourcePrefix
		{
			get
			{
				return (_resourcePrefix);
			}
			set
			{
				_resourcePrefix = value;
			}
		}
	}
}
