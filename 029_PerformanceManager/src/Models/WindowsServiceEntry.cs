/*
 * Exposes a Windows service as a performance entry. The constructor looks the service up by name
 * through AbServiceController. IsEnabled reports whether the service is running, and Change starts
 * or stops it together with its start mode.
 */
using AbCommons.ViewModels;
using AbLog.Interfaces;
using AbServiceManager;
using AbServiceManager.Model;
using AbServiceManager.Model.Enums;
using PerformanceManager.Enums;
using PerformanceManager.Interfaces;
using System;

namespace PerformanceManager.Models
{
    public class WindowsServiceEntry : BaseViewModel, IPerformanceEntry
    {
        IAbLog log;
        PerformanceCategory _category;
        string _description;
        string _name;
        WindowsService _windowsService;
        PerformanceIdenticator _identicator;
        bool _isEnabled;

        /// <summary>
        /// If no service is found, Name, Description and _windowsService all stay null, and
        /// IsEnabled reads false. The literal description "default" selects the service's own
        /// description.
        /// </summary>
        public WindowsServiceEntry(IAbLog log,PerformanceCategory category,string name,string description= "default")
        {
            this.log = log;
            _category = category;
            AbServiceController controller = new AbServiceController(log);
            _windowsService = controller.getService(name);
            if (_windowsService != null)
            {
                _name = name;
                if (description.Equals("default"))
                    _description = _windowsService.Description;
                else
                    _description = description;

            }
        }



        public PerformanceCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public WindowsService WindowsService
        {
            get { return _windowsService; }
        }

        public PerformanceIdenticator Identicator
        {
            get { return _identicator; }
            set { _identicator = value; }
        }

        /// <summary>
        /// The getter ignores _isEnabled and queries the service each time; the setter only stores
        /// the field and raises the change.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _windowsService != null && WindowsService.IsRunning;
            }
            set { SetProperty(ref _isEnabled, value, "IsEnabled"); }
        }

        public void Change(object value)
        {
            // Only a bool is accepted: true enables the service and false disables it. Any other
            // type throws NotImplementedException, and a null value throws when GetType is called.
            if (typeof(bool) == value.GetType())
            {
                if ((bool)value)
                    this.EnableService();
                else
                    this.DisableService();
                return;
            }
            throw new NotImplementedException("Use a bool value True = enable, False = disable or use the methods enable or disable Service instead!");

        }
        public void EnableService()
        {
            // Sets Auto before starting, as a Disabled service cannot start; disabling stops first
            // then sets Disabled, so the service will not restart at boot.
            _windowsService.changeStartMode(ServiceStartType.Auto);
            _windowsService.Start();
        }
        public void DisableService()
        {
            _windowsService.Stop();
            _windowsService.changeStartMode(ServiceStartType.Disabled);
        }


    }
}
