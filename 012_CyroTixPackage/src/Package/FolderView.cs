using System;
using System.Collections.Generic;
using CyroTix.Shared.Controls.DrawingContext;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class FolderView: FolderImageAdapter
    {
        /// <summary>
        /// Children starts empty so tree code can add to it without a null check.
        /// </summary>
        public FolderView()
        {
            Children = new List<FolderImageAdapter>();
        }

        /// <summary>
        /// Points back to the parent folder; the tree holds references both ways.
        /// </summary>
        public FolderView ParentForSubFolder { get; set; }

        /// <summary>
        /// Anzeigenamen im Commander (Kann von der Sprache abhängig sein)
        /// </summary>
        public string UserFolderName { get; set; }
    }
}
