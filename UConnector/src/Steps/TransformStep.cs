/*
 * A step that creates its transformer with new T(), gives it the work item's metadata and input,
 * and passes the output on to the next step in a new work item.
 */
using System.Collections.Generic;
using UConnector.Config;
using UConnector.Extensions;
using UConnector.Framework;

namespace UConnector.Steps
{
    /// <summary>
    /// Class which hands the input to a transformer and its output on to the next step.
    /// </summary>
    public class TransformStep<T> : IStep where T : class, ITransformer, new()
    {
        private readonly T _Transformer = new T();

        public IConfigurable GetConfigurable()
        {
            return _Transformer as IConfigurable;
        }

        public IStep NextStep { get; set; }

        public IStep PreviousStep { get; set; }

        public virtual WorkItem ExecuteStep(WorkItem workItem)
        {
            _Transformer.SetMetadata(workItem.Meta);

            // Dynamic dispatch picks the Execute overload that fits the run-time input type, so
            // the step needs no TIn or TOut. An input that fits no overload fails only at run
            // time.
            var output = ((dynamic)_Transformer).Execute((dynamic)workItem.InputData);
            // The new item carries the transformer's metadata read after Execute, along with the
            // incoming metadata.
            return new WorkItem(output, NextStep, _Transformer.GetMetadata(), workItem.Meta);
        }

        public IEnumerable<IStep> GetSteps()
        {
            // The list holds NextStep even when it is null; GetAllDescendantSteps skips such
            // entries.
            return new List<IStep> { NextStep };
        }

        public ICog GetCog()
        {
            return _Transformer;
        }
    }
}
