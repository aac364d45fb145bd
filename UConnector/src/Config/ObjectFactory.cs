/*
 * Creates operations and other components, either by plain construction or through one Castle
 * Windsor container. The container is configured from the "castle" configuration resource and is
 * shared by every call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Castle.Windsor;
using Castle.Windsor.Configuration.Interpreters;
using UConnector.Extensions;

namespace UConnector.Config
{
	public static class ObjectFactory
	{
		private static WindsorContainer _container;

		public static IOperation CreateOperation(Type type)
		{
			// The interface is matched by simple name with case ignored. Any interface named
			// IOperation, in any namespace, passes this check.
			var operationInterface = type.GetInterface(typeof(IOperation).Name, true);

			if (operationInterface == null)
			{
				throw new NotSupportedException(
					String.Format("This is only for creating operations that implements: '{0}'",
					              typeof (IOperation).FullName));
			}
			// Types chosen by this extension are built through their parameterless constructor.
			// All other types are resolved from the container, which supplies their dependencies.
			if (type.UseDefaultConstructor())
			{
				return (IOperation) Activator.CreateInstance(type);
			}
			else
			{
				return (IOperation) Resolve(type);
			}
		}

		private static WindsorContainer Container
		{
			get
			{
				// The container is built on first use and then reused.
				if(_container == null)
				{
					_container = GetContainer();
				}

				return _container;
			}
		}

		public static T Resolve<T>()
		{
			return Container.Resolve<T>();
		}

		public static object Resolve(Type type)
		{
			return Container.Resolve(type);
		}

		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "castle", Justification = "The name of the config file.")]
		private static WindsorContainer GetContainer()
		{
			var interpreter = new XmlInterpreter(new Castle.Core.Resource.ConfigResource("castle"));
			return new WindsorContainer(interpreter);
		}
	}
}
