using System;
using System.IO;

namespace UConnector.Framework.Impl
{
	/// <summary>
	/// Makes basePath/yyyyMMdd/HHmmss-id, a new directory for each call.
	/// </summary>
	public class DatePersistorDirectoryStructureStrategy : IPersistorDirectoryStructureStrategy
	{
		public string CreateDirectoryPathToEmptyDirectory(string basePath)
		{
			var now = DateTime.Now;
			var path = Path.Combine(basePath, now.ToString("yyyyMMdd"), now.ToString("HHmmss-") + Guid.NewGuid().ToString("N"));
			return Directory.CreateDirectory(path).FullName;
		}
	}
}
