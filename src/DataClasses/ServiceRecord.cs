/*
 * Record of an imported exam file with its source path, hash, exam details, score, counts and
 * timestamps.
 */
using System;
using Simulator.ServiceClasses;

namespace Simulator.DataClasses
{
    public class ServiceRecord : ObservableBase
    {
        public Guid RecordId { get; set; }
        public string Name { get; set; }
        public string SourcePath { get; set; }

        /// <summary>
        /// Only Category goes through ObservableBase.SetProperty, backed by the private category
        /// field that starts empty; every other property is a plain auto-property.
        /// </summary>
        public string Category { get => category; set => this.SetProperty(ref category, value, nameof(Category)); }

        string category = "";
        public string FileHash { get; set; }
        public string ExamNumber { get; set; }
        public string ExamName { get; set; }
        public int Score { get; set; }
        public int QuestionCount { get; set; }
        public int ExamCount { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
