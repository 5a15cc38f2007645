/*
 * Collects rendered output as text in memory: Write appends to a buffer and ToString returns
 * everything written so far. Flush only flushes the connector's stream and does not write the
 * buffer to it.
 */
using System;
using System.Text;

namespace Valdaza.Kernel.Core.Render
{
    using Valdaza.Kernel.Core.Connector;

	public class StringCanvas : Canvas
	{
		private StringBuilder buffer;

		public StringCanvas(RenderingContext ctx)
		{
            // 5000 is only the starting capacity; the builder grows as needed.
            this.buffer = new StringBuilder(5000);
		}

		public void Write(String s)
		{
			buffer.Append(s);
		}
	
		public override String ToString()
		{
			return buffer.ToString();
		}

		public void Replace(Canvas canvas)
		{
		}
		public Canvas Copy()
		{
			// Returns this same instance, so both references share one buffer.
			return this;
		}
		public void Empty()
		{
		}

		public void EndRendering(RenderingContext ctx)
		{
		}

		public void BeginRendering(RenderingContext ctx)
		{
		}

        public void Flush(ValdazaConnector connector)
        {
           System.IO.Stream stream = connector.OutputStream;
           stream.Flush();
        }

		public void SaveContext()
		{
		}

		public void UndoSaveContext()
		{
		}

		public void RestoreContext()
		{
		}
	}
}
