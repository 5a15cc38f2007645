// Desc:            Contains the VallaraDataBindingManager class and supporting classes for binding C#
//                  and ASP.NET controls to a Simple Business Framework (PRINORA) data model.
//
//=====================================================================================================
using System;
using System.Collections;
using System.Collections.Generic;

namespace Valdera.Kernel.DataBinding
{
    /// <summary>
    /// This class was evolved from VallaraDataBindingManager, and is no longer strictly a "data biding" manager - its now 
    /// more useful when used in non-databinding scenarios 
    /// </summary>
    public abstract class VallaraDataBindingManager : IDataBindingManager
    {
		/// <summary>
		/// Enumeration which represents the edit modes provide for view binding. Application developers
		/// should only use the ReadOnly mode.
		/// Insert = Insert a new business object
		/// Update = Update an existing business object
		/// ReadOnly = Perform read operations on a business object
		/// </summary>
        public enum EditMode
        {
            Insert,
            Update,
            ReadOnly,
            AutoEdit
        }

        /// <summary>
        /// Event argument class for the edit mode change event.
        /// </summary>
        public class ChangeEditModeEventArgs : EventArgs
        {
            private EditMode _newEditMode;
            public EditMode NewEditMode
            {
                get { return _newEditMode; }
                private set { _newEditMode = value; }
            }

            public ChangeEditModeEventArgs(EditMode editMode)
            {
                NewEditMode = editMode;
            }
        }

        /// <summary>
        /// Called when CurrentEditMode has changed
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">Event arguments for edit mode change event</param>
        public delegate void EditModeChangedEventHandler(object sender, ChangeEditModeEventArgs e);


		private string _vallaraSelectMethod;
		private object _dataItem;
		private EditMode _currentEditMode = EditMode.ReadOnly;
		private EditMode _initialEditMode = EditMode.ReadOnly;
		private Valdera.Kernel.Meta.VallaraTransactionScope _transactionScope;
		private Valdera.Kernel.Meta.VallaraBaseObject.Factory _intf;
        private EditModeChangedEventHandler dm;
        /// <summary>
        /// -1 marks that no count has been cached yet.
        /// </summary>
        private int _rowCountRequest = -1;
        private string _suchThatRequest = null;

		/// <summary>
		/// Constructor. Initializes VallaraDataBindingManager
		/// </summary>
		protected VallaraDataBindingManager( ) { }		

        /// <summary>
        /// Gets the associated business object type.
        /// </summary>
        /// <value> <br/>
        /// The associated business object type. <br/>
        /// </value>
        public abstract Type DataBindingObjectType { get; }

        /// <summary>
        /// Gets the name of the associated business object type.
        /// </summary>
        /// <value> <br/>
        /// The name of the associated business object type. <br/>
        /// </value>
        public string DataBindingObjectTypeName
        {
            get { return DataBindingObjectType == null ? null : DataBindingObjectType.Name; }
        }

		/// <summary>
		/// Gets or sets the method that VallaraDataBindingManager should call to retrieve the object or list of objects.
		/// </summary>
		internal string VallaraSelectMethod
		{
			get { return _vallaraSelectMethod; }
			set { _vallaraSelectMethod = value; }
		}

		/// <summary>
		/// Gets or sets the DataItem property passed into the web server control being bound
		/// </summary>
		internal object DataItem 
		{ 
			get{ return _dataItem; }
			set{ _dataItem = value;}
		}

		/// <summary>
		/// Gets or sets the initial editable mode to use. This mode determines what operations are
		/// to be performed on the data.
		/// </summary>
		[System.ComponentModel.Browsable( false )]
		public EditMode InitialEditMode
		{
			get{ return _initialEditMode; }
			set{ _initialEditMode = value; }
		}

		public abstract Valdera.Kernel.Meta.VallaraMainManager MainManager {get;}

