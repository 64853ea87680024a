/*
 * Defines whether paging uses Ajax requests (0) or plain links (1).
 */
namespace Partial
{
	public enum PageMode
	{
		Ajax = 0,
		Link = 1
	}
}
