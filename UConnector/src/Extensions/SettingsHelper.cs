/*
 * Holds one shared settings object whose connection string name defaults to a fixed entry name.
 * Calling Init lets a connection string entry named after the current machine override that
 * entry's value. The override is written into the entry loaded by ConfigurationManager, so code
 * that later reads that named entry sees the machine-specific value.
 */
using System;
using System.Configuration;

namespace UConnector.Extensions
{
    public class SettingsHelper
    {
        private static SettingsHelper _Instance;

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both passed the outer check from each creating an
        /// instance.
        /// </summary>
        public static SettingsHelper Instance
        {
            get {
                if (_Instance == null)
                    lock (_Lock)
                        if (_Instance == null) _Instance = new SettingsHelper();
                return _Instance;
                
            }
        }

        public string ConnectionStringName { get; set; }

        public SettingsHelper()
        {
            ConnectionStringName = "ZenvaLix";
        }

        /// <summary>
        /// Does nothing unless the configuration has a connection string entry whose name equals
        /// Environment.MachineName.
        /// </summary>
        public void Init()
        {
            ConnectionStringSettings clientConnectionString = ConfigurationManager.ConnectionStrings[Environment.MachineName];

            if (clientConnectionString != null)
            {
                SetConnectionString(clientConnectionString);
            }
        }

        /// <summary>
        /// Connection string entries loaded by ConfigurationManager are read-only, so the private
        /// read-only flag is cleared by reflection before the value is copied across.
        /// </summary>
        private void SetConnectionString(ConnectionStringSettings connectionString)
        {
            ConnectionStringSettings zenvaLixConnectionString = ConfigurationManager.ConnectionStrings[ConnectionStringName];

            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // The read-only flag is _bReadOnly in .NET Framework and readOnly in Mono.
            var readOnly = typeof(ConfigurationElement).GetField("_bReadOnly", flags) ?? typeof(ConfigurationElement).GetField("readOnly", flags);
            readOnly.SetValue(zenvaLixConnectionString, false);

            zenvaLixConnectionString.ConnectionString = connectionString.ConnectionString;
        }

        /// <summary>
        /// One static lock object shared by every caller of Instance.
        /// </summary>
        private static object _Lock = new object();
    }
}
