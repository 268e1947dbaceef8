/*
 * A horizontal pager made of first, previous, next and last buttons around a "page X of Y" label.
 * Page size and total count come from PagingSettings, and every CurrentPage assignment refreshes
 * the label and raises both PropertyChanged and CurrentPageChanged.
 */
using System;
using Xamarin.Forms;
using CyroTix.MultiLang;
using CyroTix.Selection.Common.Data;

namespace CyroTix.Mobile.UI.Controls
{
    public class PagingControl : StackLayout
    {
        private int _currentPage;
        private int _lastPage;
        private readonly int _pageSize;
        private int _totalCount;

        /// <summary>
        /// The last page is the ceiling of total divided by page size, with a minimum of 1. For
        /// example, 25 items at size 10 gives (25 + 9) / 10 = 3, and 0 items gives 0, raised to 1.
        /// Page size must be positive. Setting this does not refresh the label; that only happens
        /// on the next CurrentPage assignment.
        /// </summary>
        public int TotalCount
        {
            get => _totalCount;
            set
            {
                _totalCount = value;
                _lastPage = (_totalCount + _pageSize - 1) / _pageSize;
                if (_lastPage == 0)
                {
                    _lastPage = 1;
                }
            }
        }

        public int CurrentPage
        {
            get => _currentPage;
            // No clamping happens here: callers setting this directly must keep it within
            // 1.._lastPage. The buttons fire the event even when the page does not change, for
            // example "|<" while already on page 1.
            set
            {
                int old = _currentPage;
                _currentPage = value;
                _currentPageInfoLabel.Text = LangHelper.T("8752#Seite {0} von {1}", _currentPage, _lastPage);
                OnPropertyChanged(nameof(CurrentPage));
                CurrentPageChanged?.Invoke(this, new ValueChangedEventArgs(old, _currentPage));
            }
        }

        public event EventHandler<ValueChangedEventArgs> CurrentPageChanged;

        /// <summary>
        /// The field initializer runs before the constructor body, so the CurrentPage assignment in
        /// the constructor can already write to this label.
        /// </summary>
        private readonly Label _currentPageInfoLabel = new Label {VerticalTextAlignment = TextAlignment.Center};
        public PagingControl(PagingSettings pagingSettings)
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Center;
            // The order matters. _pageSize must be set before TotalCount, whose setter divides by
            // it, and TotalCount must be set before CurrentPage, so the first label shows the
            // right last page.
            _pageSize = pagingSettings.PageSize;
            TotalCount = pagingSettings.TotalCount;
            CurrentPage = 1;
            Button firstButton = new Button
            {
                Text = "|<"
            };
            firstButton.Clicked += (_, __) => { CurrentPage = 1; };
            Children.Add(firstButton);
            Button prevButton = new Button
            {
                Text = "<"
            };
            // The guards stop at page 1 and at _lastPage, so "<" and ">" never leave the valid
            // range.
            prevButton.Clicked += (_, __) =>
            {
                if (CurrentPage != 1)
                {
                    CurrentPage = CurrentPage - 1;
                }
            };
            Children.Add(prevButton);
            Children.Add(_currentPageInfoLabel);
            Button nextButton = new Button();
            nextButton.Text = ">";
            nextButton.Clicked += (_, __) =>
            {
                if (CurrentPage != _lastPage)
                {
                    CurrentPage = CurrentPage + 1;
                }
            };
            Children.Add(nextButton);
            Button lastPageButton = new Button
            {
                Text = ">|"
            };
            lastPageButton.Clicked += (_, __) => { CurrentPage = _lastPage; };
            Children.Add(lastPageButton);
        }
    }
}
