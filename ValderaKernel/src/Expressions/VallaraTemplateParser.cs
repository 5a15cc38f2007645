/*
 * Replaces delimited tags in a text with values read from objects. Each ResolveTags overload first
 * sets how aliases are resolved: one instance, where the whole tag is an expression on it; a
 * dictionary, where tags take the form alias.expression; or the resolver already stored.
 * _parseText then scans the text left to right and replaces each tag. A simple name goes first to
 * the optional PropertyResolver; otherwise it is parsed as an expression of the object's class and
 * evaluated in a context built from the main manager. Because the first two overloads overwrite
 * the stored alias resolver, each call changes the parser's state for later calls.
 */
using System;
using System.Collections.Generic;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
	public sealed class PrinoraTemplateParser
{
	public delegate VallaraBaseObject AliasResolverDelegate(string aliasName);

	public delegate object PropertyResolverDelegate(VallaraBaseObject instance, string propertyName);



	private AliasResolverDelegate _aliasResolver;

	private PropertyResolverDelegate _propertyResolver;

	private string _tagStartDelimiter = "[";

	private string _tagEndDelimiter = "]";

	public PrinoraTemplateParser()
	{
	}

	// Propriétés

	public string TagStartDelimiter
	{
		get { return _tagStartDelimiter; }
		set { _tagStartDelimiter = value; }
	}

	public string TagEndDelimiter
	{
		get { return _tagEndDelimiter; }
		set { _tagEndDelimiter = value; }
	}

	public AliasResolverDelegate AliasResolver
	{
		set { _aliasResolver = value; }
	}

	public PropertyResolverDelegate PropertyResolver
	{
		set { _propertyResolver = value; }
	}

	public string ResolveTags(string textToParse, VallaraBaseObject instance)
	{
		if (instance == null)
			throw new VallaraException("No instance provided");
		// Replaces any resolver set earlier; every alias, including none, resolves to this
		// instance.
		_aliasResolver = delegate(string aliasName) { return instance; };
		return _parseText(instance.MainManager, textToParse, true);
	}

	public string ResolveTags(string textToParse, Dictionary<string, VallaraBaseObject> instancesByAlias)
	{
		if (instancesByAlias.Count == 0)
			throw new VallaraException("No instances provided");
		VallaraMainManager mm = null;
		// The main manager comes from the first value in enumeration order; an empty dictionary
		// has already been rejected above.
		foreach (VallaraBaseObject obj in instancesByAlias.Values)
		{
			mm = obj.MainManager;
			break;
		}

		_aliasResolver = delegate(string aliasName)
		{
			VallaraBaseObject obj = null;
			instancesByAlias.TryGetValue(aliasName, out obj);
			return obj;
		};
		return _parseText(mm, textToParse, false);
	}

	/// <summary>
	/// Tags of the form alias.expression use whatever alias resolver is currently stored.
	/// </summary>
	public string ResolveTags(VallaraMainManager mainManager, string textToParse)
	{
		return _parseText(mainManager, textToParse, false);
	}

	private string _parseText(VallaraMainManager mainManager, string textToParse, bool uniqueInstance)
	{
		using (PrinoraContext cache = PrinoraContext.FromMainManager(mainManager))
		{
			int bgnIdx = 0;
			int clsIdx;

			// For example, "Hi [p.Name]!" gives clsIdx 3, endIdx 10 and tag "p.Name". If Name is
			// "Bob", the text becomes "Hi Bob!" and scanning resumes at 6, where no further "[" is
			// found.
			while ((clsIdx = textToParse.IndexOf(_tagStartDelimiter, bgnIdx)) != -1)
			{
				// The end delimiter is searched after the start delimiter, so tags do not nest.
				int endIdx = textToParse.IndexOf(_tagEndDelimiter, clsIdx + _tagStartDelimiter.Length);
				if (endIdx == -1)
					throw new VallaraException("Malformed pattern : missing closing " + _tagEndDelimiter);

				string tag = textToParse.Substring(clsIdx + _tagStartDelimiter.Length, endIdx - clsIdx - _tagStartDelimiter.Length);

				string exprString = null;
				string strTodo = null;

				bool bFound = false;

				VallaraBaseObject obj = null;
				if (uniqueInstance)
				{
					exprString = tag;
					obj = _aliasResolver(null);
				}
				else
				{
					string sTag = tag;

					int dotIdx = sTag.IndexOf('.');
					// A tag without a dot is accepted only when PropertyResolver, called with a
					// null instance, returns a non-null value; otherwise an exception is raised.
					if (dotIdx < 0)
					{
						if (_propertyResolver != null)
						{
							object res = _propertyResolver(null, sTag);
							if (res != null)
							{
								obj = null;
								bFound = true;
								strTodo = res.ToString();
							}
						}

						if (!bFound)
							throw new VallaraException("Malformed expression : missing alias in tag '" + sTag + "'");

					}

					if (!bFound)
					{
						// The tag is split at its first dot, so "p.Owner.Name" gives alias "p" and
						// expression "Owner.Name".
						string aliasName = sTag.Substring(0, dotIdx);
						exprString = sTag.Substring(dotIdx + 1);
						obj = _aliasResolver(aliasName);
						if (obj == null)
							throw new VallaraException("Unknown alias : " + aliasName);
					}
				}

				if (!bFound)
				{

					// A single-name expression tries PropertyResolver first; a null result falls
					// through to full expression evaluation.
					if (exprString.IndexOf('.') < 0)
					{
						// On réduit le nombre d'évaluation si c'est un propriété qui ne reference pas sur un attribut externe.
						// Dans ce cas on prend la valeur de l'attribut affecté à l'alias.

						if (_propertyResolver != null)
						{
							object res = _propertyResolver(obj, exprString);
							if (res != null)
								strTodo = res.ToString();
						}
					}

					if (strTodo == null)
					{
						// Sinon par évaluation d'expression
						VallaraClass objClass = obj.GetFactory();
						VallaraExpression expr = objClass.ParseExpression(exprString);

						strTodo = expr.GetValue(cache, obj).ToString();
					}
				}
				textToParse = textToParse.Substring(0, clsIdx) + strTodo + textToParse.Substring(endIdx + _tagEndDelimiter.Length);

				// Scanning resumes after the inserted text, so delimiters inside a substituted
				// value are not parsed again.
				bgnIdx = clsIdx + strTodo.Length;
				// Stops when the replacement ends at the end of the text.
				if (bgnIdx >= textToParse.Length)
					break;
			}

			return textToParse;
		}
	}
}
}
