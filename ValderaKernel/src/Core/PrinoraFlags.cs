namespace Valdera.Kernel.Core
{
    ///<summary>
    /// Wrapper for PrinoraFlags
    ///</summary> 
    public class PrinoraFlags
    {
        #region private fields

        /// <summary>
        /// All three fields are set only in the constructor and have no setters, so a flag never
        /// changes after creation.
        /// </summary>
        private string _id;
        private bool _value;
        private string _label;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// No argument is checked, so a null id or label is kept as given.
        /// </summary>
        public PrinoraFlags(string id, bool value, string label)
        {
            _label = label;
            _value = value;
            _id = id;
        }

        #endregion

        #region public properties

        /// <summary>
        /// [PrinoraFlags] Get id of the flag 
        /// </summary>
        public string Id
        {
            get { return (_id); }
        }
        /// <summary>
        /// [PrinoraFlags] Get label of the flag 
        /// </summary>
        public string Label
        {
            get { return (_label); }
        }
        /// <summary>
        /// [PrinoraFlags] Get value of the flag 
        /// </summary>
        public bool Value
        {
            get { return (_value); }
        }

        #endregion

    }
}
