/*
 * Plain data holder for a comment on a question, with its author, a Created number and like and
 * dislike counts.
 */
using System;

namespace Simulator.DataClasses.ServiceDatas
{
    public class CommentVote
    {
        public Guid QuestionId { get; set; }
        public string content { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string ithink { get; set; }
        public long Created { get; set; }
        public int likes { get; set; }
        public int dislikes { get; set; }
    }
}
