/*
 * Empty base type for menu entries, and a marker type for separators.
 */
namespace CyroTix.Toolkit.LhContextMenu
{
    public abstract class LhContextMenuItem
    {
    }
    
    public class LhContextMenuSeperator : LhContextMenuItem
    {
    }
}
