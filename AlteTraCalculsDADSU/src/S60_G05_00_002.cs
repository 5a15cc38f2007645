/*
 * Holds a date field of the S60.G05.00 group and registers two consistency checks on it at
 * construction. Each check parses the value as a date. If the value is empty or does not parse,
 * the check passes. CCH11 rejects dates that fall too far before the dates read from the
 * S20.G01.00 ancestor. CCH12 requires the sister field S60.G05.00.004 when the employee's
 * inactivity record precedes the first activity. Every value change is recorded in the enclosing
 * S60.G05.00 group.
 */
using System;
using System.Xml;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// S60_G05_00_002
	/// </summary>
	[Serializable]
	public class S60_G05_00_002 :
		SxxDonnee
	{
		#region Controles

		#region CCH11
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11( SxxDonnee rubrique )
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
				get { return 1; }
			}

			#endregion

			#region Methods Overridden

			/// <summary>
			/// The start date may not be more than one year before the earlier of the two S20
			/// dates. Example: with dates 2010-01-01 and 2010-12-31 the floor is 2009-01-01, so
			/// 2008-12-31 fails.
			/// </summary>
			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement )
			{
				// An empty value passes, and so does a value that fails to parse, because no error
				// is raised in either case.
				if ( !string.IsNullOrEmpty( valeur ) )
				{
					DateTime? debInact = DADSUDateHelper.StringToNullableDateTime( valeur );
					if ( debInact.HasValue )
					{
						RubriqueGroupe s20 = rubrique.FindAncetre( "S20.G01.00" );
						// Without an S20.G01.00 ancestor, or when neither of its dates is found,
						// there is no floor and the check passes.
						if ( s20 != null )
						{
							DateTime? debExer = s20.FindValeurDonneeDescendant_AsDateTime( "S20.G01.00.003.001", message, null, action );
							DateTime? finExer = s20.FindValeurDonneeDescendant_AsDateTime( "S20.G01.00.006.001", message, null, action );
							DateTime? plancher = null;
							if ( debExer.HasValue )
							{
								plancher = debExer.Value;
							}
							if ( finExer.HasValue )
							{
								// The smaller date wins; when only one date is present it is used
								// alone.
								if ( !plancher.HasValue || plancher.Value > finExer.Value )
								{
									plancher = finExer.Value;
								}
							}
							if ( plancher.HasValue )
							{
								// DateTime.AddYears clamps leap days, so a floor taken from
								// 2012-02-29 becomes 2011-02-28.
								plancher = plancher.Value.AddYears( -1 );
								// The comparison is strict, so a start date equal to the floor is
								// accepted.
								if ( debInact.Value < plancher.Value )
								{
									rubriqueErreur = CreateRubriqueErreur( rubrique );
									return false;
								}
							}
						}
					}
				}

				return true;
			}

			#endregion
		}
		#endregion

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

			/// <summary>
			/// When the inactivity starts before every activity, the sister field S60.G05.00.004
			/// must be filled in.
			/// </summary>
			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement )
			{
				// Only the parse result of the value matters here; the date itself is not compared
				// with anything.
				if ( DADSUDateHelper.StringToNullableDateTime( valeur ).HasValue )
				{
					Fiches.FSalariePeriodeInactivite fiche = rubrique.Dadsu.FindSalariePeriodeInactivite( rubrique );
					// If no inactivity record matches this field, there is nothing to enforce and
					// the check passes.
					if ( fiche != null && fiche.EstAnterieurPremiereActivite() )
					{
						string motif = rubrique.FindValeurDonneeSoeur_AsString( "S60.G05.00.004", message, null, action );
						// A reason made only of spaces counts as filled in, because only null and
						// empty strings are rejected.
						if ( string.IsNullOrEmpty( motif ) )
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

		public S60_G05_00_002( SxxGroupe parent, XmlElement element )
			: base( parent, element )
		{
			// The checks are added in the order of their Indice values, 1 then 2.
			Controles.Add( new CCH11( this ) );
			Controles.Add( new CCH12( this ) );
		}

		#endregion

		#region Methods Overridden

		/// <summary>
		/// The old and new values are ignored; the field's current Valeur is stored under its
		/// Numero in the nearest S60.G05.00 ancestor, and nothing is stored when that ancestor is
		/// missing.
		/// </summary>
		public override void OnValeurChanged( RubriqueDonnee rubrique, string oldValeur, string newValeur )
		{
			RubriqueGroupe s60 = rubrique.FindAncetre( "S60.G05.00" );
			if ( s60 != null )
			{
				s60.MemoriseValeur( rubrique.Numero, rubrique.Valeur );
			}
		}

		#endregion
	}
}
