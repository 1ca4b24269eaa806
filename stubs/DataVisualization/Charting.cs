// Stand-in for the WPF Toolkit charting assembly (System.Windows.Controls.DataVisualization.Toolkit),
// which no registry here serves. A chart renderer is not rebuilt: these are plain WPF controls
// with the members Views/ChartUserControl uses, so the program's chart code compiles and runs.
using System.Collections;
using System.Collections.ObjectModel;

namespace System.Windows.Controls.DataVisualization
{
    public enum Unit { Pixels }

    public struct UnitValue
    {
        public UnitValue(double value, Unit unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; }
        public Unit Unit { get; }
    }
}

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation { X, Y }

    public enum AxisLocation { Left, Right }

    public interface IRangeAxis
    {
        IComparable GetValueAtPosition(UnitValue value);
    }

    public abstract class Axis : Control
    {
        public AxisOrientation Orientation { get; set; }
        public AxisLocation Location { get; set; }

        /// <summary>Share of the axis length at a pixel position (0 at the start, 1 at the end).</summary>
        protected double fraction(UnitValue value)
        {
            double length = Orientation == AxisOrientation.X ? ActualWidth : ActualHeight;
            if (length <= 0) return 0;
            double f = value.Value / length;
            return Orientation == AxisOrientation.X ? f : 1 - f;
        }
    }

    public class DateTimeAxis : Axis, IRangeAxis
    {
        public DateTime? Minimum { get; set; }
        public DateTime? Maximum { get; set; }
        public DateTime? ActualMaximum => Maximum ?? Minimum ?? DateTime.Now;

        public IComparable GetValueAtPosition(UnitValue value)
        {
            DateTime min = Minimum ?? ActualMaximum.Value;
            return min.AddTicks((long)((ActualMaximum.Value - min).Ticks * fraction(value)));
        }
    }

    public class LinearAxis : Axis, IRangeAxis
    {
        public double? ActualMinimum { get; set; } = 0;
        public double? ActualMaximum { get; set; } = 100;

        public IComparable GetValueAtPosition(UnitValue value)
        {
            return ActualMinimum.Value + (ActualMaximum.Value - ActualMinimum.Value) * fraction(value);
        }
    }

    public class LineSeries : Control
    {
        public IEnumerable ItemsSource { get; set; }
        public string IndependentValuePath { get; set; }
        public string DependentValuePath { get; set; }
        public IRangeAxis DependentRangeAxis { get; set; }

        public void Refresh()
        {
            InvalidateVisual();
        }
    }

    public class Chart : Control
    {
        public Collection<Axis> Axes { get; } = new Collection<Axis>();
        public Collection<LineSeries> Series { get; } = new Collection<LineSeries>();
    }
}
