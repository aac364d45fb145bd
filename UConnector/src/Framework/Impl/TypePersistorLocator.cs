using System;
using System.Collections.Generic;
using UConnector.IO;

namespace UConnector.Framework.Impl
{
	/// <summary>
	/// WorkFiles, one or a collection, are written as files; any other data as XML.
	/// </summary>
	public class TypePersistorLocator : ITypePersistorLocator
	{
		private readonly ITypePersistor _workFilePersistor = new WorkFileTypePersistor();
		private readonly ITypePersistor _xmlPersistor = new XmlTypePersistor();

		public ITypePersistor LocateTypePersistor(Type type)
		{
			if (typeof(WorkFile).IsAssignableFrom(type) || typeof(IEnumerable<WorkFile>).IsAssignableFrom(type))
			{
				return _workFilePersistor;
			}
			return _xmlPersistor;
		}
	}
}
