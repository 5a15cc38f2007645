/*
 * Holds the inactivity motif rubric S60.G05.00.001 and its three consistency checks. CCH11 checks
 * the motif against the pension schemes of the activities covering the period. CCH12 rejects a
 * motif repeated by another inactivity in the same period. CCH13 allows only one inactivity per
 * period when the employee has certain contribution groups. Any change of the value is recorded in
 * the enclosing S60.G05.00 group.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// S60_G05_00_001
	/// </summary>
	[Serializable]
	public class S60_G05_00_001 :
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
			/// Runs only for the Complete message, and passes when no inactivity sheet matches the
			/// rubric.
			/// </summary>
			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement )
			{
				if ( message != MessageDADSU_Cahier.Complete ) return true;

				Fiches.FSalariePeriodeInactivite fiche = rubrique.Dadsu.FindSalariePeriodeInactivite( rubrique );
				if ( fiche != null )
				{
					List<Fiches.FSalariePeriodeActivite> activiteCouvrant = fiche.FindActivitesCouvrant();
					// With no covering activity the motif is accepted. Otherwise it starts out
					// rejected.
					bool codeMotifOk = activiteCouvrant.Count <= 0;

					// Each scheme test replaces codeMotifOk, and the loop stops at the first
					// acceptance. The motif therefore passes only when some scheme of some
					// covering activity lists it. For example, 101 passes with a single
					// EstIrcantec activity but fails with a single EstAgircArrco one.
					foreach ( Fiches.FSalariePeriodeActivite fichePeriodeActivite in activiteCouvrant )
					{
						if ( fichePeriodeActivite.EstAgircArrco( message, null, action ) )
						{
							codeMotifOk = valeur == "100"
								|| valeur == "108"
								|| valeur == "110"
								|| valeur == "112"
								|| valeur == "114"
								|| valeur == "116"
								|| valeur == "200"
								|| valeur == "203"
								|| valeur == "301"
								|| valeur == "501"
								|| valeur == "507";
							if ( codeMotifOk ) break;
						}
						if ( fichePeriodeActivite.EstIrcantec( message, null, action ) )
						{
							codeMotifOk = valeur == "100"
										  || valeur == "101"
										  || valeur == "102"
										  || valeur == "105"
										  || valeur == "106"
										  || valeur == "107"
										  || valeur == "108"
										  || valeur == "110"
										  || valeur == "113"
										  || valeur == "115"
										  || valeur == "200"
										  || valeur == "201"
										  || valeur == "202";
							if ( codeMotifOk ) break;
						}
						if ( fichePeriodeActivite.EstCNRACL( message, null, action ) )
						{
							codeMotifOk = valeur == "100"
								|| valeur == "101"
								|| valeur == "102"
								|| valeur == "105"
								|| valeur == "107"
								|| valeur == "109"
								|| valeur == "111"
								|| valeur == "113"
								|| valeur == "115"
								|| valeur == "201"
								|| valeur == "202"
								|| valeur == "203"
								|| valeur == "204"
								|| valeur == "205"
								|| valeur == "206"
								|| valeur == "207"
								|| valeur == "209"
								|| valeur == "301"
								|| valeur == "302"
								|| valeur == "303"
								|| valeur == "304"
								|| valeur == "308"
								|| valeur == "309"
								|| valeur == "401"
								|| valeur == "413"
								|| valeur == "511"
								|| valeur == "512"
								|| valeur == "513"
								|| valeur == "514"
								|| valeur == "515"
								|| valeur == "516"
								|| valeur == "517"
								|| valeur == "518"
								|| valeur == "519"
								|| valeur == "520"
								|| valeur == "521"
								|| valeur == "601"
								|| valeur == "602"
								|| valeur == "603"
								|| valeur == "604"
								|| valeur == "700"
								|| valeur == "701";
							if ( codeMotifOk ) break;
						}
					}
					if ( !codeMotifOk )
					{
						rubriqueErreur = CreateRubriqueErreur( rubrique );
						return false;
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

			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement )
			{
				// An empty motif, and the CaissesCongesIntemperiesBTP message, are not checked.
				if ( string.IsNullOrEmpty( valeur ) )
				{
					return true;
				}
				if ( message == MessageDADSU_Cahier.CaissesCongesIntemperiesBTP )
				{
					return true;
				}
				RubriqueGroupe s30 = rubrique.FindAncetre( "S30.G01.00" );
				if ( s30 == null ) return true;

				// The motif's parent is its own S60.G05.00 group, and it is used both for the
				// dates and to leave itself out of the comparison.
				RubriqueGroupe s60 = rubrique.Parent;

				DateTime? debutInactivite = s60.FindValeurDonneeDescendant_AsDateTime( "S60.G05.00.002", message, null, action );
				DateTime? finInactivite = s60.FindValeurDonneeDescendant_AsDateTime( "S60.G05.00.003", message, null, action );
				if ( debutInactivite.HasValue && finInactivite.HasValue )
				{
					S30_G01_00 cahier = s30.RubriqueCahierTechnique as S30_G01_00;
					// Each other inactivity of the same employee returned for these dates fails
					// the check when it carries the same motif. For example, two overlapping
					// periods both coded 200 are rejected.
					foreach ( RubriqueGroupe autreinactivite in cahier.FindInactivitesPourPeriode( s30, debutInactivite.Value, finInactivite.Value, message, null, action ) )
					{
						if ( autreinactivite != s60 )
						{
							string autreValeur = autreinactivite.FindValeurDonneeDescendant_AsString( "S60.G05.00.001", message, rubrique, action );
							if ( autreValeur == valeur )
							{
								rubriqueErreur = CreateRubriqueErreur( rubrique );
								return false;
							}
						}
					}
				}

				return true;
			}

			#endregion
		}
		#endregion

		#region CCH13
		[Serializable]
		class CCH13 : SxxControleDonnee
		{
			internal CCH13( SxxDonnee rubrique )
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
				get { return 3; }
			}

			#endregion

			#region Methods Overridden

			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement )
			{
				RubriqueGroupe s30 = rubrique.FindAncetre( "S30.G01.00" );

				bool soumisPlafondSecu = s30.ExistsGroupeDescendant( "S42.G05.05", message, null, action );
				bool soumisFNC = s30.ExistsGroupeDescendantContenantValeur( "S43.G05.05", "S43.G05.05.001.001", "01", message, null, action );
				bool soumisCotiRetraiteST = s30.ExistsGroupeDescendant( "S47.G05.05", message, null, action );
				if ( soumisPlafondSecu || soumisFNC || soumisCotiRetraiteST )
				{
					RubriqueGroupe s60 = rubrique.Parent;

					DateTime? debutInactivite = s60.FindValeurDonneeDescendant_AsDateTime( "S60.G05.00.002", message, null, action );
					DateTime? finInactivite = s60.FindValeurDonneeDescendant_AsDateTime( "S60.G05.00.003", message, null, action );
					if ( !debutInactivite.HasValue || !finInactivite.HasValue ) return true;
					S30_G01_00 cahier = s30.RubriqueCahierTechnique as S30_G01_00;
					List<RubriqueGroupe> listeInactCur = cahier.FindInactivitesPourPeriode( s30, debutInactivite.Value, finInactivite.Value, message, null, action );
					// A single group returned for the period passes, and two or more are rejected.
					// Unlike CCH11 and CCH12, this check runs for every message.
					if ( listeInactCur.Count > 1 )
					{
						rubriqueErreur = CreateRubriqueErreur( rubrique );
						return false;
					}
				}

				return true;
			}

			#endregion
		}
		#endregion

		#endregion

		#region Constructor

		public S60_G05_00_001( SxxGroupe parent, XmlElement element )
			: base( parent, element )
		{
			// The three checks are registered in order, matching their Indice values 1, 2 and 3.
			Controles.Add( new CCH11( this ) );
			Controles.Add( new CCH12( this ) );
			Controles.Add( new CCH13( this ) );
		}

		#endregion

		#region Methods Overridden

		public override void OnValeurChanged( RubriqueDonnee rubrique, string oldValeur, string newValeur )
		{
			RubriqueGroupe s60 = rubrique.FindAncetre( "S60.G05.00" );
			if ( s60 != null )
			{
				// The rubric's current Valeur is stored under its number, not newValeur. Nothing
				// is stored when there is no S60.G05.00 ancestor.
				s60.MemoriseValeur( rubrique.Numero, rubrique.Valeur );
			}
		}

		#endregion
	}
}
