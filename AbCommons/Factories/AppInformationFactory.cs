using System;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using AbCommons.Models;

namespace AbCommons.Factories
{
    public static class AppInformationFactory
    {
        /// <summary>
        /// Builds the AppInformation from a program's settings properties: each property sets the member of the
        /// same name (JenkinsBuildNumber and JenkinsBuildID set BuildNumber and BuildId); the others go into
        /// AdditionalParameters.
        /// </summary>
        public static AppInformation Create(SettingsPropertyCollection properties, Features features = null)
        {
            var appInformation = new AppInformation();
            if (features != null)
            {
                appInformation.Features = features;
            }
            foreach (SettingsProperty property in properties)
            {
                string name = property.Name == "JenkinsBuildNumber" ? nameof(AppInformation.BuildNumber)
                    : property.Name == "JenkinsBuildID" ? nameof(AppInformation.BuildId) : property.Name;
                string value = property.DefaultValue as string ?? Convert.ToString(property.DefaultValue, CultureInfo.InvariantCulture);
                PropertyInfo target = typeof(AppInformation).GetProperty(name);
                if (target == null || !target.CanWrite)
                {
                    appInformation.AdditionalParameters[property.Name] = value;
                    continue;
                }
                Type type = Nullable.GetUnderlyingType(target.PropertyType) ?? target.PropertyType;
                if (type.IsEnum)
                {
                    target.SetValue(appInformation, Enum.Parse(type, value, true));
                }
                else if (type == typeof(string) || type.IsPrimitive)
                {
                    target.SetValue(appInformation, string.IsNullOrEmpty(value) && type != typeof(string)
                        ? Activator.CreateInstance(type)
                        : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                }
            }
            return appInformation;
        }
    }
}