		/// <summary>
		/// Gets or sets the current edit mode which governs the operations performed on the data
		/// </summary>
		[System.ComponentModel.Browsable( false )]
		public EditMode CurrentEditMode
		{
	        get { return _currentEditMode; }
	        set 
	        {
	            // Setting the current mode it already holds raises no event.
	            if (_currentEditMode != value)
	            {
	                _currentEditMode = value;
	                // The handler is copied first, so a handler removed between the null check and
	                // the call is still called from the copy.
	                EditModeChangedEventHandler handler = dm;
	                if (handler != null)
		                handler( this, new ChangeEditModeEventArgs( _currentEditMode ));
				}
            }
		}

		public Valdera.Kernel.Meta.VallaraTransactionScope TransactionScope
		{
			get{ return _transactionScope; }
			set{ _transactionScope = value; }
		}

		public Valdera.Kernel.Meta.VallaraBaseObject.Factory DataBindingObjectFactory
		{
		    get
		    {
                // The factory is resolved once from the main manager's world and then cached.
                // MainManager must be an PrinoraBaseMainManager or the cast throws.
                if (_intf == null)
		        {
                    Valdera.Kernel.Meta.PrinoraBaseMainManager localMainManager = (Valdera.Kernel.Meta.PrinoraBaseMainManager)MainManager;
                    _intf = (Valdera.Kernel.Meta.VallaraBaseObject.Factory)VallaraDataBindingManagerHelper.GetInterfaceFromType( localMainManager.World, DataBindingObjectType );
		        }
		        return _intf;
		    }
		}

		public virtual Valdera.Kernel.Meta.VallaraMainManager LocalMainManager
		{
			get {
				return MainManager;
			}
		}
		
		public virtual VallaraDataBindingObject NewEmptyBindingObject( Valdera.Kernel.Meta.VallaraClass cls )
		{
			// The class argument is ignored, and the call passes a null transactable.
			return NewBindingObject( null );
		}

        private Valdera.Kernel.Meta.PrinoraContext _createContext()
        {
            Valdera.Kernel.Meta.PrinoraContext context = Valdera.Kernel.Meta.PrinoraContext.FromMainManager(LocalMainManager);
            context.QueryContext.SetMainFactory(DataBindingObjectFactory);
            return context;
        }

        /// <summary>
        /// Event raised when EditMode has changed.
        /// </summary>
        public event EditModeChangedEventHandler OnEditModeChanged
        {
            add { dm = (EditModeChangedEventHandler)Delegate.Combine(dm, value); }
            remove { dm = (EditModeChangedEventHandler)Delegate.Remove(dm, value); }
        }

		#region Public methods
		/// <summary>
		/// Runs with VallaraDataBindingManager's filters and converts the collection to
		/// a list of VallaraDataBindingObject objects
		/// </summary>
		/// <param name="coll">Collection containing objects to convert</param>
		/// <returns>List of VallaraDataBindingObject objects</returns>
		public List<VallaraDataBindingObject> PerformOperationsAndConvert( Valdera.Kernel.Collections.VallaraCollection coll ) 
		{
			return PerformOperationsAndConvert( coll, null, null );
		}
		
		/// <summary>
		/// Runs with VallaraDataBindingManager's filters and converts the collection to
		/// a list of VallaraDataBindingObject objects
		/// </summary>
		/// <returns>List of VallaraDataBindingObject objects</returns>
		public List<VallaraDataBindingObject> PerformOperationsAndConvert( Valdera.Kernel.Collections.VallaraCollection coll, IDictionary values, string sortExpression ) 
		{
		    // Create suchThatString
		    string suchThatString = VallaraDataBindingManagerHelper.BuildSuchThatString( values );
		    // An empty filter leaves the collection unfiltered. Filtering runs before sorting.
		    if ( !string.IsNullOrEmpty( suchThatString ) )
                coll = coll.SuchThat( suchThatString );

		    // Create SortExpression
		    if ( !string.IsNullOrEmpty( sortExpression ) )
                coll = (Valdera.Kernel.Collections.VallaraCollection)coll.SortedBy( sortExpression );

			return ConvertToDataBindingOjectList( coll );
		}
		
