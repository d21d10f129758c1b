using Simulator.DataClasses;
using Simulator.ServiceClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Windows.Forms.AxHost;

namespace Simulator.ServiceClasses
{
    /// <summary>
    /// Hands out a stable Guid per (kind, item number) pair; the first request creates it, and
    /// later ones return the same value while Records is kept.
    /// </summary>
    public class GuidRegistry
    {
        public void Initialize(Guid ObjectId)
        {
            this.ObjectId = ObjectId;
            // Replaces any records already held, so ids made before this call are dropped.
            Records = PlaceholderData.LoadSessions(ObjectId);
        }
        public Guid ObjectId { get; set; }
        private Guid CreatePublicId(TestItemType SectionOrExamOrTestlet, int ItemId)
        {
            // Matches on both kind and number, so section 3 and question 3 get different Guids.
            var tmp = (from x in Records
                       where x.Placement == SectionOrExamOrTestlet &&
                             x.Order == ItemId
                       select x).FirstOrDefault();

            if (tmp == null)
            {
                Guid LocalSchemaKeyId = Guid.NewGuid();
                // Only the in-memory list grows here; nothing in this class writes it back.
                Records.Add(new Binding { TargetId = ObjectId, Order = ItemId, SourceId = LocalSchemaKeyId, Placement = SectionOrExamOrTestlet, Timing = FixKind.NewFix });
                return LocalSchemaKeyId;
            }
            else return tmp.SourceId;
        }
        public Guid GetSectionId(int ItemId)
        {
            return CreatePublicId(TestItemType.SectionObject, ItemId);
        }
        public Guid GetExamId(int ItemId)
        {
            return CreatePublicId(TestItemType.ExamObject, ItemId);
        }
        public Guid GetTestletId(int ItemId)
        {
            return CreatePublicId(TestItemType.TestletObject, ItemId);
        }
        public Guid GetQuestionId(int ItemId)
        {
            return CreatePublicId(TestItemType.QuestionObject, ItemId);
        }

        public List<Binding> Records { get; set; } = new List<Binding>();
    }
}
