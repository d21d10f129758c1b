/*
 * Plain data carriers for question comments. CommentCreateClass gathers what is sent when posting
 * a comment, with the question identified by Guid, hash and exam number. DataUserComment holds a
 * stored comment with its author fields, timestamp and like and dislike tallies.
 */
using System;

namespace Simulator.DataClasses.ServiceDatas
{
    public class CommentCreateClass
    {
        public Guid QuestionId { get; set; }
        public string QuestionHash { get; set; }
        public string ExamNumber { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string CommentContent { get; set; }
    }

    public class DataUserComment
    {
        public Guid QuestionId { get; set; }
        public string content { get; set; }
        public string email { get; set; }
        public string accountId { get; set; }
        public string ithink { get; set; }
        public long timestamp { get; set; }
        public int likes { get; set; }
        public int dislikes { get; set; }
    }
}
