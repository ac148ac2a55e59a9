using System;
using System.Management;
using System.ServiceProcess;
using AbCommons.ViewModels;
using AbServiceManager.Helper;
using AbServiceManager.Model.Enums;

namespace AbServiceManager.Model
{
    /// <summary>
    /// One installed Windows service as WMI's Win32_Service describes it. Start and Stop go through
    /// the service manager; changeStartMode changes the start mode. The settable state properties
    /// mirror the service and may be set by callers that follow service change events.
    /// </summary>
    public class WindowsService : BaseViewModel
    {
        private string _state;
        private bool _isRunning;
        private ServiceStartType _startMode;
        private ServiceStartType _selectedStartMode;

        public string Name { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }

        public string State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }

        public ServiceStartType StartMode
        {
            get => _startMode;
            set => SetProperty(ref _startMode, value);
        }

        /// <summary>
        /// The start mode picked in a view, applied by changeStartMode(SelectedStartMode).
        /// </summary>
        public ServiceStartType SelectedStartMode
        {
            get => _selectedStartMode;
            set => SetProperty(ref _selectedStartMode, value);
        }

        internal static WindowsService FromManagementObject(ManagementBaseObject service)
        {
            string name = (string)service["Name"];
            ServiceStartType startMode = (ServiceStartType)Enum.Parse(typeof(ServiceStartType), (string)service["StartMode"]);
            if (startMode == ServiceStartType.Auto && new ServiceStartModeChangeHelper().GetServiceDelayedAutostart(name))
            {
                startMode = ServiceStartType.AutomaticDelayedStart;
            }
            return new WindowsService
            {
                Name = name,
                Caption = (string)service["Caption"],
                Description = (string)service["Description"],
                State = (string)service["State"],
                IsRunning = (bool)service["Started"],
                StartMode = startMode,
                SelectedStartMode = startMode
            };
        }

        /// <summary>
        /// Starts the service and waits until it runs.
        /// </summary>
        public void Start()
        {
            using (ServiceController controller = new ServiceController(Name))
            {
                if (controller.Status != ServiceControllerStatus.Running)
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
                State = controller.Status.ToString();
            }
            IsRunning = true;
        }

        /// <summary>
        /// Stops the service and waits until it has stopped.
        /// </summary>
        public void Stop()
        {
            using (ServiceController controller = new ServiceController(Name))
            {
                if (controller.Status != ServiceControllerStatus.Stopped && controller.CanStop)
                {
                    controller.Stop();
                    controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
                State = controller.Status.ToString();
                IsRunning = controller.Status == ServiceControllerStatus.Running;
            }
        }

        /// <summary>
        /// Sets the start mode through Win32_Service.ChangeStartMode; a delayed automatic start is
        /// an automatic start with the DelayedAutostart flag set.
        /// </summary>
        public void changeStartMode(ServiceStartType startType)
        {
            string mode;
            switch (startType)
            {
                case ServiceStartType.Auto:
                case ServiceStartType.AutomaticDelayedStart:
                    mode = "Automatic";
                    break;
                case ServiceStartType.Manual:
                    mode = "Manual";
                    break;
                case ServiceStartType.Disabled:
                    mode = "Disabled";
                    break;
                case ServiceStartType.System:
                    mode = "System";
                    break;
                default:
                    mode = "Boot";
                    break;
            }
            using (ManagementObject service = new ManagementObject("Win32_Service.Name='" + Name + "'"))
            {
                uint result = (uint)service.InvokeMethod("ChangeStartMode", new object[] { mode });
                if (result != 0)
                {
                    throw new InvalidOperationException("ChangeStartMode of " + Name + " returned " + result);
                }
            }
            if (mode == "Automatic")
            {
                new ServiceStartModeChangeHelper().SetServiceDelayedAutostart(Name, startType == ServiceStartType.AutomaticDelayedStart);
            }
            StartMode = startType;
        }
    }
}
