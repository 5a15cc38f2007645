/*
 * ValdazaElement is the abstract base for a tree of elements. Each element keeps a name that is
 * either a literal or a VallaraExpression, a lazily built child list, a parent link and a file
 * position for errors. Compile runs under a per-element lock and a _needCompilation flag: CompileI
 * compiles this element's expressions and then its children, and the Invalidate methods set the
 * flag again on this element, its subtree or its ancestors. Static helpers such as GetValue,
 * GetStringValue and GetIntValue resolve an attribute through a ProgEvalContext when it is an
 * expression. Parse and Format convert between the editor's text and the stored object, with a
 * leading "=" marking an expression. UpdateXml writes the element and its subtree into an
 * XmlDocument.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.Collections;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using Valdera.Desktop.Design;
using Valdera.Kernel.Diagnostics;

using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Core;

using Sage.Shared.Core;



//EditorID:ValdazaElement
namespace Valdaza.Kernel.Core.CoreElements {
	//========================================================================
	// ValdazaElement : elements of site, elements of other resources, elements can be inside another element
	//========================================================================
	
	public abstract partial class ValdazaElement: VallaraSerializableObject, ICustomTypeDescriptor, VallaraOperationTarget, 
											IVallaraVerbSource, IComponent {
		/// <summary>
		/// Describes the element class for the kernel: its tag name and prefix, and a name
		/// property. IsAbstract is true and CreateObject always throws, so no object can be built
		/// through this factory itself.
		/// </summary>
		[GlobalizedObject("Valdaza.Kernel.Core.CoreStrings.ValdazaCoreStringsBase")]
		public new class Factory : VallaraSerializableObject.Factory {
			//valdaZa Tag name and prefix
			private string _valdazaTagName;
			private string _valdazaTagPrefix;
			/// <summary>
			/// Bound to this factory, with both the property name and the column name set to
			/// "name", over the VallaraString default domain.
			/// </summary>
			public readonly VallaraValdazaProperty NameProperty;

			public Factory(	string name, 
							string valdazaTagName, string valdazaTagPrefix, 
							Type tp) : base(ValdazaServer.Server.World, name, tp) {
				NameProperty = new VallaraValdazaProperty(this, "name", "name", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
				_valdazaTagName = valdazaTagName;
				_valdazaTagPrefix = valdazaTagPrefix;
			}

			public string ValdazaTagPrefix{ get { return _valdazaTagPrefix; }}
			public string ValdazaTagName{ get { return _valdazaTagName; } }

			public override bool IsAbstract{ get{ return true; }}
			/// <summary>
			/// Virtual, so a derived factory can turn editing on; here it is always false.
			/// </summary>
			public virtual bool IsEditEnabled{ get{ return false; } }
			
			public override VallaraSerializableObject CreateObject(object parent) {
				throw new VallaraException(" class");
			}
		}
		/// <summary>
		/// Shared factory for this base class, with empty tag name and prefix.
		/// </summary>
		public static ValdazaElement.Factory FACTORY = new ValdazaElement.Factory("ValdazaElement", "", "", typeof(ValdazaElement));
		
		/// <summary>
		/// Null until the first AddChildElement or Insert; Children, ChildrenCount and
		/// GetChildrenEnumerator treat null as no children.
		/// </summary>
		VallaraArrayList	_children;

		//========================================================================
		// Error handling
		//========================================================================
		Valdaza.Kernel.Tools.Error.ValdazaFilePosition	_filePosition;

		/// <summary>
		/// Holds either a literal (a string or a boxed number produced by Parse) or a
		/// VallaraExpression. After CompileExpression it holds whatever Recompile returned.
		/// </summary>
		object _name;

		//##########################################################################
		//
		// ValdazaElement 
		//
		//##########################################################################
		private void _init() {
			// A new element starts out needing compilation. In design mode a VallaraVerbHelper is
			// installed as its ISite.
			_needCompilation = true;
			// build verb site if necessary
			if (VallaraCore.IsDesignMode) {
				this._site = new VallaraVerbHelper(this);
			}
		}
		
		public ValdazaElement(ValdazaElement.Factory factory, object parent) : base(factory, parent) {
			_init();
		}

		//##########################################################################
		//
		// Name of the element
		//
		//##########################################################################
		/* conversion 2.3 Kernel */
		//Renvoi la valeur résolue de l'attribut
		public string GetName(ProgEvalContext evalCtx) { return GetStringValue(_name, evalCtx); }

		/// <summary>
		/// Returns exactly the resolved name; no id is tried here.
		/// </summary>
		public string GetNameOrId(ProgEvalContext evalCtx) { return GetName(evalCtx); }

		/// <summary>
		/// ToString, Key, UniqId and GetChild(string) all build on this value.
		/// </summary>
		[Browsable(false)]
		public string Identifier { get {
										// Only a literal name counts as the identifier. A name
										// that is still an expression gives "" here, unless the
										// element is an ValdazaRenderElement, which then uses its Id.
										if (_name is string)
											return (string)_name;
			
										if(this is ValdazaRenderElement)
										{
											return ((ValdazaRenderElement)this).Id;
										}
		
										return "";
										} }

		/// <summary>
		/// The getter goes through Format, so an expression name reads back with its "=" prefix;
		/// the setter goes through Parse, so text that Parse sees as an expression is stored as
		/// one.
		/// </summary>
		[Category("BaseParameter")]
		[ReadOnly(true)]
		public virtual string Name { get { return Format(_name); } set { _name = Parse(value); } }
		//assigns an automatic id as name
		public void AutoName(ValdazaResourceManager rm) { _name = rm.GetAutoId(this); }
		/// <summary>
		/// Replaces every '.' and '-' with '_'; for example "my.item-1" becomes "my_item_1". A null
		/// name stays null.
		/// </summary>
		public static string FormatName(string name) {
			if (name == null)
				return null;

			//Compromis non idéal Mais le plus simple
			string res = name.Replace('.', '_');
			res = res.Replace('-', '_');
			return res;
		}

		/// <summary>
		/// The resolved name, passed through FormatName.
		/// </summary>
		public string GetNameOrIdFilter(ProgEvalContext ctx) { return FormatName(GetName(ctx)); }
		/// <summary>
		/// Gives "" in this base class; SearchElementByName falls back to it when Identifier is
		/// empty.
		/// </summary>
		public virtual string GetIdOnly(ProgEvalContext evalCtx) { return ""; }

		//##########################################################################
		//
		//	Getting attributes
		// 
		//##########################################################################
		
		[Browsable(false)]
		public int NbAttributes { get { return this.GetFactory().PropertyCount; } }
		/// <summary>
		/// The index is used directly on the factory's property list, with no range check, and the
		/// column name is returned, not the property name.
		/// </summary>
		public string GetAttributeName(int index) { 
			VallaraClass factory = GetFactory();
			VallaraProperty p = factory.Properties[index];

			return p.ColumnName;
		}
		/// <summary>
		/// Returns the raw stored value, which may still be an expression; use GetValue to resolve
		/// it.
		/// </summary>
		public object GetAttributeValue(int index) {
			VallaraClass factory = GetFactory();
			VallaraProperty p = factory.Properties[index];
			return p.GetInstanceValue(this);
		}

		/// <summary>
		/// Looks the property up by column name; an unknown column name is ignored without error.
		/// </summary>
		public void SetAttribute(string attrColumnName, object value) {
			VallaraProperty p = GetFactory().GetPropertyByColName(attrColumnName);
			if (p != null)
				p.SetInstanceValue(this, value);
		}

		/// <summary>
		/// False when valAct is null and true when lastValue is null. Otherwise it is true only
		/// when lastValue differs from GetInitialValue(valAct). For example, an expression "a+b"
		/// with lastValue "=a+b" gives false.
		/// </summary>
		public bool MayResolve(object valAct, object lastValue) {
			object similarExp = GetInitialValue(valAct);
			if (valAct == null)
				return false;
			if (lastValue == null)
				return true;
			if (!lastValue.Equals(similarExp))
				return true;
			return false;
		}

		//##########################################################################
		//
		// Bindings (compilation / Evaluation )
		//
		//##########################################################################
		public virtual void UpdateXml(	ValdazaWorld world, XmlDocument doc,
										XmlNode xmlMainNode, XmlNode xmlSubNode,
										string subResourceType, string prefix, string classPrefix) {
			// Ignores xmlMainNode and writes straight into xmlSubNode, without creating a new tag
			// for this element.
			_updateXml(world,doc,xmlSubNode, subResourceType,prefix,classPrefix);
		}

		public virtual void UpdateXml(	ValdazaWorld world, XmlDocument doc, XmlNode parentNode,
										string subResourceType, string prefix, string classPrefix) {
			// BaseType is the factory's JavaShortTypeName, so classPrefix must not be longer than
			// that name.
			string typeName = this.BaseType;
			// The class prefix is cut from the short type name, and the first letter left is made
			// lower case to form the tag. For example, with prefix "Valdaza", "ValdazaLabel" gives
			// "label". The prefix is passed as both the XML prefix and the namespace URI.
			string shortName = VallaraString.SubString(typeName,classPrefix.Length);
			string tagName = VallaraString.SubString(shortName,0,1).ToLower()+VallaraString.SubString(shortName,1);	
			XmlNode child = doc.CreateElement(prefix, tagName, prefix);
			// The new tag is attached to the parent first, and then its properties and children
			// are written into it.
			parentNode.AppendChild(child);
			_updateXml(world, doc, child, subResourceType, prefix, classPrefix);
		}

		private void _updateXml(ValdazaWorld world, XmlDocument doc, XmlNode node, string subResourceType,
								string prefix, string classPrefix) {

			// Properties are written only when the server's IsNewXml accepts this element; the
			// children are visited in both cases.
			if (ValdazaServer.Server.IsNewXml(this)) {
				VallaraClass classFactory = GetFactory();
				classFactory.WriteXmlProperties((XmlElement)node, this);
			}
			UpdateXmlChild(world, doc, node, subResourceType, prefix, classPrefix);
		}

		/// <summary>
		/// Each child goes through the six-argument UpdateXml, so every child gets its own tag
		/// under parentNode and the recursion follows the depth of the tree. Every child must be a
		/// ValdazaElement, or the cast fails.
		/// </summary>
		protected virtual void UpdateXmlChild(	ValdazaWorld world, XmlDocument doc, XmlNode parentNode,
												string subResourceType, string prefix, string classPrefix) {
			IEnumerator e = GetChildrenEnumerator();
			while (e.MoveNext()) {
				ValdazaElement childElement = (ValdazaElement)e.Current;
				childElement.UpdateXml(world, doc, parentNode, subResourceType, prefix, classPrefix);
			}
		}

		//##########################################################################
		//
		//	TreeView
		//
		//##########################################################################

		public virtual object Clone(ValdazaElement parentElement) {
			// Dup makes the copy. The clone keeps the file position, is marked as needing
			// compilation, has its verify and check flags cleared, and hangs under parentElement.
			// When this element has a child list, a new list is built and filled with recursive
			// clones whose parent is the clone.
			ValdazaElement clone = (ValdazaElement)Dup();
			clone._filePosition = _filePosition;
			clone._needCompilation = true;
			clone._alreadyVerify = false;
			clone._checkInProgress = false;
			clone._parentElement = parentElement;
			if (_children != null) {
				clone._children = new VallaraArrayList();
				int nb = _children.Count;
				for (int i = 0; i < nb; i++) {
					ValdazaElement childElement = (ValdazaElement)_children[i];
					ValdazaElement childCloned = (ValdazaElement)childElement.Clone(clone);
					clone._children.Add(childCloned);
				}
			}
			return clone;
		}

		/// <summary>
		/// Search index of a child
		/// </summary>
		/// <param name="childElement">The children element to find index</param>
		/// <returns>Index of the child element</returns>
		public int SearchIndex(ValdazaElement childElement) {
			// Compares by reference against direct children only. Returns -1 when the child is
			// absent or there are no children.
			int indexCounter = 0;
			IEnumerator e = GetChildrenEnumerator();
			while(e.MoveNext()) {
				if (e.Current == childElement)
					return indexCounter;
				indexCounter ++;
			}
			return -1;
		}

		/// <summary>
		/// Get the value of an attribute
		/// </summary>
		/// <param name="attributeName">the name of the attribute whose a value is returned</param>
		/// <returns>The value of the attribute /  null if attribute not found</returns>
		public object GetAttributeValue(string attributeName) {
			// Matches the property's Name, not its ColumnName (unlike SetAttribute),
			// case-sensitively, and returns the first match's raw value. Null means either no such
			// attribute or a null value.
			int nb = GetFactory().PropertyCount;
			for (int i = 0; i < nb; i++) {
				VallaraProperty p = GetFactory().Properties[i];
				if(p.Name.Equals(attributeName))
					return p.GetInstanceValue(this);
			}
			return null;
		}

		//##########################################################################
		//
		//	Graphic  
		//
		//##########################################################################

		
		public virtual void CompileExpressionAfterThis(ProgCompileContext compileContext) {}
		
		//##########################################################################
		//
		//	Events  
		//
		//##########################################################################

		public event EventHandler Disposed;

		/// <summary>
		/// Only raises Disposed; nothing else is released here.
		/// </summary>
		public void Dispose() {
			if (Disposed != null)
				Disposed(this, EventArgs.Empty);
		}

		//##########################################################################
		//
		//	Miscellaneous 
		//
		//##########################################################################

		public override string ToString() { return this.Type + " : " + Identifier; }

		/// <summary>
		/// Applies the operation to this element alone; the children are not visited here.
		/// </summary>
		public virtual bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter) {
			return operation.ApplyTo(this, parameter);
		}

		/// <summary>
		/// Does nothing and reports true.
		/// </summary>
		public virtual bool PropagateOperationToExpression(VallaraOperation operation, VallaraOperationParameter parameter) {
			return true;
		}

		public virtual void AutoInit() {}

		//##########################################################################
		//
		//	Attributes utilities
		// 
		//##########################################################################
		

		public static string StripFontSize(string fontSize) {
			// Checks "pt", then "px", then "em", and cuts at the first one found. For example
			// "12px" gives "12" and "1.5em" gives "1.5"; "large" comes back unchanged and null
			// stays null.
			if (fontSize == null)
				return fontSize;

			int i = -1;
			i = fontSize.IndexOf("pt");
			if (i >= 0) return fontSize.Substring(0, i);
			i = fontSize.IndexOf("px");
			if (i >= 0) return fontSize.Substring(0, i);
			i = fontSize.IndexOf("em");
			if (i >= 0) return fontSize.Substring(0, i);
			return fontSize;
		}

		//##########################################################################
		//
		//	Streaming
		// 
		//##########################################################################
		
		//Garantie que la valeur est résolue, ne renvoie jamais (en mode conception) une expression, du moins
		//quand c'est possible
		public static string GetStringValue(object objTarget, ProgEvalContext ctx) {
			// Resolves through GetValue first, so an expression is evaluated with ctx, and a null
			// ctx on an expression gives null.
			object val = GetValue(objTarget, ctx);
			if (val == null)
				return null;

			//Le cas des enums
			if (val.GetType().IsEnum) {
				string strRes = null;

				// For an enum, the SQL value's text is taken first and the label replaces it when
				// one exists. If both are null, the result is null.
				object sqlValue = VallaraCSharpEnum.Domain.GetSqlValueFromObject(val);
				if (sqlValue != null)
					strRes = sqlValue.ToString();

				string label = VallaraCSharpEnum.Domain.GetEnumLabel((Enum)val);
				if (label != null)
					strRes = label;
				return strRes;
			}

			if (val is string)
				return (string)val;
			return val.ToString();
		}

		/// <summary>
		/// An unrecognised or null value gives false.
		/// </summary>
		public static bool GetBooleanValue(object objTarget, ProgEvalContext ctx) { return GetBooleanValue(objTarget, ctx, false); }
		public static bool GetBooleanValue(object objTarget, ProgEvalContext ctx, bool defaultValue) {

			// The strings "true" and "yes" give true, "false" and "no" give false, ignoring case
			// with invariant rules; any other string gives defaultValue. A boxed boolean is
			// unboxed.
			object valRes = GetValue(objTarget, ctx);

			string strB = valRes as string;
			if (strB != null) {
				if (strB.Equals("true", StringComparison.InvariantCultureIgnoreCase))
					return true;
				if (strB.Equals("yes", StringComparison.InvariantCultureIgnoreCase))
					return true;
				if (strB.Equals("false", StringComparison.InvariantCultureIgnoreCase))
					return false;
				if (strB.Equals("no", StringComparison.InvariantCultureIgnoreCase))
					return false;
				return defaultValue;
			}

			if (VallaraBoolean.IsBoxed(valRes)) {
				return VallaraBoolean.Unbox(valRes);
			}
			return defaultValue;
		}

		public static double GetDoubleValue(object objTarget, ProgEvalContext ctx) { return GetDoubleValue(objTarget, ctx, 0); }
		public static double GetDoubleValue(object objTarget, ProgEvalContext ctx, double defValue) {

			object valRes = GetValue(objTarget, ctx);

			string strB = valRes as string;
			if (strB != null) {
				return VallaraDouble.Parse(strB, defValue);
			}

			//Les Decimal
			if (valRes is decimal) {
				return decimal.ToDouble((decimal)valRes);
			}

			if (VallaraDouble.IsBoxed(valRes)) {
				return VallaraDouble.Unbox(valRes);
			}
			return 0;
		}

		public static int GetIntValue(object objTarget, ProgEvalContext ctx) { return GetIntValue(objTarget, ctx, 0); }
		public static int GetIntValue(object objTarget, ProgEvalContext ctx, int defValue) {

			// One trailing "%" is dropped before parsing, so "50%" gives 50; a string that cannot
			// be parsed gives defValue.
			object valRes = GetValue(objTarget, ctx);

			string strB = valRes as string;
			if (strB != null) {
				if (strB.EndsWith("%"))
					strB = strB.Substring(0, strB.Length - 1);
				return VallaraInteger.Parse(strB, defValue);
			}
			if (VallaraInteger.IsBoxed(valRes)) {
				return VallaraInteger.Unbox(valRes);
			}
			return 0;
		}
		
		
		/// <summary>
		/// Null gives null, and a non-expression is returned as it is. An expression with no
		/// context gives null. Any exception thrown during evaluation is rethrown as a Valdaza
		/// error carrying ERR_EVALUATE_ATTRIBUTE.
		/// </summary>
		public static object GetValue(object objTarget, ProgEvalContext ctx) {
			if(objTarget == null)
				return null;

			object valRes;
			if(objTarget is VallaraExpression) {
				if(ctx == null)
					return null;

				try {
					valRes = ctx.GetValue((VallaraExpression)objTarget);
				}
				catch(Exception ex) {
					throw ErrorHelper.GetValdazaError(ex, EngineLocalizedStringsBase.ERR_EVALUATE_ATTRIBUTE);
				}
			}
			else return objTarget;
	
			return valRes;
		}

		/// <summary>
		/// Gives an expression back as "=" plus its formula, the same text Format produces, and
		/// gives a literal back unchanged.
		/// </summary>
		public static object GetInitialValue(object objTarget) {
			if(objTarget is VallaraExpression)
				return "=" + ((VallaraExpression)objTarget).ExpressionFormula;
			return objTarget;
		}

		/// <summary>
		/// Null when objTarget is not an expression.
		/// </summary>
		public static VallaraExpression GetExpression(object objTarget) {
			return objTarget as VallaraExpression;
		}
		
		//##########################################################################
		//
		//	Compiler
		// 
		//##########################################################################
		public void FreezeChildren() { 
			// In design mode the child list stays editable; otherwise an existing list is made
			// read-only, so any later Add, Insert or Delete goes against a read-only list.
			if (VallaraCore.IsDesignMode) // Mode design, code compilé est ignoré
				return;
				
			if (_children != null) {
				_children.SetReadOnly();
			}

		}

		/* conversion 2.3 Kernel*/
		[Browsable(false)]
		[ReadOnly(true)]
		public virtual string CountableType { get{ return "ValdazaElement"; } }

		//Pour savoir si ce code est compilé il faut utiliser la seule variable appropriée _needCompilation
		[Browsable(false)]
		[ReadOnly(true)]
		public bool IsNeedCompilation { get { return _needCompilation; } set { _needCompilation = value; } }
		/// <summary>
		/// True from construction; Compile clears it, and InvalidateCache, InvalidateChild,
		/// InvalidateCompileStateToRootResource, Reload, Clone and UpdateFromClone set it again.
		/// </summary>
		bool _needCompilation = true;

		/// <summary>
		/// One lock per element. Compile holds it for the whole compilation of this element,
		/// including its children when they are not ignored; the Lock property exposes it to other
		/// code.
		/// </summary>
		VallaraLock _lock = new VallaraLock(); 
		[Browsable(false)]
		[ReadOnly(true)]
		public VallaraLock Lock { get { return _lock; } }

		/// <summary>
		/// C# lock lets the same thread enter again, and the flag is cleared before any work
		/// starts, so a nested call on the same element returns at once. On failure the flag is set
		/// back to true so a later call retries, and the error is wrapped with the element's Type,
		/// Name and file position.
		/// </summary>
		public virtual void Compile(ProgCompileContext compileContext, bool ignoreChild) {
			lock (_lock) {
				//needCompilation is not reset to true at start to avoid an infinite loop in case
				//an element will need compilation while it is still compiling
				if (!_needCompilation)
					return;

				_needCompilation = false;

				try {
					if (ValdazaEnvironment.CountersEnabled) {
						// A site named "_global" is counted as a master compile event; every other
						// site is counted as a site compile event.
						if (compileContext.SiteName.Equals("_global"))
							compileContext.CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_ELEMENT_MASTER);
						else
							compileContext.CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_ELEMENT_SITE);
					}

					VallaraValdazaPerfMonitor.IncrementCompileElement(compileContext.SiteName);
					CompileI(compileContext, ignoreChild);
				}
				catch (Exception ex) {
					_needCompilation = true;
					throw ErrorHelper.GetValdazaError(ex, VallaraString.Format(EngineLocalizedStringsBase.ERR_COMPILE_TAG, Type, Name), _filePosition);
				}
			}
		}
		
		/// <summary>
		/// Takes the form Identifier + "#" + BaseType; for example, Identifier "title" with
		/// BaseType "X" gives "title#X".
		/// </summary>
		[Browsable(false)]
		public virtual string Key { get { return this.Identifier + "#" + this.BaseType; } }

	    public virtual void InvalidateCache() {
	        // The log line reads ParentResource before the flag is set, so on an element with no
	        // resource above it this throws and the flag is not set.
	        ValdazaServer.DisplayValdazaStateLn("Invalidate Element : " + this.Identifier + " / " + this.ParentResource.FullKey);          
	        _needCompilation = true;
	    }

		//Invalide the compile state for this element and all of its children, does not go up in the parent element tree,
		//for this use InvalidateCompileStateToRootResource()
		public void InvalidateChild() {
			// Sets the flag on this element and, recursively, on its whole subtree; its ancestors
			// are left as they are.
			ValdazaServer.DisplayValdazaStateLn("Invalidate ElementC : " + this.Identifier + " / " + this.ParentResource.FullKey);
			_needCompilation = true;
			IEnumerator e = GetChildrenEnumerator();
			while(e.MoveNext()) {
				ValdazaElement child = (ValdazaElement)e.Current;
				child.InvalidateChild();
			}
		}

		//Invalide the compile state for this element and all of its parents up to the root resource
		public void InvalidateCompileStateToRootResource() {
			// Walks up through _parentElement, stopping at the element that has no parent, even
			// past a resource that has one.
			ValdazaServer.DisplayValdazaStateLn("Invalidate ElementC : " + this.Identifier + " / " + this.ParentResource.FullKey);
			_needCompilation = true;
			if(_parentElement != null)
				_parentElement.InvalidateCompileStateToRootResource();
		}
		
		/// <summary>
		/// This element's expressions are compiled before its children. When ignoreChild is true
		/// the children are not compiled at all.
		/// </summary>
		public virtual void CompileI(ProgCompileContext compileContext, bool ignoreChild) {
			CompileExpression(compileContext);
			
			if (!ignoreChild) CompileChild(compileContext, ignoreChild);
		}

		/// <summary>
		/// A literal name stays as it is; an expression name is replaced by what Recompile returns.
		/// Derived classes override this to compile their own attributes.
		/// </summary>
		protected virtual void CompileExpression(ProgCompileContext compileContext) {
			_name = Compile("ValdazaElement@name", _name, compileContext);
		}

		[Browsable(false)]
		public VallaraArrayList Children { get { return  _children == null ? VallaraArrayList.EmptyArray : _children; } }
		/// <summary>
		/// This base class reports false for both flags; derived classes override them.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public virtual bool IsResourceEditable { get { return false; } }
		[Browsable(false)]
		[ReadOnly(true)]
		public virtual bool IsElementEditable { get { return false; } }
		//##########################################################################
		//
		//	Children
		// 
		//##########################################################################
		public void ResetChild() { 
			// In design mode the children are kept only when IsResourceEditable is true; outside
			// design mode they are always dropped. With this base class's false, both branches
			// drop them.
			if(ValdazaServer.IsDesignModeS) {
				// empty children if not editing resource or already editing me
				bool isEditable = this.IsResourceEditable;
				if(!isEditable)
					_children = null;		
			}
			else {
				_children = null;
			}

		}
		public void UnconditionalResetChild() { _children = null; }

		/// <summary>
		/// Drops the children and marks the element for compilation, so the next Compile runs
		/// fully.
		/// </summary>
		public virtual void Reload() {
			_children = null;
			_needCompilation = true;
		}

		/// <summary>
		/// Each child's Compile takes that child's own lock and checks that child's own flag.
		/// </summary>
		public void CompileChild(ProgCompileContext compileContext, bool ignoreChild) {
			IEnumerator e = GetChildrenEnumerator();
			while(e.MoveNext()) {
				ValdazaElement childElement = (ValdazaElement)e.Current;
				childElement.Compile(compileContext, ignoreChild);
			}
		}

		/// <summary>
		/// Returns a shared empty enumerator for a null or empty list, so callers need no null
		/// check.
		/// </summary>
		public IEnumerator GetChildrenEnumerator() {
			if( _children == null || _children.Count == 0)
				return VallaraArrayList.EmptyEnumerator;
			return _children.GetEnumerator();
		}

		/// <summary>
		/// These expect the child list to exist and do not create it. A removed child keeps its
		/// Parent.
		/// </summary>
		public ValdazaElement GetChild(int i) { return (ValdazaElement)_children[i]; }
		public void DeleteChild(int index) { this._children.RemoveAt(index); }
		public void DeleteChild(ValdazaElement child) { this._children.Remove(child); }
		/// <summary>
		/// Looks only at direct children and compares their Identifier, so a child whose name is
		/// still an expression matches only through "" or a render Id.
		/// </summary>
		public ValdazaElement GetChild(string name) {
			if (_children == null)
				return null;
			for (int i = 0; i < _children.Count; i++) {
				ValdazaElement child = (ValdazaElement)_children[i];
				string childName = child.Identifier;
				if (childName != null && childName.Equals(name)) {
					return child;
				}
			}
			return null;
		}

		[Browsable(false)]
		public int ChildrenCount { get { return _children == null ? 0 : _children.Count ; } }
		/// <summary>
		/// Searches depth-first, this element before its children, and the first match wins. The id
		/// (or GetIdOnly when Identifier is empty) matches either elmName itself or "." + elmName;
		/// the name resolved with evalContext is tried after that. compileContext is only passed
		/// down.
		/// </summary>
		public virtual ValdazaElement SearchElementByName(ProgCompileContext compileContext, ProgEvalContext evalContext, string elmName)  {
			string id = this.Identifier;

			if (string.IsNullOrEmpty(id))
				id = GetIdOnly(evalContext);
		
			if (id != null) {
				if (id.Equals(elmName)
					|| id.Equals("." + elmName) )
					return this;
			}

			if (evalContext != null)
			{
				string name = GetName(evalContext);
				if (name != null && name.Equals(elmName))
					return this;
			}


			IEnumerator e = GetChildrenEnumerator(); 
			while (e.MoveNext()) {
				ValdazaElement childElement = (ValdazaElement)e.Current;
				ValdazaElement res = childElement.SearchElementByName(compileContext, evalContext, elmName);
		
				if(res != null)
					return res;
			
			}
			return null;
		}

		//Renvoi le parent de l'élément avec un prototypage correct et non un simple objet
		//Utile pour éviter l'usage de cast
		[Browsable(false)]
		public ValdazaElement Parent {
			get {
				return _parentElement;
			}
			set {
				_parentElement = value;
			}
		}
		
		/// <summary>
		/// Set by AddChildElement, Insert, Clone, UpdateFromClone and the Parent setter.
		/// </summary>
		ValdazaElement	_parentElement;

		//Method for adding new child Element
		public void AddChildElement(ValdazaElement elt) {
			// The parent is set before the child is added. The child is not removed from any
			// earlier parent's list.
			elt._parentElement = this;
			if(_children == null) {
				_children = new VallaraArrayList();
			}
			_children.Add(elt);
		}
		//Method for adding new child Element
		public void Insert(int index, ValdazaElement elt) {
			// Same as AddChildElement but at a position; the index follows the list's own Insert
			// rules.
			elt._parentElement = this;
			if(_children == null) {
				_children = new VallaraArrayList();
			}
			_children.Insert(index, elt);
		}
		//Methode de compilation d'une ValdazaExpression contenue dans un attribut
		public static object Compile(string context, object objTarget, ProgCompileContext compileContext) {
			// Literal values are returned as they are. Only an VallaraExpression is replaced by
			// whatever Recompile returns.
			if (!(objTarget is VallaraExpression))
				return objTarget;

			VallaraExpression expr = (VallaraExpression) objTarget;
			object obj = null;
			// The result replaces the attribute value in the caller, as CompileExpression does
			// with _name.
			obj = expr.Recompile(compileContext);
			return obj;
		}

		[Browsable(false)]
		public Resource.ValdazaResource ParentResource {
			// Returns the nearest resource among this element and its ancestors. It throws
			// ERR_ELEMENT_ORPHAN when the chain ends without one.
			get {
				if(this is Resource.ValdazaResource)
					return (Resource.ValdazaResource)this;
				
				if(_parentElement != null)
					return _parentElement.ParentResource;

				throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_ELEMENT_ORPHAN, _filePosition);
			}
		}
		[Browsable(false)]
		public ValdazaResource ParentRootResource {
			get {
				// Climbs to the topmost element and returns it only when it is a resource,
				// skipping any nested resources. When the top is not a resource, it throws
				// ERR_ELEMENT_ORPHAN.
				if(this is Resource.ValdazaResource && _parentElement == null)
					return (Resource.ValdazaResource)this;
				
				if(_parentElement != null)
					return _parentElement.ParentRootResource;

				throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_ELEMENT_ORPHAN, _filePosition);
			}
		}

		/// <summary>
		/// Built recursively from the parent; for example, parent UniqId "page" with Identifier
		/// "title" gives "page.title". In this base form Parent must not be null.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public virtual string UniqId { get{ return this.Parent.UniqId + "." + Identifier; } }

		//==============================================================================
		//
		// 
		//
		//==============================================================================
		[Browsable(false)]
		public Valdaza.Kernel.Tools.Error.ValdazaFilePosition FilePosition { get { return _filePosition; } set { _filePosition = value; } }

		/// <summary>
		/// A read-only view of the same _filePosition as FilePosition.
		/// </summary>
		[Browsable(false)]
		public Valdaza.Kernel.Tools.Error.ValdazaFilePosition ValdazaFilePosition { get { return _filePosition; } }

		/* conversion 2.3 Kernel*/
		[Browsable(false)]
		public string BaseType { get { return GetFactory().JavaShortTypeName; } }


		
		/// <summary>
		/// Gives "" and ignores any value that is set.
		/// </summary>
		[Browsable(false)]
		public virtual string ResourceType { get { return ""; } set {} }
		/* 0 conversion 2.3 Kernel*/
		[Browsable(false)]
		public string Type { get { return this.GetFactory().Signature; } }

		//##########################################################################
		//
		// Design compontents
		// 
		//##########################################################################

		private bool _checkInProgress;
		/// <summary>
		/// Only Clone and UpdateFromClone reset these flags here; otherwise they change only
		/// through their properties.
		/// </summary>
		private bool _alreadyVerify;

		[ReadOnly(true)]
		[Browsable(false)]
		public bool AlreadyVerify {
			get { return _alreadyVerify; }
			set { _alreadyVerify = value; }
		}
		[Browsable(false)]
		[ReadOnly(true)]
		public bool CheckInProgress {
			get { return _checkInProgress; }
			set { _checkInProgress = value; }
		}
		/// <summary>
		/// Assigned by _init in design mode, or through the Site property.
		/// </summary>
		private ISite		_site;
		[Browsable(false)]
		public ISite Site {
			get { return _site; }
			set { _site = value; }
		}

		[Browsable(false)]
		public virtual DesignerVerbCollection Verbs {
			// Returns a new, empty collection on every read; derived classes can build theirs with
			// AddVerb.
			get {
				return new DesignerVerbCollection();
			}
		}

		/// <summary>
		/// Every verb added this way is handled by DoVerbAction, which passes the verb on to the
		/// server's EventHandler.DoVerb.
		/// </summary>
		protected void AddVerb(DesignerVerbCollection verbs, string text) {
			DesignerVerb verb = new DesignerVerb(text, new EventHandler(DoVerbAction));
			verbs.Add(verb);
		}

		private void DoVerbAction(object sender, EventArgs e) {
			DesignerVerb verb = (DesignerVerb)sender;
			ValdazaServer.Server.EventHandler.DoVerb(verb);
		}

		/// <summary>
		/// Takes the clone's child list itself, not a copy, and makes this element the parent of
		/// each child; the compile and verify flags are reset. The name and the other attributes
		/// are not copied here.
		/// </summary>
		public virtual void UpdateFromClone(ValdazaResource clone) {
			_children = clone._children;
			_alreadyVerify = false;
			_needCompilation = true;
			_checkInProgress = false;	
			if (_children == null)
				return;
			
			int nb = _children.Count;
			for (int i = 0; i < nb; i++) {
				ValdazaElement child = (ValdazaElement)_children[i];
				child.Parent = this;
			}
		}
		//##########################################################################
		//
		// EditorStub methods
		// 
		//##########################################################################

		public virtual bool IsThemeObject() { return false; }
		public virtual bool IsProductionOverloadable() { return false; }

		//##########################################################################
		//
		// Français
		// 
		//##########################################################################

		public string Format(object param) {
			// Null gives null, an expression gives "=" plus its formula, and anything else gives
			// its ToString. For example, a boxed integer 12 gives "12"; Parse can read this text
			// back.
			if (param == null)
				return null;

			if (param is VallaraExpression) {
				VallaraExpression expr = (VallaraExpression)param;
				return "=" + expr.ExpressionFormula;
			}
			return param.ToString();
		}

		/// <summary>
		/// A string is encoded with StringEncoder unless it needs an expression or
		/// ValdazaServer.NoEncodeS is set, and it always goes through MakeString. For an
		/// expression, "=$" is checked before "=" and then the resource prefix, and the first match
		/// is cut off before the formula is stored. Otherwise the value becomes a boxed integer,
		/// double or single when one of those accepts it, or stays a string.
		/// </summary>
		public static object Parse(string value) {
			bool needExp = VallaraValdazaProperty.NeedExpression(value );
			object objRes = null;
			if (value != null) {
				//On encode tous les strings (mais pas les expressions)
				if (needExp || ValdazaServer.NoEncodeS) {
					value = MakeString(value);
				}
				else {
					value = MakeString(Valdaza.Kernel.Tools.StringHelpers.StringEncoder.Encode(value));
				}
			}
			if (needExp) {
				VallaraRawExpression exp = new VallaraRawExpression();
				
				if(value.StartsWith("=$"))
					value = value.Substring(2);
				else if (value.StartsWith("="))
					value = value.Substring(1);
				else if (value.StartsWith(ProgsStrings.PROG_RESOURCE_PREFIX))
					value = value.Substring(ProgsStrings.PROG_RESOURCE_PREFIX.Length);
				
				exp.ExpressionFormula = value;
				objRes = exp;
			}
			else if (VallaraInteger.IsBoxed(value)) {
				// The number checks run on the encoded, unified text, so "12" is stored as a boxed
				// integer.
				objRes = VallaraInteger.Box(VallaraInteger.Unbox(value));
			}
			else if (VallaraDouble.IsBoxed(value)) {
				objRes = VallaraDouble.Box(VallaraDouble.Unbox(value));
			}
			else if (VallaraSingle.IsBoxed(value)) {
				objRes = VallaraSingle.Box(VallaraSingle.Unbox(value));
			}
			else {
				objRes = value;
			}
			return objRes;
		}

		public static string MakeString(string val) {
			return Valdaza.Kernel.Tools.StringHelpers.StringUnifier.MakeString(val);
		}
	}
}
