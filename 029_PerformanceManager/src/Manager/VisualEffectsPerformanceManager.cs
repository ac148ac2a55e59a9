/*
 * Builds the visual effects entries. Most are RegistryPerformanceEntry objects with WPF resource
 * labels; WindowsDesign is a WindowsServiceEntry built around the Themes service name.
 * getPerformanceEntryList walks VisualEffectsPerformanceEnum, and getPerformanceEntry's switch
 * picks a builder and stamps the identicator. The stored log is the only shared state and goes
 * into every entry. Only members with a switch case produce entries, so the list is shorter than
 * the enum.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using AbCommons.Helper;
using AbLog.Interfaces;
using Microsoft.Win32;
using PerformanceManager.Enums;
using PerformanceManager.Interfaces;
using PerformanceManager.Models;

namespace PerformanceManager.Manager
{
    internal class VisualEffectsPerformanceManager : IPerformanceManager
    {
        private IAbLog log;

        public VisualEffectsPerformanceManager(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Per-user TaskbarAnimations value under Explorer\Advanced, DWord, with candidates 0 and
        /// 1.
        /// </summary>
        private IPerformanceEntry getSmoothTaskbarEntry()
        {
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.Visualization,
                                                                RegistryHive.CurrentUser,
                                                                RegistryView.Default,
                                                                RegistryValueKind.DWord,
                                                                @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                                                                "TaskbarAnimations",
                                                                new List<object>() { 0, 1 },
                                                                log);
            // FindResource needs a running WPF Application; a missing key throws, and a non-string
            // resource fails the cast.
            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Name.SmoothTaskbar");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Description.SmoothTaskbar");
            return entry;
        }

        private IPerformanceEntry getMinMaximizingAnimationValue()
        {
            // String kind with int candidates 0 and 1. If toggled through
            // SetValueHelper.getToggleTargetValue, a stored "1" is compared by text and yields the
            // int 0.
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.Visualization,
                                                                RegistryHive.CurrentUser,
                                                                RegistryView.Default,
                                                                RegistryValueKind.String,
                                                                @"Control Panel\Desktop\WindowMetrics",
                                                                "MinAnimate",
                                                                new List<object>() { 0, 1 },
                                                                log);

            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Name.MinMaxAnimation");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Description.MinMaxAnimation");
            return entry;
        }

        private IPerformanceEntry getMouseCursorShadowEntry()
        {
            return null;
        }

        private IPerformanceEntry getMovingContentEntry()
        {
            // DragFullWindows under Control Panel\Desktop is declared DWord here with candidates 0
            // and 1.
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.Visualization,
                                                                RegistryHive.CurrentUser,
                                                                RegistryView.Default,
                                                                RegistryValueKind.DWord,
                                                                @"Control Panel\Desktop",
                                                                "DragFullWindows",
                                                                new List<object>() { 0, 1 },
                                                                log);

            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Name.MovingContent");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Description.MovingContent");
            return entry;
        }

        private IPerformanceEntry getDesignProfileEntry()
        {
            // Four candidates, 0 to 3. A toggle through SetValueHelper.getToggleTargetValue takes
            // the first differing value, so 0 goes to 1, while 1, 2 and 3 all go to 0.
            RegistryPerformanceEntry entry = new RegistryPerformanceEntry(
                                                                PerformanceCategory.Visualization,
                                                                RegistryHive.CurrentUser,
                                                                RegistryView.Default,
                                                                RegistryValueKind.DWord,
                                                                @"Software\Microsoft\Windows\CurrentVersion\Explorer\VisualEffects",
                                                                "VisualFXSetting",
                                                                new List<object>() { 0, 1, 2, 3 },
                                                                log);

            entry.Name = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Name.DesignProfile");
            entry.Description = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Description.DesignProfile");
            return entry;
        }

        private IPerformanceEntry getAeroEntry()
        {
            if (WindowsVersionHelper.Version == WindowsVersion.Windows8 || WindowsVersionHelper.Version == WindowsVersion.Windows7)
            {
                return new WindowsServiceEntry(log, PerformanceCategory.Visualization, "UxSms", "default");
            }

            return null;
        }

        private IPerformanceEntry getWindowsDesignEntry()
        {
            // Unlike the registry builders, this sets no Name or Description itself, and its
            // constructor takes the log first.
            return new WindowsServiceEntry(log, PerformanceCategory.Visualization, "Themes", "default");
        }

        /// <summary>
        /// Returns null for a non-enum T or for a runtime type other than
        /// VisualEffectsPerformanceEnum. Each matched case receives a new non-null entry, then gets
        /// the identicator of the same name.
        /// </summary>
        public IPerformanceEntry getPerformanceEntry<T>(T enumValue)
        {
            IPerformanceEntry ret = null;

            if (typeof(T).IsEnum && enumValue.GetType() == typeof(VisualEffectsPerformanceEnum))
            {
                switch ((VisualEffectsPerformanceEnum)Enum.Parse(typeof(VisualEffectsPerformanceEnum), enumValue.ToString()))
                {
                    case VisualEffectsPerformanceEnum.MinMaximizingAnimation:
                        ret = getMinMaximizingAnimationValue();
                        ret.Identicator = PerformanceIdenticator.MinMaximizingAnimation;
                        break;

                    case VisualEffectsPerformanceEnum.MovingContent:
                        ret = getMovingContentEntry();
                        ret.Identicator = PerformanceIdenticator.MovingContent;
                        break;

                    case VisualEffectsPerformanceEnum.SmoothTaskbar:
                        ret = getSmoothTaskbarEntry();
                        ret.Identicator = PerformanceIdenticator.SmoothTaskbar;
                        break;

                    case VisualEffectsPerformanceEnum.WindowsDesign:
                        ret = getWindowsDesignEntry();
                        // A WindowsServiceEntry also implements IPerformanceEntry, so it takes the
                        // same Identicator stamp as the registry entries.
                        ret.Identicator = PerformanceIdenticator.WindowsDesign;
                        break;

                    case VisualEffectsPerformanceEnum.DesignProfile:
                        ret = getDesignProfileEntry();
                        ret.Identicator = PerformanceIdenticator.DesignProfile;
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Iterates all seven members in declaration order. Only the five with a switch case yield
        /// entries: SmoothTaskbar, MinMaximizingAnimation, MovingContent, WindowsDesign and
        /// DesignProfile. The other members return null and are skipped.
        /// </summary>
        public List<IPerformanceEntry> getPerformanceEntryList()
        {
            List<IPerformanceEntry> ret = new List<IPerformanceEntry>();

            foreach (var t in Enum.GetNames(typeof(VisualEffectsPerformanceEnum)))
            {
                // The typed value binds T to VisualEffectsPerformanceEnum, so
                // getPerformanceEntry's exact-type check passes.
                VisualEffectsPerformanceEnum enumValue = (VisualEffectsPerformanceEnum)Enum.Parse(typeof(VisualEffectsPerformanceEnum), t);
                IPerformanceEntry ent = this.getPerformanceEntry<VisualEffectsPerformanceEnum>(enumValue);

                if (ent != null)
                {
                    ret.Add(ent);
                }
            }

            return ret;
        }

        public void setRecommendedSettings()
        {
        }
    }
}
