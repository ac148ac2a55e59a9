using System;

namespace AbSettings
{
    /// <summary>
    /// The German text of a localised string property; its [DefaultValue] holds the English one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GermanAttribute : Attribute
    {
        public GermanAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
