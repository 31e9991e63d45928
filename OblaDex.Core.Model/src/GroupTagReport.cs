/*
 * A group report extended with an array of tags.
 */
namespace OblaDex.Core.Model
{
    public class GroupTagReport : GroupReport, IGroupTagReport
    {
        // Properties
        public ITag[] Tags { get; set; }
    }
}
