/*
 * Holds the inactivity end-date rubric S60.G05.00.003. Its one check rejects an end date earlier
 * than the sibling start date S60.G05.00.002. Changes of the value are recorded in the enclosing
 * S60.G05.00 group in the same way as the motif.
 */
using System;
using System.Xml;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// S60_G05_00_003
	/// </summary>
	[Serializable]
	public class S60_G05_00_003 :
		SxxDonnee
	{
		#region Controles

		#region CCH12
		[Serializable]
		class CCH12 : SxxControleDonnee
		{
			internal CCH12( SxxDonnee rubrique )
				: base( rubrique )
			{ }

			#region Properties

			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
			}

			internal override int Gravite
			{
				get { return 1; }
			}

			protected override int Indice
			{
				get { return 2; }
			}

			#endregion

			#region Methods Overridden

			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement )
			{
				// An empty end date, or either date that does not parse, passes. Equal dates pass
				// as well. Start 2010-03-10 with end 2010-03-09 fails.
				if ( !string.IsNullOrEmpty( valeur ) )
				{
					DateTime? dateDeb = rubrique.FindValeurDonneeSoeur_AsDateTime( "S60.G05.00.002", message, null, action );
					DateTime? dateFin = DADSUDateHelper.StringToNullableDateTime( valeur );
					if ( dateDeb.HasValue && dateFin.HasValue )
					{
						if ( dateFin < dateDeb )
						{
							rubriqueErreur = CreateRubriqueErreur( rubrique );
							return false;
						}
					}
				}

				return true;
			}

			#endregion
		}
		#endregion

		#endregion

		#region Constructor

		public S60_G05_00_003( SxxGroupe parent, XmlElement element )
			: base( parent, element )
		{
			Controles.Add( new CCH12( this ) );
		}

		#endregion

		#region Methods Overridden

		public override void OnValeurChanged( RubriqueDonnee rubrique, string oldValeur, string newValeur )
		{
			RubriqueGroupe s60 = rubrique.FindAncetre( "S60.G05.00" );
			if ( s60 != null )
			{
				// The rubric's current Valeur is stored under its number in the ancestor group,
				// and nothing is stored without that ancestor.
				s60.MemoriseValeur( rubrique.Numero, rubrique.Valeur );
			}
		}

		#endregion
	}
}
