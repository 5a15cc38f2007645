/*
 * Exposes the identity fields of one record, read by rubric code through the base GetValeur, plus
 * two in-memory lists of activity and inactivity periods. Other code in the assembly fills these
 * lists through the internal Add methods. FindActivitesPourPeriode then filters the activity list
 * by date overlap. Nothing here removes or sorts periods, so the lists keep the order in which
 * they were added.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Cahier;

namespace AlteTra.CalculsDADSU.Fiches
{
	[Serializable()]
	public class FSalarie : FAncetre
	{
		public const string ListePeriodesActivite_Name = "PeriodesActivite";
		public const string ListePeriodesInactivite_Name = "PeriodesInactivite";

		#region Variables
		private List<FSalariePeriodeActivite> _periodesActivite = new List<FSalariePeriodeActivite>();
		private List<FSalariePeriodeInactivite> _periodesInactivite = new List<FSalariePeriodeInactivite>();
		#endregion
		#region Constructeurs

		public FSalarie(DADSUBase dadsu, RubriqueGroupe groupe)
			: base(dadsu, groupe)
		{
		}
		#endregion

		public string Code
		{
			get
			{
				return GetValeur("S30.G01.00.019");
			}
		}

		public string Nom
		{
			get
			{
				String name = GetValeur("S30.G01.00.004");
				// A null or empty S30.G01.00.004 value falls back to S30.G01.00.002, so Nom is
				// empty only when both are missing.
				if (string.IsNullOrEmpty(name))
				{
					return GetValeur("S30.G01.00.002");
				}
				return name;
			}
		}

		public string Prenom
		{
			get
			{
				return GetValeur("S30.G01.00.003");
			}
		}

		override public string Label
		{
			get
			{
				// With Code "12", Nom "X" and Prenom "Y" this gives "12 - X Y"; a null part is
				// formatted as an empty string.
				return String.Format("{0} - {1} {2}", Code, Nom, Prenom);
			}
		}

		#region PeriodesActivite
		internal void AddPeriodeActivite(FSalariePeriodeActivite periode)
		{
			_periodesActivite.Add(periode);
		}

		public List<FSalariePeriodeActivite> PeriodesActivite
		{
			get
			{
				// Returns the live list rather than a copy, so changes made by callers affect this
				// object.
				return _periodesActivite;
			}
		}

		internal List<FSalariePeriodeActivite> FindActivitesPourPeriode(DateTime? dateDebut, DateTime? dateFin)
		{
			List<FSalariePeriodeActivite> listPeriode = new List<FSalariePeriodeActivite>();

			foreach (FSalariePeriodeActivite p in PeriodesActivite)
			{
				DateTime? pDateDebut = Cahier.DADSUDateHelper.StringToNullableDateTime(p.DateDebut);
				DateTime? pDateFin = Cahier.DADSUDateHelper.StringToNullableDateTime(p.DateFin);
				// Both bounds are inclusive: a query from 1 Jan to 31 Mar matches a period from 31
				// Mar to 30 Apr. Lifted comparisons on nullable dates return false when either
				// side is null, so an unparsable period date or a null argument excludes the
				// period.
				if (dateDebut <= pDateFin && dateFin >= pDateDebut)
				{
					listPeriode.Add(p);
				}
			}
			return listPeriode;
		}
		#endregion

		#region PeriodesInactivitse
		internal void AddPeriodeInactivite(FSalariePeriodeInactivite periode)
		{
			_periodesInactivite.Add(periode);
		}

		public List<FSalariePeriodeInactivite> PeriodesInactivite
		{
			get
			{
				// Same as PeriodesActivite, this returns the live list itself.
				return _periodesInactivite;
			}
		}
		#endregion

	}
}
