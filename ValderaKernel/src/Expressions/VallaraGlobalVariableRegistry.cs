/*
 * Holds named global values in one hashtable. RegisterGlobalValue stores a value under its name,
 * GetGlobalValue reads it back by the same name, and EndRegistration marks the table read-only.
 */
using System;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    public class VallaraGlobalVariableRegistry
    {
        public Object GetGlobalValue(String name)
        {
            return _globalValues[name];
        }
        public void RegisterGlobalValue(String name, Object value)
        {
            _globalValues[name] = value;
        }
        public void EndRegistration()
        {
            _globalValues.SetReadOnly();
        }
        
        private VallaraHashtable _globalValues = new VallaraHashtable();
	}
}
