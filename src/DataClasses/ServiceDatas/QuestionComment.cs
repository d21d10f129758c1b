/*
 * Plain data holder pairing a question's id, hash and exam number with a comment's text and its
 * author's name and email.
 */
using System;

namespace Simulator.DataClasses.ServiceDatas
{
    public class QuestionComment
    {
        public Guid QuestionId { get; set; }
        public string QuestionHash { get; set; }
        public string ExamNumber { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string CommentContent { get; set; }
    }
}
