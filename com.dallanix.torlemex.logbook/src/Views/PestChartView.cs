/*
 * Shows a bar chart that compares monthly pest catches for the view model's period with the year
 * before, and renders the same chart into a fixed-size JPEG that it stores on the view model.
 * OnViewModelSet hands the activity to the view model as Context. It then calls ProcessSummary at
 * once if a charting summary is already present, or waits for a ChartingSummary property change.
 * ProcessSummary stores logo PNG bytes and then calls BuildChart twice: once with no canvas, to
 * add a chart to the layout, and once with a canvas, to draw into the bitmap. Tapping a bar sets a
 * detail start date and asks the view model to open the detail chart.
 */
namespace com.dallanix.torlemex.logbook.Views
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using System.Globalization;
    using System.Linq;
    using System.IO;
    using TorleMex.Mobile.Shared;
    using com.dallanix.torlemex.logbook.Platform;
    using com.dallanix.torlemex.logbook.Platform.Activities;
    using Android.Widget;
    using Android.Views;
    using System;

    [Activity(Label = "PestChartView")]
    public class PestChartView : NotificationMvxActivity
    {

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
        }
        protected override void OnDestroy()
        {
            (this.ViewModel as PestChartViewModel).Context = null;
            base.OnDestroy();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            this.SetContentView(Resource.Layout.PestChartView);

            var pc = this.ViewModel as PestChartViewModel;

            pc.Context = this;

            // With no summary yet, the chart is built when ChartingSummary is raised later. The
            // handler stays attached, so each later raise runs ProcessSummary again.
            if (pc.ChartingSummary == null)
            {
                pc.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "ChartingSummary")
                    {
                        this.ProcessSummary(pc);
                    }
                };
            }
            else
            {
                this.ProcessSummary(pc);
            }
        }

        private void ProcessSummary(PestChartViewModel pc)
        {
            // Encodes the logo drawable as PNG bytes for the view model's image properties. PNG is
            // lossless, so the quality argument of 100 has no effect.
            var drawable = this.Resources.GetDrawable(Resource.Drawable.rt_logo) as BitmapDrawable;
            var stream = new MemoryStream();
            drawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            pc.RTImage = stream.ToArray();

            drawable = this.Resources.GetDrawable(Resource.Drawable.rt_logo) as BitmapDrawable;
            var stream2 = new MemoryStream();
            drawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream2);
            pc.DallanixImage = stream2.ToArray();

            var parent = this.FindViewById<LinearLayout>(Resource.Id.chartLayout);

            // First call: there is no canvas, so BuildChart sizes the chart to fill its parent and
            // adds it to chartLayout.
            this.BuildChart(parent, pc, null);

            // Graph Phone Image
            using (var bitmap = Bitmap.CreateBitmap(1800, 1326, Bitmap.Config.Argb8888))
            using (var canvas = new Canvas(bitmap))
            {
                // The second call builds a separate TChart, lays it out at 1800 by 1326 to match
                // the bitmap, and draws it onto the canvas instead of adding it to the layout.
                this.BuildChart(parent, pc, canvas);

                canvas.Save();
                using (var ms = new MemoryStream())
                {
                    // Encodes the bitmap as JPEG at quality 95. The resulting bytes become
                    // ChartImage and replace any earlier image.
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 95, ms);
                    pc.ChartImage = ms.ToArray();
                }
            }
        }
        /// <summary>
        /// Creates a new TChart on every call and styles it with the classic theme. The argument c
        /// selects the mode: null adds the chart to parent, while any other value lays it out off
        /// screen and draws it onto c.
        /// </summary>
        private void BuildChart(LinearLayout parent, PestChartViewModel pc, Canvas c)
        {
            var tChart = new Steema.TeeChart.TChart(this);
            new Steema.TeeChart.Themes.ClassicTheme(tChart.Chart).Apply();
            tChart.Legend.Font.Size = 35;

            if (c != null)
            {
                // A chart drawn straight to a canvas is never laid out by a parent, so it is
                // measured and laid out here at the bitmap's size.
                tChart.Measure(1800, 1326);
                tChart.Layout(0, 0, 1800, 1326);
            }
            else
            {
                tChart.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }

            // Both dates use the short date pattern of the current culture.
            tChart.Footer.Text = "From: " + pc.StartDate.ToString("d") + " To " + pc.EndDate.ToString("d");
            tChart.Footer.Font.Color = System.Drawing.Color.Black;
            tChart.Footer.Font.Size = 35;
            tChart.Footer.Visible = true;

            tChart.SubFooter.Text = "Pest " + pc.ChartType + " Chart for " + pc.PestGroup;
            tChart.SubFooter.Font.Color = System.Drawing.Color.Black;
            tChart.SubFooter.Font.Size = 40;
            tChart.SubFooter.Visible = true;


            var prevYrMaxVal = 0;
            var maxVal = 0;

            var previousYrSeries = new Steema.TeeChart.Styles.Bar();
            {
                previousYrSeries.Marks.Style = Steema.TeeChart.Styles.MarksStyles.Value;
                previousYrSeries.Marks.Clip = false;
                previousYrSeries.Marks.ClipText = false;
                previousYrSeries.Marks.ZPosition = 999;

                // The earlier series is titled with the year before StartDate. The click handler
                // parses this title as the year of the tapped bar.
                previousYrSeries.Title = pc.StartDate.AddYears(-1).Year.ToString();
            }

            tChart.Series.Add(previousYrSeries);

            if (pc.ChartingSummary.PestCaughtDataPreviousPeriod != null && pc.ChartingSummary.PestCaughtDataPreviousPeriod.Count > 0)
            {
                // The guard skips Max, which throws on an empty sequence, when the list is missing
                // or empty. The largest single value across all months feeds the axis scale below.
                prevYrMaxVal = pc.ChartingSummary.PestCaughtDataPreviousPeriod.SelectMany(t => t.Values).Max();
                foreach (var p in pc.ChartingSummary.PestCaughtDataPreviousPeriod)
                {
                    // Each month becomes one bar labelled with the month, whose value is the sum
                    // of that month's values; for example, values 3 and 4 give a bar of 7.
                    previousYrSeries.Add(p.Values.Sum(), p.Month);
                }
            }


            var currentYearSeries = new Steema.TeeChart.Styles.Bar();
            {
                currentYearSeries.Marks.Style = Steema.TeeChart.Styles.MarksStyles.Value;
                currentYearSeries.Marks.Clip = false;
                currentYearSeries.Marks.ClipText = false;

                currentYearSeries.Title = pc.StartDate.Year.ToString();
            }

            tChart.Series.Add(currentYearSeries);

            if (pc.ChartingSummary.PestCaughtData != null && pc.ChartingSummary.PestCaughtData.Count > 0)
            {
                maxVal = pc.ChartingSummary.PestCaughtData.SelectMany(t => t.Values).Max();

                foreach (var p in pc.ChartingSummary.PestCaughtData)
                {
                    currentYearSeries.Add(p.Values.Sum(), p.Month);
                }
            }

            tChart.Aspect.View3D = false;

            tChart.ClickSeries += (sender, s, valueIndex, e) =>
            {
                // Only the up action of the touch opens the detail view.
                if (e.Action == MotionEventActions.Up)
                {
                    var title = s.TitleOrName();
                    // Builds a date from the bar label and the series title, e.g. label "Mar" and
                    // title "2018" parse as "Mar 1 2018", exactly and in the culture that wrote the
                    // month label.
                    pc.DetailStartDate = DateTime.ParseExact(s.Labels[valueIndex] + " 1 " + title, "MMM d yyyy", CultureInfo.CurrentCulture);

                    // DetailStartDate is set before the view model is asked to show the detail
                    // chart.
                    pc.ShowPestDetailChartView();
                }
            };

            // The scale is built from the larger of the two years' peak values; for example, 12
            // this year and 20 last year give a scale built from 20.
            var scale = new ChartConfig(Math.Max(maxVal, prevYrMaxVal));

            // Configure the axis.
            tChart.Axes.Bottom.Labels.Font.Size = 30;

            tChart.Axes.Left.FixedLabelSize = true;
            tChart.Axes.Left.Labels.Font.Size = 30;
            tChart.Axes.Left.Labels.Style = Steema.TeeChart.AxisLabelStyle.Auto;
            tChart.Axes.Left.CalcLabelStyle();
            // Automatic is switched off so that the axis uses the fixed Maximum, Minimum and
            // Increment from the scale, rather than values fitted to the data.
            tChart.Axes.Left.Automatic = false;
            tChart.Axes.Left.Maximum = scale.Maximum;
            tChart.Axes.Left.Minimum = scale.Minimum;
            tChart.Axes.Left.Increment = scale.Interval;

            // No Header
            tChart.Header.Visible = false;

            // make the markers bigger
            previousYrSeries.Marks.Font.Size = 25;
            currentYearSeries.Marks.Font.Size = 25;

            // Only the on-screen chart is attached to parent. The canvas copy is drawn once and is
            // not kept.
            if (c == null)
            {
                parent.AddView(tChart);
            }
            else
            {
                // Graph Image
                tChart.Draw(c);
            }
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // Start runs each time the window gains focus, not once per activity, so it can run
            // several times.
            if (hasFocus)
                this.ViewModel.Start();
        }

    }
}
