using System;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    // A variable scope: contains var decls and param decls
    public sealed class VallaraScope
    {
        private readonly VallaraScope _parent;
        // The stack offset associated with this scope. Variables declared in this
        // scope have their stack offset equal to the concatenation of the _stackOffset
        // and the scope-local offset.
        private readonly int _stackOffset;
        // the "returnDomain" is computed from the method signature. An execution scope
        // in a method would have a non-null return domain.
        private VallaraDomain _returnDomain;

        // Contains VallaraVariableExpression items
        private readonly VallaraArrayList _variables = new VallaraArrayList();
        // Key is a unique id for each root scope
        private int _key;
        private static int _lastKey;

        internal VallaraScope()
        {
            lock (typeof(VallaraScope))
            {
                // Only root scopes get a key; the lock keeps keys unique when scopes are built on
                // several threads. Child scopes leave the key at zero.
                _key = ++_lastKey;
            }
        }

        internal VallaraScope(VallaraScope parent, bool isMethod)
        {
            _parent = parent;
            _returnDomain = parent._returnDomain;
            // A method scope restarts offsets at zero; a nested block continues after every slot
            // its parent has allocated so far. Parent offset 2 with 3 variables gives this scope
            // 5.
            _stackOffset = isMethod ? 0 : parent._stackOffset + parent._variables.Count;
        }

        public VallaraScope Parent
        {
            get { return _parent; }
        }

        public VallaraDomain ReturnDomain
        {
            get { return _returnDomain; }
            set { _returnDomain = value; }
        }

        private void _appendVariableList(List<VallaraVariableExpression> listToAppend)
        {
            foreach (VallaraVariableExpression item in _variables)
                listToAppend.Add(item);
            // Offset zero marks a method or root scope, so the walk stops there and never reaches
            // variables of an enclosing method.
            if (_stackOffset != 0)
                _parent._appendVariableList(listToAppend);
        }

        public IEnumerable<VallaraVariableExpression> Variables
        {
            get
            {
                var variableList = new List<VallaraVariableExpression>();
                _appendVariableList(variableList);
                return variableList;
            }
        }

        public VallaraVariableExpression LookupLocalVariable(string name)
        {
            for (int i = 0; i < _variables.Count; ++i)
            {
                var variable = (VallaraVariableExpression)_variables[i];
                if (variable.Name.Equals(name))
                    return variable;
            }
            // Same boundary as the variable list: lookup climbs only through block scopes inside
            // the current method.
            if (_stackOffset != 0)
                return _parent.LookupLocalVariable(name);
            return null;
        }
        public VallaraVariableExpression AddLocalVariable(string name, VallaraDomain domain)
        {
            VallaraVariableExpression var = LookupLocalVariable(name);
            if (var != null)
            {
                // A match at or above this scope's offset was declared here; a lower offset
                // belongs to an enclosing block, so the name would shadow it.
                if (var.StackOffset >= _stackOffset)
                    throw new VallaraException("cannot redefine variable " + name);
                throw new VallaraException("variable " + name + " shadows another variable with the same name");
            }
            // The slot is this scope's offset plus its count, so declaration order fixes each
            // variable's stack position.
            var = new VallaraVariableExpression(name, domain, _stackOffset + _variables.Count, true);
            _variables.Add(var);
            return var;
        }

        public int Key
        {
            get { return _key; }
        }
    }
}
