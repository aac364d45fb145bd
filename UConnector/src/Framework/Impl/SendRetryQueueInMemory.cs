using System;
using System.Collections.Generic;
using System.Linq;
using UConnector.Steps;

namespace UConnector.Framework.Impl
{
	/// <summary>
	/// Keeps failed send work items in a lock-guarded in-memory list until they are retried.
	/// QueueData tags each entry with a new Guid and returns it to the caller inside a metadata
	/// dictionary. DequeueData uses that metadata to remove the entry after a successful send.
	/// AllRetryWorkItems drains the whole queue at once.
	/// </summary>
	public class SendRetryQueueInMemory : ISendRetryQueue
	{
		private readonly Common.Logging.ILog _log = Common.Logging.LogManager.GetCurrentClassLogger();
		private readonly List<QueueEntry> _list = new List<QueueEntry>();
		private readonly object _listLock = new Object();
		private const string MetadataIdentifier = "SendRetryQueueInMemoryIdentifier";

		public IDictionary<string, object> QueueData(object input, IStep step)
		{
			var id = Guid.NewGuid();
			var data = new QueueEntry(input, step, id);
			// The list is shared across callers, so every change to it is made under _listLock.
			lock(_listLock)
			{
				_list.Add(data);
				_log.DebugFormat("QueueData called. Added data with id '{0}'. Queue now holds {1} entries.",id,_list.Count);
			}
			return new Dictionary<string, object>
				{
					{MetadataIdentifier, id}
				};
		}

		public void DequeueData(IDictionary<string, object> metadata)
		{
			var id = (Guid)metadata[MetadataIdentifier];
			lock(_listLock)
			{
				var item = _list.FirstOrDefault(x => x.Id == id);
				// An id that is not in the list, for example one already removed, causes an
				// exception instead of being ignored.
				if (item == null)
				{
					throw new InvalidOperationException(String.Format("Trying to remove entry NOT in the queue. Id = '{0}'",id));
				}
				_list.Remove(item);
				// The id key is also taken out of the caller's metadata, so that metadata no
				// longer refers to a queue entry.
				metadata.Remove(MetadataIdentifier);
				_log.DebugFormat("DequeueData called. Removed data with id '{0}'. Queue now holds {1} entries.", id, _list.Count);
			}
		}

		public IEnumerable<WorkItem> AllRetryWorkItems()
		{
			_log.Debug("Entering AllRetryWorkItems()");
			lock (_listLock)
			{
				var workItems = new List<WorkItem>();
				foreach (var item in _list)
				{
					_log.DebugFormat("WorkItem with id '{0}' removed from queue and added to return list.",item.Id);
					// Each returned item gets new, empty metadata, so the old queue ids are not
					// carried over.
					workItems.Add(new WorkItem(item.Data, item.Step, new Dictionary<string, object>()));
				}
				_log.DebugFormat("Leaving AllRetryWorkItems(). Returning '{0}' workitems.",workItems.Count);
				// The list is cleared under the same lock it was read under, so nothing added in
				// between is lost.
				_list.Clear();
				return workItems.AsEnumerable();
			}
		}

		public bool HasRetryWorkItems()
		{
			return _list.Count > 0;
		}

		private class QueueEntry
		{
			public QueueEntry(dynamic data, IStep step, Guid id)
			{
				Data = data;
				Step = step;
				Id = id;
			}
			public dynamic Data { get; private set; }
			public IStep Step { get; private set; }
			public Guid Id { get; private set; }
		}
	}
}
