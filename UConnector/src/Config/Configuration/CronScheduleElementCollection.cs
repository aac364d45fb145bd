/*
 * Collection of "cronSchedule" elements. It is keyed by the cron expression, so two schedules with
 * different names but the same cron string share one key.
 */
using System.Configuration;

namespace UConnector.Config.Configuration
{
    public class CronScheduleElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override string ElementName
        {
            get
            {
                return "cronSchedule";
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new CronScheduleElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is Cron rather than Name.
            return ((CronScheduleElement)element).Cron;
        }
    }
}
