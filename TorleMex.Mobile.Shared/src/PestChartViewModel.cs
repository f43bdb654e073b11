/*
 * Builds a year-over-year monthly bar chart of one facility's pest activity and can export a
 * rendered chart as a PDF. Init loads the facility's pest activity once and filters it by pest
 * group into the requested date range and the same range one year earlier. It then picks a chart
 * converter by chart type and publishes the result through ChartingSummary.
 * ShowPestDetailChartView opens a one-month detail chart for the same location, group and type.
 * The view pushes image bytes in through write-only properties, and setting ChartImage turns on
 * CanShowPDF for the PDF command.
 */
using System;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using TorleMex.Mobile.Model;
using System.Linq;
using MvvmCross.Platform;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Pest;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.PDF;
using TorleMex.Mobile.Shared.Utilities;
using System.Windows.Input;

namespace TorleMex.Mobile.Shared
{
    public class PestChartViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
		IPlatformUtilities _platform;
        Location _location;
        /// <summary>
        /// Init sets the previous-period bounds exactly one year before the current ones, so a
        /// start of 2023-03-01 gives 2022-03-01. AddYears maps 29 February to 28 February.
        /// </summary>
        DateTime _startDatePrevious;
        DateTime _endDatePrevious;
        DateTime _startDate;
        DateTime _endDate;
        string _pestGroup;
        /// <summary>
        /// Init's switch handles "Catch", "Sighting" and "Evidence". Any other value leaves both
        /// series of the summary unset.
        /// </summary>
        string _chartType;
        PestChartingSummary _chartingSummary;
        public PestChartingSummary ChartingSummary {
            get {
                return _chartingSummary;
            }
            set {
                // Raising the change lets a bound chart redraw once Init assigns the finished
                // summary.
                _chartingSummary = value;
                RaisePropertyChanged(() => ChartingSummary);
            }
        }
        DateTime _detailStartDate;
		object context;
		byte[] _chartImage;
		byte[] _rtImage;
		byte[] _copeImage;
		bool _canShowPDF;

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

        /// <summary>
        /// PestGroup and ChartType raise no change notification. Init writes their backing fields
        /// directly.
        /// </summary>
        public string PestGroup
        {
            get { return _pestGroup; }
            set { _pestGroup = value; }
        }

        public string ChartType
        {
            get { return _chartType; }
            set { _chartType = value; }
        }

        public DateTime DetailStartDate
        {
            get { return _detailStartDate; }
            set { _detailStartDate = value; }
        }

