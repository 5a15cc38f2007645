namespace Valdaza.Kernel.Core.Server
{
	using Valdaza.Kernel.Core.CoreInterface;

	/// <summary>
	/// Permet d'ajouter des extensions humblement de l'app server vers l'extérieur.
	/// Ce n'est pas une relation bidirectionnel
	/// </summary>
	public abstract class ISessionExtender : IEngineExtender
	{
		/// <summary>
		/// Début de la coupe d'une requête
		/// </summary>
		public abstract void BeginRequest();
		/// <summary>
		/// Fin de la coupe d'une requête
		/// </summary>
		public abstract void EndRequest();
		/// <summary>
		/// Utilisé par exemple pour libérer les listes de modules ou les listes bobs
		/// Elles seront régénérée mais cela permet de raffraichir les informations normalement statiques
		/// </summary>
		public abstract void Reset();
	}
}
