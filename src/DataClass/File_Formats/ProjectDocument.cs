/*
 * Holds a project file read from JSON with short property keys, and turns two parts of it into
 * simulator objects: the link records become exam sections and the detail header becomes an exam
 * header. Section ids come from a GuidRegistry that the caller passes in.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Simulator.DataClass.File_Formats {
	public class ProjectDocument {
		#region Localization
		/// <summary>
		/// Returns its argument unchanged.
		/// </summary>
		private static string _L (string _l) {
			return _l;
		}
		#endregion

		#region Format Converters
		/// <summary>
		/// Builds one section per record, in record order, and each section starts with a zero
		/// counter.
		/// </summary>
		internal ObservableCollection<ExamSection> ToSessionItems (GuidRegistry context) {
			ObservableCollection<ExamSection> collection = new ObservableCollection<ExamSection> ();
			foreach (Version10.LinkRecord record in this.Records) {
				// Writes the registry's id back onto the record, so afterwards the record and its
				// returned section share the same Uid.
				record.Uid = context.GetSectionId (record.Number);
				collection.Add (new ExamSection { Id = record.Uid, Counter = 0, Name = record.Title });
			}
			return collection;
		}
		/// <summary>
		/// Copies the header fields one to one. Header starts as null, so this throws if the JSON
		/// had no header entry.
		/// </summary>
		internal Exam CreateHeaderData () {
			return new Exam {
				Name = this.Header.Title,
				Number = this.Header.Heading,
				TestVersion = this.Header.ThirdLabel,
				TimeLimitMinutes = this.Header.Priority,
				Author = this.Header.FifthLabel,
				Description = this.Header.FirstLabel,
				ExamDate = this.Header.FourthLabel,
				Counter = this.Header.Level,
			};
		}
		#endregion
		#region Format Elements
		[JsonProperty (PropertyName = "d0")] public Version10.DetailRecord Header = null;
		[JsonProperty (PropertyName = "d1")] public ObservableCollection<Version10.RunRecord> Groups = new ObservableCollection<Version10.RunRecord> ();
		[JsonProperty (PropertyName = "d2")] public ObservableCollection<Version10.PreviewRecord> Tracks = new ObservableCollection<Version10.PreviewRecord> ();
		[JsonProperty (PropertyName = "d3")] public ObservableCollection<Version10.SceneRecord> Markers = new ObservableCollection<Version10.SceneRecord> ();
		[JsonProperty (PropertyName = "d4")] public ObservableCollection<Version10.GroupRecord> Notes = new ObservableCollection<Version10.GroupRecord> ();
		[JsonProperty (PropertyName = "d5")] public ObservableCollection<Version10.ProfileRecord> Layers = new ObservableCollection<Version10.ProfileRecord> ();
		[JsonProperty (PropertyName = "d6")] public ObservableCollection<Version10.LinkRecord> Records = new ObservableCollection<Version10.LinkRecord> ();
		/// <summary>
		/// The serializer neither reads nor writes this field, and ToSessionItems uses the registry
		/// passed to it instead.
		/// </summary>
		[JsonIgnore] public GuidRegistry Registry = new GuidRegistry ();
		#endregion
	}
}
