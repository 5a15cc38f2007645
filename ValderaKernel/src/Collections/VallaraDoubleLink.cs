/*
 * Nodes of a circular doubly linked list: a new node points to itself, LinkAfter splices it in
 * after another node, LinkBefore splices it after that node's predecessor, and Unlink joins its
 * neighbours and returns it to the self-loop.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Collections
{
    public abstract class VallaraDoubleLink
    {
        private VallaraDoubleLink _prev;
        private VallaraDoubleLink _next;

        /// <summary>
        /// A lone node is a ring of one, so neither pointer is ever null.
        /// </summary>
        protected internal VallaraDoubleLink()
        {
            this._prev = this;
            this._next = this;
        }


        protected internal VallaraDoubleLink PreviousLink
        {
            get { return this._prev; }
        }

        protected internal VallaraDoubleLink NextLink
        {
            get { return this._next; }
        }

        public void LinkAfter(
                        VallaraDoubleLink link)
        {
            // The old successor is read before it is overwritten, so the splice can finish.
            VallaraDoubleLink next = link._next;
            this._prev = link;
            this._next = next;

            link._next = this;
            next._prev = this;
        }

        public void LinkBefore(
                        VallaraDoubleLink link)
        {
            this.LinkAfter(link._prev);
        }

        public void Unlink()
        {
            this._next._prev = this._prev;
            this._prev._next = this._next;

            // Pointing back at itself lets the node be linked again.
            this._next = this;
            this._prev = this;
        }
    }
}
