/*
 * Work items carry input data, the step that should process it, and a metadata dictionary. The
 * generic base copies a single metadata dictionary. The non-generic WorkItem merges any number of
 * dictionaries into a fresh one, and earlier arguments win, so steps can layer their new metadata
 * over the inherited metadata. The batching checks delegate to extension methods on Step.
 */
using System.Collections.Generic;
using System.Linq;
using UConnector.Extensions;
using UConnector.Steps;

namespace UConnector
{
    public class WorkItem<T>
    {
        public WorkItem() {}

        public WorkItem(T inputData, IStep step, IDictionary<string, object> meta) : this()
        {
            Step = step;
            InputData = inputData;
            // Copying means later changes to this work item do not alter the caller's dictionary;
            // a null meta makes the Dictionary constructor throw.
            Meta = new Dictionary<string, object>(meta);
        }

        public IStep Step { get; set; }

        public T InputData { get; set; }

        public IDictionary<string, object> Meta { get; set; }
    }

    public class WorkItem : WorkItem<object>
    {
        public WorkItem(object inputData, IStep step)
        {
            InternalSetupOfData(inputData, step);
        }
        
        public WorkItem(object inputData, IStep step, IDictionary<string, object> metadata)
        {
            InternalSetupOfData(inputData, step, metadata);
        }

        public WorkItem(object inputData, IStep step, IDictionary<string, object> newMetadata, IDictionary<string, object> existingMetadata)
        {
            InternalSetupOfData(inputData, step, newMetadata, existingMetadata);
        }

        private void InternalSetupOfData(object inputData, IStep step, params IDictionary<string, object>[] metadataList)
        {
            Step = step;
            InputData = inputData;
            // Each work item starts from its own new dictionary, so none of the passed
            // dictionaries is shared or modified.
            Meta = new Dictionary<string, object>();
            SetMetaData(metadataList);
        }


        /// <summary>
        /// Takes a number of metadata containers.
        /// If they contain the same metadata items first mentioned data prevails.
        /// </summary>
        /// <param name="metadataList">Several containers with metadata.</param>
        private void SetMetaData(IEnumerable<IDictionary<string, object>> metadataList)
        {
            if (metadataList == null) return;
            
            //Reversing loop is required
            foreach (var metaData in metadataList.Reverse())
            {
                // Null dictionaries, such as absent existing metadata, are skipped instead of
                // failing.
                if (metaData == null) continue;

                foreach (var metaItem in metaData)
                {
                    // Walking the list in reverse lets earlier dictionaries overwrite later ones.
                    // For example, with new {a=1} and existing {a=2, b=3}, the loop writes a=2 and
                    // b=3, then a=1, leaving {a=1, b=3}.
                    if (Meta.ContainsKey(metaItem.Key))
                        Meta[metaItem.Key] = metaItem.Value;
                    else
                        Meta.Add(metaItem.Key, metaItem.Value);
                }
            }
        }

        public bool IsBatchingStep()
        {
            return Step.IsBatchingStep();
        }

        public bool IsDebatchingStep()
        {
            return Step.IsDebatchingStep();
        }

    }
}
