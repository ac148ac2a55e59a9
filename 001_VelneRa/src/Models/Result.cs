/*
 * Collects the autostart entries found together with any exceptions raised while finding them,
 * starting from two empty lists.
 */
using System.Collections.Generic;
using VelneRa.Interfaces;

namespace VelneRa.Models
{
    public class Result<T>
        where T :IAutostartEntry
    {
        #region Contructors

        public Result()
        {
            Items = new List<T>();
            Errors = new List<System.Exception>();
        }

        #endregion Contructors

        #region Properties

        public List<T> Items { get; set; }

        public List<System.Exception> Errors { get; set; }

        /// <summary>
        /// Both checks tolerate null, since the lists have public setters.
        /// </summary>
        public bool HasErrors
        {
            get { return Errors != null && Errors.Count > 0; }
        }

        public bool HasItems
        {
            get { return Items != null && Items.Count > 0; }
        }

        #endregion Properties
    }
}
