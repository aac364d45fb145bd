using System.Collections.Generic;
using UConnector.Config;
using UConnector.Config.Extensions;
using UConnector.Framework;
using UConnector.Steps;
using UConnector.Helpers;

namespace UConnector
{
    /// <summary>
    /// An operation built from a first step, with an optional retry strategy and exception
    /// notifier. Configurable parts are found again from FirstStep by the options parser on each
    /// call. Named option lists are then matched to those parts by name.
    /// </summary>
    public class InternalOperation : IOperation
    {
        public string Name { get; protected set; }

        internal InternalOperation(string name, IStep firstStep)
        {
            Name = name;
            FirstStep = firstStep;
        }

        private readonly ConfigurableOptionsParser _ConfigurableOptionsParser = new ConfigurableOptionsParser();

        public void ValidateConfiguration()
        {
            // Validate is called on each configurable part found under the first step.
            var configurables = _ConfigurableOptionsParser.DiscoverConfiguableOptions(FirstStep);
            foreach(var configurable in configurables)
            {
                configurable.Validate();
            }
        }

        public IRetryStrategy RetryStrategy { get; set; }

        public IExceptionNotifier ExceptionNotifier { get; set; }

        public IStep FirstStep { get; protected set; }

        public void SetConfiguration(Dictionary<string, List<Option>> dictionary)
        {
            var configurables = _ConfigurableOptionsParser.DiscoverConfiguableOptions(FirstStep);
            foreach (var configurable in configurables)
            {
                // Parts with a blank name, or with no entry in the dictionary, keep their current
                // options. For example, {"Reader": opts} reaches only the part named "Reader".
                if(!string.IsNullOrWhiteSpace(configurable.Name) && dictionary.ContainsKey(configurable.Name))
                {
                    var options = dictionary[configurable.Name];
                    configurable.SetOptions(options);
                }
            }

            // The retry strategy and exception notifier are configured in the same way, but only
            // when they implement IConfigurable.
            SetOptionsOnObject(RetryStrategy, dictionary);
            SetOptionsOnObject(ExceptionNotifier, dictionary);
        }

        public IEnumerable<IConfigurable> GetConfiguration()
        {
            return _ConfigurableOptionsParser.DiscoverConfiguableOptions(FirstStep);
        }

        private void SetOptionsOnObject(object obj, Dictionary<string, List<Option>> dictionary)
        {
            var configurable = obj as IConfigurable;
            if (configurable == null || string.IsNullOrWhiteSpace(configurable.Name))
            {
                return;
            }

            if (dictionary.ContainsKey(configurable.Name))
            {
                var options = dictionary[configurable.Name];
                configurable.SetOptions(options);
            }
        }
    }
}
