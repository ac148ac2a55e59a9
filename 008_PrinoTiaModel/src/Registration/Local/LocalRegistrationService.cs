using Newtonsoft.Json;
using PrinoTia.Helper;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Local.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrinoTia.Model.Registration.Local
{
    /// <summary>
    /// Keeps the user and the program registrations of this machine account in one JSON file.
    /// </summary>
    public class LocalRegistrationService : ILocalRegistrationService
    {
        private class Store
        {
            public User User { get; set; }

            public List<ProgramRegistration> ProgramRegistrations { get; set; } = new List<ProgramRegistration>();
        }

        private readonly string _filePath;
        private readonly object _syncRoot = new object();

        public LocalRegistrationService(string filePath)
        {
            Guard.ThrowIfNullOrWhitespace(filePath, nameof(filePath));
            _filePath = filePath;
        }

        public string GetLocalUserEmail()
        {
            return GetLocalUser()?.Email;
        }

        public User GetLocalUser()
        {
            return Load().User;
        }

        public void AddLocalUser(User user)
        {
            Change(store => store.User = user);
        }

        public bool IsMajorVersionActivated(int appId, double version)
        {
            return OfMajorVersion(Load(), appId, version).Any(r => r.IsActivated);
        }

        /// <summary>
        /// The program's record of the same major version, the nearest version first; null when there is none.
        /// </summary>
        public ProgramRegistration GetProgramRegistration(int appId, double version)
        {
            return OfMajorVersion(Load(), appId, version)
                .OrderBy(r => Math.Abs(r.ProgramInformation.Version - version))
                .FirstOrDefault();
        }

        public void AddProgramRegistration(ProgramRegistration programRegistration)
        {
            Put(programRegistration);
        }

        public void UpdateProgramRegistration(ProgramRegistration programRegistration)
        {
            Put(programRegistration);
        }

        /// <summary>
        /// Stores the record in place of those for the same program information. It takes the earliest first
        /// launch time of the program's records of its major version, so a new record never restarts the trial.
        /// </summary>
        private void Put(ProgramRegistration programRegistration)
        {
            Guard.ThrowIfNull(programRegistration, nameof(programRegistration));
            var information = programRegistration.ProgramInformation;
            Change(store =>
            {
                var launches = OfMajorVersion(store, information.AppId, information.Version)
                    .Select(r => r.FirstLaunchDateTime)
                    .Concat(new[] { programRegistration.FirstLaunchDateTime == default(DateTime) ? DateTime.Now : programRegistration.FirstLaunchDateTime });
                programRegistration.FirstLaunchDateTime = launches.Min();
                store.ProgramRegistrations.RemoveAll(r => Equals(r.ProgramInformation, information));
                store.ProgramRegistrations.Add(programRegistration);
            });
        }

        private static IEnumerable<ProgramRegistration> OfMajorVersion(Store store, int appId, double version)
        {
            return store.ProgramRegistrations.Where(r => r.ProgramInformation.AppId == appId && Math.Floor(r.ProgramInformation.Version) == Math.Floor(version));
        }

        private Store Load()
        {
            lock (_syncRoot)
            {
                return File.Exists(_filePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(_filePath)) ?? new Store() : new Store();
            }
        }

        private void Change(Action<Store> change)
        {
            lock (_syncRoot)
            {
                var store = Load();
                change(store);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath)));
                File.WriteAllText(_filePath, JsonConvert.SerializeObject(store, Formatting.Indented));
            }
        }
    }
}
