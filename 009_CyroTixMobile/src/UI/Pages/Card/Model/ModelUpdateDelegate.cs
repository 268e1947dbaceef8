/*
 * Declares a callback that receives the source CardModelAdapter and a field id.
 */
namespace CyroTix.Mobile.UI.Pages.Card.Model
{
    public delegate void ModelUpdateDelegate(CardModelAdapter source, int fid);
}
