/*
 * Hands out stable Guids for numbered exam items of four kinds, keyed by item type and number.
 * Initialize must run first: it stores the object id and loads that object's existing bindings
 * from PlaceholderData. Each Get*Id call then returns the SourceId of the matching record, or
 * appends a new binding with a fresh Guid. New bindings are added only to the in-memory Records
 * list; nothing here writes them back.
 */
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Simulator.ServiceClasses
{
    public class GuidRegistry
    {
        public void Initialize(Guid objectId)
        {
            this.ObjectId = objectId;
            Records = PlaceholderData.LoadBindings(objectId);
        }
        public Guid ObjectId { get; set; }
        /// <summary>
        /// Looks up the first record with this type and number. For example, the first
        /// GetQuestionId(3) adds a record with Order 3, and a second call returns that same Guid.
        /// </summary>
        private Guid CreatePublicId(TestItemType itemType, int itemNumber)
        {
            var binding = (from x in Records
                           where x.Placement == itemType &&
                                 x.Order == itemNumber
                           select x).FirstOrDefault();

            if (binding == null)
            {
                Guid newId = Guid.NewGuid();
                // New records point at the current ObjectId and are marked FixKind.NewFix, which
                // sets them apart from the bindings loaded by Initialize.
                Records.Add(new Binding { TargetId = ObjectId, Order = itemNumber, SourceId = newId, Placement = itemType, Timing = FixKind.NewFix });
                return newId;
            }
            else return binding.SourceId;
        }
        public Guid GetSectionId(int itemNumber)
        {
            return CreatePublicId(TestItemType.SectionObject, itemNumber);
        }
        public Guid GetExamId(int itemNumber)
        {
            return CreatePublicId(TestItemType.ExamObject, itemNumber);
        }
        public Guid GetTestletId(int itemNumber)
        {
            return CreatePublicId(TestItemType.TestletObject, itemNumber);
        }
        public Guid GetQuestionId(int itemNumber)
        {
            return CreatePublicId(TestItemType.QuestionObject, itemNumber);
        }

        public List<Binding> Records { get; set; } = new List<Binding>();
    }
}
