/*
 * Code-behind for the settings view, registered as Self outside the designer. It flips custom
 * checkboxes on mouse down and dims the automation container while it is disabled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using SyncManager.View.Controls;
using Artefact.Animation;
using SyncManager.ViewModel;

namespace SyncManager.View.Views
{
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            this.RegisterName("Self", this);
        }

        private void CheckboxToggle_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var checkbox = sender as CheckboxControl;
            // Any sender that is not a CheckboxControl throws, with the actual type named in the
            // message.
            if (sender is CheckboxControl == false)
            {
                throw new ArgumentException(sender.GetType() + " is not a checkboxControl");
            }

            checkbox.IsSelected = !checkbox.IsSelected;
        }

        private void Automation_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Enabled animates the container to full opacity, disabled to half opacity.
            AutomationContainer.AutoAlphaTo((bool)e.NewValue ? 1 : 0.5);
        }
    }
}
