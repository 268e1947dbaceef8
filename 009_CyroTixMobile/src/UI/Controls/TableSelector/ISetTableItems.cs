/*
 * Lets a list of integer table items be set; there is no getter.
 */
using System.Collections.Generic;

namespace CyroTix.Mobile.UI.Controls.TableSelector
{
    public interface ISetTableItems
    {
        List<int> TableItems { set; }
    }
}
