using UConnector.Extensions;

namespace UConnector.Framework.Impl
{
	/// <summary>
	/// Writes the data that a receiver gave into a new empty directory under the base path.
	/// </summary>
	public class ReceiverDataPersistor : IReceiverDataPersistor
	{
		private readonly IPersistorDirectoryStructureStrategy _directoryStructureStrategy;
		private readonly ITypePersistorLocator _typePersistorLocator;
		private readonly string _basePath;

		public ReceiverDataPersistor(IPersistorDirectoryStructureStrategy directoryStructureStrategy, ITypePersistorLocator typePersistorLocator, string basePath)
		{
			_directoryStructureStrategy = directoryStructureStrategy;
			_typePersistorLocator = typePersistorLocator;
			_basePath = basePath.ToAbsolutePath();
		}

		public void Persist(object data)
		{
			var directoryPath = _directoryStructureStrategy.CreateDirectoryPathToEmptyDirectory(_basePath);
			_typePersistorLocator.LocateTypePersistor(data.GetType()).Persist(data, directoryPath);
		}
	}
}
