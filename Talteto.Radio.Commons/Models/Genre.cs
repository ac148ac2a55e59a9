using System;

namespace Talteto.Radio.Commons.Models
{
    public class Genre
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
