/*
 * Plain feedback record whose properties map to snake_case JSON keys through Newtonsoft
 * attributes; every field starts as an empty string, so serializing an unfilled message writes
 * empty values rather than nulls.
 */
using Newtonsoft.Json;

namespace Simulator.DataClasses
{
	public class FeedbackMessage
	{
		[JsonProperty(PropertyName = "title")] public string Title { get; set; } = "";
		[JsonProperty(PropertyName = "description")] public string Description { get; set; } = "";
		[JsonProperty(PropertyName = "product_code_name")] public string ProductCodeName { get; set; } = "";
		[JsonProperty(PropertyName = "product_version")] public string ProductVersion { get; set; } = "";
		[JsonProperty(PropertyName = "tag_item")] public string TagItem { get; set; } = "";
		[JsonProperty(PropertyName = "activation")] public string Activation { get; set; } = "";
		[JsonProperty(PropertyName = "user_email")] public string UserEmail { get; set; } = "";
		[JsonProperty(PropertyName = "user_name")] public string UserName { get; set; } = "";
	}
}
