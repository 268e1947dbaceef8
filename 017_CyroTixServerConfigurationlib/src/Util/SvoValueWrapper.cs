using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;

namespace CyroTix.Server.Configuration.Lib.Util
{
    /// <summary>
    /// Pairs a lookup result with the editor that produced it.
    /// </summary>
    public class SvoValueWrapper
    {
        public SvoValueWrapper(Editor editor, object returnValue)
        {
            this.Editor = editor;
            this.ReturnValue = returnValue;
        }

        public Editor Editor { get; private set; }

        public object ReturnValue { get; set; }

        /// <summary>
        /// Return a copy of <see cref="ReturnValue"/> if <see cref="Editor"/> is secure.
        /// </summary>
        /// <returns><see cref="ReturnValue"/> or its copy</returns>
        public object GetValueCopy()
        {
            if (Editor == null)
            {
                return null;
            }

            return Editor.MakeValueCopyForUse(ReturnValue);
        }
    }
}
