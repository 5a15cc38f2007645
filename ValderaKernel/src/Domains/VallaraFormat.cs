/*
 * Two-way conversion between an object and its string form.
 */
using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Domains
{
	public interface VallaraFormat 
	{
		string Format(Object obj);
		Object Parse(string s);
	}
}
