/*
 * A view model for an Android pest chart that opens a one-month detail chart. Init keeps only the
 * location id from the incoming parameter and shows a "Processing..." sticky notification. The
 * bound PestGroup, ChartType and DetailStartDate values, with that id, are copied into a new
 * parameter when ShowPestDetailChart runs.
 */
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.Pest;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using System;
using System.Windows.Input;
namespace TorleMex.Mobile.Shared
{
    public class AndroidPestChartViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private Location _location;
        private DateTime _startDatePrevious;
        private DateTime _endDatePrevious;
        private DateTime _startDate;
        private DateTime _endDate;
        private string _pestGroup;
        private string _chartType;
        private PestChartingSummary _chartingSummary;
        private DateTime _detailStartDate;

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; RaisePropertyChanged(()=>StartDate); }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value;RaisePropertyChanged(() => EndDate); }
        }
        public string PestGroup
        {
            get { return _pestGroup; }
            // PestGroup, ChartType and DetailStartDate raise no property change when set. They are
            // only read when the detail parameter is built.
            set { _pestGroup = value; }
        }
        public string ChartType
        {
            get { return _chartType; }
            set{_chartType = value; }
        }
        public PestChartingSummary ChartingSummary
        {
            get { return _chartingSummary; }
            set { _chartingSummary = value; RaisePropertyChanged(()=> ChartingSummary); }
        }
        public DateTime DetailStartDate
        {
            get { return _detailStartDate; }
            set { _detailStartDate = value; }
        }
        #region "Constructor & Init"
        public AndroidPestChartViewModel(IMvxMessenger messenger,
            IUpdatingRepository updatingRepository)
        {
           
            _updatingRepository = updatingRepository;
            _messenger = messenger;

        }
        /// <summary>
        /// Only the id is copied into a new Location; LocaitonId is the parameter's own property
        /// name.
        /// </summary>
        public void Init(PestChartParameter param)
        {
            ShowStickyNotification("Processing...");
            _location = new Location();
            _location.Id = param.LocaitonId;
        }
        #region "Commands"
        public ICommand GoBack
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>
                {
                    Close(this);
                });
            }
        }

        public ICommand ShowPestDetailChart
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(()=>
                {
                    ShowPestDetailChartView();
                });
            }
        }
        /// <summary>
        /// Builds the parameter for PestDetailChartViewModel from the stored location id and the
        /// bound group, type and start date.
        /// </summary>
        private void ShowPestDetailChartView()
        {
            var param = new PestChartParameter();
            param.LocaitonId = _location.Id;
            param.StartDate = _detailStartDate;
            param.PestGroup = _pestGroup;
            param.ChartType = _chartType;
            var endDate = _detailStartDate.AddMonths(1);

            // The end is one month after the start, minus one second. For example, a start of 1
            // March 00:00:00 gives an end of 31 March 23:59:59.
            param.EndDate = endDate.Subtract(new TimeSpan(0, 0, 1));
            ShowViewModel<PestDetailChartViewModel>(param);
        }
        #endregion
        #endregion
    }
}
