/*
 * Builds a declaration from a comma-separated text file. The constructor reads every line, keeps
 * the raw text and parses each line into a number/value pair. While parsing, the header lines fill
 * in the period, message, periodicity, send mode and version. GenereNoeudsDADSU then walks the
 * technical-specification tree alongside the parsed lines, with one shared index, to build the
 * group and data rubric tree. Eclater returns the text to send for each message, splitting a
 * complete message into its TDS, IRC and IP flows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using AlteTra.CalculsDADSU.Cahier;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.SourceTxt.Donnees;

namespace AlteTra.CalculsDADSU.SourceTxt
{
	/// <summary>
	/// DADSUTxt
	/// </summary>
	public class DADSUTxt :
		DADSUBase
	{
		#region Fields

		DateTime _debutPeriode;
		DateTime _finPeriode;
		PeriodiciteDADSU_Cahier _periodicite;
		MessageDADSU_Cahier _message;
		/// <summary>
		/// Full text as read, with line breaks normalised by AppendLine. Eclater returns it
		/// unchanged when the message is not Complete.
		/// </summary>
		string _fichierLu;
		TypeDeclarationDADSU_Cahier _typeDeclaration = TypeDeclarationDADSU_Cahier.Normale;
		/// <summary>
		/// Parsed lines in file order. Tree generation consumes them sequentially through the
		/// shared indiceTxt index.
		/// </summary>
		List<LigneDADSU> _dadsuTexte = new List<LigneDADSU>();

		#endregion

		#region Properties

		public override DateTime DebutPeriode
		{
			get { return _debutPeriode; }
		}

		public override DateTime FinPeriode
		{
			get { return _finPeriode; }
		}

		public override PeriodiciteDADSU_Cahier Periodicite
		{
			get { return _periodicite; }
		}

		public override TypeDeclarationDADSU_Cahier TypeDeclaration
		{
			get { return _typeDeclaration; }
		}

		public override MessageDADSU_Cahier MessageInitial
		{
			get { return _message; }
		}

		#endregion

		#region Constructor

		public DADSUTxt( StreamReader fichierDADSU )
		{
			StringBuilder contenu = new StringBuilder();
			// Splitting stops at the first comma, so commas inside a value stay in it. A line with
			// no comma is kept in _fichierLu but produces no LigneDADSU.
			for ( string ligne = fichierDADSU.ReadLine(); ligne != null; ligne = fichierDADSU.ReadLine() )
			{
				contenu.AppendLine( ligne );
				string[] parties = ligne.Split( new char[] { ',' }, 2 );
				if ( parties.Length == 2 )
				{
					_dadsuTexte.Add( new LigneDADSU( this, parties[0], parties[1] ) );
				}
			}
			_fichierLu = contenu.ToString();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Creates one instance of group noeud and then walks its children in specification order.
		/// A data child consumes the current line only when the numbers match, so a rubric missing
		/// from the file is skipped without advancing. A group child recurses with the same index
		/// and with noeud's source as the current source. Only top-level groups, those with a null
		/// parent, go into ListeRubriquesGenerees_Arbre.
		/// </summary>
		private void _addObjet( ref int indiceTxt, SxxGroupe noeud, RubriqueGroupeTxt parent, DateTime? debutPeriode, DateTime? finPeriode )
		{
			RubriqueGroupeTxt groupe = new RubriqueGroupeTxt( this, parent, noeud, debutPeriode, finPeriode, null );
			if ( parent == null )
			{
				ListeRubriquesGenerees_Arbre.Add( groupe );
			}
			LigneDADSU ligne;
			foreach ( SxxBase enfant in noeud.Enfants )
			{
				if ( typeof( SxxDonnee ).IsAssignableFrom( enfant.GetType() ) && indiceTxt < _dadsuTexte.Count )
				{
					ligne = _dadsuTexte[indiceTxt];
					if ( ligne.Numero == enfant.Numero )
					{
						new RubriqueDonneeTxt( ligne, groupe, enfant );
						indiceTxt = indiceTxt + 1;
					}
				}
				if ( typeof( SxxGroupe ).IsAssignableFrom( enfant.GetType() ) )
				{
					_genereNoeudDADSU( ref indiceTxt, (SxxGroupe)enfant, groupe, noeud.Source );
				}
			}
		}

		/// <summary>
		/// Decides how many instances of noeud to create. A node with the current source, or whose
		/// parent source is the current source, is repeated while the line at the index belongs to
		/// its children, and gets no period. An Emetteur node is created exactly once, with the
		/// declaration period. Any other node creates nothing.
		/// </summary>
		private void _genereNoeudDADSU( ref int indiceTxt, SxxGroupe noeud, RubriqueGroupeTxt parent, SourceDADSU_Cahier sourceEnCours )
		{
			DateTime? debut = null;
			DateTime? fin = null;
			if ( noeud.Source == sourceEnCours )
			{
				while ( _rubriqueDADSUStockeeAppartientNoeud( indiceTxt, noeud ) )
				{
					_addObjet( ref indiceTxt, noeud, parent, debut, fin );
				}
				return;
			}
			if ( noeud.Source == SourceDADSU_Cahier.Emetteur )
			{
				debut = DebutPeriode;
				fin = FinPeriode;
				_addObjet( ref indiceTxt, noeud, parent, debut, fin );
				return;
			}
			if ( GetSourceParent( noeud.Source ) == sourceEnCours )
			{
				while ( _rubriqueDADSUStockeeAppartientNoeud( indiceTxt, noeud ) )
				{
					_addObjet( ref indiceTxt, noeud, parent, debut, fin );
				}
			}
		}

		/// <summary>
		/// List.Find returns the first line with this number, or null when none has it.
		/// </summary>
		private LigneDADSU _getRubriqueDADSUStockee( string numero )
		{
			return _dadsuTexte.Find( delegate( LigneDADSU item ) { return item.Numero == numero; } );
		}

		/// <summary>
		/// An index outside the parsed lines means no more instances. Otherwise the node owns the
		/// line when any of its direct children has that line's number.
		/// </summary>
		private bool _rubriqueDADSUStockeeAppartientNoeud( int indiceTxt, SxxGroupe noeud )
		{
			if ( indiceTxt > _dadsuTexte.Count - 1 || indiceTxt < 0 )
			{
				return false;
			}
			string numero = _dadsuTexte[indiceTxt].Numero;
			return noeud.Enfants.Exists( delegate( SxxBase item ) { return item.Numero == numero; } );
		}

		/// <summary>
		/// Filter handed to GetFluxEnvoi while splitting. It accepts only rubric S10.G01.00.008.
		/// </summary>
		private bool _filtreEclatement( RubriqueBase rubrique )
		{
			if ( rubrique.Numero == "S10.G01.00.008" )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// An empty or null flow is not added. Each message key is added once per Eclater call,
		/// which matters because Hashtable.Add rejects duplicate keys.
		/// </summary>
		private void _ajouteMessage( Hashtable liste, MessageDADSU_Cahier message )
		{
			string flux = GetFluxEnvoi( message, new FiltreRubrique( _filtreEclatement ), EnvoiReel );
			if ( !string.IsNullOrEmpty( flux ) )
			{
				liste.Add( SxxBase.MessageEnumToString( message ), flux );
			}
		}

		#endregion

		#region Methods Overridden

		protected override void GenereNoeudsDADSU( SxxGroupe noeud )
		{
			// With no parsed line there is nothing to match, so no tree is built.
			if ( _dadsuTexte.Count == 0 )
			{
				return;
			}
			// The index starts at the first line, and the Aucune source makes only Emetteur nodes
			// or nodes whose parent source is Aucune produce instances at the root.
			int indiceTxt = 0;
			_genereNoeudDADSU( ref indiceTxt, noeud, null, SourceDADSU_Cahier.Aucune );
		}

		protected override void ChargerDonnees( MessageDADSU_Cahier message )
		{
			foreach ( RubriqueDonneeTxt donnee in ListeDonnees_PourMessageEtLecture_APlat( message ) )
			{
				donnee.Load();
			}
		}

		public override void SauvegarderDonnees( MessageDADSU_Cahier message )
		{
			foreach ( RubriqueDonneeTxt donnee in ListeDonnees_PourMessageEtLecture_APlat( message ) )
			{
				donnee.Save();
			}
		}

		#endregion

		#region Public methods

		public Hashtable Eclater()
		{
			Hashtable liste = new Hashtable();
			// The keys are the message codes from MessageEnumToString. A Complete file yields up
			// to three entries. Any other message yields one entry holding the raw file text.
			if ( _message == MessageDADSU_Cahier.Complete )
			{
				_ajouteMessage( liste, MessageDADSU_Cahier.TDS );
				_ajouteMessage( liste, MessageDADSU_Cahier.IRC );
				_ajouteMessage( liste, MessageDADSU_Cahier.IP );
			}
			else
			{
				liste.Add( SxxBase.MessageEnumToString( _message ), _fichierLu );
			}
			return liste;
		}

		#endregion

		#region LigneDADSU

		public class LigneDADSU
		{
			string _numero;
			string _valeur;

			public string Numero
			{
				get { return _numero; }
				set { _numero = value; }
			}

			public string Valeur
			{
				get { return _valeur; }
				set { _valeur = value; }
			}

			/// <summary>
			/// The first and last characters of the value are dropped, so a line such as
			/// S10.G01.00.010,'02' gives the value 02. Header rubrics also write straight into the
			/// owning declaration while the file is read, so the period, message and version are
			/// set before tree generation starts.
			/// </summary>
			public LigneDADSU( DADSUTxt dadsu, string numero, string valeur )
			{
				Numero = numero;
				Valeur = valeur.Substring( 1, valeur.Length - 2 );
				if ( Numero == "S20.G01.00.003.001" )
				{
					dadsu._debutPeriode = DADSUDateHelper.StringToDateTime( Valeur );
				}
				if ( Numero == "S20.G01.00.003.002" )
				{
					dadsu._finPeriode = DADSUDateHelper.StringToDateTime( Valeur );
				}
				if ( Numero == "S20.G01.00.004.001" )
				{
					dadsu._message = SxxBase.MessageStringToEnum( Valeur );
				}
				if ( Numero == "S10.G01.00.010" )
				{
					// Only the value 02 turns on real sending, and any other value turns it off.
					dadsu.SetEnvoiReel( Valeur == "02" );
				}
				if ( Numero == "S10.G01.00.011" )
				{
					dadsu.Version = DADSUTypesHelper.StringToVersion( Valeur );
				}
				if ( Numero == "S20.G01.00.018" )
				{
					dadsu._periodicite = S20_G01_00_018.GetPeriodiciteFromString( Valeur );
				}
				if ( Numero == "S20.G01.00.004.002" )
				{
					dadsu._typeDeclaration = SxxBase.TypeDeclarationStringToEnum( Valeur );
				}
			}
		}

		#endregion
	}
}
