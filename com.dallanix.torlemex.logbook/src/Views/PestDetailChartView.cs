/*
 * Shows the pest captures of one pest group as a single horizontal bar split by pest type, and
 * stores a JPEG rendering of the same chart on the view model. OnViewModelSet gives the view model
 * this activity as Context and subscribes to ChartingSummary changes. Each change stores logo PNG
 * bytes and calls BuildChart twice: once into the chartLayout container and once into a square
 * 1326-pixel bitmap.
 */
namespace com.dallanix.torlemex.logbook.Views
{
    using Android.App;
    using com.dallanix.torlemex.logbook.Platform;
    using com.dallanix.torlemex.logbook.Platform.Activities;
    using TorleMex.Mobile.Shared;
    using System;
    using System.Linq;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Util;
    using System.IO;
    using Android.Content;
    using Android.Widget;
    using Android.Views;

    [Activity(Label = "PestDetailChartView")]
    public class PestDetailChartView : NotificationMvxActivity
    {
        /// <summary>
        /// Width in pixels of the rendered bitmap and of the off-screen chart layout. The bitmap
        /// height uses the same number, 1326, written out directly.
        /// </summary>
        readonly int WIDTH = 1326;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void OnDestroy()
        {
            (this.ViewModel as PestDetailChartViewModel).Context = null;
            base.OnDestroy();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            this.SetContentView(Resource.Layout.PestChartView);

            var pc = this.ViewModel as PestDetailChartViewModel;
            pc.Context = this;
            // The chart is built when ChartingSummary changes; a summary already set before this
            // subscription is raised again below.
            pc.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "ChartingSummary")
                {
                    // PNG-encodes the logo drawable twice, once for each image property of the
                    // view model.
                    var drawable = this.Resources.GetDrawable(Resource.Drawable.rt_logo) as BitmapDrawable;
                    var stream = new MemoryStream();
                    drawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                    pc.RTImage = stream.ToArray();

                    drawable = this.Resources.GetDrawable(Resource.Drawable.rt_logo) as BitmapDrawable;
                    var stream2 = new MemoryStream();
                    drawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream2);
                    pc.DallanixImage = stream2.ToArray();

                    var parent = this.FindViewById<LinearLayout>(Resource.Id.chartLayout);

                    // Builds the on-screen chart first, then a separate copy drawn into the bitmap
                    // and stored as JPEG bytes, which the chart PDF reads.
                    this.BuildChart(parent, pc, null);