		/// <summary> 
		/// Converts a collection, of business objects, to a list of binding objects
		/// </summary>
		/// <param name="coll"> Collection to convert. </param>
		/// <returns> VallaraDataBindingObject: The resulting list of binding business objects</returns>
		public List<VallaraDataBindingObject> ConvertToDataBindingOjectList(Valdera.Kernel.Collections.VallaraCollection coll) 
		{        
		    return _buildDataBindingObjectList( coll );
		}

		public int CountObjectsSuchThat( IDictionary values ) 
		{
		    // Create suchThatString
		    string suchThatString = VallaraDataBindingManagerHelper.BuildSuchThatString( values );
		    return CountObjectsSuchThat ( suchThatString );
		}
		
		public int CountObjectsSuchThat( string suchThat ) 
		{  
            // A null filter matches only a cached null request, and any other filter is compared
            // ignoring case against the upper-cased cached text. The cached count comes from the
            // last select or query, so a repeated filter returns it without querying again. Before
            // any query has run, a null filter returns the initial -1.
            if ((suchThat == null && _suchThatRequest == null) || String.Equals(suchThat, _suchThatRequest, StringComparison.CurrentCultureIgnoreCase))
            {
                return _rowCountRequest;
            }
            else if (string.IsNullOrEmpty(suchThat))
            {
                Valdera.Kernel.Meta.PrinoraBaseMainManager vallaraMainManager = (Valdera.Kernel.Meta.PrinoraBaseMainManager)MainManager;
                Valdera.Kernel.Meta.VallaraClassMap map = vallaraMainManager.Cache.GetClassMap(DataBindingObjectFactory);
                return map.RowCount;
            }
            else
            {
                // Any other filter runs a full unpaged, unsorted query only to take its count,
                // which also replaces the cached filter and count.
                return ObjectsSuchThat(suchThat, null).Count;
            }
        }
		
		public virtual VallaraDataBindingObject NewBindingObject(Valdera.Kernel.Meta.VallaraTransactable transactable)
		{
			return NewBindingObject();
		}
		
		public virtual VallaraDataBindingObject NewBindingObject()
		{
			// Derived classes must override this method. The base version always throws.
			throw new Valdera.Kernel.Core.VallaraException( "Invalid call on abstract class" );
		}

        public VallaraDataSourceFieldSchema GetPropertyDescriptorFromType(string propertyPath)
        {
            return VallaraDataBindingManagerHelper.GetPropertyDescriptorFromType( this, propertyPath );
        }
		#endregion Public methods

		#region Internal method(s)
		internal VallaraDataBindingObject NewBindingObject( Valdera.Kernel.Collections.VallaraCollection coll, int index )
		{
			VallaraDataBindingObject rv = null;
            object rawValue = coll.GetRawValueAt( index );
            // A marker entry does not hold a loaded object. It gets an empty binding object tied
            // to the collection and its position. Any other raw value is cast to VallaraTransactable.
            if ( rawValue is Valdera.Kernel.Meta.Marker.PrinoraMarker )
            {
                Valdera.Kernel.Meta.Marker.PrinoraMarker marker = (Valdera.Kernel.Meta.Marker.PrinoraMarker)rawValue;
                rv = NewEmptyBindingObject( marker.Factory );
                rv.SetBusinessObject( coll, index );
            }
            else
            {
                rv = NewBindingObject( (Valdera.Kernel.Meta.VallaraTransactable)rawValue );
            }
			return rv;
		}
		
		#endregion

		#region Virtual methods
		protected virtual Valdera.Kernel.Meta.VallaraIndex GetIndexToUse( Valdera.Kernel.Expressions.VallaraExpression[] sortExpressions)
		{
		    return _tryToUseIndex(sortExpressions);
		}
		#endregion

		#region Helper Methods
        private void _setRowCountRequest(string suchThat, int rowCount)
        {
            // The filter is stored upper-cased. The case-insensitive comparison in
            // CountObjectsSuchThat means the stored case does not affect later matches.
            _suchThatRequest = suchThat == null ? null : suchThat.ToUpper();
            _rowCountRequest = rowCount;
        }

