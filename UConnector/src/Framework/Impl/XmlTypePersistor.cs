using System.IO;
using System.Xml.Serialization;

namespace UConnector.Framework.Impl
{
	/// <summary>
	/// Writes the data as the XML of its run-time type.
	/// </summary>
	public class XmlTypePersistor : ITypePersistor
	{
		public void Persist(object obj, string directoryPath)
		{
			using (var file = File.Create(Path.Combine(directoryPath, obj.GetType().Name + ".xml")))
			{
				new XmlSerializer(obj.GetType()).Serialize(file, obj);
			}
		}
	}
}
