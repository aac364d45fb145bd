/*
 * Copies one WorkFile, or each WorkFile of a collection, into a file named after it in the given
 * directory; File.Create replaces any existing file of that name.
 */
using System.Collections.Generic;
using System.IO;
using UConnector.IO;

namespace UConnector.Framework.Impl
{
	/// <summary>
	/// Writes each WorkFile under its name.
	/// </summary>
	public class WorkFileTypePersistor : ITypePersistor
	{
		public void Persist(object obj, string directoryPath)
		{
			var workFiles = obj as IEnumerable<WorkFile> ?? new[] { (WorkFile)obj };
			foreach (var workFile in workFiles)
			{
				using (var file = File.Create(Path.Combine(directoryPath, workFile.Name)))
				{
					workFile.Stream.CopyTo(file);
				}
			}
		}
	}
}