        private Valdera.Kernel.Meta.VallaraIndex _tryToUseIndex(Valdera.Kernel.Expressions.VallaraExpression[] sortExpressions)
        {
            // Check to see if we can use an index, Optimize
            Dictionary<Valdera.Kernel.Meta.VallaraProperty, Valdera.Kernel.Expressions.VallaraPropertyExpression>
                dictionary = new Dictionary<Valdera.Kernel.Meta.VallaraProperty, Valdera.Kernel.Expressions.VallaraPropertyExpression>();
            foreach ( Valdera.Kernel.Expressions.VallaraExpression expression in sortExpressions )
            {
                if ( expression is Valdera.Kernel.Expressions.VallaraPropertyExpression )
                {
                    Valdera.Kernel.Expressions.VallaraPropertyExpression propertyExpression = (Valdera.Kernel.Expressions.VallaraPropertyExpression)expression;
                    // Dictionary.Add throws ArgumentException if the same property appears twice
                    // in the sort.
                    dictionary.Add( propertyExpression.Property, propertyExpression );
                }
                else
                {
                    // Any sort term that is not a plain property rules out index use for the whole
                    // sort.
                    return null;
                }
            }

            Valdera.Kernel.Meta.VallaraIndex validIndex = null;
            foreach ( Valdera.Kernel.Meta.VallaraIndex index in DataBindingObjectFactory.Indices )
            {
                // An index matches only when it has as many properties as the sort and every one
                // of them appears in the sort, in any order. The first matching index in Indices
                // is chosen.
                if ( index.Properties.Length == dictionary.Count )
                {
                    int i = index.Properties.Length;
                    for ( ; i > 0; i-- )
                    {
                        if (!dictionary.ContainsKey( index.Properties[i - 1] ))
                        {
                            break;
                        }
                    }

                    if ( i == 0 )
                    {
                        validIndex = index;
                        break;
                    }
                }
            }
            return validIndex;
		}

        private Valdera.Kernel.Collections.VallaraCollection _extractRange( Valdera.Kernel.Collections.VallaraCollection coll, int maximumRows, int startRowIndex )
        {
            // Either argument left at -1 turns paging off and returns the collection unchanged.
            if ( startRowIndex != -1 && maximumRows != -1 )
            {
                // The page is clipped to the rows that exist. For example, with 25 rows, start 20
                // and max 10 become 5 rows. A start beyond the count, such as 30, gives an empty
                // range starting at 0.
                if ( startRowIndex + maximumRows > coll.Count )
                {
                    if ( coll.Count < startRowIndex )
                    {
                        startRowIndex = 0;
                        maximumRows = 0;
                    }
                    else
                        maximumRows = coll.Count - startRowIndex;
                }
                coll = coll.ExtractRange( startRowIndex, maximumRows );
            }
            return coll;
        }

        private List<VallaraDataBindingObject> _buildDataBindingObjectList( IEnumerable objects )
        {
            // A null source, for example after SelectObjects swallowed a null reference, yields an
            // empty list rather than null.
            if ( objects == null )
            {
                return new List<VallaraDataBindingObject>();
            }
            else if ( objects is Valdera.Kernel.Collections.VallaraCollection )
            {
                List<VallaraDataBindingObject> BindingObjects = new List<VallaraDataBindingObject>();
                Valdera.Kernel.Collections.VallaraCollection c = (Valdera.Kernel.Collections.VallaraCollection)objects;
                for ( int i = 0 ; i < c.Count ; i++ )
                {
                    BindingObjects.Add( NewBindingObject( c, i ) );
                }
                return BindingObjects;
            }
            else
                return (List<VallaraDataBindingObject>)objects;
        }

        private IEnumerable _executeSelect()
        {
            return _executeSelect( null, null, null, -1, -1 );
        }