        public PestChartViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities platform)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _platform = platform;
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it, and ChartingSummary stays
        /// unset until the repository call returns. If that call throws, CloseStickyNotifcation is
        /// never reached.
        /// </summary>
        public async void Init(PestChartParameter param)
        { 
            ShowStickyNotification("Processing...");
            _startDate = param.StartDate;
            _startDatePrevious = _startDate.AddYears(-1);
            // The Location holds only its Id, which ShowPestDetailChartView passes on later.
            _location = new Location();
            _location.Id = param.LocaitonId;
            _endDate = param.EndDate;
            _endDatePrevious = _endDate.AddYears(-1);
            _pestGroup = param.PestGroup;
            _chartType = param.ChartType;
            var facilityParamter = new List<KeyValuePair<string, string>>();
            facilityParamter.Add(new KeyValuePair<string, string>("facilityId", param.LocaitonId.ToString()));
            // One fetch serves both periods; every list below is filtered in memory from this
            // result.
            var pestActivity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(param.LocaitonId, facilityParamter);
            var currentPestActivity = new PestActivity();
                 // The lower date bound is inclusive and the upper exclusive, so a record noted exactly
                 // at EndDate is dropped. "Bait Station Activity" finds are never counted as catches.
                 currentPestActivity.PestFinds = pestActivity.PestFinds.Where(d => d.Pest != "Bait Station Activity" && 
                    d.NotedDate >= param.StartDate && d.NotedDate < param.EndDate && d.PestGroup == param.PestGroup).ToList();
                 // Evidence and sightings use the same window and group but do not skip "Bait
                 // Station Activity".
                 currentPestActivity.PestEvidence = pestActivity.PestEvidence.Where(d =>
                    d.NotedDate >= param.StartDate && d.NotedDate < param.EndDate && d.PestGroup == param.PestGroup).ToList();
                 currentPestActivity.PestSightings = pestActivity.PestSightings.Where(d =>
                    d.NotedDate >= param.StartDate && d.NotedDate < param.EndDate && d.PestGroup == param.PestGroup).ToList();

            var previousPestActivity = new PestActivity();             
            
			// The previous period applies the same exclusions and the same inclusive-lower,
			// exclusive-upper bounds, shifted back one year.
			previousPestActivity.PestFinds = pestActivity.PestFinds.Where(d => 
                d.Pest != "Bait Station Activity" && 
                d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious && d.PestGroup == param.PestGroup).ToList();
            previousPestActivity.PestEvidence = pestActivity.PestEvidence.Where(d => 
                d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious && d.PestGroup == param.PestGroup).ToList();
            previousPestActivity.PestSightings = pestActivity.PestSightings.Where(d => 
                d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious && d.PestGroup == param.PestGroup).ToList();
            var chartSummary = new PestChartingSummary();
            switch (_chartType)
            {
                case "Catch":
                    chartSummary.PestCaughtData = ChartDataConverters.CreateMonthlyPestBarChartData(currentPestActivity.PestFinds, Guid.Empty, param.StartDate,
                        param.EndDate, "");
                    chartSummary.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestBarChartData(previousPestActivity.PestFinds, Guid.Empty, _startDatePrevious,
                        _endDatePrevious, "");
                    break;
                case "Sighting":
                    chartSummary.PestCaughtData = ChartDataConverters.CreateMonthlyPestSightingBarChartData(currentPestActivity.PestSightings, Guid.Empty, param.StartDate,
                        param.EndDate, "");
                    chartSummary.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestSightingBarChartData(previousPestActivity.PestSightings, Guid.Empty, _startDatePrevious,
                        _endDatePrevious, "");
                    break;
                case "Evidence":
                    chartSummary.PestCaughtData = ChartDataConverters.CreateMonthlyPestEvidenceBarChartData(currentPestActivity.PestEvidence, Guid.Empty, param.StartDate,
                        param.EndDate, "");
                    chartSummary.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestEvidenceBarChartData(previousPestActivity.PestEvidence, Guid.Empty, _startDatePrevious,
                        _endDatePrevious, "");
                    break;
            }
            // The summary is assigned through the property only after it is complete, so a single
            // change notification carries both series.
            ChartingSummary = chartSummary;
            CloseStickyNotifcation();
        }

        public ICommand GoBack
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new MvxCommand(() => this.Close(this));
            }
        }

        public ICommand ShowPestDetailChart
        {
            get
            {
                return new MvxCommand(() => ShowPestDetailChartView());
            }
        }

        public void ShowPestDetailChartView()
        {
            var detailParameters = new PestChartParameter();
            detailParameters.LocaitonId = _location.Id;
            detailParameters.StartDate = _detailStartDate;
            detailParameters.PestGroup = _pestGroup;
            detailParameters.ChartType = _chartType;
            // The end bound is one second before the same day a month later. A DetailStartDate of
            // 2023-05-01 00:00:00 gives 2023-05-31 23:59:59. A start mid-month gives a window
            // running from that day.
            detailParameters.EndDate = _detailStartDate.AddMonths(1).Subtract(new TimeSpan(0, 0, 1));
            ShowViewModel<PestDetailChartViewModel>(detailParameters);
        }
        /// <summary>
        /// The platform's ShowPDF call receives this object unchanged.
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
                // The command reads ChartingSummary.ChartType, so it expects Init to have
                // finished. The PDF is written to memory first, then saved under the name
                // "Chart.pdf", and the returned path is opened.
                return new MvxCommand(() =>
                {
                    var converter = new ChartToPDF(_copeImage, _rtImage);
                    var stream = new System.IO.MemoryStream();
                    converter.Generate(_chartImage, ChartingSummary.ChartType, null, stream);
                    var path = _platform.SaveFile("Chart.pdf", stream.ToArray());
                    _platform.ShowPDF(Context, path, null);
                });
            }
        }
        
		/// <summary>
		/// This property is write-only. Any assignment, including null, sets CanShowPDF to true.
		/// </summary>
		public byte[] ChartImage {
			set {
				_chartImage = value;
				CanShowPDF = true;
			}
		}

		public byte[] RTImage {
			set {
				_rtImage = value;
			}
		}

		/// <summary>
		/// These bytes are stored in _copeImage, which becomes the first argument to ChartToPDF.
		/// </summary>
		public byte[] DallanixImage {
			set {
				_copeImage = value;
			}
		}
        
		/// <summary>
		/// The change notification lets a bound PDF button become enabled once a chart image
		/// arrives.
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
    }
}
