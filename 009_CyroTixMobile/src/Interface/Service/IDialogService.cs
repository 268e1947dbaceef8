/*
 * Declares a three-button dialog whose yes, no and cancel actions are each optional and default to
 * null.
 */
using System;

namespace CyroTix.Mobile.Interface.Service
{
    public interface IDialogService
    {
        void DisplayThreebuttonDialog(string title, string message, string yesText, string noText, string cancelText, Action yesAction = null, Action noAction = null, Action cancelAction = null);
    }
}
