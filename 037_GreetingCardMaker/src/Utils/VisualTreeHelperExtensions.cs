using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace GreetingCardMaker.Utils
{
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// The search starts at the parent, so the object itself never matches even if it is a T.
        /// Returns null after passing the root.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject dependencyObject)
            where T : class
        {
            DependencyObject target = dependencyObject;
            do
            {
                target = VisualTreeHelper.GetParent(target);
            }
            while (target != null && !(target is T));
            return target as T;
        }

        /// <summary>
        /// Function  to get child of specific type.
        /// Note you can specify namespace not needed fully qualifying name
        /// </summary>
        /// <typeparam name="T">Type of child</typeparam>
        /// <param name="depObj">Dependency parent</param>
        /// <returns>Depndency child</returns>
        public static T GetChildOfType<T>(this DependencyObject depObj)
        where T : DependencyObject
        {
            if (depObj == null) return null;

            // The search is depth-first: each child's whole subtree is searched before the next
            // sibling. The first match in that order is returned, which may not be the shallowest.
            // depObj itself is never tested.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary> Clone Canvas perfectly through XAML
        /// </summary>
        /// <typeparam name="T">Type of your control</typeparam>
        /// <param name="original">Original control</param>
        /// <returns>Exact copy with different reference</returns>
        public static T XamlClone<T>(this T original)
            where T : class
        {
            if (original == null) return null;

            object clone;
            using (var ms = new MemoryStream())
            {
                // The copy is built by writing to XAML and parsing it back. Event handlers are not
                // written, so the clone has none.
                XamlWriter.Save(original, ms);
                ms.Seek(0, SeekOrigin.Begin);
                clone = XamlReader.Load(ms);
            }

            // Returns null when the parsed object is not a T.
            if (clone is T)
                return (T)clone;
            return null;
        }
    }
}
