/*
 * Holds SDK settings, read once per process from a JSON file in the common application-data
 * folder. The Instance property lazily builds one shared object under a lock by calling
 * CreateOrLoad. CreateOrLoad deserializes the file with DataContractJsonSerializer, or falls back
 * to a default-constructed object when the file is missing or reading fails. Callers read settings
 * through properties such as TokenExpirationHours, which caps the stored value.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    [DataContract]
    class SdkConfiguration
    {
        #region Public Const

        public const string DefaultAddinsSubFolder = @".\AddIns";
        public const string ConfigurationPath = @"Dionex\Chromeleon";
        public const string ConfigurationFileName = "Sdk.config";
        /// <summary>
        /// Used both as the default token lifetime and as the upper bound that TokenExpirationHours
        /// applies.
        /// </summary>
        public const int MaxTokenExpirationHours = 24;

        #endregion Public Const

        #region private fields

        private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(SdkConfiguration));
        /// <summary>
        /// Guards s_Singleton, so concurrent first calls to Instance cannot each create their own
        /// object.
        /// </summary>
        private static readonly object s_Sync = new object();
        private static SdkConfiguration s_Singleton;
        #endregion private fields

        #region Constructor
        public SdkConfiguration()
        {

        }
        #endregion Constructor
        #region Properties
        /// <summary>
        /// Values above 24 are reduced to 24: a file value of 48 reads as 24, while 12 stays 12.
        /// </summary>
        public int TokenExpirationHours
        {
            get
            {                
               return m_TokenExpirationHours > MaxTokenExpirationHours ? MaxTokenExpirationHours : m_TokenExpirationHours;
            }
        }

        /// <summary>
        /// Read from the JSON key TokenExpirationHours. The field initializer gives 24 to objects
        /// built with the constructor.
        /// </summary>
        [DataMember(Name = "TokenExpirationHours")]
        private int m_TokenExpirationHours = MaxTokenExpirationHours;

        public static SdkConfiguration Instance
        {
            get
            {
                lock (s_Sync)
                {
                    // Under the lock only one thread at a time can run CreateOrLoad. Once
                    // s_Singleton holds an object, it is returned without reading the file again.
                    return s_Singleton ?? (s_Singleton = CreateOrLoad());
                }
            }
        }
        #endregion properties

        #region Private static methods

        #region CreateOrLoad
        static string GetFullConfigurationPath()
        {
            // On a typical Windows setup this folder is C:\ProgramData, giving
            // C:\ProgramData\Dionex\Chromeleon\Sdk.config.
            string specificProductPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string fullFolderPath = Path.Combine(specificProductPath, ConfigurationPath);
            string fullPath = Path.Combine(fullFolderPath, ConfigurationFileName);

            return fullPath;
        }

        private static SdkConfiguration CreateOrLoad()
        {
            SdkConfiguration config;
            string filePath = GetFullConfigurationPath();
            if (File.Exists(filePath))
            {
                try
                {
                    // read the Sdk configuration
                    DataContractJsonSerializer serializer =
                        new DataContractJsonSerializer(typeof(SdkConfiguration));
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        // Returning from inside the using block still closes the stream after
                        // deserialization.
                        return serializer.ReadObject(fs) as SdkConfiguration;
                    }
                }
                catch (Exception exception)
                {
                    // Any failure while opening or parsing the file is logged and replaced by
                    // defaults, so a malformed file does not stop Instance from returning an
                    // object.
                    s_Logger.Error(exception);
                    config =  new SdkConfiguration();
                }
            }
            else
            {
                config =  new SdkConfiguration();
            }
            return config;
        }

        #endregion CreateOrLoad

        #endregion Private static methods
    }
}
