// Stand-in for Steema TeeChart (Steema.TeeChart) as the app calls it: a chart view that keeps its titles, axes and
// series but draws nothing (an image drawn from it is the blank bitmap the app made). PerformClickSeries taps a bar.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;

namespace Steema.TeeChart.Drawing
{
    public class ChartFont
    {
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;

        public int Size { get; set; } = 10;

        public bool Bold { get; set; }

        public string Name { get; set; } = "Arial";
    }
}

namespace Steema.TeeChart
{
    public delegate void SeriesEventHandler(object sender, Series s, int valueIndex, MotionEvent e);

    public enum AxisLabelStyle
    {
        None,
        Auto,
        Value,
        Mark,
        Text
    }

    public enum LegendAlignments
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum ScrollModes
    {
        None,
        Horizontal,
        Vertical,
        Both
    }

    public enum ZoomStyles
    {
        Classic,
        FullChart,
        InChart,
        None
    }

    public class TextShape
    {
        public ChartFont Font { get; } = new ChartFont();

        public bool Visible { get; set; } = true;
    }

    public class Title : TextShape
    {
        public string Text { get; set; } = "";
    }

    public class Legend : TextShape
    {
        public LegendAlignments Alignment { get; set; } = LegendAlignments.Right;

        public int HorizMargin { get; set; }
    }

    public class Aspect
    {
        public bool View3D { get; set; } = true;
    }

    public class AxisLabels : TextShape
    {
        public AxisLabelStyle Style { get; set; } = AxisLabelStyle.Auto;
    }

    public class Axis
    {
        /// <summary>
        /// Automatic only stores the flag: Minimum and Maximum keep whatever was set and are never
        /// worked out from the series values, as TeeChart does for an automatic axis.
        /// </summary>
        public bool Automatic { get; set; } = true;

        public bool FixedLabelSize { get; set; }

        public double Increment { get; set; }

        public double Maximum { get; set; }

        public double Minimum { get; set; }

        public AxisLabels Labels { get; } = new AxisLabels();

        public bool Visible { get; set; } = true;

        /// <summary>
        /// Returns Style as set, so Auto comes back as Auto; TeeChart's own CalcLabelStyle works
        /// out the style that an Auto axis would use.
        /// </summary>
        public AxisLabelStyle CalcLabelStyle() => Labels.Style;
    }

    public class Axes
    {
        public Axis Left { get; } = new Axis();

        public Axis Right { get; } = new Axis();

        public Axis Top { get; } = new Axis();

        public Axis Bottom { get; } = new Axis();
    }

    public class Scroll
    {
        public bool Active { get; set; } = true;

        public ScrollModes Allow { get; set; } = ScrollModes.Both;
    }

    public class Zoom
    {
        public bool Allow { get; set; } = true;

        public ZoomStyles Style { get; set; } = ZoomStyles.Classic;
    }

    public class SeriesCollection : IEnumerable<Series>
    {
        readonly List<Series> items = new List<Series>();
        readonly Chart chart;

        internal SeriesCollection(Chart chart)
        {
            this.chart = chart;
        }

        public Series Add(Series s)
        {
            if (!items.Contains(s))
            {
                items.Add(s);
                s.Chart = chart;
            }
            return s;
        }

        public int Count => items.Count;

        public Series this[int index] => items[index];

        public void Clear() => items.Clear();

        public IEnumerator<Series> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>The chart model behind a TChart.</summary>
    public class Chart
    {
        public Chart()
        {
            Series = new SeriesCollection(this);
        }

        public SeriesCollection Series { get; }

        public Title Header { get; } = new Title();

        public Title SubHeader { get; } = new Title();

        public Title Footer { get; } = new Title();

        public Title SubFooter { get; } = new Title();

        public Legend Legend { get; } = new Legend();

        public Axes Axes { get; } = new Axes();

        public Aspect Aspect { get; } = new Aspect();

        public Zoom Zoom { get; } = new Zoom();

        public Scroll Panning { get; } = new Scroll();
    }

    /// <summary>The chart view (draws nothing). Stand-in only: PerformClickSeries and Describe.</summary>
    public class TChart : View
    {
        public TChart(Context context) : base(context)
        {
            Chart = new Chart();
        }

        public TChart(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Chart = new Chart();
        }

        public Chart Chart { get; }

        public SeriesCollection Series => Chart.Series;

        public Title Header => Chart.Header;

        public Title SubHeader => Chart.SubHeader;

        public Title Footer => Chart.Footer;

        public Title SubFooter => Chart.SubFooter;

