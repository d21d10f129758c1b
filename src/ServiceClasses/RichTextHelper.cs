using Simulator.DataClasses;

namespace Simulator.ServiceClasses
{
    public static class RichTextHelper
    {
        /// <summary>
        /// The visible text of HTML (the job of StringHelpers.StripHtml).
        /// </summary>
        public static string StripTags(string html) => StringHelpers.StripHtml(html);

        /// <summary>
        /// The option letter at a position: the letters the views and importers use,
        /// ExamViewModel.HeaderText.
        /// </summary>
        public static string GetAlphabetChar(int index) => ExamViewModel.Instance.HeaderText[index].ToString();

        /// <summary>
        /// The position of an option letter, or -1 when it is none.
        /// </summary>
        public static int GetAlphabetIndex(string letter) => ExamViewModel.Instance.HeaderText.IndexOf(letter, System.StringComparison.Ordinal);
    }
}
