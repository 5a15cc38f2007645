using System;
using System.IO;
using System.Text;
using System.Xml;
using Valdera.Kernel.Expressions;

using Valdera.Kernel.Collections;
using Valdaza.Kernel.Tools.Error;
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.Connector;
using Valdera.Kernel.Xml;
using Valdaza.Kernel.Tools.Config;


namespace Valdaza.Kernel.Core.Render
{


	/// <summary>
	/// Summary description for XmlCanvas.
	/// </summary>
	public class XmlCanvas : Canvas
	{

		/// <summary>
		/// _level counts pushes minus pops and tracks the depth of _stackNode. _stackLevel holds
		/// the depths saved by SaveContext.
		/// </summary>
		private XmlDocument _xmlDoc;
		private VallaraStack    _stackNode;
		private XmlNode     _currentNode;
		private int         _level;
		private RenderingContext _ctx; 
		private VallaraStack	_stackLevel;
	

		/// <summary>
		/// Constructor for XmlCanvas object
		/// </summary>
		public XmlCanvas(RenderingContext ctx)
		{
			_xmlDoc = new XmlDocument();
			_stackNode = new VallaraStack();
			_stackLevel	= new VallaraStack();
			_ctx = ctx;
		}
		
		/// <summary>
		/// Flush data to connector
		/// </summary>
		public virtual void Flush(ValdazaConnector connector)
		{
			// Every Push must be matched by a Pop before output. A non-empty stack means an
			// element was left open.
			if ( _stackNode.Count > 0)
			{
				throw ErrorHelper.GetValdazaError(null,RenderLocalizedStringsBase.ERR_STACK_NOT_EMPTY);
			}
			
			// When the connector needs a security switch, nothing is written at all.
			if ( !connector.NeedSecuritySwitch)
			{
				// The document is streamed straight to the connector in UTF-8 only if the
				// connector supports streams and the device does not use the navigator engine.
				// Otherwise the string form is written below.
				if ( connector.HasStreamSupport  && !_ctx.DeviceCapabilities.IsNavigatorEngine)
				{
					Stream stream = connector.OutputStream;
				
					VallaraXmlHtmlWriter xmlWriter = null;

					Encoding encoding = System.Text.Encoding.UTF8;

					if (ValdazaEnvironment.FullIndentMode)
					{
						xmlWriter = new VallaraXmlHtmlFullIndentWriter(stream, encoding);
					}
					else
					{
						xmlWriter = new VallaraXmlHtmlWriter(stream, encoding);
					}
					// Only WriteXmlHeader survives this switch, because Formatting is always set
					// again by the indent choice that follows.
					switch (_ctx.IsAsync)
					{
						case RenderingContext.AsyncMode.HtmlAsync:
							xmlWriter.WriteXmlHeader = true;
							break;
						case RenderingContext.AsyncMode.JSONAsync:
							xmlWriter.Formatting = Formatting.Indented;
							break;
					}
					// Mail output is always indented, whatever the global setting.
					if (ValdazaEnvironment.IndentEnabled || connector is ValdazaMailConnector)
					{
					   xmlWriter.Formatting = Formatting.Indented;
					}
					else
					{
					   xmlWriter.Formatting = Formatting.None;
					}
					_xmlDoc.Save( xmlWriter );
					stream.Flush();
					return;
				}

				// For a mail connector, cr forces indentation in the string form.
				bool cr = false;
				if ( connector is ValdazaMailConnector)
				{
					cr = true;
				}
				// The string form fails in the same way if elements are still open.
				connector.Write(this.ToString(cr));
			}
		}

		/// <summary>
		/// Convert to a string value
		/// </summary>
		public override String ToString()
		{
			return ToString(false);
		}
		
		/// <summary>
		/// Convert to a string value
		/// </summary>
		public String ToString(bool forceIndent)
		{
			if ( _stackNode.Count > 0)
			{
				throw ErrorHelper.GetValdazaError(null,RenderLocalizedStringsBase.ERR_STACK_NOT_EMPTY);
			}

			MemoryStream buff = new MemoryStream();
				
			VallaraXmlHtmlWriter xmlWriter = null;

			if (Valdaza.Kernel.Tools.Config.ValdazaEnvironment.FullIndentMode)
			{
				xmlWriter = new VallaraXmlHtmlFullIndentWriter(buff, System.Text.Encoding.UTF8);
			}
			else
			{
				xmlWriter = new VallaraXmlHtmlWriter(buff, System.Text.Encoding.UTF8);
			}

			 if (Valdaza.Kernel.Tools.Config.ValdazaEnvironment.IndentEnabled ||  forceIndent)
			{
				xmlWriter.Formatting = Formatting.Indented;
			}
			else
			{
				xmlWriter.Formatting = Formatting.None;
			}
			_xmlDoc.Save( xmlWriter );
            // Drops the first decoded character of the saved output before returning it.
            return VallaraString.SubString(Encoding.UTF8.GetString(buff.ToArray()),1);
		}

