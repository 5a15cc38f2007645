/*
 * Wraps one inactivity-period group of the declaration as a sheet attached to an employee. The
 * constructor finds the employee from the group's S30.G01.00 ancestor and registers the sheet with
 * that employee at once. The date and motif properties read the group's own S60.G05.00 data. The
 * two query methods compare those dates with the employee's activity periods.
 */
using System;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Fiches
{
	/// <summary>
	/// FSalariePeriodeInactivite
	/// </summary>
	[Serializable]
	public class FSalariePeriodeInactivite :
		FAncetre
	{
		#region Fields

		FSalarie _salarie;

		#endregion

		#region Properties

		public FSalarie Salarie
		{
			get { return _salarie; }
		}

		#endregion

		#region Constructor

		public FSalariePeriodeInactivite( DADSUBase dadsu, RubriqueGroupe groupe )
			: base( dadsu, groupe )
		{
			// The employee is looked up from the enclosing S30.G01.00 group, and this period is
			// added to that employee's list in the same step, so the sheet is known to its
			// employee as soon as it is built.
			_salarie = dadsu.GetSalarieOfGroupe( groupe.FindAncetre( "S30.G01.00" ) );
			_salarie.AddPeriodeInactivite( this );
		}

		#endregion

		#region Public methods

		public string DateDebutAffichee
		{
			get { return DADSUDateHelper.AfficheDate( this.DateDebut ); }
		}

		public string DateDebut
		{
			get { return GetValeur( "S60.G05.00.002" ); }
		}

		public string DateFinAffichee
		{
			get { return DADSUDateHelper.AfficheDate( this.DateFin ); }
		}

		public string DateFin
		{
			get { return GetValeur( "S60.G05.00.003" ); }
		}

		public string Motif
		{
			get { return GetValeur( "S60.G05.00.001" ); }
		}

		public override string Label
		{
			get
			{
				return string.Format( "Du {0} au {1}", DateDebutAffichee, DateFinAffichee );
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Returns true only when the start date parses, the employee has at least one activity,
		/// and that start is strictly before every activity start that parses. Activities whose
		/// start does not parse are ignored. For example, an inactivity starting 2010-01-05 against
		/// activities starting 2010-02-01 and 2010-01-05 gives false, because the test is &gt;=.
		/// </summary>
		public bool EstAnterieurPremiereActivite()
		{
			bool bAnterieur = false;
			DateTime? debutInactivite = DADSUDateHelper.StringToNullableDateTime( DateDebut );

			List<FSalariePeriodeActivite> activites = Salarie.PeriodesActivite;
			if ( debutInactivite.HasValue
				&& activites != null
				&& activites.Count > 0 )
			{
				bAnterieur = true;
				//recherche si l'inactivité est antérieure à toutes acticités connues du salarié
				foreach ( FSalariePeriodeActivite activite in activites )
				{
					DateTime? debutActivite = DADSUDateHelper.StringToNullableDateTime( activite.DateDebut );

					//Si la date de début d'inactivité est supérieure à une date d'activité alors ce n'est pas antérieur
					if ( debutInactivite.HasValue && debutActivite.HasValue && debutInactivite.Value >= debutActivite.Value )
					{
						bAnterieur = false;
						break;
					}
				}
			}
			return bAnterieur;
		}

		/// <summary>
		/// Both dates are parsed as nullable before being passed to the employee's
		/// FindActivitesPourPeriode, so an unparseable date reaches it as null.
		/// </summary>
		internal List<FSalariePeriodeActivite> FindActivitesCouvrant()
		{
			return Salarie.FindActivitesPourPeriode( DADSUDateHelper.StringToNullableDateTime( DateDebut ), DADSUDateHelper.StringToNullableDateTime( DateFin ) );
		}

		#endregion
	}
}