        private IEnumerable _executeSelect( string suchThat, string sortExpression, string distinctOn, int maximumRows, int startRowIndex )
        {
            if ( !string.IsNullOrEmpty( VallaraSelectMethod ) )
            {
                // If there is a method that wants to be called, call that method (for all data)
                System.Reflection.MethodInfo mi = GetType().GetMethod( VallaraSelectMethod,
                                                                       System.Reflection.BindingFlags.IgnoreCase
                                                                       | System.Reflection.BindingFlags.Instance
                                                                       | System.Reflection.BindingFlags.Static
                                                                       | System.Reflection.BindingFlags.Public
                                                                       | System.Reflection.BindingFlags.FlattenHierarchy );
                // With no DataItem the select method must take no parameters, and with a DataItem
                // it must take exactly one, which receives the DataItem.
                if( DataItem == null && mi.GetParameters().Length > 0 )
                    throw new Valdera.Kernel.Core.VallaraException( "VallaraSelectMethod : " + VallaraSelectMethod + " has parameters.");
                if ( DataItem != null && mi.GetParameters().Length != 1 )
                    throw new Valdera.Kernel.Core.VallaraException( "VallaraSelectMethod : " + VallaraSelectMethod + " must have only DataItem parameter." );
                object[] args;
                if( DataItem != null )
                    args = new object[] { DataItem };
                else
                    args = new object[] {   };
                
                // The method is found by name ignoring case, for public instance or static
                // members. If no method matches, mi is null and the next use throws
                // NullReferenceException.
                IEnumerable selectedValue = (IEnumerable)mi.Invoke( this, args );

                // If there is a select method, we support sort and filter...yeah !
                Valdera.Kernel.Collections.VallaraCollection coll = selectedValue as Valdera.Kernel.Collections.VallaraCollection;
                if ( coll != null )
                {
                    // Filtering, removing duplicates and sorting here apply only when the select
                    // method returns a VallaraCollection. Any other IEnumerable is returned untouched
                    // and the cached count is left as it was.
                    if ( !string.IsNullOrEmpty( suchThat ) )
                        coll = coll.SuchThat( suchThat );
                    if ( !string.IsNullOrEmpty( distinctOn ) )
                        coll = coll.DistinctOn( distinctOn );
                    if ( !string.IsNullOrEmpty( sortExpression ) )
                        coll = (Valdera.Kernel.Collections.VallaraCollection)coll.SortedBy( sortExpression );
                
                    // The count is taken after filtering, removing duplicates and sorting, but
                    // before the page is cut, so it holds the total and not the page size.
                    _setRowCountRequest( suchThat, coll.Count );
                    selectedValue = _extractRange( coll, maximumRows, startRowIndex );
                }
                return selectedValue;
            }
            else
            {
                // No Select method
                return ObjectsSuchThat( suchThat, sortExpression, distinctOn, maximumRows, startRowIndex );
            }
        }
        #endregion
		#region SelectObject(s) methods
		
		public VallaraDataBindingObject Select( IDictionary keys ) 
		{ 
		    // Null keys return null without calling SelectObject.
		    if ( keys != null )
		    {
		        Valdera.Kernel.Meta.VallaraTransactable transactable = SelectObject( keys );
		        return NewBindingObject( transactable );
	        }
		    return null;
		}
		public List<VallaraDataBindingObject> SelectObjectsSuchThat( IDictionary values, string sortExpression ) {
		    return SelectObjectsSuchThat( values, sortExpression, -1, -1 );
		}

		public List<VallaraDataBindingObject> SelectObjectsSuchThat( IDictionary values, string sortExpression, int maximumRows, int startRowIndex ) { 
		    return SelectDistinctObjectsSuchThat( values, sortExpression, null, maximumRows, startRowIndex ); 
		}
		    
		public List<VallaraDataBindingObject> SelectDistinctObjectsSuchThat( IDictionary values, string sortExpression, string distinctOn )
		{ 
		    return SelectDistinctObjectsSuchThat( values, sortExpression, distinctOn, -1, -1 ); 
		}

		public List<VallaraDataBindingObject> SelectDistinctObjectsSuchThat( IDictionary values, string sortExpression, string distinctOn, int maximumRows, int startRowIndex ) 
		{
		    return _buildDataBindingObjectList( _executeSelect( VallaraDataBindingManagerHelper.BuildSuchThatString( values ), sortExpression, distinctOn, maximumRows, startRowIndex ) );
		}

