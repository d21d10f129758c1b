/*
 * Data shapes for the answers and case studies of one exam file format, read from JSON by
 * Newtonsoft through the property names given in the attributes.
 */
using Newtonsoft.Json;

using System;
using System.Security.Cryptography;

using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator.DataClass.File_Formats.Version7
{
	public class AnswerDto
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "answer")]
		public string AnswerText { get; set; }

		[JsonProperty(PropertyName = "questionId")]
		public int QuestionId { get; set; }

		/// <summary>
		/// Each call makes a new Guid, so converting the same DTO twice gives two answers with
		/// different ids; Id and QuestionId are not carried over.
		/// </summary>
		internal QuizAnswer ToAnswerModel()
		{
			return new QuizAnswer() { Id = Guid.NewGuid(), Answer = AnswerText };
		}
	}

	public class CaseStudyDto
	{
		[JsonProperty(PropertyName = "title")]
		public string Title { get; set; }

		[JsonProperty(PropertyName = "content")]
		public string Content { get; set; }

		[JsonProperty(PropertyName = "order")]
		public int Order { get; set; }
	}
}
