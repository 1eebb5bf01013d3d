/*
 * Shows the supported-platform data in a filterable grid. Show downloads the data through the
 * injected service, builds a DataTable from SupportedPlatforms and applies the current filter,
 * which becomes a RowFilter on the table's default view.
 */
using System;
using System.Data;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Models;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class SupportedPlatformsViewModel : TRBaseViewModel
    {
        private DataTable _dt;
        private DataView _dv;

        public ISupportedPlatformsService Service { get; }

        public SupportedPlatformsViewModel(ISupportedPlatformsService service) : base(false)
        {
            this.Service = service;

            // All four compare categories start enabled, so no family is hidden at first.
            Filter = new CompareFilter { InTarget = true, InBase = true, BothDiff = true, BothSame = true };
            UseFilterChangedOnSearch = true;
        }

        public void Show()
        {
            Service.Download(false);

            // If no items are available after the download, nothing is shown and HasData keeps its
            // previous value.
            if (SupportedPlatforms.Items != null)
            {
                _dt = SupportedPlatforms.CreateTable(null);

                OnFilterChanged();

                HasData = _dt.Rows.Count > 0;
                IsSelected = true;
                UiVisibility = Visibility.Visible;
            }
        }

        protected override void OnFilterChanged()
        {
            Logger.Default.WriteLine("Updating supported platforms grid filters");
            Logger.Default.Indent(true);
            var escSearchText = TRService.Default.EscSqlLikeValue(LastSearchText);
            // Takes the compare filter's expression with its CompareResultType column renamed to
            // the family column, then requires the escaped search text in the product name or OS
            // column. For search text abc, the second part reads (name like '%abc%') OR (os like
            // '%abc%'); empty text gives '%%'.
            SetDisplayData($"({Filter.Generate(null).Replace("CompareResultType", SupportedPlatforms.ColFamily)}) AND (({SupportedPlatforms.ColProductName} like '%{escSearchText}%') OR ({SupportedPlatforms.ColOs} like '%{escSearchText}%'))");
            Logger.Default.Indent(false);
            Logger.Default.WriteLine("Grid filters update completed");
        }

        public DataView DataView
        {
            get => _dv;
            private set => SetProperty(ref _dv, value);
        }

        public override void OnExportToCsv()
        {
        }

        public override void SetDisplayData(string filters)
        {
            // The table is rebuilt when it is missing or empty, so filtering before Show still has
            // a table to work on.
            if (_dt == null || _dt.Rows.Count == 0)
            {
                _dt = SupportedPlatforms.CreateTable(null);
            }

            DataView = _dt.DefaultView;
            DataView.RowFilter = filters;
        }
    }
}