                    // Graph Phone Image
                    using (var bitmap = Bitmap.CreateBitmap(WIDTH, 1326, Bitmap.Config.Argb8888))
                    using (var canvas = new Canvas(bitmap))
                    {
                        // Passing the canvas makes BuildChart lay out a new chart at WIDTH by 1326
                        // and draw it here, rather than add it to the layout.
                        this.BuildChart(parent, pc, canvas);

                        canvas.Save();
                        using (var ms = new MemoryStream())
                        {
                            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 95, ms);
                            pc.ChartImage = ms.ToArray();
                        }
                    }
                }
            };
            if (pc.ChartingSummary != null)
                pc.ChartingSummary = pc.ChartingSummary;
        }

        private int ConvertPixelsToDp(float pixelValue)
        {
            return (int)(pixelValue / this.Resources.DisplayMetrics.Density);
        }

        private void BuildChart(LinearLayout parent, PestDetailChartViewModel pc, Canvas c)
        {
            // Each call builds a fresh TChart with the classic theme. When c is null the chart is
            // added to parent; otherwise it is drawn onto c.
            var tChart = new Steema.TeeChart.TChart(this);
            new Steema.TeeChart.Themes.ClassicTheme(tChart.Chart).Apply();
            tChart.Legend.Font.Size = 35;

            if (c != null)
            {
                tChart.Measure(WIDTH, 1326);
                tChart.Layout(0, 0, WIDTH, 1326);
            }
            else
            {
                // On screen, the chart takes the display size minus 50 pixels each way; for
                // example, a 1080 by 1920 pixel display gives 1030 by 1870.
                DisplayMetrics displayMetrics = Resources.DisplayMetrics;
                int width_dps = ConvertPixelsToDp(displayMetrics.WidthPixels);
                int height_dps = ConvertPixelsToDp(displayMetrics.HeightPixels);
                tChart.LayoutParameters = new FrameLayout.LayoutParams(displayMetrics.WidthPixels - 50, displayMetrics.HeightPixels - 50);
            }

            tChart.Footer.Text = "From: " + pc.StartDate.ToString("d") + " To " + pc.EndDate.ToString("d");
            tChart.Footer.Font.Color = System.Drawing.Color.Black;
            tChart.Footer.Font.Size = 35;
            tChart.Footer.Visible = true;

            tChart.SubFooter.Text = "Pest Captures For " + pc.PestGroup;
            tChart.SubFooter.Font.Color = System.Drawing.Color.Black;
            tChart.SubFooter.Font.Size = 40;
            tChart.SubFooter.Visible = true;

            var maxVal = 0;

            var minVal = 0;

            // A missing or empty detail list leaves the chart with no series.
            if (pc.ChartingSummary.MonthlyDetailData != null && pc.ChartingSummary.MonthlyDetailData.Count > 0)
            {
                // Takes the first entry whose PestGroup matches the view model's group, and
                // ignores entries for other groups.
                var monthlyData = pc.ChartingSummary.MonthlyDetailData.Where(w => w.PestGroup == pc.PestGroup).FirstOrDefault();

                for (var i = 0; i < monthlyData.PieChartData.Count; i++)
                {
                    // Constructing the series with tChart.Chart attaches it to the chart, so it
                    // needs no Series.Add. Each slice gets its own series, and all of them are
                    // stacked in Stacked100 mode.
                    var monthlySeries = new Steema.TeeChart.Styles.HorizBar(tChart.Chart);
                    monthlySeries.MultiBar = Steema.TeeChart.Styles.MultiBars.Stacked100;
                    monthlySeries.MarksOnBar = false;
                    monthlySeries.Marks.Visible = false;
                    monthlySeries.MarksLocation = Steema.TeeChart.Styles.MarksLocation.Center;

                    var pieData = monthlyData.PieChartData[i];
                    // Removes the words Flies and Cockroaches from the slice label and appends the
                    // value; for example, the label House Flies with value 12 gives the title
                    // House 12.
                    monthlySeries.Title = pieData.Label.Replace(" Flies", "").Replace(" Cockroaches", "") + " " + pieData.Value.ToString();
                    // Every series adds its one value under the same label, the pest group, so all
                    // the slices share one bar.
                    monthlySeries.Add(pieData.Value, monthlyData.PestGroup);
                }

                // When there is only one slice, a second, empty series with no title and no legend
                // entry is added to the chart.
                if (monthlyData.PieChartData.Count == 1)
                {
                    var fakeSeries = new Steema.TeeChart.Styles.HorizBar(tChart.Chart);
                    fakeSeries.Title = "";
                    fakeSeries.ShowInLegend = false;
                }
            }

            tChart.Aspect.View3D = false;

            var scale = new ChartConfig(Math.Max(maxVal, minVal));

            tChart.Axes.Bottom.Labels.Font.Size = 30;

            tChart.Axes.Left.FixedLabelSize = true;
            tChart.Axes.Left.Labels.Font.Size = 30;
            tChart.Axes.Left.Labels.Style = Steema.TeeChart.AxisLabelStyle.Auto;
            tChart.Axes.Left.CalcLabelStyle();
            // With Automatic off, the axis uses the scale's fixed bounds and increment.
            tChart.Axes.Left.Automatic = false;
            tChart.Axes.Left.Maximum = scale.Maximum;
            tChart.Axes.Left.Minimum = scale.Minimum;
            tChart.Axes.Left.Increment = scale.Interval;

            // No Header
            tChart.Header.Visible = false;

            // Only the on-screen chart joins the layout; the canvas copy is only drawn.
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
            // Start runs on every gain of window focus, not just the first.
            if (hasFocus)
                this.ViewModel.Start();
        }

    }
}
