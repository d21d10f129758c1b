/*
 * Plain link from a source id to a target id, with an order, a placement and a timing.
 */
using System;
using Simulator.ServiceClasses;

namespace Simulator.DataClasses
{
    public class Binding
    {
        public int Order { get; set; }
        public Guid SourceId { get; set; }
        public TestItemType Placement { get; set; }

        public Guid TargetId { get; set; }
        public FixKind Timing { get; set; }
    }
}
