/*
 * Keeps widget state objects per page in two levels. An outer table maps page names to inner
 * tables, and each inner table maps a widget name, optionally followed by "_" and a secondary key,
 * to a ValdazaState. Every method creates a page's inner table on first access, so even lookups
 * and removals leave an empty entry behind. Init runs each state of a page and returns the highest
 * result, GetKey joins the states' keys, and Invalidate drops all pages.
 */
using System;
using System.Text;
using System.Collections;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Xml;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Tools.Error;

namespace Valdaza.Kernel.Core.State
{
    public sealed class StateManager
    {
        /// <summary>
        /// The levels are ordered NONE &lt; UPDATE &lt; UPDATE_NORENDER, which lets Init keep the
        /// highest result.
        /// </summary>
        public static int STATE_NONE = 0;
        public static int STATE_UPDATE = 1;
        public static int STATE_UPDATE_NORENDER = 2;
        private VallaraHashtable _state;

        public StateManager()
        {
            _state = new VallaraHashtable();
        }

        public int Init(ValdazaSession session, String pageName)
        {
            VallaraHashtable pageState = _getPageHashtable(pageName);
            int over = STATE_NONE;
            IEnumerator it = pageState.Keys.GetEnumerator();
            while (it.MoveNext())
            {
                String key = (String)it.Current;
                ValdazaState state = (ValdazaState)pageState[key];
                int res = state.Init(session, key);
                // For example, results 0, 2 and 1 give 2; a page with no states gives STATE_NONE.
                if (res > over)
                    over = res;
            }
            return over;
        }

        /*
         * get key for page: the keys of its widget states, each preceded by '#'
         */
        public String GetKey(String pageName)
        {
            VallaraHashtable pageState = _getPageHashtable(pageName);

            StringBuilder sb = new StringBuilder();
            IEnumerator it = pageState.Keys.GetEnumerator();
            while (it.MoveNext())
            {
                String widgetName = (String)it.Current;
                ValdazaState state = (ValdazaState)pageState[widgetName];
                String key = state.Key;
                // States with a null key are skipped. Keys "a" and "b" build "#a#b", which becomes
                // "a#b" once the leading "#" is removed; if no key is found, the method returns
                // null. The order follows the table's enumeration.
                if (key != null)
                {
                    sb.Append("#");
                    sb.Append(key);
                }
            }

            String tmp = sb.ToString();
            if (tmp.Length == 0)
                return null;
            return VallaraString.SubString(tmp, 1);
        }

        public void PutWigetState(RenderingContext ctx, String widgetName, String secondaryKey, ValdazaState state)
        {
    	    String pageName = ctx.Session.CurrentPageName;
            if (state == null)
                throw ErrorHelper.GetValdazaError(null, EngineLocalizedStrings.ERR_W_STATE_CALL);
            if (pageName == null)
                throw ErrorHelper.GetValdazaError(null, EngineLocalizedStrings.ERR_W_STATE_BAD_CALL);
            VallaraHashtable pageState = _getPageHashtable(pageName);
            String key = widgetName;
            // A null or empty secondary key stores the state under the plain widget name, while
            // ("grid", "3") stores it under "grid_3". An existing entry with the same key is
            // replaced.
            if (!String.IsNullOrEmpty(secondaryKey))
                key += "_" + secondaryKey;
            pageState[key] = state;
        }

        public ValdazaState GetWidgetState(RenderingContext ctx, String widgetName, String secondaryKey)
        {
    	    String pageName = ctx.Session.CurrentPageName;
            if (pageName == null)
                throw ErrorHelper.GetValdazaError(null, EngineLocalizedStrings.ERR_W_STATE_BAD_CALL);
            VallaraHashtable pageState = _getPageHashtable(pageName);
            // Any non-null secondary key means an exact lookup, and an empty one looks up the
            // plain widget name.
            if (secondaryKey != null)
            {
                String key = widgetName;
                if (!String.IsNullOrEmpty(secondaryKey))
                    key += "_" + secondaryKey;
                return (ValdazaState)pageState[key];
            }
            else
            {
                // A null secondary key returns the first key that equals the widget name or begins
                // with the name plus "_". That includes a widget named "grid_x" when looking for
                // "grid"; when several keys match, enumeration order decides.
                IEnumerator it = pageState.Keys.GetEnumerator();
                while (it.MoveNext())
                {
                    String key = (String)it.Current;
                    if (key == widgetName || key.StartsWith(widgetName + "_", StringComparison.Ordinal))
                        return (ValdazaState)pageState[key];
                }
                return null;
            }
        }

        public void RemoveWigetState(RenderingContext ctx, String widgetName, String secondaryKey)
        {
            String pageName = ctx.Session.CurrentPageName;
            if (pageName == null)
                throw ErrorHelper.GetValdazaError(null, EngineLocalizedStrings.ERR_W_STATE_BAD_CALL);
            VallaraHashtable pageState = _getPageHashtable(pageName);
            String key = widgetName;
            if (!String.IsNullOrEmpty(secondaryKey))
                key += "_" + secondaryKey;
            pageState.Remove(key);
        }

        private VallaraHashtable _getPageHashtable(String pageName)
        {
            VallaraHashtable pageState = (VallaraHashtable)_state[pageName];
            // A missing page gets a new empty table that is stored at once, so the outer table
            // grows with every page name queried.
            if (pageState == null)
            {
                pageState = new VallaraHashtable();
                _state[pageName] = pageState;
            }
            return pageState;
        }

        public void Invalidate()
        {
            _state.Clear();
        }
    }
}
