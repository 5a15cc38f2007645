using System;

namespace Valdaza.Kernel.Core.Render
{
	/// <summary>
	/// Définit la position d'un élément dans le résultat.
	/// </summary>
	public class Position
	{
		public Position()
		{
		}

		/// <summary>
		/// Records whether the position has been resolved, together with its action.
		/// </summary>
		public bool IsResolve
		{
			get
			{
				return _isResolve;
			}

			set
			{
				_isResolve = value;
			}
		}

		public string Action
		{
			get
			{
				return _action;
			}

			set
			{
				_action = value;
			}
		}

		#region Private Members
		private string _action;
		private bool _isResolve;
		#endregion
	}
}
