/*
 * Base operation that walks compiled program structures. ApplyTo dispatches on the target's type,
 * and results combine with short-circuit AND so the first false stops propagation. IsLoopDetect is
 * a separate helper, not called by ApplyTo, that remembers visited elements and expressions.
 */
using System;
using System.Collections;

using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Expression;

namespace Valdaza.Kernel.Core.Operation
{
	public class ValdazaBaseOperation : VallaraOperation
	{

	#region Attributs
		protected ProgCompileContext _compileContext;
		/// <summary>
		/// Keys already visited, kept for the life of this instance; the stored value only marks
		/// presence.
		/// </summary>
		VallaraHashtable _loopDetection;
	#endregion
			
	#region Constructor
		public ValdazaBaseOperation(ProgCompileContext ctx)  : base()
		{
			_compileContext = ctx;
			_loopDetection = new VallaraHashtable();
		}
	#endregion
		
	#region Operation Function

		/// <summary>
		/// Returns true only on a repeat visit; the first call for a key records it and returns
		/// false. For an element in resource "main" of type "page" with identifier "e1", the key is
		/// "main#page#e1", or "##e1" when there is no parent resource. Null identifiers and other
		/// target types give false and are not recorded.
		/// </summary>
		protected bool IsLoopDetect(VallaraOperationTarget target)
		{
			ValdazaElement elm;
			
			if(target is ValdazaElement)
			{
				elm = (ValdazaElement) target;

				string elmId = elm.Identifier;
				if (elmId == null)
				{
					return false;
				}

				string resName = "";
				string resType = "";
			
				ValdazaResource res = elm.ParentResource;

				if (res != null)
				{
					resName = res.Name;
					resType = res.Type;
				}

				string key = resName + "#" + resType + "#" + elmId;

				if (_loopDetection[key] != null)
				{
					return true;
				}

				_loopDetection[key] = true;
			}
			else if(target is VallaraValdazaExpression)
			{
				string key = ((VallaraValdazaExpression)target).Identifier;
				if (key == null)
				{
					return false;
				}

				if (_loopDetection[key] != null)
				{
					return true;
				}

				_loopDetection[key] = true;
			}

			return false;
		}

		public virtual bool ApplyTo(VallaraOperationTarget target, VallaraOperationParameter parameter)
		{
			bool res = true;
			// Tested before the generic expression branch, so a resource expression that is also a
			// VallaraExpression still reaches every resource instance.
			if (target is VallaraValdazaResourceExpression)
			{
				VallaraValdazaResourceExpression expr = (VallaraValdazaResourceExpression)target;

				string name      = expr.ResourceName;
				string type      = expr.ResourceType;

				// Propagate the operation to all resources types instances
				
				// First step: find all resources types instances concerned by the required
				//             resource name and type specificator. 
					ValdazaResource curr = _compileContext.GetResource(type, name);
					// Walks the NextNode chain from the first matching resource and stops at the
					// first instance that returns false.
					while (curr != null && res != false) 
					{
						res			= res && curr.PropagateOperation(this, parameter);
						curr        = (ValdazaResource) curr.NextNode;
					} 
			}
			else if (target is VallaraExpression)
			{
				((VallaraExpression)target).PropagateOperation(this, parameter);
			}
			else if (target is ValdazaElement) 
			{
				// Children are handled before the element's own expressions, which are skipped if
				// any child returns false.
				ValdazaElement elm = (ValdazaElement)target;
				res = res && PropagateToChild(elm, parameter);
				res	= res && elm.PropagateOperationToExpression(this, parameter);
			}

			// Generic expressions and unrecognised targets leave res true, because the expression
			// branch discards its propagation result.
			return res;
		}

		public ProgCompileContext ProgCompileContext
		{
			get
			{
				return _compileContext;
			}
		}

		/// <summary>
		/// Stops at the first child that returns false; each child is cast to ValdazaElement.
		/// </summary>
		protected virtual bool PropagateToChild(ValdazaElement elm, VallaraOperationParameter parameter)
		{
			bool res = true;
			IEnumerator enum0 = elm.GetChildrenEnumerator();
			while (enum0.MoveNext() && res != false) 
			{
				ValdazaElement child = (ValdazaElement)enum0.Current;
				res		= res && child.PropagateOperation(this, parameter);
			}	

			return res;
		}

	#endregion


	}
}
