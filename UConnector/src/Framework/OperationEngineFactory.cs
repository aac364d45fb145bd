/*
 * Each engine is resolved from the object factory's registrations.
 */
using UConnector.Config;

namespace UConnector.Framework
{
	public class OperationEngineFactory : IOperationEngineFactory
	{
		public IOperationEngine Create()
		{
			return ObjectFactory.Resolve<IOperationEngine>();
		}
	}
}
