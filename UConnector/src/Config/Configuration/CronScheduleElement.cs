/*
 * Configuration element for one cron schedule, holding a required name and a required cron
 * expression string.
 */
using System.Configuration;

namespace UConnector.Config.Configuration
{
    public class CronScheduleElement : ScheduleElementBase
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("cron", IsRequired = true)]
        public string Cron
        {
            get { return (string)this["cron"]; }
            set { this["cron"] = value; }
        }
    }
}
