using System;
using System.Configuration;
using System.Reflection;
using AbSettings;

namespace Mp3CutterTests
{
	/// <summary>
	/// This is the base test class to make sure that AbSettings are initialized even for testing the app
	/// </summary>
	public class AbAppInitializationBaseTest
	{
		/// <summary>
		/// Runs once before the first use of any derived fixture, so every test sees the app's
		/// string defaults copied into AbSettings or G.S_OtherSettings.
		/// </summary>
		static AbAppInitializationBaseTest()
		{
			//first we initialize all AbSettings because they are not initialized yet without the app having run. Also we avoid to run into NullPointerexceptions when accessing G.language 
			//make also sure all own settings get exported to the xml so our test-app considers them before running the tests

			try
			{
				// Only string-typed settings are copied; a setting whose name exists on AbSettings
				// overwrites that property, every other one lands in G.S_OtherSettings.
				foreach (SettingsProperty setting in Mp3Cutter.Properties.Settings.Default.Properties)
				{
					//skip all settings which are not of the type of string
					if (setting.PropertyType != typeof (string))
						continue;

					if (typeof (AbSettings.Properties.Settings).GetProperty(setting.Name) != null)
					{
						//in case it is a default abSettings - settings, we override those as well
						PropertyInfo propinfo = typeof (AbSettings.Properties.Settings).GetProperty(setting.Name);
						// ReSharper disable PossibleNullReferenceException
						propinfo.SetValue(AbSettings.Properties.Settings.Default, setting.DefaultValue, null);
						// ReSharper restore PossibleNullReferenceException
					}
					else
					{
						//now we are in Business Logic Layer's land
						G.S_OtherSettings.Add(setting.Name, setting.DefaultValue as string);
					}
				}
			}
			catch (NullReferenceException e)
			{
				// A NullReferenceException here is logged rather than rethrown, so fixtures still
				// run with partly initialized settings.
				G.log("Something is WRONG. Do you have the project AbCore.AbSettings referenced in your project?");
				G.log(e.Message);
				G.log(e.StackTrace);
			}
		}
	}
}
