/*
 * Pass-through step that persists each work item's input data and then forwards it unchanged.
 */
using UConnector.Attributes;
using UConnector.Config;
using UConnector.Framework;

namespace UConnector.Steps
{
    [InternalStep]
    class DataPersistorStep<T> : TransformStep<PassThroughTransformer<T>>
    {
        public DataPersistorStep()
        {
        }
        public DataPersistorStep(IStep step)
        {
            NextStep = step;
        }

        /// <summary>
        /// The persistor is resolved from ObjectFactory on every call, not cached. Input data and
        /// Meta are passed to NextStep as they are.
        /// </summary>
        public override WorkItem ExecuteStep(WorkItem workItem)
        {
            IReceiverDataPersistor persistor = ObjectFactory.Resolve<IReceiverDataPersistor>();
            persistor.Persist(workItem.InputData);
            return new WorkItem(workItem.InputData, NextStep, workItem.Meta);
        }
    }
}
