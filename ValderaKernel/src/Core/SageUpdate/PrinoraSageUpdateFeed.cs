/*
 * Wraps a feed attribute and exposes its Value as the feed Text.
 */
using Sage.Ssdp.Security.Client;

namespace Valdera.Kernel.Core.SageUpdate
{
  public class PrinoraSageUpdateFeed
  {
  	internal PrinoraSageUpdateFeed(IAttribute feed)
  	{
  		_feed = feed;
  	}
  	
  	private IAttribute _feed;
  	
  	public string Text { get { return _feed.Value; } }
  }
}
