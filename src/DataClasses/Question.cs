/*
 * Models one exam question: its JSON-mapped content, the user's reply, shuffling, a content key
 * and scoring. The answer state lives in two strings, RightAnswers and UserAnswer, whose meaning
 * depends on Kind. For Primary and Secondary they are letters naming positions in Answers, for
 * Tertiary free text, and for the other kinds serialized rectangles, points or placements. Setting
 * UserAnswer refreshes DisplayAnswer, and CalculateScore turns the two strings into a score from 0
 * to 1000. BuildKey labels the answers, hashes a content key and reports any links to the shared
 * ExamViewModel warning list. After ReleaseAnswers, Answers is null and the question cannot be
 * keyed, shuffled or scored again.
 */
namespace Simulator.DataClasses
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Newtonsoft.Json;
    using Simulator.ServiceClasses;

    public class Question : ObservableBase
    {
        /// <summary>
        /// Starts every text field empty, so the string handling in UserAnswer, BuildKey and
        /// CollectLinks begins with no nulls. Kind is set after UserAnswer, so that first setter
        /// call runs with the enum's default value as the kind.
        /// </summary>
        public Question()
        {
            this.Tag = this.QuestionAsText = string.Empty;
            this.Feedback = this.RightAnswers = string.Empty;
            this.Explanation = this.QuestionHtml = this.Name = string.Empty;
            this.UserAnswer = string.Empty;
            this.Kind = ContentObjectKind.None;
            this.IsMarked = false;
            this.Answers.Clear();
        }

        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "questionAsText")]
        public string QuestionAsText { get; set; }

        [JsonProperty(PropertyName = "type")]
        public ContentObjectKind Kind { get; set; }

        [JsonProperty(PropertyName = "section")]
        public ExamSection Section { get; set; }

        [JsonProperty(PropertyName = "isCrypt")]
        public bool IsCrypt { get; set; }

        [JsonIgnore]
        public Guid ImageId { get; set; }

        /// <summary>
        /// Holds the asset last fetched from ImageStore; the Image getter compares its Id with
        /// ImageId to tell whether it is stale.
        /// </summary>
        [JsonIgnore]
        private ImageAsset CachedImage { get; set; }

        /// <summary>
        /// Written by CalculateScore and excluded from JSON, so it has to be recalculated after
        /// loading.
        /// </summary>
        [JsonIgnore]
        public double Score { get; set; }

        [JsonIgnore]
        public BitmapImage Image
        {
            // Fetches again whenever ImageId has changed since the last fetch, so setting ImageId
            // is enough to switch pictures. It returns null when the store yields nothing or an
            // asset with another id.
            get
            {
                if (this.CachedImage == null || this.CachedImage.Id != this.ImageId)
                {
                    this.CachedImage = ImageStore.GetImage(this.ImageId);
                }

                if (this.CachedImage != null && this.CachedImage.Id == this.ImageId)
                {
                    return this.CachedImage.Picture;
                }

                return null;
            }
        }

        [JsonProperty(PropertyName = "question")]
        public string QuestionHtml { get; set; }

        [JsonProperty(PropertyName = "explanation")]
        public string Explanation { get; set; }

        public string StoredAnswer { get; set; }

        [JsonProperty(PropertyName = "rightAnswers")]
        public string RightAnswers { get; set; }

        [JsonProperty(PropertyName = "examId")]
        public Guid ExamId { get; set; }

        [JsonProperty(PropertyName = "testletId")]
        public Guid TestletId { get; set; }

        [JsonProperty(PropertyName = "parent")]
        public object Parent { get; set; }

        public string UserAnswer
        {
            get
            {
                return this.RawAnswer;
            }

            set
            {
                // RawAnswer is written first because IsEmptyAnswer and the single-letter branch
                // read it back through this getter.
                this.RawAnswer = value;
                if (this.Kind == ContentObjectKind.Secondary)
                {
                    // Secondary letters are spaced out one by one, e.g. "ACD" becomes "A, C, D",
                    // while one letter or an empty string is copied as is. A null value fails on
                    // Length here, and kinds not listed below, such as None, keep the previous
                    // DisplayAnswer.
                    if (1 < this.RawAnswer.Length)
                    {
                        this.DisplayAnswer = string.Empty;
                        for (var i = 0; i < this.RawAnswer.Length - 1; i++)
                        {
                            this.DisplayAnswer += this.RawAnswer[i] + ", ";
                        }

                        this.DisplayAnswer += this.RawAnswer[this.RawAnswer.Length - 1];
                    }
                    else
                    {
                        this.DisplayAnswer = this.UserAnswer;
                    }
                }
                else if (this.Kind == ContentObjectKind.Primary ||
                    this.Kind == ContentObjectKind.Tertiary)
                {
                    this.DisplayAnswer = this.UserAnswer;
                }
                else if (this.Kind == ContentObjectKind.Senary ||
                    this.Kind == ContentObjectKind.Quinary)
                {
                    // Senary and Quinary replies are JSON placements, so the list shows only "…"
                    // once anything is given.
                    this.DisplayAnswer = (this.IsEmptyAnswer() ? string.Empty : "…");
                }
                else if (this.Kind == ContentObjectKind.Quaternary)
                {
                    this.DisplayAnswer = (this.IsEmptyAnswer() ? string.Empty : "…");
                }

                // The solution panel and the question list show the current answer.
                this.OnPropertyChanged(nameof(this.DisplayAnswer));
            }
        }

        /// <summary>
        /// Only the UserAnswer setter keeps this in step and raises its notification; assigning it
        /// directly notifies nothing.
        /// </summary>
        public string DisplayAnswer { get; set; }

        /// <summary>
        /// Formats RightAnswers the way DisplayAnswer formats the reply. Secondary letters are
        /// joined with ", " and Primary is returned unchanged. Tertiary lists every accepted text
        /// in Answers as a "● " line ending in CRLF, the last one included. The JSON-based kinds
        /// give "…" and any other kind gives an empty string.
        /// </summary>
        public string CorrectAnswerText
        {
            get
            {
                if (this.Kind == ContentObjectKind.Secondary)
                {
                    if (1 < this.RightAnswers.Length)
                    {
                        var ret = string.Empty;
                        for (var i = 0; i < this.RightAnswers.Length - 1; i++)
                        {
                            ret += this.RightAnswers[i] + ", ";
                        }

                        ret += this.RightAnswers[this.RightAnswers.Length - 1];
                        return ret;
                    }
                    else
                    {
                        return this.RightAnswers;
                    }
                }
                else if (this.Kind == ContentObjectKind.Primary)
                {
                    return this.RightAnswers;
                }
                else if (this.Kind == ContentObjectKind.Tertiary)
                {
                    var ret = string.Empty;
                    foreach (var answer in this.Answers)
                    {
                        ret += "● " + answer.Answer + "\r\n";
                    }

                    return ret;
                }
                else if (this.Kind == ContentObjectKind.Quaternary ||
                    this.Kind == ContentObjectKind.Quinary ||
                    this.Kind == ContentObjectKind.Senary)
                {
                    return "…";
                }

                return string.Empty;
            }
        }

        public bool IsMarked
        {
            get
            {
                return this.isMarked;
            }

            set
            {
                // Unlike most properties here, IsMarked notifies through
                // ObservableBase.SetProperty.
                this.SetProperty(ref this.isMarked, value, nameof(this.IsMarked));
            }
        }

        /// <summary>
        /// Empty until BuildKey runs.
        /// </summary>
        public string UniqueKey { get; set; }

        /// <summary>
        /// Reads Kind, QuestionHtml, Answers and, through CollectLinks, Explanation, so all of them
        /// must be loaded first.
        /// </summary>
        public void BuildKey()
        {
            // Only letter-based kinds get a Note per position and a fresh Id wherever the Id is
            // empty. ShuffleAnswers depends on these Ids being distinct to follow answers across a
            // reorder.
            if (this.Kind == ContentObjectKind.Secondary ||
                this.Kind == ContentObjectKind.Primary)
            {
                var i = 0;
                foreach (var answer in this.Answers)
                {
                    answer.Note = RichTextHelper.GetAlphabetChar(i++);
                    if (Guid.Empty == answer.Id)
                    {
                        answer.Id = Guid.NewGuid();
                    }
                }
            }

            this.QuestionAsText = RichTextHelper.StripTags(this.QuestionHtml).Trim();
            // Placeholder spans from "[@" to "@]" become a space. This text pass always runs 20
            // times, while the answer pass below stops as soon as a pass changes nothing.
            if (0 <= this.QuestionAsText.IndexOf("[@_"))
            {
                for (var i = 0; i < 20; i++)
                {
                    this.QuestionAsText = StringHelpers.ReplaceBetween(this.QuestionAsText, "[@", "@]", " ").Trim();
                }
            }

            var normalizedAnswers = new List<string>();
            foreach (var answer in this.Answers)
            {
                // Answers are lowercased but QuestionAsText is not, so answer case never changes
                // the key while question case does.
                var ans = RichTextHelper.StripTags(answer.Answer).ToLower().Trim();
                if (0 <= ans.IndexOf("[@_"))
                {
                    var previous = ans;
                    for (var i = 0; i < 20; i++)
                    {
                        ans = StringHelpers.ReplaceBetween(ans, "[@", "@]", " ").ToLower().Trim();
                        if (previous == ans)
                        {
                            break;
                        }

                        previous = ans;
                    }
                }

                normalizedAnswers.Add(ans);
            }

            this.UniqueKey = System.Text.RegularExpressions.Regex.Replace(this.QuestionAsText, @"[\s+!@#$%^&*(?_}.,<>)}{\\/|'""]", "");
            // Appending the kind name keeps identical text saved under two kinds from sharing a
            // key.
            this.UniqueKey += this.Kind.ToString();
            // Sorting makes the key independent of answer order. For example, answers "B" and "a"
            // add "a" then "b" whichever comes first, so a shuffled copy of the question keys the
            // same.
            foreach (var answer in normalizedAnswers.OrderBy(x => x))
            {
                // Each normalized answer is appended, stripped the same way, in sorted order.
                this.UniqueKey += System.Text.RegularExpressions.Regex.Replace(
                    answer,
                    @"[\s+!@#$%^&*(?_}.,<>)}{\\/|'""]",
                    "");
            }

            // The key is the MD5 hex of the text with punctuation and whitespace removed, plus the
            // kind name, plus the answers above.
            this.UniqueKey = ValueConverter.Md5Hex(this.UniqueKey);
            // This runs on every BuildKey; the Contains checks inside keep repeated builds from
            // adding a link twice.
            this.CollectLinks();
        }

        public string Tag { get; set; }

        public string Feedback { get; set; }

        public Color HighlightColor { get; set; }

        [JsonProperty(PropertyName = "answers")]
        public ObservableCollection<QuizAnswer> Answers { get; set; } = new ObservableCollection<QuizAnswer>();

        public ImageCollection Exhibits { get; set; } = new ImageCollection();

        /// <summary>
        /// Public backing field for UserAnswer; writing it directly skips DisplayAnswer and its
        /// notification.
        /// </summary>
        public string RawAnswer = string.Empty;

        private bool isMarked = false;

        /// <summary>
        /// Scans QuestionHtml and then Explanation for http, https and ftp URLs after turning
        /// "&amp;amp;" back into "&amp;", so "a=1&amp;amp;b=2" in a query matches as "a=1&amp;b=2".
        /// Each distinct match is added once to the shared ExamViewModel.Instance.Warnings list.
        /// </summary>
        public void CollectLinks()
        {
            var pattern = @"(http|ftp|https):\/\/([\w_-]+(?:(?:\.[\w_-]+)+))([\w.,@?^=%&:/~+#-]*[\w@?^=%&/~+#-])?";
            var text2paste = this.QuestionHtml.Replace("&amp;", "&");
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(text2paste, pattern))
            {
                if (!ExamViewModel.Instance.Warnings.Contains(match.Value))
                {
                    ExamViewModel.Instance.Warnings.Add(match.Value);
                }
            }

            text2paste = this.Explanation.Replace("&amp;", "&");
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(text2paste, pattern))
            {
                if (!ExamViewModel.Instance.Warnings.Contains(match.Value))
                {
                    ExamViewModel.Instance.Warnings.Add(match.Value);
                }
            }
        }

        /// <summary>
        /// Because the letters in RightAnswers and UserAnswer name positions, each is first turned
        /// into the Id of the answer it names. After the shuffle the letters are rebuilt from the
        /// new positions, so the same answers stay right and selected. Letters for which
        /// GetAlphabetIndex returns a negative index are dropped.
        /// </summary>
        public void ShuffleAnswers()
        {
            if ((this.Kind == ContentObjectKind.Secondary ||
                this.Kind == ContentObjectKind.Primary) && 1 < this.Answers.Count)
            {
                var rightIds = new ObservableCollection<Guid>();
                for (var i = 0; i < this.RightAnswers.Length; i++)
                {
                    var b1 = RichTextHelper.GetAlphabetIndex(this.RightAnswers[i].ToString());
                    if (0 <= b1)
                    {
                        rightIds.Add(this.Answers[b1].Id);
                    }
                }

                var userIds = new ObservableCollection<Guid>();
                for (var i = 0; i < this.UserAnswer.Length; i++)
                {
                    var b1 = RichTextHelper.GetAlphabetIndex(this.UserAnswer[i].ToString());
                    if (0 <= b1)
                    {
                        userIds.Add(this.Answers[b1].Id);
                    }
                }

                var shuffled = new ObservableCollection<QuizAnswer>();
                Random random = new Random();
                // Inserting answer i at a random slot from 0 to i gives a uniformly random order;
                // three answers, for instance, end in each of the six orders with equal chance.
                for (var i = 0; i < this.Answers.Count; i++)
                {
                    shuffled.Insert(random.Next(0, i + 1), this.Answers[i]);
                }

                // A new collection replaces Answers, and no change notification is raised for
                // Answers.
                this.Answers = shuffled;
                this.RightAnswers = string.Empty;
                this.UserAnswer = string.Empty;
                // Letters come out in ascending position order, whatever order they had before.
                // Each += on UserAnswer goes through its setter and refreshes DisplayAnswer.
                for (var i = 0; i < this.Answers.Count; i++)
                {
                    foreach (var guid in rightIds)
                    {
                        if (guid.CompareTo(this.Answers[i].Id) == 0)
                        {
                            this.RightAnswers += RichTextHelper.GetAlphabetChar(i);
                        }
                    }

                    foreach (var guid in userIds)
                    {
                        if (guid.CompareTo(this.Answers[i].Id) == 0)
                        {
                            this.UserAnswer += RichTextHelper.GetAlphabetChar(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets and drops every answer and clears Section. Afterwards BuildKey and
        /// ShuffleAnswers, and CalculateScore and CorrectAnswerText for Tertiary, throw on the null
        /// Answers.
        /// </summary>
        public void ReleaseAnswers()
        {
            this.Section = null;
            foreach (var answer in this.Answers)
            {
                answer.Reset();
            }

            this.Answers.Clear();
            this.Answers = null;
        }

        /// <summary>
        /// Scores on a 0 to 1000 scale and also stores the result in Score; None and any unlisted
        /// kind give 0. In the JSON kinds a parse or shape failure is swallowed and leaves 0, with
        /// no partial credit, because Score is only set after a full pass.
        /// </summary>
        public double CalculateScore()
        {
            this.Score = 0.0;
            if (this.Kind == ContentObjectKind.Primary)
            {
                // The reply must equal the right letters exactly, so a partial pick earns nothing.
                if (this.UserAnswer == this.RightAnswers)
                {
                    this.Score = 1000.0;
                }
            }
            else if (this.Kind == ContentObjectKind.Secondary)
            {
                var total = 0.0;
                // Each picked letter is worth 1000 divided by the number of right letters, added
                // when right and subtracted when wrong, with a floor of 0. For example, right "AC"
                // and reply "ABC" give 500 - 500 + 500 = 500. A repeated letter counts each time,
                // and an empty RightAnswers makes the step infinite, so any pick drives the score
                // to 0.
                var step = 1000.0 / this.RightAnswers.Length;
                for (var i = 0; i < this.UserAnswer.Length; i++)
                {
                    if (this.RightAnswers.Contains(this.UserAnswer[i].ToString()))
                    {
                        total += step;
                    }
                    else
                    {
                        total -= step;
                    }
                }

                this.Score = total > 0 ? total : 0;
            }
            else if (this.Kind == ContentObjectKind.Tertiary)
            {
                // The reply must match one accepted text exactly, including case and spacing.
                if (this.Answers.Select(x => x.Answer).ToArray().Contains(this.UserAnswer))
                {
                    this.Score = 1000.0;
                }
                else
                {
                    this.Score = 0.0;
                }
            }
            else if (this.Kind == ContentObjectKind.Quaternary)
            {
                try
                {
                    // RightAnswers holds a Rect and UserAnswer a Point, both as JSON; full marks
                    // come only when the point lies inside the rectangle.
                    if (JsonConvert.DeserializeObject<Rect>(this.RightAnswers) is Rect rectZone && JsonConvert.DeserializeObject<Point>(this.UserAnswer) is Point point && rectZone.Contains(point))
                    {
                        this.Score = 1000.0;
                    }
                }
                catch
                {
                }
            }
            else if (this.Kind == ContentObjectKind.Quinary)
            {
                try
                {
                    // Each zone is worth 1000 divided by the zone count. A user rectangle matches
                    // a zone when the two are equal or either contains the other; a partial
                    // overlap does not count.
                    var answerZones = JsonConvert.DeserializeObject<List<WindowPlacement>>(this.RightAnswers);
                    // An empty user reply places no rectangle.
                    var userZones = JsonConvert.DeserializeObject<List<Rect>>(this.UserAnswer) ?? new List<Rect>();
                    if (answerZones != null)
                    {
                        var result = 0.0;
                        var step = 1000.0 / answerZones.Count;
                        foreach (var answerZone in answerZones)
                        {
                            // A zone with DisplayIndex 0 earns its share when nothing matches it;
                            // every other zone earns its share when something does. For example,
                            // with four zones, one of them DisplayIndex 0, marking two of the
                            // other three and leaving zone 0 alone scores 250 + 500 = 750.
                            if (answerZone.DisplayIndex == 0)
                            {
                                if (0 < userZones.Where(x => x.Equals(answerZone.Bounds) || x.Contains(answerZone.Bounds) || answerZone.Bounds.Contains(x)).Count())
                                {
                                }
                                else
                                {
                                    result += step;
                                }
                            }
                            else
                            {
                                if (0 < userZones.Where(x => x.Equals(answerZone.Bounds) || x.Contains(answerZone.Bounds) || answerZone.Bounds.Contains(x)).Count())
                                {
                                    result += step;
                                }
                                else
                                {
                                }
                            }
                        }

                        this.Score = result > 0 ? result : 0;
                    }
                }
                catch
                {
                }
            }
            else if (this.Kind == ContentObjectKind.Senary)
            {
                try
                {
                    // RightAnswers is a TreeNode whose own Categories score when left unplaced and
                    // whose Children each hold a Label and the items belonging under it.
                    // UserAnswer lists Dimensions pairs, with Height holding an item's position
                    // and Width its target label's position, both as given by tree.FindPosition.
                    var tree = JsonConvert.DeserializeObject<TreeNode>(this.RightAnswers);
                    var placements = JsonConvert.DeserializeObject<List<Dimensions>>(this.UserAnswer) ?? new List<Dimensions>();
                    var itemCount = tree?.Categories?.Count ?? 0;
                    if (tree != null)
                    {
                        foreach (var child in tree.Children)
                        {
                            itemCount += child.Categories.Count;
                        }

                        var result = 0.0;
                        // Every item, at the root or under a child, is worth 1000 / itemCount. One
                        // root item and a child with two items give 333.33… each, and a tree with
                        // no items still scores 0 because neither loop runs.
                        var step = 1000.0 / itemCount;
                        foreach (var item in tree.Categories)
                        {
                            var b5 = tree.FindPosition(item);
                            // A root item scores only when no placement uses its position,
                            // whatever target it names.
                            if (0 == placements.Where(x => x.Height == b5).Count())
                            {
                                result += step;
                            }
                        }

                        foreach (var child in tree.Children)
                        {
                            var b4 = tree.FindPosition(child.Label);
                            foreach (var item in child.Categories)
                            {
                                var b5 = tree.FindPosition(item);
                                // A child item scores when some placement pairs its position with
                                // the position of its own label.
                                if (0 != placements.Where(x => x.Height == b5 && x.Width == b4).Count())
                                {
                                    result += step;
                                }
                            }
                        }

                        this.Score = result > 0 ? result : 0;
                    }
                }
                catch
                {
                }
            }

            // The score is rounded to 2 decimals, and Score keeps that rounded value, so a full
            // answer in n equal parts is exactly 1000 wherever it is read.
            this.Score = Math.Round(this.Score, 2);
            return this.Score;
        }

        internal bool IsEmptyAnswer()
        {
            // Only these six kinds can report an empty reply; None or any other value reports
            // false even when nothing was entered.
            switch (this.Kind)
            {
                case ContentObjectKind.Primary:
                case ContentObjectKind.Secondary:
                case ContentObjectKind.Tertiary:
                case ContentObjectKind.Senary:
                case ContentObjectKind.Quinary:
                case ContentObjectKind.Quaternary:
                    if (string.IsNullOrEmpty(this.UserAnswer))
                    {
                        return true;
                    }

                    break;
            }

            return false;
        }
    }
}