        public Legend Legend => Chart.Legend;

        public Axes Axes => Chart.Axes;

        public Aspect Aspect => Chart.Aspect;

        public Zoom Zoom => Chart.Zoom;

        public Scroll Panning => Chart.Panning;

        public event SeriesEventHandler ClickSeries;

        /// <summary>Draws nothing of the chart: only a white panel, so an image made from it is blank.</summary>
        public override void Draw(Android.Graphics.Canvas canvas)
        {
            canvas.DrawColor(Android.Graphics.Color.White);
        }

        /// <summary>Stand-in only: taps a bar (value) of a series: ClickSeries with a Down, then an Up motion event.</summary>
        public void PerformClickSeries(int seriesIndex, int valueIndex)
        {
            var s = Series[seriesIndex];
            ClickSeries?.Invoke(this, s, valueIndex, new MotionEvent(MotionEventActions.Down, 0, 0));
            ClickSeries?.Invoke(this, s, valueIndex, new MotionEvent(MotionEventActions.Up, 0, 0));
        }

        /// <summary>Stand-in only: the header and each series with its labelled values, one line each.</summary>
        public string Describe()
        {
            var lines = new List<string>();
            if (Header.Visible && !string.IsNullOrEmpty(Header.Text))
                lines.Add(Header.Text.Replace("\n", " "));
            for (int i = 0; i < Series.Count; i++)
            {
                var s = Series[i];
                lines.Add("series " + i + " \"" + s.TitleOrName() + "\": " +
                    string.Join(", ", s.Values.Select((v, j) => (j < s.Labels.Count ? s.Labels[j] : j.ToString()) + "=" + v)));
            }
            return string.Join("\n", lines);
        }
    }
}

namespace Steema.TeeChart.Themes
{
    public class Theme
    {
        protected readonly Chart Chart;

        public Theme(Chart chart)
        {
            Chart = chart;
        }

        /// <summary>
        /// Empty here, so applying any theme changes nothing on the chart, whereas TeeChart's
        /// themes set the chart's colours, fonts and borders.
        /// </summary>
        public virtual void Apply()
        {
        }
    }

    public class ClassicTheme : Theme
    {
        public ClassicTheme(Chart chart) : base(chart)
        {
        }
    }
}

namespace Steema.TeeChart.Styles
{
    public enum MarksStyles
    {
        Value,
        Percent,
        Label,
        LabelPercent,
        LabelValue
    }

    public enum MarksLocation
    {
        Start,
        Center,
        End
    }

    public enum MultiBars
    {
        None,
        Side,
        Stacked,
        Stacked100,
        SideAll
    }

    public class SeriesMarks : TextShape
    {
        public bool Clip { get; set; }

        public bool ClipText { get; set; }

        public MarksStyles Style { get; set; } = MarksStyles.Label;

        public int ZPosition { get; set; }
    }

    public class StringList : List<string>
    {
    }

    public class Series
    {
        static int counter;
        readonly string name;

        public Series()
        {
            name = GetType().Name + ++counter;
        }

        public Series(Chart chart) : this()
        {
            chart?.Series.Add(this);
        }

        public Chart Chart { get; internal set; }

        public string Title { get; set; } = "";

        public bool ShowInLegend { get; set; } = true;

        public SeriesMarks Marks { get; } = new SeriesMarks();

        public StringList Labels { get; } = new StringList();

        /// <summary>Stand-in only: the values added, in order.</summary>
        public List<double> Values { get; } = new List<double>();

        public int Count => Values.Count;

        public int Add(double value, string text)
        {
            Values.Add(value);
            Labels.Add(text);
            return Values.Count - 1;
        }

        public int Add(double value) => Add(value, "");

        public string TitleOrName() => string.IsNullOrEmpty(Title) ? name : Title;

        public void Clear()
        {
            Values.Clear();
            Labels.Clear();
        }
    }

    public class CustomBar : Series
    {
        public CustomBar()
        {
        }

        public CustomBar(Chart chart) : base(chart)
        {
        }

        public MarksLocation MarksLocation { get; set; } = MarksLocation.End;

        public bool MarksOnBar { get; set; }

        public MultiBars MultiBar { get; set; } = MultiBars.Side;
    }

    public class Bar : CustomBar
    {
        public Bar()
        {
        }

        public Bar(Chart chart) : base(chart)
        {
        }
    }

    public class HorizBar : CustomBar
    {
        public HorizBar()
        {
        }

        public HorizBar(Chart chart) : base(chart)
        {
        }
    }
}
