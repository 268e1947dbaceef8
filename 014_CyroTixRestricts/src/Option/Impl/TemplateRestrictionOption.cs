/*
 * Carries the flag that TemplateRestriction reads: true keeps rows whose filter fields equal 1,
 * and false keeps rows where each field is 0 or null.
 */
using System;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Option.Impl
{
    [Serializable]
    public sealed class TemplateRestrictionOption : IRestrictionOption
    {
        public TemplateRestrictionOption(bool showTemplates)
        {
            ShowTemplates = showTemplates;
        }

        public bool ShowTemplates { get; set; }

        public override string ToString()
        {
            return $"TemplateRestrictionOption: {ShowTemplates}";
        }

        public string Description => ToString();
    }
}
