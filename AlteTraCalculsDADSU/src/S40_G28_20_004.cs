/*
 * Declares item S40.G28.20.004 with one CCH control, CCH11, tied to sibling S40.G28.20.001. A
 * non-empty value is accepted only when that sibling reads exactly "312"; otherwise
 * CreateRubriqueErreur supplies the error and validation fails.
 */
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G28_20_004 : SxxDonnee
	{
		public S40_G28_20_004( SxxGroupe parent, XmlElement element ) : base( parent, element )
		{
			base.Controles.Add( new CCH11( this ) );
		}

		[System.Serializable]
		private class CCH11 : SxxControleDonnee
		{
			internal CCH11( SxxDonnee rubrique ) : base( rubrique ) { }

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

			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement )
			{
				if ( !string.IsNullOrEmpty( valeur ) )
				{
					string compFixePublic = rubrique.FindValeurDonneeSoeur_AsString( "S40.G28.20.001", message, null, action );
					// This is plain string equality: a missing sibling (null) or any other code
					// fails. An empty own value skips the check entirely.
					if ( compFixePublic != "312" )
					{
						rubriqueErreur = CreateRubriqueErreur( rubrique );
						return false;
					}
				}
				return true;
			}
		}
	}
}
