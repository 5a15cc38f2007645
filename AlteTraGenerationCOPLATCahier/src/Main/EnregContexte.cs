namespace AlteTra.GenerationCOPLAT.Main
{
    /// <summary>
    /// Opération en cours sur les enregistrements : seules l'importation et la génération écrivent,
    /// la lecture attend qu'une ligne COPLAT soit lue dans l'enregistrement.
    /// </summary>
    public enum TypeOperationDUCS
    {
        Importation,
        Generation,
        Lecture
    }

    /// <summary>
    /// Organisme destinataire du message DUCS
    /// </summary>
    public enum MessageDUCS_Cahier
    {
        Urssaf,
        Assedic,
        IRC,
        IP
    }

    /// <summary>
    /// Contexte des enregistrements : l'opération en cours
    /// </summary>
    public class EnregContexte
    {
        private TypeOperationDUCS _typeOperation;

        public EnregContexte(TypeOperationDUCS typeOperation)
        {
            _typeOperation = typeOperation;
        }

        public TypeOperationDUCS TypeOperation
        {
            get { return _typeOperation; }
            set { _typeOperation = value; }
        }
    }

    /// <summary>
    /// Contexte d'une DUCS : l'opération et l'organisme destinataire du message
    /// </summary>
    public class DUCSContexte : EnregContexte
    {
        private MessageDUCS_Cahier _message;

        public DUCSContexte(MessageDUCS_Cahier message, TypeOperationDUCS typeOperation)
            : base(typeOperation)
        {
            _message = message;
        }

        public MessageDUCS_Cahier Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }
}
