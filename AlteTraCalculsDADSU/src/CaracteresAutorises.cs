using System.Collections.Generic;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Les caractères autorisés par le Cahier technique
    /// </summary>
    public sealed class CaracteresAutorises : List<char>
    {
        static CaracteresAutorises _instance = null;

        /// <summary>
        /// This adds every code from firstChar to lastChar inclusive; for example 38 to 58 adds 21
        /// characters.
        /// </summary>
        private void _addRange(int firstChar, int lastChar)
        {
            for (int lint = firstChar; lint <= lastChar; lint++)
            {
                _instance.Add((char)lint);
            }
        }

        public static CaracteresAutorises Instance
        {
            get
            {
                // The lazy initialisation has no lock, so two threads may each build a list and
                // one replaces the other.
                if (_instance == null)
                {
                    _instance = new CaracteresAutorises();

                    _instance._addRange(32, 32); // ' '
                    _instance._addRange(34, 34); // '"'
                    // The range 38 to 58 covers the digits and the punctuation around them, but
                    // not ; < >.
                    _instance._addRange(38, 58); // & ' ( ) * + , - . / 0-9 :
                    _instance._addRange(61, 61); // =
                    _instance._addRange(64, 90); // @ A-Z
                    _instance._addRange(95, 122); // _ ` a-z
                    _instance._addRange(171, 171); // «
                    _instance._addRange(176, 176); // °
                    _instance._addRange(187, 187); // »
                    _instance._addRange(192, 197); // ÀÁÂÃÄÅ
                    _instance._addRange(199, 207); // ÇÈÉÊËÌÍÎÏ
                    _instance._addRange(209, 214); // ÑÒÓÔÕÖ
                    _instance._addRange(217, 221); // ÙÚÛÜÝ
                    _instance._addRange(224, 229); // àáâãäå
                    _instance._addRange(231, 239); // çèéêëìíîï
                    _instance._addRange(241, 246); // ñòóôõö
                    _instance._addRange(249, 253); // ùúûüý
                    _instance._addRange(255, 255); // ÿ
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Les caractères autorisés sauf si champ renseigné uniquement avec ces caractères
    /// </summary>
    public sealed class CaracteresInterditsSiSeuls : List<char>
    {
        /// <summary>
        /// A value made only of these characters is rejected even though each one is allowed on its
        /// own.
        /// </summary>
        static CaracteresInterditsSiSeuls _instance = null;

        private void _addRange(int firstChar, int lastChar)
        {
            for (int lint = firstChar; lint <= lastChar; lint++)
            {
                _instance.Add((char)lint);
            }
        }

        public static CaracteresInterditsSiSeuls Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaracteresInterditsSiSeuls();

                    _instance._addRange(32, 32); // ' '
                    _instance._addRange(34, 34); // '"'
                    _instance._addRange(38, 47); // & ' ( ) * + , - . /
                    _instance._addRange(58, 58); // :
                    _instance._addRange(61, 61); // =
                    // Only the underscore and the backquote fall in this range; the letters
                    // and the digits still count as meaningful content.
                    _instance._addRange(95, 96); // _ `
                    _instance._addRange(171, 171); // «
                    _instance._addRange(176, 176); // °
                    _instance._addRange(187, 187); // »
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Les caractères autorisés dans les identités (nom, prénom, nom ou prénom usuel)
    /// </summary>
    public sealed class CaracteresAutorisesIdentites : List<char>
    {
        static CaracteresAutorisesIdentites _instance = null;

        private void _addRange(int firstChar, int lastChar)
        {
            for (int lint = firstChar; lint <= lastChar; lint++)
            {
                _instance.Add((char)lint);
            }
        }

        public static CaracteresAutorisesIdentites Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaracteresAutorisesIdentites();

                    _instance._addRange(32, 32); // ' '
                    _instance._addRange(39, 39); // '
                    _instance._addRange(45, 45); // -
                    _instance._addRange(65, 90); // A B C D E F G H I J K L M N O P Q R S T U V W X Y Z
                    _instance._addRange(97, 122); // a b c d e f g h i j k l m n o p q r s t u v w x y z
                    _instance._addRange(192, 197); // À Á Â Ã Ä Å
                    _instance._addRange(199, 207); // Ç È É Ê Ë Ì Í Î Ï
                    // Unlike the general list, code 215 is included here.
                    _instance._addRange(209, 215); // Ñ Ò Ó Ô Õ Ö ×
                    _instance._addRange(217, 221); // Ù Ú Û Ü Ý
                    _instance._addRange(224, 229); // à á â ã ä å
                    _instance._addRange(231, 239); // ç è é ê ë ì í î ï
                    _instance._addRange(241, 246); // ñ ò ó ô õ ö
                    _instance._addRange(249, 253); // ù ú û ü ý
                    _instance._addRange(255, 255); // ÿ
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Les caractères autorisés pour les adresses
    /// </summary>
    public sealed class CaracteresAutorisesAdresses : List<char>
    {
        static CaracteresAutorisesAdresses _instance = null;

        private void _addRange(int firstChar, int lastChar)
        {
            for (int lint = firstChar; lint <= lastChar; lint++)
            {
                _instance.Add((char)lint);
            }
        }

        public static CaracteresAutorisesAdresses Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaracteresAutorisesAdresses();

                    _instance._addRange(32, 32); // ' '
                    _instance._addRange(39, 39); // '
                    // Of the punctuation marks, addresses accept only the space, apostrophe,
                    // hyphen and point.
                    _instance._addRange(45, 46); // - .
                    _instance._addRange(48, 57); // 0-9
                    _instance._addRange(65, 90); // A B C D E F G H I J K L M N O P Q R S T U V W X Y Z
                    _instance._addRange(97, 122); // a b c d e f g h i j k l m n o p q r s t u v w x y z
                    _instance._addRange(192, 197); // À Á Â Ã Ä Å
                    _instance._addRange(199, 207); // Ç È É Ê Ë Ì Í Î Ï
                    _instance._addRange(209, 214); // Ñ Ò Ó Ô Õ Ö
                    _instance._addRange(217, 221); // Ù Ú Û Ü Ý
                    _instance._addRange(224, 229); // à á â ã ä å
                    _instance._addRange(231, 239); // ç è é ê ë ì í î ï
                    _instance._addRange(241, 246); // ñ ò ó ô õ ö
                    _instance._addRange(249, 253); // ù ú û ü ý
                    _instance._addRange(255, 255); // ÿ
                }
                return _instance;
            }
        }
    }
}
