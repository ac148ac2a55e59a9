// Stand-in for the Artefact.Animation tweening library (not served): an ease sets its final value at once.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Artefact.Animation
{
    public delegate double PercentHandler(double percent);

    public delegate void EaseObjectHandler(EaseObject easeObject, double percent);

    /// <summary>
    /// One running ease; Complete is raised once the final value is set.
    /// </summary>
    public class EaseObject
    {
        public object Data { get; set; }

        public event EaseObjectHandler Complete;

        internal void RaiseComplete() => Complete?.Invoke(this, 1.0);
    }

    public static class AnimationTransitions
    {
        public static readonly PercentHandler SineEaseIn = p => p;
        public static readonly PercentHandler CircEaseIn = p => p;
        public static readonly PercentHandler CircEaseOut = p => p;
    }

    public static class ArtefactAnimator
    {
        /// <summary>
        /// Sets the target's property (a DependencyProperty or a property name) to the destination; Complete
        /// follows on the dispatcher, after the caller has subscribed.
        /// </summary>
        public static EaseObject AddEase(object target, object property, object destination, double time, PercentHandler ease, double delay = 0)
        {
            if (property is DependencyProperty dependencyProperty)
            {
                ((DependencyObject)target).SetValue(dependencyProperty, Convert.ChangeType(destination, dependencyProperty.PropertyType));
            }
            else
            {
                PropertyInfo info = target.GetType().GetProperty((string)property,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                info.SetValue(target, Convert.ChangeType(destination, info.PropertyType));
            }
            var easeObject = new EaseObject();
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(easeObject.RaiseComplete));
            return easeObject;
        }

        public static void StopEase(object target)
        {
        }

        /// <summary>
        /// Fades the element to the opacity; at 0 it is also hidden.
        /// </summary>
        public static void AutoAlphaTo(this UIElement element, double alpha)
        {
            element.Opacity = alpha;
            element.Visibility = alpha == 0 ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
