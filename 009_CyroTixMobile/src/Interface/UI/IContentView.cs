/*
 * Exposes the NavPage that contains a view and the list of static CustomButtonModel buttons the
 * view supplies.
 */
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Pages;
using System.Collections.Generic;

namespace CyroTix.Mobile.Interface.UI
{
    public interface IContentView
    {
        NavPage ContainerPage { get; }
        List<CustomButtonModel> StaticButtons { get; }
    }
}
