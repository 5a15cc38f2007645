using System;
using System.Collections.Generic;

namespace AlteTra.GenerationCOPLAT.Donnees
{
    /// <summary>
    /// Statut d'un enregistrement ou d'un champ : un champ non utilisé, ou conditionnel dont la
    /// condition n'est pas remplie, est écrit en blancs de sa longueur.
    /// </summary>
    public enum TypeStatutEnregPropriete
    {
        Statut_Obligatoire,
        Statut_Facultatif,
        Statut_Conditionnel,
        Statut_NonUtilise
    }

    /// <summary>
    /// Format d'écriture d'un champ : alphanumérique cadré à gauche, numérique cadré à droite avec
    /// des zéros, taux sur 8 caractères.
    /// </summary>
    public enum TypeFormatageChamp
    {
        Formatage_Alpha,
        Formatage_numerique,
        Formatage_Taux
    }

    /// <summary>
    /// Marque les propriétés d'un enregistrement qui sont des champs de la ligne COPLAT
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttributeChampsLigneCOPLAT : Attribute
    {
    }

    /// <summary>
    /// Champ d'un enregistrement : identifiant, position et longueur dans la ligne, format, valeur
    /// </summary>
    public class EnregChamp
    {
        private int _idChamp;
        private int _pos;
        private int _lg;
        private TypeFormatageChamp _format;
        private TypeStatutEnregPropriete _statut = TypeStatutEnregPropriete.Statut_Obligatoire;
        private string _valeur;

        public EnregChamp(int idChamp, int pos, int lg, TypeFormatageChamp format)
        {
            _idChamp = idChamp;
            _pos = pos;
            _lg = lg;
            _format = format;
        }

        public int IdChamp
        {
            get { return _idChamp; }
        }

        public int Pos
        {
            get { return _pos; }
        }

        public int Lg
        {
            get { return _lg; }
        }

        public TypeFormatageChamp Format
        {
            get { return _format; }
        }

        public TypeStatutEnregPropriete Statut
        {
            get { return _statut; }
            set { _statut = value; }
        }

        public string Valeur
        {
            get { return _valeur; }
            set { _valeur = value; }
        }
    }

    /// <summary>
    /// Champs d'un enregistrement dans l'ordre de la ligne COPLAT
    /// </summary>
    public class ListeChamps : List<EnregChamp>
    {
    }
}
