/*
 * Loads and saves the operation section of a config file, always under the section name
 * "operation" through the two public methods. Loading maps the file as an exe configuration and
 * casts the named section to OperationSection. Saving reuses the Configuration the section was
 * loaded from, which it finds by reflection, and opens the file afresh only when the section has
 * none. The section is then put in place under its name, its cron schedules are written onto
 * themselves, and the whole configuration is saved.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace UConnector.Config.Configuration
{
    public class OperationSectionService
    {
        private const string DEFAULT_CONNECTOR_SECTION_NAME = "operation";
        private void SaveSection(FileInfo fileInfo, OperationSection section, string sectionName)
        {
            var config = CurrentConfiguration(section);
            if (config == null)
            {
                config = LoadConfig(fileInfo);
            }

            // A section not yet in the file is added; an entry holding a different instance is
            // removed and replaced, so the given instance is always the one that gets written.
            if (config.Sections[sectionName] == null)
            {
                config.Sections.Add(sectionName, section);
            }
            else if (config.Sections[sectionName] != section)
            {
                config.Sections.Remove(sectionName);
                config.Sections.Add(sectionName, section);
            }
            // Mono writes only the elements changed since loading, so the schedules are touched to stay.
            foreach (CronScheduleElement schedule in section.CronSchedules)
            {
                schedule.Cron = schedule.Cron;
            }
            // Minimal writes only values that differ from their inherited ones, and passing true
            // saves even when nothing is marked as modified.
            config.Save(ConfigurationSaveMode.Minimal, true);
        }

        // Mono has no ConfigurationElement.CurrentConfiguration; its internal Configuration is the same.
        private static System.Configuration.Configuration CurrentConfiguration(ConfigurationSection section)
        {
            // The public property is tried first and the non-public instance property named
            // Configuration second, so the same code finds the owning configuration on both
            // runtimes.
            var property = typeof(ConfigurationElement).GetProperty("CurrentConfiguration")
                ?? typeof(ConfigurationElement).GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance);
            return (System.Configuration.Configuration)property.GetValue(section, null);
        }

        private System.Configuration.Configuration LoadConfig(FileInfo path)
        {
            ExeConfigurationFileMap fMap = new ExeConfigurationFileMap();
            fMap.ExeConfigFilename = path.FullName;
            return ConfigurationManager.OpenMappedExeConfiguration(fMap, ConfigurationUserLevel.None);
        }

        private OperationSection LoadSection(FileInfo path, string sectionName)
        {
            if (!path.Exists)
            {
                // A missing file stops the load before any configuration is opened.
                throw new FileNotFoundException("Trying to load configuration file failed because it dont exist.", path.FullName);
            }
            var exe = LoadConfig(path);

            if (exe == null)
            {
                throw new NullReferenceException();
            }

            // An absent section and a section of another type both give null from the cast, and
            // both throw below.
            var section = exe.GetSection(sectionName) as OperationSection;
            if (section == null)
            {
                throw new NullReferenceException(string.Format("Section type is not a '{0}'", typeof(OperationSection).FullName));
            }

            return section;
        }

        public void SaveSection(FileInfo fileInfo, OperationSection section)
        {
            SaveSection(fileInfo, section, DEFAULT_CONNECTOR_SECTION_NAME);
        }

        public OperationSection LoadSection(FileInfo path)
        {
            return LoadSection(path, DEFAULT_CONNECTOR_SECTION_NAME);
        }
    }
}
