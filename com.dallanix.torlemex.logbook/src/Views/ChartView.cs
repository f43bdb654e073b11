/*
 * Draws a TeeChart bar chart that compares monthly totals for the view model's DeviceType between
 * the previous and current year. OnViewModelSet hides the title bar and loads the layout. Every
 * time the window gains focus, the view model's Start runs and BuildChart then rebuilds the whole
 * chart. BuildChart filters ChartData to the matching rows and turns each row into one bar, giving
 * two series. It fixes the left axis from the tallest bar, then swaps the new chart into
 * linearMyChart in place of the one kept in _chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Droid.Views;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using com.dallanix.torlemex.logbook.Platform;
using com.dallanix.torlemex.logbook.Platform.Activities;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.ViewModels;
using Steema.TeeChart;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Themes;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "ChartView")]
	public class ChartView : NotificationMvxActivity
	{
		private ChartViewModel ChartViewModel => ViewModel as ChartViewModel;

		/// <summary>
		/// The chart currently shown in linearMyChart, kept so the next BuildChart can remove it
		/// before adding its replacement; null until the first build.
		/// </summary>
		private TChart _chart;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
		}

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			// The title feature must be requested before SetContentView, because Android rejects
			// feature requests once content has been added.
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.ChartView);
		}
		private void BuildChart()
		{
			LinearLayout mainLayout = FindViewById<LinearLayout>(Resource.Id.linearMyChart);

			var deviceTypes = new List<string>();

			// Device types are gathered from both years and de-duplicated, but the series below are
			// filled from the rows whose DataGroup equals the device type.
			deviceTypes.AddRange(ChartViewModel.LogbookViewModel.ChartData.PestFindPrevious.Select(d => d.DataGroup).Distinct());
			deviceTypes.AddRange(ChartViewModel.LogbookViewModel.ChartData.PestFindCurrent.Select(d => d.DataGroup).Distinct());

			var distinctDeviceTypes = deviceTypes.Distinct().ToList();

			// Only rows whose DataGroup equals ChartViewModel.DeviceType become bars: current-year
			// rows go to series2 and previous-year rows to series1.
			var currentDeviceTypeFinds = ChartViewModel.LogbookViewModel.ChartData.PestFindCurrent.Where(d => d.DataGroup == ChartViewModel.DeviceType).ToList();
			var previousDeviceTypeFinds = ChartViewModel.LogbookViewModel.ChartData.PestFindPrevious.Where(d => d.DataGroup == ChartViewModel.DeviceType).ToList();

			var chart = new TChart(this);

			new ClassicTheme(chart.Chart).Apply();

			chart.Clickable = true;

			chart.Header.Text = $"{ChartViewModel.DeviceType}\nNumber of Devices/Visits Over Threshold";
			chart.Header.Font.Color = System.Drawing.Color.Black;
			chart.Header.Visible = true;
			chart.Header.Font.Size = 35;

			chart.Legend.Font.Size = 35;
			chart.Legend.HorizMargin = 10;

			chart.Legend.Alignment = LegendAlignments.Bottom;

			// Uses mainLayout's size at the moment of the call; before the layout has been
			// measured its Width and Height are 0.
			chart.Layout(0, 0, mainLayout.Width, mainLayout.Height);
			chart.SetPadding(0, 0, 0, 5);

			chart.Footer.Visible = false;
			chart.SubFooter.Visible = false;

			// Each maximum stays 0 when its year has no matching rows, so the Math.Max passed to
			// ChartConfig takes whichever year has data, and 0 when neither does.
			var previousMax = 0;
			var currentMax = 0;

			//Bar Chart Series//
			var series1 = new Bar
			{
				Marks = {Style = MarksStyles.Value, Visible = false},
				Title = (DateTime.Now.Year - 1).ToString()
			};

			// series1 holds the previous year's rows; its Title, the year before
			// DateTime.Now.Year, is what the bottom legend shows.
			chart.Series.Add(series1);

			if (previousDeviceTypeFinds.Count > 0)
			{
				// The axis top is taken from the largest bar, each bar being the sum of its
				// row's values.
				previousMax = (previousDeviceTypeFinds.Select(t => t.Values.Sum()).Max());
				foreach (var z in previousDeviceTypeFinds)
				{
					var gsum = z.Values.Sum();
					// One bar per row, with height equal to the sum of its Values and label equal
					// to its Month, added in list order; for example Values {2, 3, 1} give a bar
					// of 6.
					series1.Add(gsum, z.Month);
				}
			}

			var series2 = new Bar
			{
				Marks = {Style = MarksStyles.Value, Visible = false},
				Title = (DateTime.Now.Year).ToString()
			};

			chart.Series.Add(series2);

			if (currentDeviceTypeFinds.Count > 0)
			{
				// Same rule as previousMax: rows summing to 4 and 9 give currentMax 9.
				currentMax = (currentDeviceTypeFinds.Select(t => t.Values.Sum()).Max());
				foreach (var z in currentDeviceTypeFinds)
				{
					var gsum = z.Values.Sum();
					series2.Add(gsum, z.Month);
				}
			}

			chart.Aspect.View3D = false;

			chart.ClickSeries += delegate (object sender1, Steema.TeeChart.Styles.Series s, int valueIndex, MotionEvent e1)
			{
				if (e1.Action == MotionEventActions.Up)
				{
					var value = s.TitleOrName();
				}
			};

			// ChartConfig derives the axis Maximum, Minimum and Interval from the tallest bar of
			// either year; with previousMax 6 and currentMax 9 it is given 9.
			var chartConfig = new ChartConfig(Math.Max(previousMax, currentMax));

			//labels font size
			chart.Axes.Bottom.Labels.Font.Size = 30;

			chart.Axes.Left.FixedLabelSize = true;
			chart.Axes.Left.Labels.Font.Size = 30;
			chart.Axes.Left.Labels.Style = AxisLabelStyle.Auto;
			chart.Axes.Left.CalcLabelStyle();

			// With Automatic off, the left axis keeps the range and step from chartConfig instead
			// of rescaling to the data.
			chart.Axes.Left.Automatic = false;
			chart.Axes.Left.Maximum = chartConfig.Maximum;
			chart.Axes.Left.Minimum = chartConfig.Minimum;
			chart.Axes.Left.Increment = chartConfig.Interval;

			series1.Marks.Font.Size = 25;
			series2.Marks.Font.Size = 25;

			// Removing the old chart first means repeated focus gains leave exactly one chart in
			// mainLayout.
			if (_chart != null)
				mainLayout.RemoveView(_chart);
			_chart = chart;
			mainLayout.AddView(chart, mainLayout.Width, mainLayout.Height);
		}

		/// <summary>
		/// Start and BuildChart run each time the window regains focus, so every return to this
		/// screen starts the view model again and replaces the chart in the layout.
		/// </summary>
		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				ViewModel.Start();
				BuildChart();
			}
		}
	}
}
