/*
 * Carries the state an evaluation needs, namely the main manager, transaction scope, evaluation
 * context and a lazily created query context, and recycles instances through a small per-thread
 * pool. Most static factories take an instance from the pool via _acquireContext and then fill in
 * fields. Dispose clears the instance, marks it read only and pushes it back for the next acquire
 * on the same thread. The scope is looked up from the main manager the first time Scope is read,
 * and _scopeResolved records that lookup so it is not repeated. While an instance is read only,
 * Clear and the setters throw, except SetMainManager when it would change nothing.
 */
using System;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
	public sealed class PrinoraContext: IDisposable
	{
		/*====== Private Context ========*/
		// Use for ReadOnly Context to optimize memory
		[ThreadStatic] private static PrinoraContext[] _poolContexts = null;
		/// <summary>
		/// Number of filled slots: entries below it are pooled and the slot at it is null. A byte
		/// is enough because the count never exceeds POOL_CONTEXT_MAXSIZE.
		/// </summary>
		[ThreadStatic] private static byte _poolContextsCurrentSize = 0;
		private readonly int POOL_CONTEXT_MAXSIZE = 5;

		private VallaraTransactionScope _scopeToUse;
		private VallaraEvaluationContext _expressionContext;
		private VallaraMainManager _mainManager;

		/// <summary>
		/// Created on demand by the QueryContext property. SetMainManager and FromSourceContext
		/// keep its main manager in step with _mainManager.
		/// </summary>
		private PrinoraQueryContext _queryContext;

		/// <summary>
		/// True while the instance sits in the pool or after SetReadOnly. It guards Clear and the
		/// setters.
		/// </summary>
		private bool _readOnly;
		/// <summary>
		/// Separates "scope not looked up yet" from "scope looked up and null". Once it is true,
		/// Scope returns _scopeToUse as it is.
		/// </summary>
		private bool _scopeResolved;
		private VallaraTransactionScope _realCurrentScope;
		
		#region Constructors

		private PrinoraContext()
		{
			_mainManager		= null;
			_expressionContext	= null;
			_scopeToUse			= null;
			_queryContext		= null;
			_scopeResolved		= false;
		}

		private PrinoraContext(VallaraMainManager mainManager, VallaraEvaluationContext expressionContext)
		{
			_mainManager		= mainManager;
			_expressionContext	= expressionContext;
			_scopeToUse			= null;
			_queryContext		= null;
			_scopeResolved		= false;
		}

		/// <summary>
		/// A scope given directly counts as resolved even when null, so Scope never tries a lookup.
		/// The manager is taken from that scope.
		/// </summary>
		private PrinoraContext(VallaraTransactionScope scope, VallaraEvaluationContext expressionContext)
		{
			_scopeToUse			= scope;
			_scopeResolved		= true;
			_mainManager		= (scope==null) ? null : (PrinoraBaseMainManager)scope.MainManager;
			_expressionContext	= expressionContext;
			_queryContext		= null;
		}

		internal static PrinoraContext FromLazyScopeEvaluator()
		{
			return _acquireContext();
		}

		internal static PrinoraContext FromQueryContext(PrinoraQueryContext queryContext)
		{
			// Not taken from the pool: a new instance is bound to the given query context and that
			// query context's main manager. Dispose still adds it to the pool.
			return new PrinoraContext(queryContext.MainManager, null ) { _queryContext = queryContext };
		}

		#endregion
		
		#region FromExpressionContext
		// Cf. Documentation (Calculated field)
		public static PrinoraContext FromExpressionContext( VallaraEvaluationContext expressionContext )
		{
			PrinoraContext newCtx = _acquireContext();
			newCtx._expressionContext = expressionContext;

			return newCtx;
		}
		#endregion FromExpressionContext

		#region FromSourceContext
		internal static PrinoraContext FromSourceContext(PrinoraContext src)
		{
			return FromSourceContext(src, true);
		}
		#endregion FromSourceContext

		#region FromSourceContext pool type
		internal static PrinoraContext FromSourceContext(PrinoraContext src, bool copyQueryCtx)
		{
			PrinoraContext newCtx = _acquireContext();

			if( src!=null )
			{
				newCtx._expressionContext	= src._expressionContext;
				newCtx._realCurrentScope	= src._realCurrentScope;
				newCtx._mainManager			= src._mainManager;
				newCtx._scopeToUse			= src._scopeToUse;
				newCtx._scopeResolved		=  src._scopeResolved;
				
				// A pooled instance keeps its cleared query context, so that query context is
				// pointed at the source's manager. A fresh instance has none here.
				if( newCtx._queryContext!=null )
					newCtx._queryContext.SetMainManager( src._mainManager );

				// Reading QueryContext creates the query context if needed before copying the
				// source's into it. With copyQueryCtx false, the new context's query context stays
				// cleared or absent.
				if ( src._queryContext != null && copyQueryCtx )
					newCtx.QueryContext.CopyFrom( src._queryContext );
			}

			return newCtx;
		}

		internal static PrinoraContext FromMainManager(VallaraMainManager mainManager)
		{
			PrinoraContext newCtx = _acquireContext( mainManager );

			return newCtx;
		}

		internal static PrinoraContext FromMainManager(VallaraMainManager mainManager, VallaraEvaluationContext expressionContext)
		{
			PrinoraContext newCtx = _acquireContext( mainManager );
			newCtx._expressionContext = expressionContext;

			return newCtx;
		}

		internal static PrinoraContext FromScope(VallaraTransactionScope scope)
		{
			PrinoraContext newCtx = _acquireContext();
			newCtx.SetScope( scope );

			return newCtx;
		}
		#endregion FromSourceContext pool type
		
		#region Properties
		// differenciate read only context only use to evaluate dynamicProperties or constraints
		internal bool IsReadOnly
		{
			get{ return _readOnly; }
		}

		internal PrinoraQueryContext QueryContext
		{
			get
			{
				if( _queryContext==null )
					_queryContext = PrinoraQueryContext.FromContext ( this );

				return _queryContext;
			}
		}

		internal bool CanReturnScope
		{
			get
			{
				// True when a scope is set or could be looked up: already resolved, a manager is
				// present, or a scope value is held.
				if( _scopeResolved || _mainManager!=null || _scopeToUse !=null )
					return true;

				return false;
			}
		}

		internal VallaraTransactionScope Scope
		{
			get
			{
				// Example: with manager M and no scope, the first read calls GetScope(M) and
				// caches the result, and later reads return that cached value. Without a manager,
				// nothing is resolved and _scopeToUse is returned unchanged.
				if( _scopeResolved==false )
				{
					if( _mainManager!=null )
					{
						_scopeToUse = VallaraTransactionScope.GetScope( _mainManager );

						_scopeResolved = true;
					}
				}

				return _scopeToUse;
			}
		}

		internal VallaraMainManager MainManager
		{
			get{ return _mainManager; }
		}

		internal VallaraTransactionScope RealCurrentScope
		{
			get{ return _realCurrentScope; }
		}

		public VallaraEvaluationContext ExpressionContext
		{
			get{ return _expressionContext; }
		}

		#endregion Properties

		#region Private pool managing
		/// <summary>
		/// Acquire a readOnly context
		/// </summary>
		private static PrinoraContext _acquireContext()
		{
			return _acquireContext(null);
		}
		/// <summary>
		/// Acquire a readOnly context
		/// </summary>
		private static PrinoraContext _acquireContext( VallaraMainManager mainManager )
		{
			// An empty pool yields a new instance. Example: with five pooled, the count is 5, so
			// this acquire takes slot 4 and leaves the count at 4.
			if( _poolContextsCurrentSize==0 )
				return new PrinoraContext( mainManager, null );

			// free read only set by PnContext
			_poolContextsCurrentSize--;
			PrinoraContext theContext = _poolContexts[_poolContextsCurrentSize];
			// Drops the pool's reference to a context that is now in use.
			_poolContexts[_poolContextsCurrentSize] = null; // For optimizing memory garbage collector!!
			
			// normaly value is to false, because always setted to true before calling _releaseContext ;
			theContext._readOnly = false;

			// Released contexts were cleared, so their manager is null and SetMainManager will
			// fill it in.
			if( mainManager!=null )
				theContext.SetMainManager( mainManager );

			return theContext;
		}

		private void _releaseContext()
		{
			// Clear must run before the flag is set, because Clear throws on a read-only context.
			Clear();

			_readOnly = true;

			if( _poolContexts==null )
				_poolContexts		= new PrinoraContext[POOL_CONTEXT_MAXSIZE];

			// A release when five are already pooled is not stored, and the instance is left to
			// the garbage collector.
			if( _poolContextsCurrentSize < POOL_CONTEXT_MAXSIZE )
			{
				_poolContexts[_poolContextsCurrentSize] =  this;
				_poolContextsCurrentSize++;
			}
		}
		#endregion Private pool managing

		/// <summary>
		/// The query context object is kept and only cleared, so a reused context reuses the same
		/// PrinoraQueryContext instance.
		/// </summary>
		internal PrinoraContext Clear()
		{
			if( _readOnly )
				throw new Exception( "ReadOnly PrinoraContext !" );

			_mainManager			= null;
			_scopeToUse				= null;
			_scopeResolved			= false;
			_realCurrentScope		= null;
			_expressionContext	= null;
			
			if( _queryContext!=null )
				_queryContext.Clear();

			return this;
		}
		internal PrinoraContext SetScope( VallaraTransactionScope scope)
		{
			if( _readOnly )
				throw new Exception( "ReadOnly PrinoraContext !" );

			_scopeToUse		= scope;
			_scopeResolved	= true;

			// If the context has no manager, it takes the scope's manager. SetScope(null) still
			// marks the scope as resolved to null.
			if( scope!=null && _mainManager==null )
				SetMainManager( scope.MainManager );

			return this;
		}

		internal PrinoraContext SetRealCurrentScope( VallaraTransactionScope scope)
		{
			if( _readOnly )
				throw new Exception( "ReadOnly PrinoraContext !" );

			_realCurrentScope	= scope;

			return this;
		}

		internal PrinoraContext SetMainManager( VallaraMainManager mainManager )
		{
			// Only fills an empty manager with a non-null one and never replaces an existing
			// manager. The read-only check applies only when a change would happen.
			if( _mainManager==null && mainManager!=null )
			{
				if( _readOnly )
					throw new Exception( "ReadOnly PrinoraContext !" );

				_mainManager=mainManager;

				if( _queryContext!=null )
					_queryContext.SetMainManager( _mainManager );
			}

			return this;
		}

		internal PrinoraContext SetEvaluationContext( VallaraEvaluationContext expressionContext )
		{
			if( _readOnly )
				throw new Exception( "ReadOnly PrinoraContext !" );

			_expressionContext	= expressionContext;

			return this;
		}

		#region IDisposable Impplementation
		public void Dispose()
		{
			// After this call, the next acquire on the same thread may hand this instance out
			// again, so the caller must stop using it.
			_releaseContext();
		}
		#endregion IDisposable Impplementation

		#region others Implementations

		internal PrinoraContext Clone()
		{
			// The copy comes from the pool and includes the query context state.
			return FromSourceContext( this );
		}

		#endregion Others Implementation

		#region Internal Methods for Dynamic properties and Constraints
		// nécéssaire pour la version asynchrone -> appel de la rpc qui évalue les DP avec un contexte lecture seule.
		// nécéssaire pour les constraintes
		// nécéssaire pour les query où l'on reutilise des instances de querycontext déjà crées mais contruite avec un expressionContext qui sera différent à l'execution.
		//	RULE: Only use for dynamicProperty and Constraints managing!
		internal PrinoraContext SetReadOnly()
		{
			// Leaves every field as it is. Afterwards, Clear and the setters throw, other than a
			// SetMainManager call that changes nothing.
			_readOnly = true;

			return this;
		}
		#endregion Internal Methods for Dynamic properties and Constraints

	}

}
