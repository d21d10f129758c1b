/*
 * Shared constant sets for the simulator's data classes, plus the internal token kinds of the
 * XAML-to-HTML service.
 */
namespace Simulator.DataClasses
{
    public enum ContentObjectKind
    {
        /// <summary>
        /// None is -1 and no member is 0, so default(ContentObjectKind) is an unnamed value, not
        /// None.
        /// </summary>
        None = -1,
        Primary = 1,
        Secondary = 2,
        Tertiary = 3,
        Quaternary = 4,
        Quinary = 5,
        Senary = 6,
    }
    public enum ActivationState
    {
        Inactive,
        Active,
    }
    public enum FixKind
    {
        NewFix,
        ExistsFix,
    }
    public enum TestItemType
    {
        /// <summary>
        /// Numbering starts at 1, so a zero value names no item type.
        /// </summary>
        TestObject = 1,
        ExamObject = 2,
        TestletObject = 3,
        QuestionSetObject = 4,
        QuestionObject = 5,
        SectionObject = 6,
    }
    public enum RunState
    {
        None,
        Run,
        Pause,
    }
}
namespace Simulator.ServiceClasses.XAML2HTML
{
    enum XamlTokenKind
    {
        OpeningTagStart,
        ClosingTagStart,
        TagEnd,
        EmptyTagEnd,
        EqualSign,
        Name,
        Atom,
        Text,
        Comment,
        EOF
    }
}
