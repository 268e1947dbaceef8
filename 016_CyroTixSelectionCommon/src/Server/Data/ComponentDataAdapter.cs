namespace CyroTix.Selection.Common.Server.Data
{
    using System;
    using System.Xml.Serialization;

    using JetBrains.Annotations;

    using CyroTix.MultiLang;
    using CyroTix.Selection.Common.Components;

    [Serializable]
    public abstract class ComponentDataAdapter<TComponent> : IComponentData where TComponent : ComponentDataAdapter<TComponent>
    {
        /// <summary>
        /// The type info is cloned so that later changes to the caller's instance do not leak into
        /// this component. The name is copied through the Name setter.
        /// </summary>
        protected ComponentDataAdapter(
            Guid id,
            [NotNull] MultiLangString name,
            bool isStandardComponent,
            [NotNull] SelectionComponentTypeInfo selectionComponentTypeInfo,
            bool @dynamic,
            int? packageId)
            : this(id)
        {
            this.Name = name;
            this.IsStandardComponent = isStandardComponent;
            this.Dynamic = @dynamic;
            this.PackageId = packageId;
            this.SelectionComponentTypeInfo = (SelectionComponentTypeInfo)selectionComponentTypeInfo.Clone();
        }

        protected ComponentDataAdapter(Guid id)
        {
            this.Id = id;
        }

        protected ComponentDataAdapter()
        {
        }

        [XmlIgnore]
        public abstract MultiLangString NameOfDefaultComponent { get; }

        public abstract override bool Equals(object obj);

        public abstract override int GetHashCode();

        #region Impl of IComponentData

        public Guid Id { get; set; }
        private MultiLangString _name;
        public MultiLangString Name
        {
            // This getter never returns null. On first read with no stored name it creates and
            // caches an empty MultiLangString.
            get => this._name ?? (this._name = new MultiLangString("", false));
            set
            {
                // The setter always builds a new MultiLangString and copies the incoming languages
                // into it, so the caller's instance is never stored.
                this._name = new MultiLangString();
                this._name.CopyFromIfEmpty(value);
            }
        }

        private string _preName;

        [XmlIgnore]
        public string PreName => this._preName ?? (this._preName = $"{this.SelectionComponentTypeInfo.GetSeltypeName()}:");

        /// <summary>
        /// Used for export and import. Defines the selection "type", which can be selection, fieldset, outputset and filterset
        /// </summary>
        public string SelectionTypeId
        {
            get { return this.SelectionComponentTypeInfo.ToString(); }
            // Setting this string rebuilds SelectionComponentTypeInfo from it. This is how the XML
            // round trip restores the type info, since the object property itself is XmlIgnore.
            set { this.SelectionComponentTypeInfo = new SelectionComponentTypeInfo(value); }
        }

        [XmlIgnore]
        public SelectionComponentTypeInfo SelectionComponentTypeInfo { get; set; }

        /// <summary>
        /// Gets the main table.
        /// </summary>
        [XmlIgnore]
        public int MainTable => this.SelectionComponentTypeInfo.GetMainTable();

        /// <summary>
        /// Gets the trans table.
        /// </summary>
        [XmlIgnore]
        public int TransTable => this.SelectionComponentTypeInfo.GetTransTable();

        /// <summary>
        /// Gets or sets a value indicating whether dynamic.
        /// </summary>
        [XmlIgnore]
        public bool Dynamic { get; set; }

        public bool IsStandardComponent { get; set; }

        public int? PackageId { get; set; }

        public bool IsFavorite { get; set; }

        public string FavIcon { get; set; }
        #endregion

        [XmlIgnore]
        public string UserCanDeleteMessage { get; set; }

        /// <summary>
        /// The user can delete message ignore package id.
        /// </summary>
        [XmlIgnore]
        public string UserCanDeleteMessageIgnorePackageId { get; set; }

        /// <summary>
        /// The user can save message.
        /// </summary>
        [XmlIgnore]
        public string UserCanSaveMessage { get; set; }

        /// <summary>
        /// The user can save message ignore package id.
        /// </summary>
        [XmlIgnore]
        public string UserCanSaveMessageIgnorePackageId { get; set; }

        /// <summary>
        /// The user can change is standard component message.
        /// </summary>
        [XmlIgnore]
        public string UserCanChangeIsStandardComponentMessage { get; set; }

        /// <summary>
        /// Gets is the packagehashcode.
        /// </summary>
        /// <returns>Is the package hashcode.</returns>
        public virtual int GetPackageHashcode()
        {
            // By default the package hash equals the full hash. Subclasses override this when some
            // members must not take part in it.
            return this.GetHashCode();
        }

        protected bool EqualsBase(object obj)
        {
            var componentDataAdapter = obj as ComponentDataAdapter<TComponent>;
            if (componentDataAdapter == null)
            {
                return false;
            }

            // Equality writes back to the object: a null FavIcon becomes "" on this instance. Null
            // and "" on the other side compare equal.
            if (this.FavIcon == null)
            {
                this.FavIcon = "";
            }

            // Dynamic and IsStandardComponent differ here. IsStandardComponent is part of equality
            // but not of GetHashCodeBase. Dynamic is in neither.
            return
                this.Id.Equals(componentDataAdapter.Id)
                    && this.Name.EqualsInAllLanguages(componentDataAdapter.Name)
                    && this.IsStandardComponent.Equals(componentDataAdapter.IsStandardComponent)
                    && this.SelectionComponentTypeInfo.Equals(componentDataAdapter.SelectionComponentTypeInfo)
                    && this.PackageId.Equals(componentDataAdapter.PackageId)
                    && this.IsFavorite.Equals(componentDataAdapter.IsFavorite)
                    && this.FavIcon.Equals(componentDataAdapter.FavIcon ?? "");
        }

        protected int GetHashCodeBase()
        {
            if (this.FavIcon == null)
            {
                this.FavIcon = "";
            }

            // The members are combined with XOR, so equal values cancel out. For example, two
            // identical component hashes XORed together give 0.
            return this.Id.GetHashCode() ^
                   this.Name.GetPackageHashCode() ^
                   this.SelectionComponentTypeInfo.GetHashCode() ^
                   this.PackageId.GetHashCode() ^
                   this.IsFavorite.GetHashCode() ^
                   this.FavIcon.GetHashCode();
        }

        /// <summary>
        /// Export any appendant files which are created during this component. E.g. images, videos
        /// </summary>
        /// <param name="directory">
        /// The directory.
        /// </param>
        public virtual void ExportAppendantFiles(string directory, bool local)
        {
        }

        /// <summary>
        /// Import appendant files from a directory.
        /// </summary>
        /// <param name="directory">
        /// The directory.
        /// </param>
        public virtual void ImportAppendantFiles(string directory)
        {
        }
    }
}
