/*
 * Extends log4net's rolling file appender in two ways. It publishes the process name and id as the
 * global properties "procname" and "pid", set once per process by the static constructor, so
 * configuration patterns can reference them. It also rewrites the configured file name through the
 * File setter.
 */
using System;
using System.IO;
using log4net;
using log4net.Appender;

namespace Brimerel.Chromeleon.Sdk.Common
{
	/// <summary>
	/// Relative log file names are placed under CommonApplicationData\Mivotor\Chromeleon\Log;
	/// rooted names are used as given.
	/// </summary>
	internal class SdkRollingFileAppender : RollingFileAppender
	{
		static SdkRollingFileAppender()
		{
			GlobalContext.Properties["procname"] = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
			GlobalContext.Properties["pid"] = System.Diagnostics.Process.GetCurrentProcess().Id;
		}

		public override string File
		{
			get { return base.File; }
			set 
			{ 
				if (Path.IsPathRooted(value))
				{
					base.File = value;
                    return;
				}

				// If the common application data folder cannot be found, a relative name is passed
				// through unchanged and log4net resolves it as usual. Example: "sdk.log" otherwise
				// becomes <common data>\...\Log\sdk.log.
				Environment.SpecialFolder special = Environment.SpecialFolder.CommonApplicationData;
				var folderPath = Environment.GetFolderPath(special);
				if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
				{
					folderPath = Path.Combine(folderPath, "Mivotor");
					folderPath = Path.Combine(folderPath, "Chromeleon");
					folderPath = Path.Combine(folderPath, "Log");
					base.File = Path.Combine(folderPath, value);
				}
				else
				{
					base.File = value;
				}
			}
		}
	}
}
