/*
 * Holds one document's identifiers, names, path, reader, image and history as bindable properties,
 * so each assignment through a setter goes through SetValue and lets bound views refresh. The
 * string properties default to an empty string while the reader, image and history default to
 * null, so views bound to them must cope with null until they are set.
 */
#region Using

using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    public class DocumentViewModel : BindableObject
    {
        /// <summary>
        /// Defaults to Guid.Empty until a value is assigned.
        /// </summary>
        public static readonly BindableProperty DocumentGuIdProperty = BindableProperty.Create(
            "DocumentGuId", typeof(Guid), typeof(DocumentViewModel), default(Guid));

        /// <summary>
        /// Defaults to an empty string rather than null, as do the other three string properties
        /// below, so string bindings never see null unless null is assigned explicitly.
        /// </summary>
        public static readonly BindableProperty DocumentIdProperty = BindableProperty.Create(
            "DocumentId", typeof(string), typeof(DocumentViewModel), "");

        public static readonly BindableProperty FileNameProperty = BindableProperty.Create(
            "FileName", typeof(string), typeof(DocumentViewModel), "");

        public static readonly BindableProperty OriginalFileNameProperty = BindableProperty.Create(
            "OriginalFileName", typeof(string), typeof(DocumentViewModel), "");

        public static readonly BindableProperty FilePathProperty = BindableProperty.Create(
            "FilePath", typeof(string), typeof(DocumentViewModel), "");

        /// <summary>
        /// No default value is given here or for the image and history below, so their getters
        /// return null until set.
        /// </summary>
        public static readonly BindableProperty ReaderDocumentProperty = BindableProperty.Create(
            "ReaderDocument", typeof(StateTableReader), typeof(DocumentViewModel));

        public static readonly BindableProperty DocumentImageSourceProperty = BindableProperty.Create(
            "DocumentImageSource", typeof(ImageSource), typeof(DocumentViewModel));

        public static readonly BindableProperty DocumentHistoryProperty = BindableProperty.Create(
            "DocumentHistory", typeof(List<DocumentHistoryViewModel>), typeof(DocumentViewModel));

        public Guid DocumentGuId
        {
            get => (Guid) GetValue(DocumentGuIdProperty);
            set => SetValue(DocumentGuIdProperty, value);
        }

        public string DocumentId
        {
            get => (string) GetValue(DocumentIdProperty);
            set => SetValue(DocumentIdProperty, value);
        }

        public string FileName
        {
            get => (string) GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        public string OriginalFileName
        {
            get => (string) GetValue(OriginalFileNameProperty);
            set => SetValue(OriginalFileNameProperty, value);
        }

        public string FilePath
        {
            get => (string) GetValue(FilePathProperty);
            set => SetValue(FilePathProperty, value);
        }

        public StateTableReader ReaderDocument
        {
            get => (StateTableReader) GetValue(ReaderDocumentProperty);
            set => SetValue(ReaderDocumentProperty, value);
        }

        public ImageSource DocumentImageSource
        {
            get => (ImageSource) GetValue(DocumentImageSourceProperty);
            set => SetValue(DocumentImageSourceProperty, value);
        }

        /// <summary>
        /// Replacing the whole list notifies bindings; adding or removing items in the existing
        /// List does not, because SetValue sees the same reference and List raises no change
        /// events.
        /// </summary>
        public List<DocumentHistoryViewModel> DocumentHistory
        {
            get => (List<DocumentHistoryViewModel>) GetValue(DocumentHistoryProperty);
            set => SetValue(DocumentHistoryProperty, value);
        }
    }
}
