/*
 * Renders a pest chart off screen and returns it as JPEG bytes. BuildChart sizes a TeeChart view
 * to an 1800 by 1326 bitmap and adds two bar series, one for the previous period and one for the
 * current. Each series holds one bar per month whose height is that month's summed Values. The
 * left axis scale is then fixed from the larger peak of the two series. The chart is drawn onto
 * the bitmap's canvas and compressed at quality 95, and the bytes outlive the disposed bitmap and
 * canvas.
 */
using System;
using System.Linq;
using System.IO;

using Android.Graphics;
using Android.Widget;
using Android.Views;
using Android.Content;

using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Themes;

using TorleMex.Mobile.Model.Pest;

namespace com.dallanix.torlemex.logbook
{
    public class PestChartImageGenerator
    {
        public byte[] BuildChart(object ctx, PestChartingSummary summary, DateTime startDate, DateTime endDate, string chartType, string pestGroup)
        {
			// The as cast gives null when ctx is not an Android Context, and that null is what
			// TChart then receives.
			Context context = ctx as Context;

			// defining a global result variable to do proper cleanup when dealing with disposing bitmaps/canvases
            byte[] result = null;

			using (Bitmap image = Bitmap.CreateBitmap(1800, 1326, Bitmap.Config.Argb8888))
            using (Canvas canvas = new Canvas(image))
            {
                TChart chart = new TChart(context);

                ClassicTheme theme = new ClassicTheme(chart.Chart);
                theme.Apply();

                chart.Legend.Font.Size = 35;

                if (canvas != null)
                {
                    //We need to call Measure and Layout to give the chart a dimension before saving it as an image
                    chart.Measure(1800, 1326);
                    // These sizes match the bitmap, so the laid-out chart fills the whole image
                    // when drawn.
                    chart.Layout(0, 0, 1800, 1326);
                }
                else
                {
                    chart.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.FillParent);
                }

				// The d format is the short date pattern of the current culture.
				chart.Footer.Text = "From: " + startDate.ToString("d") + " To " + endDate.ToString("d");
                chart.Footer.Font.Color = System.Drawing.Color.Black;
                chart.Footer.Font.Size = 30;
                chart.Footer.Visible = true;

                chart.SubFooter.Text = "Pest " + chartType + " Chart for " + pestGroup;
                chart.SubFooter.Font.Color = System.Drawing.Color.Black;
                chart.SubFooter.Font.Size = 30;
                chart.SubFooter.Visible = true;

                var currentMaxValue = 0;
				var previousMaxValue = 0;
               
                // The previous series is titled with the year before startDate's year, and it is
                // the only series given a Marks ZPosition.
                Steema.TeeChart.Styles.Bar barPrevious = new Steema.TeeChart.Styles.Bar { Title = startDate.AddYears(-1).Year.ToString() };
                barPrevious.Marks.Style = Steema.TeeChart.Styles.MarksStyles.Value;
                barPrevious.Marks.Clip = false;
                barPrevious.Marks.ClipText = false;
                barPrevious.Marks.ZPosition = 999;

                chart.Series.Add(barPrevious);

                if (summary.PestCaughtDataPreviousPeriod != null && summary.PestCaughtDataPreviousPeriod.Count > 0) {

					// Max is called only after the Count check, because it throws on an empty
					// sequence; for entries whose Values are {3,4} and {10}, the bars are 7 and 10
					// and the peak is 10.
					previousMaxValue = summary.PestCaughtDataPreviousPeriod.Select (t => t.Values.Sum ()).Max ();

                    foreach (var d in summary.PestCaughtDataPreviousPeriod)
					{
                        barPrevious.Add(d.Values.Sum(), d.Month);
                    }
                }

                Steema.TeeChart.Styles.Bar barCurrent = new Steema.TeeChart.Styles.Bar { Title = startDate.Year.ToString() };
                barCurrent.Marks.Style = Steema.TeeChart.Styles.MarksStyles.Value;
                barCurrent.Marks.Clip = false;
                barCurrent.Marks.ClipText = false;

                chart.Series.Add(barCurrent);

                if (summary.PestCaughtData != null && summary.PestCaughtData.Count > 0) {

					currentMaxValue = summary.PestCaughtData.Select (t => t.Values.Sum ()).Max ();

                    foreach (var d in summary.PestCaughtData)
                    {
                    	barCurrent.Add(d.Values.Sum(), d.Month);
                    }
                }
               
				chart.Aspect.View3D = false;

				// When both lists are null or empty, both peaks stay 0, so ChartConfig receives 0.
				var configCount = new com.dallanix.torlemex.logbook.Platform.ChartConfig (Math.Max (previousMaxValue, currentMaxValue));

                chart.Axes.Bottom.Labels.Font.Size = 30;
                chart.Axes.Left.FixedLabelSize = true;
                chart.Axes.Left.Labels.Font.Size = 30;
                chart.Axes.Left.Labels.Style = AxisLabelStyle.Auto;
                chart.Axes.Left.CalcLabelStyle();

                // Turning Automatic off makes the axis keep the Maximum, Minimum and Increment set
                // next instead of fitting them to the data.
                chart.Axes.Left.Automatic = false;
                chart.Axes.Left.Maximum = configCount.Maximum;
                chart.Axes.Left.Minimum = configCount.Minimum;
				chart.Axes.Left.Increment = configCount.Interval;
				
                chart.Header.Visible = false;

                barPrevious.Marks.Font.Size = 25;
                barCurrent.Marks.Font.Size = 25;

                // Draw must come after every series and axis setting, because it paints the chart
                // onto the bitmap through this canvas.
                chart.Draw(canvas);
                canvas.Save();

                //convert bitmap into byta array
                using (MemoryStream stream = new MemoryStream())
                {
                    image.Compress(Bitmap.CompressFormat.Jpeg, 95, stream);
                    result = stream.ToArray();
                }
            }
            return result;
        }
    }
}
