/*
 * Lists archive states; only ReceivedByPilote, with value zero, exists.
 */
namespace Eai.Services.Archives.Protocol
{
	public enum ArchivesInfoState
	{
		ReceivedByPilote,
	}
}
