/*
 * Singly linked node: exposes its next node and replaces it through SetNextNode.
 */
namespace Valdera.Kernel.Core
{
	public interface VallaraLinkedNode
	{
		VallaraLinkedNode NextNode
		{
			get;
		}
		void SetNextNode(VallaraLinkedNode node);
	}
}
