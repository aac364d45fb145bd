using UConnector.Config;

namespace UConnector.Framework
{
	/// <summary>
	/// Gets the retry queue from ObjectFactory's container, whose configuration chooses the
	/// implementation.
	/// </summary>
	public class SendRetryQueueFactory: ISendRetryQueueFactory
	{
		public ISendRetryQueue Create()
		{
			return ObjectFactory.Resolve<ISendRetryQueue>();
		}
	}
}
