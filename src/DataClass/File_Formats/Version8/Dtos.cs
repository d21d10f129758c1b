/*
 * JSON shapes for one exam file format and their conversion into the application's models.
 * Newtonsoft fills the annotated properties, while the JsonIgnore ones, such as MappedId,
 * LinkedIds and CaseStudyText, are never read from JSON and must be set in code. ToAssessment and
 * ToQuestion get their Guid from a shared GuidRegistry keyed by the integer id and keep it in
 * MappedId. SectionDto needs MappedId assigned before ToExamSection, and QuestionDto needs
 * LinkedIds filled before ToQuestion.
 */
using Newtonsoft.Json;

using Simulator.DataClass.File_Formats.Version7;
using Simulator.DataClasses;
using Simulator.ServiceClasses;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Simulator.DataClass.File_Formats.Version8
{
	public class ExamDto
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "testId")]
		public int TestId { get; set; }

		[JsonProperty(PropertyName = "questions")]
		public List<int> Questions { get; set; } = new List<int>();

		[JsonProperty(PropertyName = "caseStudy")]
		public string CaseStudy { get; set; }

		[JsonProperty(PropertyName = "cases")]
		public List<Section> Cases { get; set; } = new List<Section>();

		[JsonIgnore]
		public Guid MappedId { get; set; }

		/// <summary>
		/// Strings start as empty text, so fields absent from the JSON stay empty rather than null.
		/// </summary>
		public ExamDto()
		{
			Id = 0;
			Name = "";
			TestId = 0;
			CaseStudy = "";
		}

		internal Assessment ToAssessment(GuidRegistry registry)
		{
			// The registry turns the file's integer Id into a Guid. Questions, CaseStudy and Cases
			// are not copied into the Assessment.
			MappedId = registry.GetExamId(Id);
			return new Assessment()
			{
				Id = MappedId,
				Name = Name
			};
		}
	}

	public class ImageAsset
	{
		private BitmapImage cachedImage;

		[JsonProperty(PropertyName = "imageHash")]
		public string ImageHash { get; set; }

		[JsonProperty(PropertyName = "imageName")]
		public string ImageName { get; set; }

		[JsonProperty(PropertyName = "imageID")]
		public int ImageId { get; set; }

		[JsonProperty(PropertyName = "imageDump")]
		public string ImageDump
		{
			get => imageDump;
			set
			{
				// Each assignment recomputes ImageHash from the new text, so a hash read from JSON
				// survives only if the serializer assigns it after this property.
				ImageHash = ValueConverter.Md5Hex(value);
				imageDump = value;
			}
		}

		[JsonIgnore]
		public Guid MappedId { get; set; }

		/// <summary>
		/// An image given to SetImage wins; otherwise ImageDump is used as a file path when such a
		/// file exists, and as Base64 text if not. These fallback results are not stored in
		/// cachedImage, so each call loads the image again.
		/// </summary>
		public BitmapImage GetImage()
		{
			if (cachedImage != null)
				return cachedImage;

			if (File.Exists(ImageDump))
				return new BitmapImage(new Uri(ImageDump));

			return ValueConverter.Base64ToBitmap(ImageDump);
		}

		public void SetImage(BitmapImage image)
		{
			cachedImage = image;
		}

		public object Image => GetImage();

		private string imageDump = "";

		public ImageAsset Parent { get; set; }

		public ImageAsset()
		{ }

		~ImageAsset()
		{
			Parent = null;
			cachedImage = null;
		}
	}

	public class QuestionDto
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "type")]
		public int Type { get; set; }

		[JsonProperty(PropertyName = "section")]
		public SectionDto Section { get; set; }

		[JsonProperty(PropertyName = "isCrypt")]
		public bool IsCrypt { get; set; }

		[JsonProperty(PropertyName = "question")]
		public string QuestionHtml { get; set; }

		[JsonProperty(PropertyName = "caseStudy")]
		public string CaseStudy { get; set; }

		[JsonIgnore]
		public string CaseStudyText { get; set; }

		[JsonProperty(PropertyName = "answers")]
		public List<Answer> Answers { get; set; } = new List<Answer>();

		[JsonProperty(PropertyName = "explanation")]
		public string Explanation { get; set; }

		[JsonProperty(PropertyName = "rightAnswers")]
		public string RightAnswers { get; set; }

		[JsonProperty(PropertyName = "examId")]
		public int ExamId { get; set; }

		[JsonProperty(PropertyName = "testletId")]
		public int TestletId { get; set; }

		[JsonIgnore]
		public List<Guid> LinkedIds { get; set; } = new List<Guid>();

		[JsonIgnore]
		public Guid MappedId { get; set; }

		/// <summary>
		/// LinkedIds is not read from JSON, so unless it is filled before this call the question
		/// gets no exhibit images.
		/// </summary>
		internal Question ToQuestion(GuidRegistry registry)
		{
			MappedId = registry.GetQuestionId(Id);

			// Type is cast straight to ContentObjectKind, so the file's integer must match that
			// enum's values; ImageId stays empty because images go through Exhibits.
			Question e = new Question()
			{
				Id = MappedId,
				QuestionHtml = QuestionHtml,
				Explanation = Explanation,
				RightAnswers = RightAnswers,
				IsCrypt = IsCrypt,
				Kind = (ContentObjectKind)Type,
				ImageId = Guid.Empty,
				Name = Name
			};

			foreach (Guid i in LinkedIds)
				e.Exhibits.ImageIds.Add(i);

			// Primary and Secondary convert every listed answer; Tertiary ignores Answers and
			// stores RightAnswers as its single answer; any other kind leaves Answers empty.
			if (e.Kind == ContentObjectKind.Secondary || e.Kind == ContentObjectKind.Primary)
				foreach (Answer w in Answers)
				{
					QuizAnswer x = w.ToAnswerModel();

					Application.Current.Dispatcher.Invoke(new Action(() =>
					{
					}));

					e.Answers.Add(x);
				}
			else if (e.Kind == ContentObjectKind.Tertiary)
			{
				QuizAnswer answer = new QuizAnswer()
				{
					Id = Guid.NewGuid(),
					Answer = e.RightAnswers
				};
				e.Answers.Add(answer);
			}

			// BuildKey runs last, after the answers and exhibits are in place.
			e.BuildKey();

			return e;
		}

		/// <summary>
		/// CaseStudyText is not serialized, so it holds the plain, trimmed case study text only
		/// after this runs.
		/// </summary>
		internal void UpdateCaseStudyText()
		{
			CaseStudyText = StringHelpers.StripHtml(CaseStudy).Trim();
		}
	}

	public class SectionDto
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "counter")]
		public int Counter { get; set; }

		[JsonIgnore]
		public Guid MappedId { get; set; }

		/// <summary>
		/// MappedId is set neither here nor from JSON; if it was not assigned first, the section
		/// gets Guid.Empty.
		/// </summary>
		internal ExamSection ToExamSection() => new ExamSection()
		{
			Counter = Counter,
			Id = MappedId,
			Name = Name
		};
	}

	public class ExamInfo
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "number")]
		public string Number { get; set; }

		[JsonProperty(PropertyName = "passingScore")]
		public int PassingScore { get; set; }

		[JsonProperty(PropertyName = "timeLimitMinutes")]
		public int TimeLimitMinutes { get; set; }

		[JsonProperty(PropertyName = "description")]
		public string Description { get; set; }

		[JsonProperty(PropertyName = "fileName")]
		public string FileName { get; set; }

		[JsonProperty(PropertyName = "testVersion")]
		public string TestVersion { get; set; }

		[JsonProperty(PropertyName = "dateDate")]
		public string ExamDate { get; set; }

		[JsonProperty(PropertyName = "examAuthor")]
		public string Author { get; set; }

		[JsonProperty(PropertyName = "fileKey")]
		public string FileKey { get; set; }

		[JsonProperty(PropertyName = "resultKey")]
		public string ResultKey { get; set; }

		public ExamInfo()
		{
			Id = 0;
			Name = "";
			Number = "";
			PassingScore = 0;
			TimeLimitMinutes = 0;
			Description = "";
			FileName = "";
			TestVersion = "";
			ExamDate = "";
			Author = "";
			FileKey = ResultKey = "";
		}

		/// <summary>
		/// A fresh Guid on every call means two calls give two distinct exams. PassingScore is
		/// stored in Counter, the exam starts Inactive with an empty section list, and Id,
		/// FileName, FileKey and ResultKey are not carried over.
		/// </summary>
		internal Exam ToExam()
		{
			Exam exam = new Exam()
			{
				Author = Author,
				ExamDate = ExamDate,
				Number = Number,
				Name = Name,
				TestVersion = TestVersion,
				TimeLimitMinutes = TimeLimitMinutes,
				Counter = PassingScore,
				Id = Guid.NewGuid(),
				Description = Description,
				Format = ActivationState.Inactive,
				Attachments = new ObservableCollection<ExamSection>()
			};

			return exam;
		}
	}
}