		public List<VallaraDataBindingObject> SelectObjects() 
		{ 
		    IEnumerable enumerable = null;
		    try
		    {
		        enumerable = _executeSelect();
		    }
            catch (NullReferenceException)
            {}
		    return _buildDataBindingObjectList( enumerable );
		}

       
        public virtual Valdera.Kernel.Meta.VallaraTransactable SelectObject(IDictionary keys)
		{
			// Derived classes must override this method to look up a single record by its keys.
			// The base version always throws.
			throw new Valdera.Kernel.Core.VallaraException("Invalid call on abstract class");
		}
        #endregion SelectObject(s) methods
		#region VallaraQyery method(s)
		/// <summary>
		/// Creates new factory, Performs one step query all the way to its termination
		/// </summary>
		/// <returns> VallaraCollection if successful</returns>
		public Valdera.Kernel.Collections.VallaraCollection AllObjects() 
		{
		    // The context is disposed once Query returns, so the collection is returned after its
		    // context has been disposed.
		    using ( Valdera.Kernel.Meta.PrinoraContext _context = _createContext() )
		    {
		        return _context.QueryContext.Query();
		    }
		}
		
		public Valdera.Kernel.Collections.VallaraCollection ObjectsSuchThat( string suchThat, string sortExpression ) 
		{
		    return ObjectsSuchThat( suchThat, sortExpression, null, -1, -1 );
		}

		public Valdera.Kernel.Collections.VallaraCollection ObjectsSuchThat( string suchThat, string sortExpression, string distinctOn, int maximumRows, int startRowIndex ) 
        {
            using ( Valdera.Kernel.Meta.PrinoraContext context = _createContext() )
            {
                Valdera.Kernel.Meta.PrinoraQueryContext queryContext = context.QueryContext;

                Valdera.Kernel.Expressions.VallaraExpression[] expressions = null;
                Valdera.Kernel.Meta.VallaraIndex index = null;
                int sortOrder = 0;
                // Paging applies only when both values are set. The -1 defaults, or a maximumRows
                // of 0, return the whole result.
                bool pagedResult = maximumRows > 0 && startRowIndex >= 0;

                if ( !string.IsNullOrEmpty( sortExpression ) )
                {
                    Valdera.Kernel.Collections.VallaraArrayList expressionsList = new Valdera.Kernel.Collections.VallaraArrayList();
                    sortOrder = queryContext.MainFactory.ParseSortExpressions( sortExpression, expressionsList );
                    expressions = new Valdera.Kernel.Expressions.VallaraExpression[ expressionsList.Count ];
                    expressionsList.CopyTo( expressions );

                    // An index is used only when its properties exactly match the properties of
                    // the sort expressions.
                    index = GetIndexToUse( expressions );
                    if ( index != null )
                    {
                        queryContext = queryContext.SetIndexToQuery( index );
                    }
                }
                // With no usable sort index, a class keyed by Guid is queried through its
                // secondary key when it has one.
                if ( queryContext.IndexToQuery == null )
                {
                    if ( queryContext.MainFactory.UseGuidAsPK && queryContext.MainFactory.SecondaryKey != null )
                    {
                        queryContext = queryContext.SetIndexToQuery( queryContext.MainFactory.SecondaryKey );
                    }
                }

                // The where and distinct settings are applied to the current context, while the
                // order-by and paging calls return the context that is used afterwards. This order
                // matches the calls as written.
                queryContext.SetWhereExpression( suchThat );
                queryContext.SetDistinctOnExpression( distinctOn );
                queryContext = queryContext.SetOrderByExpression( sortExpression );
                if ( pagedResult )
                    queryContext = queryContext.SetPaging( startRowIndex, maximumRows );

                //Run a test query to see how many objects apply to the specified search
                Valdera.Kernel.Collections.VallaraCollection coll = queryContext.Query();
                // Paged queries return only one page, so the cached count uses PagingTotalCount to
                // record the total across all pages. For example, startRowIndex 20 with
                // maximumRows 10 over 95 matches holds 10 rows but caches 95.
                _setRowCountRequest( suchThat, pagedResult ? coll.PagingTotalCount : coll.Count );
                return coll;
            }
	    }
	    #endregion
	}
}
