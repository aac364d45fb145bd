/*
 * Reflection helpers on steps. They tell batching and debatching steps apart by their generic type
 * definition, derive a flow type from that, flatten a tree of steps, and detect steps marked
 * internal.
 */
using System.Collections.Generic;

using UConnector.Attributes;
using UConnector.Steps;
using UConnector.Validatation;
using UConnector.Framework;

namespace UConnector.Extensions
{
    static class ExtensionsToStep
    {
        public static bool IsBatchingStep(this IStep input)
        {
            var type = input.GetType();
            // Only a constructed BatchingStep<T> matches; a subclass of it has another type
            // definition, or none, and gives false.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BatchingStep<>);
        }

        public static FlowType GetFlowType(this IStep input)
        {
       

            // Batching is checked before debatching, and a step that is neither flows normally.
            if (input.IsBatchingStep()) return FlowType.Batching;
            if (input.IsDebatchingStep()) return FlowType.Debatching;
            return FlowType.Normal;
        }

        public static bool IsDebatchingStep(this IStep input)
        { 
            var type = input.GetType();
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DebatchingStep<>);
        }


      
        /// <summary>
        /// The input comes first, then its children depth first, in the order GetSteps gives them.
        /// A null child, such as a last step's unset NextStep, is skipped. A step reached by two
        /// paths is listed twice.
        /// </summary>
        public static IEnumerable<IStep> GetAllDescendantSteps(this IStep input)
        {
            List<IStep> list = new List<IStep>();

            list.Add(input);

            GetSteps(input, list);

            return list;
     


        }

        private static void GetSteps(IStep currentStep, IList<IStep> list)
        {

            foreach (var item in currentStep.GetSteps())
            {
                if (item != null)
                {
                    list.Add(item);
                     GetSteps(item, list);
                }
            }

        }
       
        public static bool IsInternalStep(this IStep step)
        {
            var stepType = step.GetType();

            // Exactly one InternalStepAttribute counts, inherited ones included; a step without
            // one gives false.
            return stepType.GetCustomAttributes(typeof(InternalStepAttribute), true).Length == 1;
        }


    }
}
