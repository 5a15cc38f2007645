/*
 * Collects, as compile-time string constants, the code values and dotted paths that the Cahier
 * classes use to locate structures, groups, sub-groups and data items of a declaration. Each path
 * joins a private structure root such as "S40", a group segment such as ".G01.00" and one or more
 * item segments, so Donnee_PeriodeActivite_S40_G01_00_001 expands to "S40.G01.00.001". Callers
 * pass these paths to lookups such as FindAncetre and FindValeurDonneeDescendant_AsString. Several
 * paths exist under two names with equal values; each name is a separate constant, so editing one
 * leaves the other unchanged.
 */
namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Permet de regrouper en un seul endroit toutes les constantes utilisées dans les classes Cahier.
	/// Plus facile à gérer.
	/// </summary>
	public static class SxxConstantes
	{
		#region Valeurs
		/// <summary>
		/// Code values are strings, not numbers, so they compare directly with item values read as
		/// text; the match is exact, so "01" and "1" differ.
		/// </summary>
		public const string Valeur_CodeService = "40";
		public const string Valeur_CodeTableCaracteres = "01";
		public const string Valeur_Envoi_Test = "01";
		public const string Valeur_Envoi_Reel = "02";

		// Valeurs de périodes d'activité --------------------------------------
		public const string Valeur_DecalagePaie_Sans = "01";
		/// <summary>
		/// The five pay-shift codes run from "01" to "05", each a two-digit string that keeps its
		/// leading zero.
		/// </summary>
		public const string Valeur_DecalagePaie_Adoption = "02";
		public const string Valeur_DecalagePaie_Constant = "03";
		public const string Valeur_DecalagePaie_Suppression = "04";
		public const string Valeur_DecalagePaie_Activite = "05";

		// Valeurs récurrentes -------------------------------------------------
		public const string Valeur_RegimeComplementaire_Sans = "90000";
		/// <summary>
		/// Every other member is const; this one is a static array set up when the class is first
		/// used, so it cannot appear in switch cases or attributes and its two elements can be
		/// reassigned at run time.
		/// </summary>
		public static string[] Valeurs_RegimeComplementaire_IRCANTEC = new string[] { "I0001", "I0002" };
		/// <summary>
		/// Declaration-type code, held as a two-digit string like the other code values.
		/// </summary>
		public const string Valeur_TypeDeclaration_Neant = "55";
		#endregion

		#region Rubriques
		/// <summary>
		/// The structure roots are private, so outside code reaches them only through the public
		/// aliases below or the full paths built from them; editing a root moves every path built
		/// on it, e.g. changing Racine_S48 moves all S48 paths together.
		/// </summary>
		const string Racine_S10 = "S10";
		const string Racine_S20 = "S20";
		const string Racine_S30 = "S30";
		const string Racine_S40 = "S40";
		const string Racine_S41 = "S41";
		const string Racine_S42 = "S42";
		const string Racine_S43 = "S43";
		const string Racine_S44 = "S44";
		const string Racine_S45 = "S45";
		const string Racine_S46 = "S46";
		const string Racine_S47 = "S47";
		const string Racine_S48 = "S48";
		const string Racine_S49 = "S49";
		const string Racine_S52 = "S52";
		const string Racine_S53 = "S53";
		const string Racine_S54 = "S54";
		const string Racine_S56 = "S56";
		const string Racine_S60 = "S60";
		const string Racine_S65 = "S65";
		const string Racine_S70 = "S70";
		const string Racine_S80 = "S80";
		const string Racine_S85 = "S85";
		const string Racine_S90 = "S90";

		/// <summary>
		/// Public aliases exist only for S10, S20, S30, S70, S80 and S90, each equal to its root,
		/// e.g. Racine_Emetteur_S10 is "S10"; S40 to S65 and S85 have none.
		/// </summary>
		public const string Racine_Emetteur_S10 = Racine_S10;
		public const string Racine_Declaration_S20 = Racine_S20;
		public const string Racine_Salarie_S30 = Racine_S30;
		public const string Racine_Honoraires_S70 = Racine_S70;
		public const string Racine_Etablissement_S80 = Racine_S80;
		public const string Racine_TotalEnvoi_S90 = Racine_S90;

		// Emetteur S10 --------------------------------------------------------
		public const string Groupe_Emetteur_S10 = Racine_S10 + ".G01.00";
		public const string Donnee_Emetteur_S10_Siren = Groupe_Emetteur_S10 + ".001.001";
		public const string Donnee_Emetteur_S10_Nic = Groupe_Emetteur_S10 + ".001.002";
		public const string Donnee_Emetteur_S10_RaisonSociale = Groupe_Emetteur_S10 + ".002";
		/// <summary>
		/// Same value as Donnee_Emetteur_S10_EnvoiTestReel two lines below, "S10.G01.00.010"; the
		/// two are separate constants that happen to be equal.
		/// </summary>
		public const string Donnee_Emetteur_S10_G01_00_010 = Groupe_Emetteur_S10 + ".010";
		public const string Donnee_Emetteur_S10_G01_05_013_001 = Racine_S10 + ".G01.05.013.001";
		public const string Donnee_Emetteur_S10_EnvoiTestReel = Groupe_Emetteur_S10 + ".010";
		/// <summary>
		/// Expands to "S10.G01.00.011".
		/// </summary>
		public const string Donnee_Emetteur_S10_Version = Groupe_Emetteur_S10 + ".011";

		// Déclaration S20 -----------------------------------------------------
		public const string Groupe_Declaration_S20 = Racine_S20 + ".G01.00";
		/// <summary>
		/// Expands to "S20.G01.00.001", a single item, unlike the emitter Siren, which is split
		/// into sub-items .001.001 and .001.002.
		/// </summary>
		public const string Donnee_Declaration_S20_Siren = Groupe_Declaration_S20 + ".001";
		public const string Donnee_Declaration_S20_DebutPeriode = Groupe_Declaration_S20 + ".003.001";
		public const string Donnee_Declaration_S20_FinPeriode = Groupe_Declaration_S20 + ".003.002";
		/// <summary>
		/// Message and type share item .004 as sub-items .001 and .002.
		/// </summary>
		public const string Donnee_Declaration_S20_Message = Groupe_Declaration_S20 + ".004.001";
		public const string Donnee_Declaration_S20_Type = Groupe_Declaration_S20 + ".004.002";
		public const string Donnee_Declaration_S20_G01_00_006_001 = Groupe_Declaration_S20 + ".006.001";
		public const string Donnee_Declaration_S20_G01_00_006_002 = Groupe_Declaration_S20 + ".006.002";
		/// <summary>
		/// Declared after the .006 items, but declaration order has no effect; the value is
		/// "S20.G01.00.005".
		/// </summary>
		public const string Donnee_Declaration_S20_Fraction = Groupe_Declaration_S20 + ".005";
		public const string Donnee_Declaration_S20_G01_00_013_002 = Groupe_Declaration_S20 + ".013.002";
		public const string Donnee_Declaration_S20_G01_00_013_004 = Groupe_Declaration_S20 + ".013.004"; //Idcc (plus utilisé depuis D21)
		/// <summary>
		/// Expands to "S20.G01.00.018".
		/// </summary>
		public const string Donnee_Declaration_S20_Periodicite = Groupe_Declaration_S20 + ".018";
		public const string Donnee_Declaration_S20_G01_05_014_001 = Racine_S20 + ".G01.05.014.001";

		// Salariés S30 --------------------------------------------------------
		public const string Groupe_Salarie_S30 = Racine_S30 + ".G01.00";
		/// <summary>
		/// Salaried-person items hang off "S30.G01.00", e.g. this one is "S30.G01.00.001".
		/// </summary>
		public const string Donnee_Salarie_S30_G01_00_001 = Groupe_Salarie_S30 + ".001";
		public const string Donnee_Salarie_S30_G01_00_009 = Groupe_Salarie_S30 + ".009";
		public const string Donnee_Salarie_S30_G01_00_011 = Groupe_Salarie_S30 + ".011"; //Idcc

		#region Période Activité S40 ----------------------------------------------------
		/// <summary>
		/// Expands to "S40.G01.00"; S48_G10_00_020 and S48_G10_05_012_006 pass it to FindAncetre to
		/// reach the enclosing activity period, so changing it changes which ancestor their checks
		/// see.
		/// </summary>
		public const string Groupe_PeriodeActivite_S40 = Racine_S40 + ".G01.00";
		/// <summary>
		/// "S40.G01.00.001", read as the period start date by the first-payment date check; it has
		/// the same value as Rubrique_Salarie_PeriodeActivite_DateDebut.
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G01_00_001 = Groupe_PeriodeActivite_S40 + ".001";
		public const string Donnee_PeriodeActivite_S40_G01_00_002_001 = Groupe_PeriodeActivite_S40 + ".002.001";
		public const string Donnee_PeriodeActivite_S40_G01_00_003 = Groupe_PeriodeActivite_S40 + ".003";
		public const string Donnee_PeriodeActivite_S40_G01_00_004_001 = Groupe_PeriodeActivite_S40 + ".004.001";
		/// <summary>
		/// "S40.G01.00.005", not to be confused with Donnee_PeriodeActivite_S40_G10_00_005
		/// ("S40.G10.00.005"), which S48_G10_00_020 reads; the names differ only in the group part.
		/// It equals Rubrique_Salarie_PeriodeActivite_NicEtablissement.
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G01_00_005 = Groupe_PeriodeActivite_S40 + ".005";
		/// <summary>
		/// Built from the root: "S40.G05.00.070".
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G05_00_070 = Racine_S40 + ".G05.00.070";

		// Sous groupe G10.00 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G10_00 = Racine_S40 + ".G10.00";
		/// <summary>
		/// "S40.G10.00.005": S48_G10_00_020 reads it below the activity period and requires its end
		/// date only for "13", "40" or "43". It equals Rubrique_CodePopulation.
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G10_00_005 = SousGroupe_PeriodeActivite_S40_G10_00 + ".005";
		public const string Donnee_PeriodeActivite_S40_G10_00_008_001 = SousGroupe_PeriodeActivite_S40_G10_00 + ".008.001";
		public const string Donnee_PeriodeActivite_S40_G10_00_008_002 = SousGroupe_PeriodeActivite_S40_G10_00 + ".008.002";
		public const string Donnee_PeriodeActivite_S40_G10_00_009_001 = SousGroupe_PeriodeActivite_S40_G10_00 + ".009.001";
		public const string Donnee_PeriodeActivite_S40_G10_00_034_001 = SousGroupe_PeriodeActivite_S40_G10_00 + ".034.001";

		// Sous groupe G10.05 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G10_05 = Racine_S40 + ".G10.05";
		public const string Donnee_PeriodeActivite_S40_G10_05_011_001 = SousGroupe_PeriodeActivite_S40_G10_05 + ".011.001";
		public const string Donnee_PeriodeActivite_S40_G10_05_011_002 = SousGroupe_PeriodeActivite_S40_G10_05 + ".011.002";
		public const string Donnee_PeriodeActivite_S40_G10_05_012_001 = SousGroupe_PeriodeActivite_S40_G10_05 + ".012.001";
		public const string Donnee_PeriodeActivite_S40_G10_05_012_002 = SousGroupe_PeriodeActivite_S40_G10_05 + ".012.002";
		public const string Donnee_PeriodeActivite_S40_G10_05_012_005 = SousGroupe_PeriodeActivite_S40_G10_05 + ".012.005";
		public const string Donnee_PeriodeActivite_S40_G10_05_013_004 = SousGroupe_PeriodeActivite_S40_G10_05 + ".013.004";
		public const string Donnee_PeriodeActivite_S40_G10_05_015_001 = SousGroupe_PeriodeActivite_S40_G10_05 + ".015.001";
		public const string Donnee_PeriodeActivite_S40_G10_05_015_002 = SousGroupe_PeriodeActivite_S40_G10_05 + ".015.002";
		/// <summary>
		/// "S40.G10.05.018", a single item segment with no sub-item.
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G10_05_018 = SousGroupe_PeriodeActivite_S40_G10_05 + ".018";

		// Non rapprochés
		public const string Donnee_PeriodeActivite_S40_G10_06_001_001 = Racine_S40 + ".G10.06.001.001";
		public const string Donnee_PeriodeActivite_S40_G10_08_002_002 = Racine_S40 + ".G10.08.002.002";

		// Sous groupe G10.10 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G10_10 = Racine_S40 + ".G10.10";
		public const string Donnee_PeriodeActivite_S40_G10_10_002_001 = SousGroupe_PeriodeActivite_S40_G10_10 + ".002.001";
		public const string Donnee_PeriodeActivite_S40_G10_10_002_002 = SousGroupe_PeriodeActivite_S40_G10_10 + ".002.002";
		public const string Donnee_PeriodeActivite_S40_G10_10_002_004 = SousGroupe_PeriodeActivite_S40_G10_10 + ".002.004";
		public const string Donnee_PeriodeActivite_S40_G10_10_004_004 = SousGroupe_PeriodeActivite_S40_G10_10 + ".004.004";
		public const string Donnee_PeriodeActivite_S40_G10_10_004_005 = SousGroupe_PeriodeActivite_S40_G10_10 + ".004.005";
		public const string Donnee_PeriodeActivite_S40_G10_10_005_001 = SousGroupe_PeriodeActivite_S40_G10_10 + ".005.001";
		/// <summary>
		/// Expands to "S40.G10.10.006".
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G10_10_006 = SousGroupe_PeriodeActivite_S40_G10_10 + ".006";
		public const string Donnee_PeriodeActivite_S40_G10_10_012_001 = SousGroupe_PeriodeActivite_S40_G10_10 + ".012.001";
		public const string Donnee_PeriodeActivite_S40_G10_10_024 = SousGroupe_PeriodeActivite_S40_G10_10 + ".024";

		// Non rapprochés
		public const string Donnee_PeriodeActivite_S40_G10_15_005_001 = Racine_S40 + ".G10.15.005.001";

		// Sous groupe G10.24 --------------------------------------------------
		// Non rapprochés
		public const string Donnee_PeriodeActivite_S40_G10_24_018 = Racine_S40 + ".G10.24.018";
		public const string Donnee_PeriodeActivite_S40_G10_24_019_001 = Racine_S40 + ".G10.24.019.001";
		public const string Donnee_PeriodeActivite_S40_G10_25_005_001 = Racine_S40 + ".G10.25.005.001";
		public const string Donnee_PeriodeActivite_S40_G10_25_018 = Racine_S40 + ".G10.25.018";
		public const string Donnee_PeriodeActivite_S40_G10_25_019_001 = Racine_S40 + ".G10.25.019.001";
		public const string Donnee_PeriodeActivite_S40_G10_25_025_004 = Racine_S40 + ".G10.25.025.004";

		// Sous groupe G15.00 --------------------------------------------------
		public const string Donnee_PeriodeActivite_S40_G15_00_001 = Racine_S40 + ".G15.00.001";
		public const string Donnee_PeriodeActivite_S40_G15_00_020_001 = Racine_S40 + ".G15.00.020.001";

		// Sous groupe G15.05 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G15_05 = Racine_S40 + ".G15.05";
		public const string Donnee_PeriodeActivite_S40_G15_05_013_001 = SousGroupe_PeriodeActivite_S40_G15_05 + ".013.001";
		public const string Donnee_PeriodeActivite_S40_G15_05_025_001 = SousGroupe_PeriodeActivite_S40_G15_05 + ".025.001";

		// Sous groupe G15.10 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G15_10 = Racine_S40 + ".G15.10";
		public const string Donnee_PeriodeActivite_S40_G15_10_013_001 = SousGroupe_PeriodeActivite_S40_G15_10 + ".013.001";
		public const string Donnee_PeriodeActivite_S40_G15_10_013_002 = SousGroupe_PeriodeActivite_S40_G15_10 + ".013.002";
		public const string Donnee_PeriodeActivite_S40_G15_10_025_003 = SousGroupe_PeriodeActivite_S40_G15_10 + ".025.003";

		// Sous groupe G20.00 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G20_00 = Racine_S40 + ".G20.00";
		/// <summary>
		/// The three G20.00 items differ only in their last segment: .018.002, .018.003 and
		/// .018.004.
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G20_00_018_002 = SousGroupe_PeriodeActivite_S40_G20_00 + ".018.002";
		public const string Donnee_PeriodeActivite_S40_G20_00_018_003 = SousGroupe_PeriodeActivite_S40_G20_00 + ".018.003";
		public const string Donnee_PeriodeActivite_S40_G20_00_018_004 = SousGroupe_PeriodeActivite_S40_G20_00 + ".018.004";

		// Sous groupe G25.00 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G25_00 = Racine_S40 + ".G25.00";
		/// <summary>
		/// Expands to "S40.G25.00.025".
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G25_00_025 = SousGroupe_PeriodeActivite_S40_G25_00 + ".025";
		public const string Donnee_PeriodeActivite_S40_G25_00_026 = SousGroupe_PeriodeActivite_S40_G25_00 + ".026";
		public const string Donnee_PeriodeActivite_S40_G25_00_028 = SousGroupe_PeriodeActivite_S40_G25_00 + ".028";

		// Sous groupe G28.10 --------------------------------------------------
		public const string Donnee_PeriodeActivite_S40_G28_10_001 = Racine_S40 + ".G28.10.001";
		public const string Donnee_PeriodeActivite_S40_G28_10_003_001 = Racine_S40 + ".G28.10.003.001";

		// Sous groupe G28.15 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G28_15 = Racine_S40 + ".G28.15";
		/// <summary>
		/// Expands to "S40.G28.15.001".
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G28_15_001 = SousGroupe_PeriodeActivite_S40_G28_15 + ".001";

		// Sous groupe G28.20 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G28_20 = Racine_S40 + ".G28.20";
		/// <summary>
		/// "S40.G28.20.001"; the next line adds sub-item .003.001.
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G28_20_001 = SousGroupe_PeriodeActivite_S40_G28_20 + ".001";
		public const string Donnee_PeriodeActivite_S40_G28_20_003_001 = SousGroupe_PeriodeActivite_S40_G28_20 + ".003.001";

		// Sous groupe G30.02 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G30_02 = Racine_S40 + ".G30.02";
		/// <summary>
		/// Each G30 sub-group constant carries a single item .001, e.g. "S40.G30.02.001".
		/// </summary>
		public const string Donnee_PeriodeActivite_S40_G30_02_001 = SousGroupe_PeriodeActivite_S40_G30_02 + ".001";

		// Sous groupe G30.03 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G30_03 = Racine_S40 + ".G30.03";
		public const string Donnee_PeriodeActivite_S40_G30_03_001 = SousGroupe_PeriodeActivite_S40_G30_03 + ".001";

		// Sous groupe G30.06 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G30_06 = Racine_S40 + ".G30.06";
		public const string Donnee_PeriodeActivite_S40_G30_06_001 = SousGroupe_PeriodeActivite_S40_G30_06 + ".001";

		// Sous groupe G30.20 --------------------------------------------------
		public const string SousGroupe_PeriodeActivite_S40_G30_20 = Racine_S40 + ".G30.20";
		public const string Donnee_PeriodeActivite_S40_G30_20_001 = SousGroupe_PeriodeActivite_S40_G30_20 + ".001";

		public const string Donnee_PeriodeActivite_S40_G30_30_001_001 = Racine_S40 + ".G30.30.001.001";
		public const string Donnee_PeriodeActivite_S40_G30_35_004_001 = Racine_S40 + ".G30.35.004.001";
		public const string Donnee_PeriodeActivite_S40_G30_35_005_001 = Racine_S40 + ".G30.35.005.001";

		//Ajouté en DADSU 2012
		public const string Donnee_PeriodeActivite_S40_G40_00_063_001 = Racine_S40 + ".G40.00.063.001";
		public const string Donnee_PeriodeActivite_S40_G40_00_066_001 = Racine_S40 + ".G40.00.066.001";
		public const string Donnee_PeriodeActivite_S40_G40_00_073_001 = Racine_S40 + ".G40.00.073.001";
		#endregion

		// S41 : Rémunérations complémentaires.
		public const string Groupe_PeriodeActivite_S41 = Racine_S41 + ".G01.00";
		/// <summary>
		/// "S41.G01.00.003", the same item number as Rubrique_Salarie_PeriodeActivite_DateFin but
		/// under S41, not S40.
		/// </summary>
		public const string Donnee_PeriodeActivite_S41_DateFin = Groupe_PeriodeActivite_S41 + ".003";
		public const string Groupe_RegimeComplementaire = Racine_S41 + ".G01.01";
		/// <summary>
		/// "S41.G01.01.001", built on Groupe_RegimeComplementaire.
		/// </summary>
		public const string Donnee_RegimeComplementaire_Code = Groupe_RegimeComplementaire + ".001";

		// S42.G05 --------------------------------------------------------------
		public const string Groupe_RetraiteIRCANTEC_S42 = Racine_S42 + ".G05.05";

		public const string Donnee_RetraiteIRCANTEC_S42_G05_05_001_002 = Groupe_RetraiteIRCANTEC_S42 + ".001.002";
		public const string Donnee_RetraiteIRCANTEC_S42_G05_05_008_001 = Groupe_RetraiteIRCANTEC_S42 + ".008.001";
		public const string Donnee_RetraiteIRCANTEC_S42_G05_05_008_002 = Groupe_RetraiteIRCANTEC_S42 + ".008.002";

		// S42.G05.10 -----------------------------------------------------------
		public const string SousGroupe_RetraiteIRCANTEC_S42_G05_10 = Racine_S42 + ".G05.10";

		public const string Donnee_RetraiteIRCANTEC_S42_G05_10_003_001 = SousGroupe_RetraiteIRCANTEC_S42_G05_10 + ".003.001";

		// S43 : Rémunérations indiciaires.
		public const string Groupe_CnraclFspoeie_S43 = Racine_S43 + ".G05.05";
		/// <summary>
		/// S43 items hang off "S43.G05.05" and expand with ".001.001", ".017" and ".018" after it.
		/// </summary>
		public const string Donnee_CnraclFspoeie_S43_G05_05_001_001 = Groupe_CnraclFspoeie_S43 + ".001.001";    // Cotisant
		public const string Donnee_CnraclFspoeie_S43_G05_05_017 = Groupe_CnraclFspoeie_S43 + ".017"; // Quotité de temps de travail
		public const string Donnee_CnraclFspoeie_S43_G05_05_018 = Groupe_CnraclFspoeie_S43 + ".018"; // Traitement indiciaire

		// S44 : Groupe RIS.
		public const string Groupe_AGIRCARCCO_S44 = Racine_S44 + ".G03.00";
		/// <summary>
		/// Expands to "S44.G03.00.001".
		/// </summary>
		public const string Donnee_AGIRCARCCO_S44_G03_00_001 = Groupe_AGIRCARCCO_S44 + ".001";

		// S44.G03.05 -----------------------------------------------------------
		public const string SousGroupe_AGIRCARCCO_S44_G03_05 = Racine_S44 + ".G03.05";
		public const string Donnee_AGIRCARCCO_S44_G03_05_001 = SousGroupe_AGIRCARCCO_S44_G03_05 + ".001";

		/// <summary>
		/// Carries the Groupe_ prefix but points to G10.10: "S44.G10.10".
		/// </summary>
		public const string Groupe_AGIRCARCCO_S44_G10_10 = Racine_S44 + ".G10.10";
		public const string Donnee_AGIRCARCCO_S44_G10_10_001 = Groupe_AGIRCARCCO_S44_G10_10 + ".001";
		public const string Donnee_AGIRCARCCO_S44_G40_05_003_001 = Racine_S44 + ".G40.05.003.001";

		// S45 : Groupe Prévoyance.
		public const string Groupe_Prevoyance_S45 = Racine_S45 + ".G01.00";
		public const string Donnee_Prevoyance_S45_G01_00_001_001 = Groupe_Prevoyance_S45 + ".001.001";

		// S45.G01.05
		public const string SousGroupe_Prevoyance_S45_G01_05 = Racine_S45 + ".G01.05";
		public const string Donnee_Prevoyance_S45_G01_05_001_002 = SousGroupe_Prevoyance_S45_G01_05 + ".001.002";

		// S45.G05.00 -----------------------------------------------------------
		public const string SousGroupe_Prevoyance_S45_G05_00 = Racine_S45 + ".G05.00";
		/// <summary>
		/// Five consecutive items, "S45.G05.00.001" to "S45.G05.00.005".
		/// </summary>
		public const string Donnee_Prevoyance_S45_G05_00_001 = SousGroupe_Prevoyance_S45_G05_00 + ".001";
		public const string Donnee_Prevoyance_S45_G05_00_002 = SousGroupe_Prevoyance_S45_G05_00 + ".002";
		public const string Donnee_Prevoyance_S45_G05_00_003 = SousGroupe_Prevoyance_S45_G05_00 + ".003";
		public const string Donnee_Prevoyance_S45_G05_00_004 = SousGroupe_Prevoyance_S45_G05_00 + ".004";
		public const string Donnee_Prevoyance_S45_G05_00_005 = SousGroupe_Prevoyance_S45_G05_00 + ".005";

		// S45.G05.05
		public const string SousGroupe_Prevoyance_S45_G05_05 = Racine_S45 + ".G05.05";
		public const string Donnee_Prevoyance_S45_G05_05_002 = SousGroupe_Prevoyance_S45_G05_05 + ".002";

		/// <summary>
		/// "S45.G05.10.001" and ".002", with no sub-group constant.
		/// </summary>
		public const string Donnee_Prevoyance_S45_G05_10_001 = Racine_S45 + ".G05.10.001";
		public const string Donnee_Prevoyance_S45_G05_10_002 = Racine_S45 + ".G05.10.002";

		/// <summary>
		/// Expands to "S45.G10.00.006".
		/// </summary>
		public const string Donnee_Prevoyance_S45_G10_00_006 = Racine_S45 + ".G10.00.006";

		public const string Donnee_Prevoyance_S45_G10_05_003_001 = Racine_S45 + ".G10.05.003.001";

		// S46 : Périodes d'absence.
		public const string Groupe_PeriodeNonActivite_S46 = Racine_S46 + ".G01.00";
		/// <summary>
		/// Expands to "S46.G01.00.003".
		/// </summary>
		public const string Donnee_PeriodeNonActivite_S46_DateFin = Groupe_PeriodeNonActivite_S46 + ".003";

		// S47 : Groupe Congés payés.
		public const string Groupe_S47 = Racine_S47 + ".G05.05";
		public const string Donnee_S47_G05_05_001_001 = Groupe_S47 + ".001.001";

		public const string Donnee_S47_G20_10_001_001 = Racine_S47 + ".G20.10.001.001";
		public const string Donnee_S47_G40_05_001_001 = Racine_S47 + ".G40.05.001.001";

		public const string Donnee_S47_G45_05_001_001 = Racine_S47 + ".G45.05.001.001";

		public const string Donnee_S47_G55_05_002_001 = Racine_S47 + ".G55.05.002.001";

		// S48 : Groupe versement transport et Assurance chomage.
		public const string Groupe_AssuranceChomage_S48 = Racine_S48 + ".G10.00";
		/// <summary>
		/// "S48.G10.00.015": the control in S48_G10_00_018 reads the sibling at this path and
		/// rejects a non-zero amount when it holds "03".
		/// </summary>
		public const string Donnee_AssuranceChomage_S48_G10_00_015 = Groupe_AssuranceChomage_S48 + ".015";
		/// <summary>
		/// "S48.G10.00.018", the same item number as the class S48_G10_00_018.
		/// </summary>
		public const string Donnee_AssuranceChomage_S48_G10_00_018 = Groupe_AssuranceChomage_S48 + ".018";

		// S48.G47 --------------------------------------------------------------
		public const string Donnee_AssuranceChomage_S48_G47_06_003_001 = Racine_S48 + ".G47.06.003.001";

		/// <summary>
		/// Expands to "S48.G47.15".
		/// </summary>
		public const string SousGroupe_AssuranceChomage_S48_G47_15 = Racine_S48 + ".G47.15";

		// S48.G55.00 -----------------------------------------------------------
		public const string SousGroupe_AssuranceChomage_S48_G55_00 = Racine_S48 + ".G55.00";
		/// <summary>
		/// Six items under "S48.G55.00": .001, .002.001, .002.002, .003, .004 and .008.
		/// </summary>
		public const string Donnee_AssuranceChomage_S48_G55_00_001 = SousGroupe_AssuranceChomage_S48_G55_00 + ".001";
		public const string Donnee_AssuranceChomage_S48_G55_00_002_001 = SousGroupe_AssuranceChomage_S48_G55_00 + ".002.001";
		public const string Donnee_AssuranceChomage_S48_G55_00_002_002 = SousGroupe_AssuranceChomage_S48_G55_00 + ".002.002";
		public const string Donnee_AssuranceChomage_S48_G55_00_003 = SousGroupe_AssuranceChomage_S48_G55_00 + ".003";
		public const string Donnee_AssuranceChomage_S48_G55_00_004 = SousGroupe_AssuranceChomage_S48_G55_00 + ".004";
		public const string Donnee_AssuranceChomage_S48_G55_00_008 = SousGroupe_AssuranceChomage_S48_G55_00 + ".008";

		// S48.G55.05 -----------------------------------------------------------
		public const string SousGroupe_AssuranceChomage_S48_G55_05 = Racine_S48 + ".G55.05";
		/// <summary>
		/// Items under "S48.G55.05": .001, .002.001 and .002.002.
		/// </summary>
		public const string Donnee_AssuranceChomage_S48_G55_05_001 = SousGroupe_AssuranceChomage_S48_G55_05 + ".001";
		public const string Donnee_AssuranceChomage_S48_G55_05_002_001 = SousGroupe_AssuranceChomage_S48_G55_05 + ".002.001";
		public const string Donnee_AssuranceChomage_S48_G55_05_002_002 = SousGroupe_AssuranceChomage_S48_G55_05 + ".002.002";

		// S48.G55.10 -----------------------------------------------------------
		public const string SousGroupe_AssuranceChomage_S48_G55_10 = Racine_S48 + ".G55.10";
		/// <summary>
		/// Expands to "S48.G55.10.002".
		/// </summary>
		public const string Donnee_AssuranceChomage_S48_G55_10_002 = SousGroupe_AssuranceChomage_S48_G55_10 + ".002";

		// S48.G55.15 -----------------------------------------------------------
		public const string SousGroupe_AssuranceChomage_S48_G55_15 = Racine_S48 + ".G55.15";

		// S49 : Groupe CPRPSNCF.
		public const string Groupe_CPRPSNCF_S49_G61_05 = Racine_S49 + ".G61.05";

		// S49.G61.10 -----------------------------------------------------------
		public const string Groupe_CPRPSNCF_S49_G61_10 = Racine_S49 + ".G61.10";
		/// <summary>
		/// Expands to "S49.G61.10.001".
		/// </summary>
		public const string Donnee_CPRPSNCF_S49_G61_10_001 = Groupe_CPRPSNCF_S49_G61_10 + ".001";

		// S49.G69.00 -----------------------------------------------------------
		public const string Donnee_CPRPSNCF_S49_G69_00_001 = Racine_S49 + ".G69.00.001";

		// S52 : Groupe MSA.
		public const string Groupe_MSA_S52_G01_00 = Racine_S52 + ".G01.00";
		public const string Donnee_MSA_S52_G01_00_001_001 = Groupe_MSA_S52_G01_00 + ".001.001";
		public const string SousGroupe_MSA_S52_G01_05 = Racine_S52 + ".G01.05";
		public const string Donnee_MSA_S52_G01_05_001 = SousGroupe_MSA_S52_G01_05 + ".001";

		// S53 : Groupe RAFP.
		public const string Groupe_RAFP_S53 = Racine_S53 + ".G01.00";
		public const string Donnee_RAFP_S53_G01_00_007_001 = Groupe_RAFP_S53 + ".007.001";

		// S54 : Groupe CNBF.
		public const string Groupe_CNBF_S54 = Racine_S54 + ".G05.05";

		// S56 : Groupe CIBTP.
		public const string Groupe_CIBTP_S56 = Racine_S56 + ".G01.00";
		/// <summary>
		/// Expands to "S56.G01.00.007".
		/// </summary>
		public const string Donnee_CIBTP_S56_G01_00_007 = Groupe_CIBTP_S56 + ".007";

		// S60 : Périodes de non activité.
		public const string Groupe_Inactivite_S60_G05_00 = Racine_S60 + ".G05.00";
		/// <summary>
		/// Four items, "S60.G05.00.001" to ".004"; the first three equal
		/// Rubrique_Salarie_PeriodeInactivite_Motif, _DateDebut and _DateFin in that order.
		/// </summary>
		public const string Donnee_Inactivite_S60_G05_00_001 = Groupe_Inactivite_S60_G05_00 + ".001";
		public const string Donnee_Inactivite_S60_G05_00_002 = Groupe_Inactivite_S60_G05_00 + ".002";
		public const string Donnee_Inactivite_S60_G05_00_003 = Groupe_Inactivite_S60_G05_00 + ".003";
		public const string Donnee_Inactivite_S60_G05_00_004 = Groupe_Inactivite_S60_G05_00 + ".004";
		public const string Donnee_Inactivite_S60_G05_47_004_001 = Racine_S60 + ".G05.47.004.001";

		// S65 : Contenu métier.
		public const string Groupe_ElectionsPrudHomales_S65 = Racine_S65 + ".G40.05";
		/// <summary>
		/// Three sub-items, .001 to .003, of "S65.G40.10.023".
		/// </summary>
		public const string Donnee_AssuranceMaladie_S65_G40_10_023_001 = Racine_S65 + ".G40.10.023.001";
		public const string Donnee_AssuranceMaladie_S65_G40_10_023_002 = Racine_S65 + ".G40.10.023.002";
		public const string Donnee_AssuranceMaladie_S65_G40_10_023_003 = Racine_S65 + ".G40.10.023.003";

		// S65.G43 Groupe cotisation Cnral ETAT ---------------------------------
		public const string SousGroupe_CotisationCnraclFspoeie_S65_G43_05 = Racine_S65 + ".G43.05";

		// S65.G43.07
		public const string SousGroupe_ExonerationCnraclFspoeie_S65_G43_07 = Racine_S65 + ".G43.07";
		public const string Donnee_ExonerationCnraclFspoeie_S65_G43_07_001_001 = SousGroupe_ExonerationCnraclFspoeie_S65_G43_07 + ".001.001";

		// S65.G43.10
		public const string Donnee_AutreCotisationCnraclFspoeie_S65_G43_10_001 = Racine_S65 + ".G43.10.001";
		/// <summary>
		/// "S65.G43.10.005", next to .001 and .006, all built from the root.
		/// </summary>
		public const string Donnee_AutreCotisationCnraclFspoeie_S65_G43_10_005 = Racine_S65 + ".G43.10.005";
		public const string Donnee_AutreCotisationCnraclFspoeie_S65_G43_10_006 = Racine_S65 + ".G43.10.006";

		// S65.G47 SRE ENS-------------------------------------------------------
		public const string Donnee_TraitementSRE_S65_G47_00_001_001 = Racine_S65 + ".G47.00.001.001";
		/// <summary>
		/// G47.00 items pair item and sub-item: .001.002 here, with .001.001 above and .002.001
		/// below.
		/// </summary>
		public const string Donnee_TraitementSRE_S65_G47_00_001_002 = Racine_S65 + ".G47.00.001.002";
		public const string Donnee_TraitementSRE_S65_G47_00_002_001 = Racine_S65 + ".G47.00.002.001";

		// S65.G47.60
		public const string Donnee_RepresentantSRE_S65_G47_60_002_001 = Racine_S65 + ".G47.60.002.001";
		/// <summary>
		/// Five G47.60 items: .002.001, .002.002, .003.001, .003.002 and .003.003.
		/// </summary>
		public const string Donnee_RepresentantSRE_S65_G47_60_002_002 = Racine_S65 + ".G47.60.002.002";
		public const string Donnee_RepresentantSRE_S65_G47_60_003_001 = Racine_S65 + ".G47.60.003.001";
		public const string Donnee_RepresentantSRE_S65_G47_60_003_002 = Racine_S65 + ".G47.60.003.002";
		public const string Donnee_RepresentantSRE_S65_G47_60_003_003 = Racine_S65 + ".G47.60.003.003";

		// S65.G53 RAFP
		public const string Donnee_CotisationRAFP_S65_G53_05_009_001 = Racine_S65 + ".G53.05.009.001";

		// S65.G61 CPRPSNCF
		public const string Donnee_RachatCPRPSNCFP_S65_G61_00_001 = Racine_S65 + ".G61.00.001";
		public const string Donnee_RachatCPRPSNCFP_S65_G61_00_003_001 = Racine_S65 + ".G61.00.003.001";

		// S70 : Honoraires.
		public const string Groupe_Honoraires_S70 = Racine_S70 + ".G05.00";
		/// <summary>
		/// "S70.G05.00.001", the same value as Rubrique_EtablissementVersantHonoraires_Nic.
		/// </summary>
		public const string Donnee_Honoraires_S70_G05_00_001 = Groupe_Honoraires_S70 + ".001";
		/// <summary>
		/// Beneficiary group "S70.G10.00"; each of its five items below has an equal
		/// Rubrique_BeneficiaireHonoraires_ constant.
		/// </summary>
		public const string Groupe_Honoraires_S70_Beneficiaires = Racine_S70 + ".G10.00";
		public const string Donnee_Honoraires_S70_G10_00_002_001 = Groupe_Honoraires_S70_Beneficiaires + ".002.001";
		public const string Donnee_Honoraires_S70_G10_00_002_002 = Groupe_Honoraires_S70_Beneficiaires + ".002.002";
		public const string Donnee_Honoraires_S70_G10_00_003_001 = Groupe_Honoraires_S70_Beneficiaires + ".003.001";
		public const string Donnee_Honoraires_S70_G10_00_003_002 = Groupe_Honoraires_S70_Beneficiaires + ".003.002";
		public const string Donnee_Honoraires_S70_G10_00_003_003 = Groupe_Honoraires_S70_Beneficiaires + ".003.003";

		// S80 : Établissement.
		public const string Groupe_Etablissement_S80 = Racine_S80 + ".G01.00";
		public const string Donnee_Etablissement_S80_Nic = Groupe_Etablissement_S80 + ".001.002";
		/// <summary>
		/// Items .004.001 and .004.002 share item .004.
		/// </summary>
		public const string Donnee_Etablissement_S80_Effectif3112 = Groupe_Etablissement_S80 + ".004.001";
		public const string Donnee_Etablissement_S80_SansSalarie = Groupe_Etablissement_S80 + ".004.002";
		/// <summary>
		/// Expands to "S80.G01.00.006".
		/// </summary>
		public const string Donnee_Etablissement_S80_Naf = Groupe_Etablissement_S80 + ".006";
		public const string Donnee_Etablissement_S80_G01_00_007_001 = Groupe_Etablissement_S80 + ".007.001";
		public const string Donnee_Etablissement_S80_G01_00_007_002 = Groupe_Etablissement_S80 + ".007.002";

		// S80.G01.01 -----------------------------------------------------------
		public const string SousGroupe_S80_G01_01 = Racine_S80 + ".G01.01";

		/// <summary>
		/// Built from the root although SousGroupe_S80_G01_01 holds the same "S80.G01.01" prefix:
		/// "S80.G01.01.001".
		/// </summary>
		public const string Donnee_S80_G01_01_Organisme = Racine_S80 + ".G01.01.001";
		public const string Donnee_S80_G01_01_ReferenceContrat = Racine_S80 + ".G01.01.002";

		// S80.G01.02
		public const string SousGroupe_S80_G01_02 = Racine_S80 + ".G01.02";

		// S80.G45.05 -----------------------------------------------------------
		public const string SousGroupe_S80_G45_05 = Racine_S80 + ".G45.05";

		/// <summary>
		/// "S80.G45.05.001"; the next constant is item .002 of the same sub-group.
		/// </summary>
		public const string Donnee_S80_G45_05_001 = Racine_S80 + ".G45.05.001";
		public const string Donnee_S80_G45_05_NatureCotisation = Racine_S80 + ".G45.05.002";

		public const string Donnee_Etablissement_S80_G62_05_001 = Racine_S80 + ".G62.05.001";
		public const string Donnee_Etablissement_S80_G62_05_003 = Racine_S80 + ".G62.05.003";
		public const string Donnee_Etablissement_S80_G62_10_001 = Racine_S80 + ".G62.10.001";
		public const string Donnee_Etablissement_S80_G62_10_002_001 = Racine_S80 + ".G62.10.002.001";

		// S85 : Paiement.
		public const string Groupe_Paiement_S85 = Racine_S85 + ".G91.00";
		public const string Donnee_Paiement_S85_G91_00_002_001 = Groupe_Paiement_S85 + ".002.001";
		public const string Donnee_Paiement_S85_G91_00_003_001 = Groupe_Paiement_S85 + ".003.001";
		#endregion

		#region Rubriques récurrentes
		/// <summary>
		/// "S20.G01.00.002"; no Donnee_ constant of the S20 group has this value.
		/// </summary>
		public const string Rubrique_Declaration_RaisonSociale = Groupe_Declaration_S20 + ".002";

		/// <summary>
		/// Recurring paths are spelled from the roots, not the group constants; "S30.G01.00.019"
		/// and the next three have no Donnee_ counterpart.
		/// </summary>
		public const string Rubrique_Salarie_Code = Racine_S30 + ".G01.00.019";
		public const string Rubrique_Salarie_NomFamille = Racine_S30 + ".G01.00.002";
		public const string Rubrique_Salarie_Prenom = Racine_S30 + ".G01.00.003";
		public const string Rubrique_Salarie_NomUsage = Racine_S30 + ".G01.00.004";
		/// <summary>
		/// These five repeat Donnee_PeriodeActivite_S40_G01_00_001, _002_001, _003, _004_001 and
		/// _005 with equal values; editing one set does not update the other.
		/// </summary>
		public const string Rubrique_Salarie_PeriodeActivite_DateDebut = Racine_S40 + ".G01.00.001";
		public const string Rubrique_Salarie_PeriodeActivite_MotifDebut = Racine_S40 + ".G01.00.002.001";
		public const string Rubrique_Salarie_PeriodeActivite_DateFin = Racine_S40 + ".G01.00.003";
		public const string Rubrique_Salarie_PeriodeActivite_MotifFin = Racine_S40 + ".G01.00.004.001";
		public const string Rubrique_Salarie_PeriodeActivite_NicEtablissement = Racine_S40 + ".G01.00.005";
		/// <summary>
		/// "S40.G10.00.005", equal to Donnee_PeriodeActivite_S40_G10_00_005.
		/// </summary>
		public const string Rubrique_CodePopulation = Racine_S40 + ".G10.00.005";
		public const string Rubrique_CodeDecalagePaie = Racine_S40 + ".G10.00.009.001";
		/// <summary>
		/// These three equal Donnee_Inactivite_S60_G05_00_001 to _003, in the same order.
		/// </summary>
		public const string Rubrique_Salarie_PeriodeInactivite_Motif = Racine_S60 + ".G05.00.001";
		public const string Rubrique_Salarie_PeriodeInactivite_DateDebut = Racine_S60 + ".G05.00.002";
		public const string Rubrique_Salarie_PeriodeInactivite_DateFin = Racine_S60 + ".G05.00.003";

		public const string Rubrique_Etablissement_Nic = Groupe_Etablissement_S80 + ".001.002";
		public const string Rubrique_Etablissement_RaisonSociale = Groupe_Etablissement_S80 + ".002";
		/// <summary>
		/// These six mirror the S70 Donnee_ paths: Nic .001 of G05.00, then Siren .003.001, Nic
		/// .003.002, raison sociale .003.003, name .002.001 and first name .002.002 of G10.00.
		/// </summary>
		public const string Rubrique_EtablissementVersantHonoraires_Nic = Groupe_Honoraires_S70 + ".001";
		public const string Rubrique_BeneficiaireHonoraires_Siren = Groupe_Honoraires_S70_Beneficiaires + ".003.001";
		public const string Rubrique_BeneficiaireHonoraires_Nic = Groupe_Honoraires_S70_Beneficiaires + ".003.002";
		public const string Rubrique_BeneficiaireHonoraires_RaisonSociale = Groupe_Honoraires_S70_Beneficiaires + ".003.003";
		public const string Rubrique_BeneficiaireHonoraires_Nom = Groupe_Honoraires_S70_Beneficiaires + ".002.001";
		public const string Rubrique_BeneficiaireHonoraires_Prenom = Groupe_Honoraires_S70_Beneficiaires + ".002.002";
		#endregion
	}
}
