using System;
using Simulator.ServiceClasses;

namespace Simulator.DataClasses
{
    /// <summary>
    /// Serialization uses property names as they stand, with no JSON renaming.
    /// </summary>
    public class ServiceRecord : ObservableBase
    {
        public Guid RecordId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// Only Category raises change notification; other properties change silently for bound
        /// views.
        /// </summary>
        public string Category { get => category; set => this.SetProperty(ref category, value, nameof(Category)); }

        string category = "";
        public string Owner { get; set; }
        public string Group { get; set; }
        public string Notes { get; set; }
        public int Priority { get; set; }
        public int Version { get; set; }
        public int Sequence { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
