/*
 * Describes the S60.G05.00 inactivity-period group. Creating a sheet for an instance registers an
 * inactivity period with the declaration. When population codes are gathered, the group
 * contributes the codes of the activities of its employee that fall in its period.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// S60_G05_00
	/// </summary>
	[Serializable]
	public class S60_G05_00 :
		SxxGroupe
	{
		#region Constructor

		public S60_G05_00( SxxGroupe parent, XmlElement element )
			: base( parent, element )
		{
		}

		#endregion

		#region components

		internal override void CreationFiche( DADSUBase dadsu, RubriqueGroupe groupe )
		{
			dadsu.AddSalariePeriodeInactivite( groupe );
		}

		#endregion


		#region Methods Overridden

		protected override bool RemplitCodesPopulationConditionnel( RubriqueGroupe groupe, List<string> codesPopulation, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action )
		{
			// If the start date, the end date or the S30.G01.00 ancestor is missing, nothing is
			// added. The method returns true on every path.
			DateTime? debutPeriode = groupe.FindValeurDonneeDescendant_AsDateTime( "S60.G05.00.002", message, rubriquesFiltrees, action );
			if ( !debutPeriode.HasValue ) return true;
			DateTime? finPeriode = groupe.FindValeurDonneeDescendant_AsDateTime( "S60.G05.00.003", message, rubriquesFiltrees, action );
			if ( !finPeriode.HasValue ) return true;

			RubriqueGroupe s30 = groupe.FindAncetre( "S30.G01.00" );
			if ( s30 == null ) return true;
			S30_G01_00 cahier = s30.RubriqueCahierTechnique as S30_G01_00;
			// FindActivitesPourPeriode on the employee's S30 specification supplies the activity
			// groups for the inactivity's dates, and each one adds its own population codes to the
			// shared list.
			foreach ( RubriqueGroupe activite in cahier.FindActivitesPourPeriode( s30, debutPeriode.Value, finPeriode.Value, message, rubriquesFiltrees, action ) )
			{
				activite.RemplitCodesPopulation( codesPopulation, message, rubriquesFiltrees, action );
			}

			return true;
		}

		#endregion
	}
}