		/// <summary>
		/// Creates an element without namespace
		/// </summary>
		public XmlElement CreateNewElement(String elmName)
		{
			try
			{
				return _xmlDoc.CreateElement(elmName);
			}
			catch (Exception e)
			{				
				throw ErrorHelper.GetValdazaError(e,VallaraString.Format(RenderLocalizedStringsBase.ERR_CREATING_ELM,elmName));
			}
		}

		/// <summary>
		/// Creates an new element with namespace
		/// </summary>
		public XmlElement CreateNewElement(String elmName,String ns)
		{
			try
			{
				return _xmlDoc.CreateElement(elmName,ns);
			}
			catch (Exception e)
			{				
				throw ErrorHelper.GetValdazaError(e,VallaraString.Format(RenderLocalizedStringsBase.ERR_CREATING_ELM,elmName));
			}
		}
		
		/// <summary>
		/// Creates an new text 
		/// </summary>
		public XmlText CreateNewText(String content)
		{
			// A null content renders as the literal text "null" instead of failing.
			if ( content == null )
			{
				content = "null";
			}
			return _xmlDoc.CreateTextNode(content);
		}

		/// <summary>
		/// Creates an new comment 
		/// </summary>
		public XmlComment CreateNewComment(String content)
		{
			if ( content == null )
			{
				content = "null";
			}
			// XML comments may not contain "--", so each occurrence is replaced; for example
			// "a--b" becomes "a__b".
			content = content.Replace("--", "__");
			return _xmlDoc.CreateComment(content);
		}

		/// <summary>
		/// Create a Document Type for the document
		/// </summary>
		public void CreateDocumentType(String contentType)
		{
			_xmlDoc.AppendChild( _xmlDoc.CreateDocumentType(contentType, "","","") ); 
		}


		/// <summary>
		/// Creates an new text unparsed
		/// </summary>
		public XmlCDataSection CreateNewTextUnparsed(String content)
		{
			if ( content == null )
			{
				content = "null";
			}
			return _xmlDoc.CreateCDataSection(content);
		}
		/// <summary>
		/// start to indicate element level
		/// </summary>
		public void SaveContext()
		{
			// Marks the current depth. Pair it with RestoreContext to unwind to the mark, or with
			// UndoSaveContext to discard the mark without popping.
			_stackLevel.Push(_level);
		}

		/// <summary>
		/// indicate that the element level must be ignored
		/// </summary>
		public void UndoSaveContext()
		{
			_stackLevel.Pop();
		}

		/// <summary>
		/// restore all element level
		/// </summary>
		public void RestoreContext()
		{
            // Pops every element opened since the matching SaveContext. For example, saved at
            // depth 2 and now at depth 5, three Pops run.
            int levelToRestore = (int)_stackLevel.Pop();
			while ( _level > levelToRestore)
			{
				Pop();
			}
		}

		/// <summary>
		/// Push a element
		/// </summary>
		public void Push(XmlNode node )
		{
			if ( ValdazaEnvironment.DebugXmlStack)
			{
				VallaraLog.Debug("   ");
				VallaraLog.Debug("push a element: " + node.Name + "/" + ((XmlElement)node).GetAttribute("id") );
				if ( _currentNode != null)
				{
					VallaraLog.Debug("  " + _currentNode.Name );
				}
			}
			_currentNode = node;
			_stackNode.Push(node);
			_level++;
		}

		/// <summary>
		/// Pop a element
		/// </summary>
		public XmlNode Pop()
		{
			// The node is peeked only for debug logging.
			XmlNode lastNode = null;
			if ( ValdazaEnvironment.DebugXmlStack)
			{
				lastNode = (XmlNode)_stackNode.Peek();
			}

			_level--;
			_stackNode.Pop();
			if ( _stackNode.Count > 0)
			{
				_currentNode = (XmlNode)_stackNode.Peek();
			}
			else
			{
				_currentNode = null;
			}

			if ( ValdazaEnvironment.DebugXmlStack)
			{
				VallaraLog.Debug("   ");
				VallaraLog.Debug("pop a element: " + lastNode.Name + "/" + ((XmlElement)lastNode).GetAttribute("id"));
				if( _currentNode != null)
				{
					VallaraLog.Debug("  " + _currentNode.Name );
				}
			}

			// Returns the new top of the stack, not the removed node, and null once the stack is
			// empty.
			return _currentNode;
		}

		/// <summary>
		/// peek a element
		/// </summary>
		public XmlNode Peek()
		{
			return (XmlNode)_stackNode.Peek();
		}

