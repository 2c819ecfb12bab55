namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using log4net;
  using log4net.Appender;

  /// <summary>
  /// Implements a log4net file appender for the SDK. The path is set to a scenario specific folder.
  /// </summary>
  internal class SdkRollingFileAppender : RollingFileAppender
  {
    /// <summary>
    /// Runs before any instance is configured, so file patterns in the config can use the procname
    /// and pid properties.
    /// </summary>
    static SdkRollingFileAppender()
    {
      GlobalContext.Properties["procname"] = Process.GetCurrentProcess().ProcessName;
      GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
    }

    public override string File
    {
      get
      {
        return base.File;
      }
      set
      {
        string path;

        // A relative name goes under CommonApplicationData\Mivotor\Chromeleon\Log; "sdk.log"
        // becomes …\Log\sdk.log. If that folder is missing, the name stays relative.
        if (Path.IsPathRooted(value))
        {
          path = value;
        }
        else
        {
          string basePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

          if (!string.IsNullOrEmpty(basePath) && Directory.Exists(basePath))
          {
            basePath = Path.Combine(basePath, "Mivotor");
            basePath = Path.Combine(basePath, "Chromeleon");
            basePath = Path.Combine(basePath, "Log");

            path = Path.Combine(basePath, value);
          }
          else
          {
            path = value;
          }
        }

        base.File = path;
      }
    }
  }
}
