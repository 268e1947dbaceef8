/*
 * Concrete tree node that adds only a non-null, empty Children list.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class ImageView: FolderImageAdapter
    {
        public ImageView()
        {
            Children = new List<FolderImageAdapter>();
        }
    }
}
