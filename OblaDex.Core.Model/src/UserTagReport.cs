/*
 * A user report extended with an array of tags.
 */
namespace OblaDex.Core.Model
{
    public class UserTagReport : UserReport, IUserTagReport
    {
        // Properties
        public ITag[] Tags { get; set; }
    }
}
