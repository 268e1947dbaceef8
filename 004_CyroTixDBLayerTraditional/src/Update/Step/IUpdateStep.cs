/*
 * Contract for an update step that runs with an install and an admin security token, and exposes a
 * priority and texts.
 */
using CyroTix.Framework.Session;

namespace CyroTix.DBLayer.Traditional.Update.Step
{
    public interface IUpdateStep
    {
        int Priority { get; }

        void Execute(SecurityToken securityTokenInstallId, SecurityToken securityTokenAdmin);

        string DescriptionText { get; }
        string UserInformationText { get; }
    }
}
