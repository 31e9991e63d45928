/*
 * A settable summary day that meets IEditableSummaryDay through the public setters of its base.
 */
namespace OblaDex.Core.Model
{
    public class EditableSummaryDay : ASummaryDay, IEditableSummaryDay
    {
    }
}
