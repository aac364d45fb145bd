/*
 * Walks a tree of steps and collects the configurable object each step exposes, in depth-first
 * pre-order: a step's own configurable comes before those of its child steps. PrintConfiguration
 * writes such a list to the console, showing each name, runtime type and option.
 */
using System;
using System.Collections.Generic;
using UConnector.Config;
using UConnector.Steps;

namespace UConnector
{
    public class ConfigurableOptionsParser
    {
        public IEnumerable<IConfigurable> DiscoverConfiguableOptions(IStep step)
        {
            List<IConfigurable> list = new List<IConfigurable>();
            ParseStep(list, step);
            return list;
        }

        /// <summary>
        /// Null steps end the recursion for that branch. Steps whose GetConfigurable returns null
        /// add nothing, but their children are still visited.
        /// </summary>
        void ParseStep(ICollection<IConfigurable> list, IStep step)
        {
            if (step == null)
            {
                return;
            }
            var configurable = step.GetConfigurable();
            if (configurable != null)
            {
                list.Add(configurable);
            }
            foreach (var item in step.GetSteps())
            {
                ParseStep(list, item);
            }
        }

        public static void PrintConfiguration(IEnumerable<IConfigurable> list)
        {
            foreach (var config in list)
            {
                Console.WriteLine("Name: {0}, Type: {1}", config.Name, config.GetType().Name);
                foreach (var option in config.GetOptions())
                {
                    Console.WriteLine("\t{0}", option);
                }
            }
        }
    }
}
