/*
 * Groups files by kind; None, at zero, is the default value.
 */
namespace CyroTix.Dms.Lib.Documents
{
    public enum FileCategories 
    { 
        None = 0,
        Browser = 1,
        CAD = 2,
        Image = 3,
        Office = 4
    }
}
