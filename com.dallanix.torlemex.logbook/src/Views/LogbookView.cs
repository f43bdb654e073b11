/*
 * For each device group in the view model's chart data, draws a bar chart comparing monthly totals
 * for last year and this year. Under each chart are month spinners that open the detail screen for
 * the chosen month. BuildCharts is called on creation, resume and focus gain, and whenever
 * ChartData changes. It fills the chart container only when data exists and the container is
 * empty, and OnPause empties the container so the next call rebuilds it. A static lock makes the
 * empty check and the filling a single step. CreateSpinner turns a chosen month into a date-range
 * parameter and runs the view model's detail command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.dallanix.torlemex.logbook.Platform;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Binding.Droid.Views;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.ViewModels;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Themes;
using Color = Android.Graphics.Color;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "TorleMex")]
	public class LogbookView : NotificationMvxActivity
	{
		/// <summary>
		/// Cast with as, so this is null for any other view model type; the handlers below use it
		/// without a null check.
		/// </summary>
		public LogbookViewModel LogbookViewModel =>
			ViewModel as LogbookViewModel;

		private List<StackedBarChartData> chartDataCurrent;
		private List<StackedBarChartData> chartDataPrevious;
		/// <summary>
		/// Distinct group names from the latest build, in chart order.
		/// </summary>
		private List<string> deviceTypesList;
		/// <summary>
		/// Static, so every LogbookView instance shares this one lock.
		/// </summary>
		private static readonly object lck = new object();

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.LogbookView);

			// Subscribed here and removed in OnDestroy, so charts rebuild on ChartData changes
			// while the activity lives.
			LogbookViewModel.PropertyChanged += PropertyChanged;
		}

		private void PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Matched as a literal string; if the view model property is renamed, rebuilds on data
			// change stop.
			if (e.PropertyName == "ChartData")
			{
				BuildCharts();
			}
		}

		protected override void OnDestroy()
		{
			LogbookViewModel.PropertyChanged -= PropertyChanged;
			base.OnDestroy();
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				// BuildCharts returns at once while ChartData is still null; data set later
				// reaches the screen through PropertyChanged.
				ViewModel.Start();
				BuildCharts();
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			//clear charts
			var parentLayout = FindViewById<LinearLayout>(Resource.Id.droplistlayout);
			// Count is read once and index 0 is removed on each pass, because each removal shifts
			// the remaining children down; for example, 6 children take 6 removals of index 0.
			var count = parentLayout.ChildCount;
			for (var i = 0; i < count; i++)
			{
				parentLayout.RemoveViewAt(0);
			}
		}

		protected override void OnResume()
		{
			base.OnResume();

			// BuildCharts draws only into an empty container, as OnPause leaves it; the loop below
			// then removes every child present.
			BuildCharts();

			//clear charts
			var parentLayout = FindViewById<LinearLayout>(Resource.Id.droplistlayout);
			parentLayout.ForceLayout();

			var count = parentLayout.ChildCount;
			for (var i = 0; i < count; i++)
			{
				parentLayout.RemoveViewAt(0);
			}
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			BuildCharts();
		}

		private void BuildCharts()
		{
			var parentLayout = FindViewById<LinearLayout>(Resource.Id.droplistlayout);
			var dateView = FindViewById<TextView>(Resource.Id.testDate);
			lock (lck)
			{
				// Makes repeated calls harmless: with no data nothing is drawn, and a non-empty
				// container means the charts are already built.
				if (LogbookViewModel.ChartData == null || parentLayout.ChildCount != 0)
					return;

				var deviceTypes = new List<string>();
				deviceTypes.AddRange(LogbookViewModel.ChartData.PestFindPrevious.Select(d => d.DataGroup).Distinct());
				deviceTypes.AddRange(LogbookViewModel.ChartData.PestFindCurrent.Select(d => d.DataGroup).Distinct());
				// Last year's groups come first, then any new ones from this year; for example,
				// previous A,B and current B,C give A,B,C, one chart each in that order.
				deviceTypesList = deviceTypes.Distinct().ToList();

				//Loop through Device Types
				foreach (var deviceType in deviceTypesList)
				{
					Spinner dropDownPrevious = null;
					Spinner dropDownCurrent = null;
					// Each year's rows for this group keep their source order, which becomes the
					// order of the bars.
					var selectedCurrent = LogbookViewModel.ChartData.PestFindCurrent.Where(d => d.DataGroup == deviceType).ToList();
					var selectedPrevious = LogbookViewModel.ChartData.PestFindPrevious.Where(d => d.DataGroup == deviceType).ToList();

					var chart = new TChart(this);
					new ClassicTheme(chart.Chart).Apply();

					// Zoom and panning are switched off, so the fixed axis range set below stays
					// as drawn.
					chart.Zoom.Style = ZoomStyles.InChart;
					chart.Panning.Allow = ScrollModes.None;
					chart.Panning.Active = false;
					chart.Zoom.Allow = false;
					chart.Clickable = true;

					chart.Header.Text = deviceType + "\nNumber of Devices/Visits Over Threshold";
					chart.Header.Font.Color = System.Drawing.Color.Black;
					chart.Header.Visible = true;
					chart.Header.Font.Size = 15;
					chart.Legend.Font.Size = 15;
					chart.Legend.HorizMargin = 10;
					chart.Legend.Alignment = LegendAlignments.Bottom;

					var widthOfChart = parentLayout.Width;
					// An unmeasured container reports width 0; -1 equals MatchParent in Android
					// layout params, so the chart then fills the parent's width when added.
					if (widthOfChart == 0) widthOfChart = -1;

					// Fits the scroll view less twice the date label, e.g. 1200 - 2 × 50 = 1100
					// pixels; the cast requires the container's parent to be a ScrollView.
					var height = ((ScrollView)parentLayout.Parent).Height - dateView.Height * 2;
					if (height == 0) height = -1;

					chart.Layout(0, 0, widthOfChart, height);
					chart.Footer.Visible = false;
					chart.SubFooter.Visible = false;
					
					// Maximum of the monthly sums the bars show for the previous year; 0 when there
					// is no data.
					var max1 = 0;
					if (selectedPrevious.Count > 0)
					{
						max1 = selectedPrevious.Select(t => t.Values.Sum()).Max();
					}

					//Series for previous year
					var series1 = new Bar { Marks = { Style = MarksStyles.Value, Visible = false }, Title = (DateTime.Now.Year - 1).ToString() };
					chart.Series.Add(series1);
					foreach (var data in selectedPrevious)
					{
						// Bar height is the sum of the month's values; for example, values 2, 3
						// and 1 give a bar of 6 labelled with that month.
						var y = data.Values.Sum();
						series1.Add(y, data.Month);
					}

					if (selectedPrevious.Count > 0)
					{
						//Build Spinner for previous year
						var previousMonths = selectedPrevious.Where(w => w.Values.Sum() > 0).Select(s => s.Month).Distinct().ToList();
						// The type id is taken from the first row of the group.
						dropDownPrevious = CreateSpinner(DateTime.Now.AddYears(-1).Year, deviceType, selectedPrevious[0].DeviceTypeId, previousMonths);
					}

					//Series for Current year
					var series2 = new Bar { Marks = { Style = MarksStyles.Value, Visible = false }, Title = DateTime.Now.Year.ToString() };
					chart.Series.Add(series2);
					var max2 = 0;
					if (selectedCurrent.Count > 0)
					{
						max2 = selectedCurrent.Select(t => t.Values.Sum()).Max();
					}
					foreach (var data in selectedCurrent)
					{
						var y = data.Values.Sum();
						series2.Add(y, data.Month);
					}

					if (selectedCurrent.Count > 0)
					{
						//Build Spinner for current year
						var currentMonths = selectedCurrent.Where(w => w.Values.Sum() > 0).Select(s => s.Month).Distinct().ToList();
						dropDownCurrent = CreateSpinner(DateTime.Now.Year, deviceType, selectedCurrent[0].DeviceTypeId, currentMonths);
					}

                    chart.Aspect.View3D = false;

					// Both years share one scale built from the larger maximum; for example, 12
					// and 17 give ChartConfig(17).
					var chartConfig = new ChartConfig(Math.Max(max1, max2));

					chart.Axes.Bottom.Labels.Font.Size = 15; //Adjust Month Label Axis Text Size
					chart.Axes.Left.FixedLabelSize = true;
					chart.Axes.Left.Labels.Font.Size = 15; //Adjust Left Label Axis Text Size
					chart.Axes.Left.Labels.Style = AxisLabelStyle.Auto;
                    chart.Axes.Left.CalcLabelStyle();
					// With automatic scaling off, the left axis uses ChartConfig's Maximum,
					// Minimum and Interval rather than fitting each series.
					chart.Axes.Left.Automatic = false;
                    chart.Axes.Left.Maximum = chartConfig.Maximum;
                    chart.Axes.Left.Minimum = chartConfig.Minimum;
                    chart.Axes.Left.Increment = chartConfig.Interval;
					     
					series1.Marks.Font.Size = 15; //Adjust Previous Year Inner Text Size
                    series2.Marks.Font.Size = 15; //Adjust Current Year Inner Text Size

					// For each group the container receives the chart, then a white vertical block
					// with one label-and-spinner row per year that has data (last year first),
					// then a 10-pixel gap.
					parentLayout.AddView(chart, widthOfChart, height);
					var layout = new LinearLayout(this);
					layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
					layout.Orientation = Orientation.Vertical;
					layout.SetBackgroundColor(Color.White);
					if (dropDownPrevious != null)
					{
						var textview = new TextView(this);
						textview.SetTextAppearance(this, Android.Resource.Style.TextAppearanceLarge);
						textview.SetTypeface(null, TypefaceStyle.Bold);
						textview.SetTextColor(Color.Black);
						textview.Text = DateTime.Now.AddYears(-1).Year + " detail: ";
						var spinnerLayout = new LinearLayout(this);
						spinnerLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
						spinnerLayout.Orientation = Orientation.Horizontal;
						spinnerLayout.SetGravity(GravityFlags.CenterHorizontal);
						spinnerLayout.AddView(textview);
						spinnerLayout.AddView(dropDownPrevious);
						layout.AddView(spinnerLayout);
					}
					if (dropDownCurrent != null)
					{
						var textview = new TextView(this);
						textview.SetTextAppearance(this, Android.Resource.Style.TextAppearanceLarge);
						textview.SetTypeface(null, TypefaceStyle.Bold);
						textview.SetTextColor(Color.Black);
						textview.Text = DateTime.Now.Year + " detail: ";
						var spinnerLayout = new LinearLayout(this);
						spinnerLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
						spinnerLayout.Orientation = Orientation.Horizontal;
						spinnerLayout.SetGravity(GravityFlags.CenterHorizontal);
						spinnerLayout.AddView(textview);
						spinnerLayout.AddView(dropDownCurrent);
						layout.AddView(spinnerLayout);
					}
					parentLayout.AddView(layout);

					var space = new Space(this);
					space.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 10);
					parentLayout.AddView(space);
				}
			}

			// Marks the container for a new layout pass after its children changed.
			parentLayout.ForceLayout();
		}

		private Spinner CreateSpinner(int year, string deviceType, Guid deviceTypeId, List<string> months)
		{
			var dropdown = new Spinner(this);
			// Inserts the prompt into the caller's list, which the adapter then shows, so spinner
			// position n reads months[n] and position 0 is the prompt.
			months.Insert(0, "Select Month");
			var adapter = new ArrayAdapter(this, Resource.Layout.SpinnerLayout, months);
			adapter.SetDropDownViewResource(Resource.Layout.SpinnerGridItem);
			dropdown.Tag = deviceType;
			dropdown.ItemSelected += (sender, e) =>
			{
				// Position 0 is also reported when the spinner first lays out and after the reset
				// below, so those events do nothing.
				if (e.Position == 0)
				{
					return;
				}
				var month = months[e.Position];
				// Parsed exactly, in the culture that wrote the month label, with the year; the range ends
				// one second before the next month, e.g. 1 March 00:00:00 to 31 March 23:59:59.
				var startDate = DateTime.ParseExact($"{month}-1-{year} 00:00:00", "MMM-d-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
				var endDate = startDate.AddMonths(1).AddSeconds(-1);
				var parameter = new TorleMex.Mobile.Model.Parameters.DeviceTypeActivityParameter()
				{
					DeviceTypeId = deviceTypeId,
					StartDate = startDate,
					EndDate = endDate
				};
				// Set before ShowDeviceTypeDetail executes, so the view model already holds this
				// month's range when the command runs.
				LogbookViewModel.DeviceActivityParameter = parameter;
				// After the command, the spinner returns to the prompt so the same month can be
				// picked again.
				LogbookViewModel.ShowDeviceTypeDetail.Execute();
				(sender as Spinner).SetSelection(0);
			};
			dropdown.Adapter = adapter;
			return dropdown;
		}
	}
}
