/*
 * Serializable holder of six Guid lists that record which declarations and status details are
 * added, modified or deleted. The constructor starts every list empty, so callers can Add at once
 * without a null check. Each setter replaces the whole list and will accept any value, null
 * included.
 */
using System;
using System.Collections.Generic;

namespace Eai.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// Summary description for EdiModifyObject.
	/// </summary>
	[Serializable()]
	public class EdiModifyObject
	{
		#region Private Fields
		/// <summary>
		/// The Add, Modify and Delete lists are split by entity, declarations versus status
		/// details, and hold only Guids.
		/// </summary>
		private List<Guid> _listDeclarationAdd;
		private List<Guid> _listStatusDetailAdd;
		private List<Guid> _listDeclarationModify;
		private List<Guid> _listStatusDetailModify;
		private List<Guid> _listDeclarationDelete;
		private List<Guid> _listStatusDetailDelete;
		#endregion
		
		#region Public Properties
        public List<Guid> ListDeclarationAdd
        {
            get { return _listDeclarationAdd; }
            set { _listDeclarationAdd = value; }
        }
        public List<Guid> ListStatusDetailAdd
        {
            get { return _listStatusDetailAdd; }
            set { _listStatusDetailAdd = value; }
        }
        public List<Guid> ListDeclarationModify
        {
            get { return _listDeclarationModify; }
            set { _listDeclarationModify = value; }
        }
        public List<Guid> ListStatusDetailModify
        {
            get { return _listStatusDetailModify; }
            set { _listStatusDetailModify = value; }
        }
        public List<Guid> ListDeclarationDelete
        {
            get { return _listDeclarationDelete; }
            set { _listDeclarationDelete = value; }
        }
        public List<Guid> ListStatusDetailDelete
        {
            get { return _listStatusDetailDelete; }
            set { _listStatusDetailDelete = value; }
        }
        #endregion

        #region Default Constructor
        /// <summary>
        /// All six lists are created here, so a new instance never exposes a null list until a
        /// setter assigns one.
        /// </summary>
        public EdiModifyObject()
		{
			_listDeclarationAdd = new List<Guid>();
			_listStatusDetailAdd = new List<Guid>();
			_listDeclarationModify = new List<Guid>();
			_listStatusDetailModify = new List<Guid>();
			_listDeclarationDelete = new List<Guid>();
			_listStatusDetailDelete = new List<Guid>();
		}
		# endregion Default Constructor
	}
}
