/*
 * Holds one node of a tree of folders and question pages, with a title, markup content, a depth
 * level, a parent link and observable children. ExtractLinks and Reset both recurse from the node
 * they are called on through its whole subtree. ExtractLinks adds each web link found in the
 * content to the shared ExamViewModel warnings list, and Reset blanks each node.
 */
using Newtonsoft.Json;
using Simulator.ServiceClasses;
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Simulator.DataClasses
{
    /// <summary>
    /// 문제 정보
    /// </summary>
    public class ContentNode
    {
        /// <summary>
        /// 케이스 타입
        /// </summary>
        public enum CaseType
        {
            Folder = 1, // 폴더

            Page = 2,   // 문제 데이터
        }

        public string Title { get; set; }

        public string Content { get; set; }

        public int Level { get; set; }

        public ContentNode.CaseType Kind { get; set; }

        public ContentNode Parent { get; set; }

        public ObservableCollection<ContentNode> Children { get; set; }

        /// <summary>
        /// 생성자
        /// </summary>
        public ContentNode()
        {
            this.Title = "";
            this.Content = "";
            this.Level = 0;
            this.Parent = null;
            // Children starts empty rather than null, so the recursive loops below can run on a
            // fresh node.
            this.Children = new ObservableCollection<ContentNode>();
        }

        #region internal void ExtractLinks()
        /// <summary>
        /// 본문에서 링크를 찾아 추가한다.
        /// </summary>
        internal void ExtractLinks()
        {
            Regex linkRegex = new Regex(@"\b(?:https?://|www\.)[^ \f\n\r\t\v\]]+\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            string spacedContent = Content.Replace(">", "> ").Replace("<", " <");

            MatchCollection matches = linkRegex.Matches(spacedContent);


            foreach (Match match in matches)
                ExamViewModel.Instance.Warnings.Add(match.Value);

            // A node's own links are added before its children's, so the warnings follow
            // depth-first order.
            foreach (var child in Children) child.ExtractLinks();
        }

        #endregion

        #region internal void Reset()
        /// <summary>
        /// 작은 용량을 위해 불필요한 항목을 제거 한다.
        /// </summary>
        internal void Reset()
        {
            Title = Content = "";
            Level = 0;
            Parent = null;
            foreach(var child in Children)
                child.Reset();

            Children.Clear();
            Children = new ObservableCollection<ContentNode>();
        }

        #endregion
    }
}