		/// <summary>
		/// Resolve the current element to add child
		/// </summary>
		private XmlNode _resolveParentNode( XmlNode refNode)
		{	
			// Resolution order is the explicit node, then the top of the stack, then the document
			// itself, so the result is never null.
			if ( refNode != null)
			{
				return refNode;
			}

			// Depending of the render context, the top node on the stack is the last node
			// added on the stack or the parentNode
			if ( _currentNode != null)
			{
				return _currentNode;
			}
			return _xmlDoc;
		}
		/// <summary>
		/// Append a child to the element current position
		/// </summary>
		public void InsertBeforeChild( XmlNode node, XmlNode insertReference, XmlNode parentNode)
		{
			try
			{
				// Depending of the render context, the top node on the stack is the last node
				// added on the stack or the parentNode
				parentNode = _resolveParentNode(parentNode);
				if ( parentNode == null )
				{
					throw new VallaraException("can't be call with parentNode == null");
				}
				// With no reference node, the node is inserted before the parent's first child,
				// that is, at the front.
				if ( insertReference == null)
				{
					insertReference = parentNode.FirstChild;
				}
		
				parentNode.InsertBefore(node, insertReference);
			}
			catch (Exception e)
			{
				// The message names the document's last child, not the parent actually used.
				throw ErrorHelper.GetValdazaError(e,VallaraString.Format(RenderLocalizedStringsBase.ERR_INVALID_STACK
					,_xmlDoc.ChildNodes.Item(_xmlDoc.ChildNodes.Count-1).Name
					,node.Name));
			}
		}

		/// <summary>
		/// Append a child to the element current position
		/// </summary>
		public void InsertAfterChild( XmlNode node, XmlNode insertReference, XmlNode refNode)
		{
			try
			{
				// Depending of the render context, the top node on the stack is the last node
				// added on the stack or the parentNode
				XmlNode parentNode = _resolveParentNode(refNode);
				if ( parentNode == null )
				{
					throw new VallaraException("can't be call with parentNode == null");
				}
				// With no reference node, the node goes after the parent's first child.
				if ( insertReference == null)
				{
					insertReference = parentNode.FirstChild;
				}
		
				parentNode.InsertAfter(node, insertReference);
			}
			catch (Exception e)
			{
	            throw ErrorHelper.GetValdazaError(e,VallaraString.Format(RenderLocalizedStringsBase.ERR_INVALID_STACK
					,_xmlDoc.ChildNodes.Item(_xmlDoc.ChildNodes.Count-1).Name
					,node.Name));
			}
		}

		/// <summary>
		/// Append a child to the element current position
		/// </summary>
		public void AppendChild(XmlNode node, XmlNode parentNode)
		{
			try
			{
				// Depending of the render context, the top node on the stack is the last node
				// added on the stack or the parentNode
				parentNode = _resolveParentNode(parentNode);
				if ( parentNode == null )
				{
					throw new VallaraException("can't be call with parentNode == null");
				}
				parentNode.AppendChild(node);
			}
			catch (Exception e)
			{
	            throw ErrorHelper.GetValdazaError(e,VallaraString.Format(RenderLocalizedStringsBase.ERR_INVALID_STACK
					,_xmlDoc.ChildNodes.Item(_xmlDoc.ChildNodes.Count-1).Name
					,node.Name));
			}

		}
		
		/// <summary>
		///  Sets the DocType
		/// </summary>
		public void SetDocType( RenderingContext ctx, String contentType  )
		{
			// Any content type other than exactly "text/html" gets the WML doctype. PrependChild
			// keeps the doctype ahead of the root element.
			if ( contentType.Equals("text/html") )
			{
				XmlDocumentType xmltype = _xmlDoc.CreateDocumentType("html", "-//W3C//DTD HTML 4.01//EN http://www.w3.org/TR/html4/strict.dtd", null, null); 
				_xmlDoc.PrependChild(xmltype);
			}
			else
			{
				String webName = Valdera.Kernel.Http.VallaraServlet.WebServerName;
				// Keeps only the part of the server name before the first "/". For example,
				// "host:8080/app" gives "host:8080".
				int pa = webName.IndexOf("/");
				if (pa >= 0)
				{
					webName = webName.Substring(0, pa);
				}
				String urlDtd = "http://" + webName + ctx.FileManager.GetRegisterUrlPath("_global") + "/wml/wml11.dtd";
				XmlDocumentType xmltype = _xmlDoc.CreateDocumentType("wml", "-//PHONE.COM//DTD WML 1.1//EN",urlDtd , null); 
				_xmlDoc.PrependChild(xmltype);
			}
				
		}

		#region Parser coarse
		public void Replace(Canvas canvas)
		{
		}
		public Canvas Copy()
		{
			return this;
		}
		public void Empty()
		{
		}

		public virtual void EndRendering(RenderingContext ctx)
		{
		}

		public virtual void BeginRendering(RenderingContext ctx)
		{
		}

		/// <summary>
		/// Text cannot be written directly to this canvas; content is added as nodes instead.
		/// </summary>
		public void Write(String s)
		{
			throw new VallaraException("nyi");
		}

		#endregion
	}

}
