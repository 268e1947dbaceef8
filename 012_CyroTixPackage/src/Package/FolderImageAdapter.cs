/*
 * Abstract serializable tree node: each node holds an ImageCacheSize, its child nodes and an
 * expanded flag.
 */
using System;
using System.Collections.Generic;
using CyroTix.Shared.Controls.DrawingContext;

namespace CyroTix.Package.Package
{
    [Serializable]
    public abstract class FolderImageAdapter
    {
        public ImageCacheSize Name { get; set; }
        public List<FolderImageAdapter> Children { get; set; }

        public bool IsExpanded { get; set;}
    }
}
