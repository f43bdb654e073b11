/*
 * Loads a facility's pest activity, keeps one pest group's finds, evidence and sightings inside a
 * date window, and turns the list for the chosen chart type into pie chart data. Init shows a
 * sticky notification, awaits the repository, filters in memory, stores the filtered records in
 * Activity and the pie data in ChartingSummary, then closes the notification. The platform view
 * pushes rendered images in through the write-only byte array setters. Setting ChartImage enables
 * the ShowPDF command, which combines those images, the chart type and the filtered finds into a
 * PDF that is saved and then opened through the platform utilities.
 */
using System;
using MvvmCross.Platform;
using TorleMex.Mobile.Model.V3.Activity;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using TorleMex.Mobile.Model.Pest;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.PDF;
using TorleMex.Mobile.Shared.Utilities;
using System.Windows.Input;

namespace TorleMex.Mobile.Shared
{
    public class PestDetailChartViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
		IPlatformUtilities _platform;
        /// <summary>
        /// Holds only the records that passed the filters in the last Init, not the full facility
        /// data.
        /// </summary>
        PestActivity _activity;
        DateTime _startDate;
        DateTime _endDate;
        PestChartingSummary _chartingSummary;
        string _pestGroup;
		byte[] _chartImage;
		byte[] _rtImage;
		byte[] _copeImage;
		bool _canShowPDF;
		object context;
        /// <summary>
        /// Unlike StartDate and EndDate, Activity and PestGroup raise no property change
        /// notification when set.
        /// </summary>
        public PestActivity Activity
        {
            get { return _activity; }
            set { _activity = value; }
        }

        public DateTime StartDate {
            get { return _startDate; }
            set {
                _startDate = value;
				RaisePropertyChanged(() => StartDate);
            }
        }

        public DateTime EndDate {
            get { return _endDate; }
            set {
                _endDate = value;
				RaisePropertyChanged(() => EndDate);
            }
        }

        public PestChartingSummary ChartingSummary {
            get {
                return _chartingSummary;
            }
            set {
                _chartingSummary = value;
                RaisePropertyChanged(() => ChartingSummary);
            }
        }

        public string PestGroup
        {
            get { return _pestGroup; }
            set { _pestGroup = value; }
        }

        public PestDetailChartViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities platform)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _platform = platform;
        }

        /// <summary>
        /// This is async void, so an exception from the repository leaves the "Processing..."
        /// notification showing.
        /// </summary>
        public async void Init(PestChartParameter param)
        {
            ShowStickyNotification("Processing...");
            // Init writes the backing fields directly, so these assignments raise no change
            // notification for StartDate or EndDate.
            _pestGroup = param.PestGroup;
            _startDate = param.StartDate;
            _endDate = param.EndDate;
            // The facility id reaches the repository twice, once as the first argument and once as
            // a "facilityId" key-value parameter.
            var facilityParamter = new List<KeyValuePair<string, string>>();
            facilityParamter.Add(new KeyValuePair<string, string>("facilityId", param.LocaitonId.ToString()));
            // The whole facility data set is fetched and then narrowed here, so a longer history
            // means more records to filter on each Init.
            var pestActivity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(param.LocaitonId, facilityParamter);
            var currentPestActivity = new PestActivity();
                 // These use the same bounds and exclusions as the comparison chart. A find noted
                 // exactly at the month start is therefore shown.
                 currentPestActivity.PestFinds = pestActivity.PestFinds.Where(d => d.Pest != "Bait Station Activity" && 
                    d.NotedDate >= param.StartDate && d.NotedDate < param.EndDate && d.PestGroup == param.PestGroup).ToList();
                 currentPestActivity.PestEvidence = pestActivity.PestEvidence.Where(d =>
                    d.NotedDate >= param.StartDate && d.NotedDate < param.EndDate && d.PestGroup == param.PestGroup).ToList();
                 currentPestActivity.PestSightings = pestActivity.PestSightings.Where(d =>
                    d.NotedDate >= param.StartDate && d.NotedDate < param.EndDate && d.PestGroup == param.PestGroup).ToList();
            // The filtered activity is kept because ShowPDF passes its PestFinds into the PDF,
            // whatever the chart type.
            Activity = currentPestActivity;
            var chartSummary = new PestChartingSummary();
            // ChartType is stored on the summary because ShowPDF reads it from there when building
            // the PDF.
            chartSummary.ChartType = param.ChartType;
            // An unknown chart type leaves MonthlyDetailData null.
            switch (param.ChartType)
            {
                // Each case reads only the filtered list that matches its type. For example,
                // "Sighting" builds the pie from PestSightings alone.
                case "Catch":
                    chartSummary.MonthlyDetailData = ChartDataConverters.CreatePestFindPieChartData(currentPestActivity.PestFinds, Guid.Empty);
                    break;
                case "Sighting":
                    chartSummary.MonthlyDetailData = ChartDataConverters.CreatePestSightingPieChartData(currentPestActivity.PestSightings, Guid.Empty);
                    break;
                case "Evidence":
                    chartSummary.MonthlyDetailData = ChartDataConverters.CreatePestEvidencePieChartData(currentPestActivity.PestEvidence, Guid.Empty);
                    break;

            }
            // Assigning through the property raises one change, after MonthlyDetailData is already
            // built.
            ChartingSummary =  (chartSummary);
            CloseStickyNotifcation();
        }

        public ICommand GoBack
        {
            get
            {
                // A new command is created on every read of GoBack. Each one closes this view
                // model.
                return new MvxCommand(() => this.Close(this));
            }
        }
        
		public byte[] ChartImage {
			set {
				_chartImage = value;
				// Assigning the rendered chart is what enables PDF export.
				CanShowPDF = true;
			}
		}

		/// <summary>
		/// RTImage and DallanixImage are write-only. Their bytes are read only when ShowPDF builds
		/// the converter, which takes the DallanixImage bytes first.
		/// </summary>
		public byte[] RTImage {
			set {
				_rtImage = value;
			}
		}

		public byte[] DallanixImage {
			set {
				_copeImage = value;
			} 
		}

		/// <summary>
		/// Starts false and is set to true only by the ChartImage setter. Nothing in this class
		/// resets it.
		/// </summary>
		public bool CanShowPDF {
			get {
				return _canShowPDF;
			}
			set {
				_canShowPDF = value;
				RaisePropertyChanged (() => CanShowPDF);
			}
		}
		/// <summary>
		/// Context is opaque to this class. It is handed unchanged to the platform's ShowPDF.
		/// </summary>
		public object Context
		{
			get;
			set;
		}

        public ICommand ShowPDF
        {
            get
            {
                return new MvxCommand(() =>
                {
                    var converter = new ChartToPDF(_copeImage, _rtImage);
                    // The whole PDF is built in memory. ToArray copies the written bytes out for
                    // SaveFile.
                    var stream = new System.IO.MemoryStream();
                    // Activity is null until Init completes. Running this command earlier would
                    // throw.
                    converter.Generate(_chartImage, ChartingSummary.ChartType, Activity.PestFinds, stream);
                    // Every export saves as "Chart.pdf", replacing any earlier export.
                    var path = _platform.SaveFile("Chart.pdf", stream.ToArray());
                    // The path returned by SaveFile is the one opened. The third argument is
                    // always null here.
                    _platform.ShowPDF(Context, path, null);
                });
            }
        }
    }
}
