/*
 * Exposes one ItemClicked event for pages that report clicked items.
 */
namespace PELRIMEX.Interface.UI.Metro
{
    public interface IInsertPage
    {
        event ItemClickedEventHandler ItemClicked;
    }
}
