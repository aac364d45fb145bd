using System.Collections.Generic;
using UConnector.Config;
using UConnector.Framework;
using UConnector.Steps;

namespace UConnector
{
    public interface IOperation
    {
        IRetryStrategy RetryStrategy { get; }
        IExceptionNotifier ExceptionNotifier { get; }

        /// <summary>
        /// Used to kick off an operation.
        /// Based on the provided input the rest of the chain of steps is created.
        /// </summary>
        IStep FirstStep { get; }

        /// <summary>
        /// Sets the configuration retrieved from the ConfigStore in the correct configurable.
        /// Beware! This method has a side effect.  
        /// It changes the Config object in the correct configurable based on 
        /// the configurations in the dictionary argument
        /// </summary>
        /// <param name="dictionary">
        /// The configurations to set config values to.  
        /// It uses the configurable.Name as key and config.Name as key.</param>
        void SetConfiguration(Dictionary<string, List<Option>> dictionary);

        /// <summary>
        /// Returns all configurables as a list presented as an IEnumerable.
        /// </summary>
        /// <returns >An IEnumerable with configurables.</returns>
        IEnumerable<IConfigurable> GetConfiguration();
        
        /// <summary>
        /// Validates that all configurables only are mapped once with the ConfigStore.
        /// It does this by gathering all configurables a number of times.
        /// Each time it will remove the first occurence of a configurable in the list.
        /// If more than one configurable have the same name and description the one removed will be arbitrary.
        /// </summary>
        void ValidateConfiguration();
    }
}
