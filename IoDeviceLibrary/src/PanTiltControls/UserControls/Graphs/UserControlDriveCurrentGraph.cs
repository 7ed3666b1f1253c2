/*
 * Collects timestamped drive current samples into a two-column DataTable and running totals, then
 * draws them as a time-based line chart in the left panel of a split container, with summary
 * figures in the right panel. AddDriveCurrentData only records rows and totals. Nothing is redrawn
 * until GenerateChart runs, whether called directly, from ZoomIn or ZoomOut, or from OnLayout once
 * rows exist. Each redraw disposes the previous chart and builds a new one sized to the panel, and
 * moving the splitter rebuilds just the chart. ClearDriveCurrentData empties the table and totals
 * but leaves the view window and zoom step untouched.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using CommonControls.UserControls;
using CommonLibrary;

namespace PanTiltControls.UserControls.Graphs
{
    /// <summary>
    /// User control that renders drive current trend graphs.
    /// </summary>
    [ComVisible(false)]
    public class UserControlDriveCurrentGraph : UserControlBase
    {
        /// <summary>
        /// Prefix for every trace message written by this class.
        /// </summary>
        private const string className = "UserControlDriveCurrentGraph";
        /// <summary>
        /// Smallest step, in seconds of visible X range, that zooming moves by; also the divisor
        /// that scales that step for large tables.
        /// </summary>
        private const double DEFAULT_ZOOM_FACTOR = 100d;
        public const string COLUMN_TIME = "time";
        public const string COLUMN_CURRENT = "current";

        private SeriesChartType chartType;
        private Color color;
        private bool enable3D;
        /// <summary>
        /// Width of the visible X window in seconds, fed to ScaleView.Size and to the label
        /// spacing; starts at 500 and changes only through ZoomIn and ZoomOut.
        /// </summary>
        private double size;
        /// <summary>
        /// Running counts, sums and extremes that GenerateChart turns into the panel figures. The
        /// average fields hold sums until they are divided there, and rms holds the sum of squares.
        /// </summary>
        private int negativeSamples;
        private double negativeAverage;
        private double negativeMax;
        private int positiveSamples;
        private double positiveAverage;
        private double positiveMax;
        private double rms;
        /// <summary>
        /// Step added to or removed from size per zoom. AddDriveCurrentData sets it to rows / 100
        /// but never below 100, so it stays 100 until the table passes 10,000 rows; 25,000 rows
        /// give 250.
        /// </summary>
        private double zoomFactor;
        private TimeSpan time;
        private SplitContainer splitContainer;
        private UserControlDriveCurrentProperties userControlDriveCurrentProperties;
        private System.ComponentModel.IContainer components = null;

        public string Axis { get; set; }

        public ChartColorPalette ChartColorPalette { get; set; }

        /// <summary>
        /// Backing store for the plotted series, with the public column constants as its column
        /// names. The totals are updated only in AddDriveCurrentData, so rows added any other way
        /// are drawn but not counted.
        /// </summary>
        public DataTable DataTable { get; private set; }

        public UserControlDriveCurrentGraph()
        {
            string methodName = "::UserControlDriveCurrentGraph";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Creates splitContainer and the properties panel, which the rest of the constructor
            // and every other method use, so it has to run first.
            InitializeComponent();

            chartType = SeriesChartType.Line;
            color = Color.FromName("Active Caption");
            enable3D = false;
            size = 500d;
            negativeSamples = 0;
            negativeAverage = 0d;
            negativeMax = 0d;
            positiveSamples = 0;
            positiveAverage = 0d;
            positiveMax = 0d;
            rms = 0d;
            time = TimeSpan.Zero;
            zoomFactor = DEFAULT_ZOOM_FACTOR;

            DataTable = new DataTable();
            DataTable.Columns.Add(new DataColumn { ColumnName = COLUMN_TIME, DataType = typeof(DateTime) });
            DataTable.Columns.Add(new DataColumn { ColumnName = COLUMN_CURRENT, DataType = typeof(double) });

            // Replaces the TimeSpan.MinValue that InitializeComponent assigns, so the panel shows
            // zero before any data arrives.
            userControlDriveCurrentProperties.Time = new TimeSpan(0L);
            Axis = string.Empty;
            ChartColorPalette = ChartColorPalette.BrightPastel;
        }

        public void AddDriveCurrentData(double current, DateTime timeStamp)
        {
            string methodName = "::AddDriveCurrentData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Leading zero readings are dropped while the table is empty, so the trace and the
            // elapsed time start at the first non-zero current; once a row exists, zeros are kept.
            if (current == 0d && !(DataTable.Rows.Count > 0))
            {
                return;
            }

            DataRow row = DataTable.NewRow();
            row[COLUMN_TIME] = timeStamp;
            row[COLUMN_CURRENT] = current;
            DataTable.Rows.Add(row);

            if (DataTable.Rows.Count > 1)
            {
                // Elapsed time is the last row's timestamp minus the first row's; rows at 10:00:00
                // and 10:00:30 give 30 seconds.
                time = new TimeSpan(((DateTime)DataTable.Rows[DataTable.Rows.Count - 1][COLUMN_TIME]).Ticks - ((DateTime)DataTable.Rows[0][COLUMN_TIME]).Ticks);
            }
            else
            {
                time = new TimeSpan(0L);
            }

            zoomFactor = DataTable.Rows.Count / DEFAULT_ZOOM_FACTOR;
            if (zoomFactor < DEFAULT_ZOOM_FACTOR)
            {
                zoomFactor = DEFAULT_ZOOM_FACTOR;
            }

            // A zero sample adds nothing here and falls into neither sign bucket below, yet it
            // still counts in the row total that divides rms, so it lowers the RMS.
            rms += current * current;
            if (current > 0d)
            {
                positiveAverage += current;
                positiveMax = Math.Max(positiveMax, current);
                positiveSamples++;
            }
            else if (current < 0d)
            {
                negativeAverage += current;
                // Math.Min against a start of 0 keeps the most negative reading: -2 then -5 leaves
                // -5.
                negativeMax = Math.Min(negativeMax, current);
                negativeSamples++;
            }
        }

        /// <summary>
        /// Rebuilds the chart and pushes the totals into the properties panel; with no rows,
        /// getChart leaves the panel empty and every figure is set to zero.
        /// </summary>
        public void GenerateChart()
        {
            string methodName = "::GenerateChart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            splitContainer.SuspendLayout();
            splitContainer.Panel1.Controls.Add(getChart());

            if (DataTable.Rows.Count > 0)
            {
                userControlDriveCurrentProperties.Time = time;
                // Square root of the mean of squares over all rows: currents 3 and -4 give sqrt(25
                // / 2) ≈ 3.54.
                userControlDriveCurrentProperties.Rms = (decimal)Math.Sqrt(rms / DataTable.Rows.Count);
                if (positiveSamples > 0)
                {
                    // Mean over positive samples only; the zero-count branch avoids dividing by
                    // zero when no positive reading has arrived.
                    userControlDriveCurrentProperties.PositiveAverage = (decimal)(positiveAverage / positiveSamples);
                }
                else
                {
                    userControlDriveCurrentProperties.PositiveAverage = decimal.Zero;
                }
                userControlDriveCurrentProperties.PositiveMax = (decimal)positiveMax;
                if (negativeSamples > 0)
                {
                    userControlDriveCurrentProperties.NegativeAverage = (decimal)(negativeAverage / negativeSamples);
                }
                else
                {
                    userControlDriveCurrentProperties.NegativeAverage = decimal.Zero;
                }
                userControlDriveCurrentProperties.NegativeMax = (decimal)negativeMax;
                userControlDriveCurrentProperties.Samples = DataTable.Rows.Count;
            }
            else
            {
                userControlDriveCurrentProperties.Time = TimeSpan.Zero;
                userControlDriveCurrentProperties.Rms = decimal.Zero;
                userControlDriveCurrentProperties.PositiveAverage = decimal.Zero;
                userControlDriveCurrentProperties.PositiveMax = decimal.Zero;
                userControlDriveCurrentProperties.NegativeAverage = decimal.Zero;
                userControlDriveCurrentProperties.NegativeMax = decimal.Zero;
                userControlDriveCurrentProperties.Samples = 0;
            }

            splitContainer.ResumeLayout();
        }

        /// <summary>
        /// Narrows the window by one step while it is still wider than the step, so from 500 with a
        /// step of 100 it stops at 100.
        /// </summary>
        public void ZoomIn()
        {
            string methodName = "::ZoomIn";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (size > zoomFactor)
            {
                size -= zoomFactor;
                GenerateChart();
            }
        }

        /// <summary>
        /// Widens the window by one step while size, in seconds, is below the number of rows.
        /// </summary>
        public void ZoomOut()
        {
            string methodName = "::ZoomOut";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (size < DataTable.Rows.Count)
            {
                size += zoomFactor;
                GenerateChart();
            }
        }

        /// <summary>
        /// Resets data and totals without redrawing, so GenerateChart is needed to clear the
        /// display. size and zoomFactor keep their values, and the next leading zero reading is
        /// again dropped.
        /// </summary>
        public void ClearDriveCurrentData()
        {
            string methodName = "::ClearDriveCurrentData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            DataTable.Rows.Clear();
            negativeSamples = 0;
            negativeAverage = 0d;
            negativeMax = 0d;
            positiveSamples = 0;
            positiveAverage = 0d;
            positiveMax = 0d;
            rms = 0d;
            time = TimeSpan.Zero;
        }

        /// <summary>
        /// Rebuilds chart and totals on every layout pass once rows exist; DataTable is assigned
        /// only after InitializeComponent, hence the null check.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            string methodName = "::OnLayout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.OnLayout(e);

            if (DataTable != null && DataTable.Rows.Count > 0)
            {
                GenerateChart();
            }
        }

        /// <summary>
        /// Disposes whatever chart is still hosted in the left panel; Dispose calls it after the
        /// base disposal.
        /// </summary>
        private void disposeChart()
        {
            string methodName = "::disposeChart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (splitContainer != null)
            {
                foreach (Control control in splitContainer.Panel1.Controls)
                {
                    control.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes and clears the old chart, then builds one at the panel's current size,
        /// returning null when there are no rows. Any exception is traced as a warning, and the
        /// chart built so far, possibly null, is returned.
        /// </summary>
        private Chart getChart()
        {
            string methodName = "::getChart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            Chart chart = null;
            try
            {
                foreach (Control control in splitContainer.Panel1.Controls)
                {
                    control.Dispose();
                }
                splitContainer.Panel1.Controls.Clear();
                splitContainer.Panel1.Visible = true;

                if (!(DataTable.Rows.Count > 0))
                {
                    return chart;
                }

                // The chart takes the panel's width and height at this moment and is not docked,
                // so it follows a resize only when rebuilt.
                chart = generateChart(DataTable, splitContainer.Panel1.Width, splitContainer.Panel1.Height, color, chartType);
                chart.ChartAreas[0].Area3DStyle.Enable3D = enable3D;
                splitContainer.Panel1.Visible = true;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": " + ex.ToString());
            }
            return chart;
        }

        /// <summary>
        /// Builds a chart with one FastLine series bound to the time and current columns. The X
        /// axis shows a scrollable window of size seconds, with a cursor the user can drag to
        /// select a range.
        /// </summary>
        private Chart generateChart(DataTable dtChartDataSource, int width, int height, Color bgColor, SeriesChartType chartType)
        {
            string methodName = "::generateChart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            Chart chart = new Chart { Width = width, Height = height };
            chart.Legends.Add(new Legend { Name = "Legend" });
            chart.Legends[0].Docking = Docking.Bottom;

            ChartArea chartArea = new ChartArea { Name = "ChartArea" };
            chartArea.AxisX.MajorGrid.LineWidth = 0;
            chartArea.AxisY.MajorGrid.LineWidth = 1;
            chartArea.BackColor = bgColor;
            chartArea.AxisX.IsStartedFromZero = true;
            chartArea.AxisX.ScaleView.Zoomable = true;
            chartArea.AxisX.ScaleView.SizeType = DateTimeIntervalType.Seconds;
            // Ten labelled intervals across the window: a 500-second view gets a label every 50
            // seconds.
            chartArea.AxisX.Interval = size / 10d;
            chartArea.AxisX.IntervalType = DateTimeIntervalType.Seconds;
            chartArea.AxisX.LabelStyle.Format = "HH:mm:ss";
            chartArea.CursorX.IsUserEnabled = true;
            chartArea.CursorX.IsUserSelectionEnabled = true;
            chartArea.AxisX.ScaleView.Size = size;
            chart.ChartAreas.Add(chartArea);

            if (dtChartDataSource != null)
            {
                Series series = new Series();
                if (string.IsNullOrEmpty(Axis))
                {
                    series.Name = "Current (A)";
                }
                else
                {
                    // A set Axis prefixes the legend text: "X" gives "X Current (A)".
                    series.Name = Axis + " Current (A)";
                }
                chart.Palette = ChartColorPalette;
                series.ChartType = SeriesChartType.FastLine;
                series.XValueType = ChartValueType.DateTime;
                chart.Series.Add(series);
                // Binds time as X and current as Y from the rows present now; rows added later
                // show only after a rebuild.
                chart.Series[series.Name].Points.DataBind(dtChartDataSource.Rows, COLUMN_TIME, COLUMN_CURRENT, string.Empty);
            }
            return chart;
        }

        /// <summary>
        /// Rebuilds only the chart at the new Panel1 size; the properties panel is not refreshed
        /// here.
        /// </summary>
        private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            string methodName = "::splitContainer_SplitterMoved";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            splitContainer.SuspendLayout();
            splitContainer.Panel1.Controls.Add(getChart());
            splitContainer.ResumeLayout();
        }

        /// <summary>
        /// Releases designer components first, then the base control, then any chart left in
        /// Panel1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            disposeChart();
        }

        /// <summary>
        /// Designer layout in which the properties panel in Panel2 is fixed, so resizing the
        /// control changes only the chart panel, which cannot shrink below 240 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.userControlDriveCurrentProperties = new UserControlDriveCurrentProperties();
            this.PanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            //
            // PanelMain
            //
            this.PanelMain.Controls.Add(this.splitContainer);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size(1117, 209);
            //
            // splitContainer
            //
            this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1MinSize = 240;
            //
            // splitContainer.Panel2
            //
            this.splitContainer.Panel2.Controls.Add(this.userControlDriveCurrentProperties);
            this.splitContainer.Size = new System.Drawing.Size(1117, 209);
            this.splitContainer.SplitterDistance = 871;
            this.splitContainer.TabIndex = 1;
            this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer_SplitterMoved);
            //
            // userControlDriveCurrentProperties
            //
            this.userControlDriveCurrentProperties.BackColor = System.Drawing.Color.Transparent;
            this.userControlDriveCurrentProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlDriveCurrentProperties.Location = new System.Drawing.Point(0, 0);
            this.userControlDriveCurrentProperties.Margin = new System.Windows.Forms.Padding(1);
            this.userControlDriveCurrentProperties.Name = "userControlDriveCurrentProperties";
            this.userControlDriveCurrentProperties.NegativeAverage = new decimal(new int[] { 0, 0, 0, 0 });
            this.userControlDriveCurrentProperties.NegativeMax = new decimal(new int[] { 0, 0, 0, 0 });
            this.userControlDriveCurrentProperties.PositiveAverage = new decimal(new int[] { 0, 0, 0, 0 });
            this.userControlDriveCurrentProperties.PositiveMax = new decimal(new int[] { 0, 0, 0, 0 });
            this.userControlDriveCurrentProperties.Rms = new decimal(new int[] { 0, 0, 0, 0 });
            this.userControlDriveCurrentProperties.Samples = 0;
            this.userControlDriveCurrentProperties.Size = new System.Drawing.Size(240, 207);
            this.userControlDriveCurrentProperties.TabIndex = 0;
            this.userControlDriveCurrentProperties.Time = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
            //
            // UserControlDriveCurrentGraph
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "UserControlDriveCurrentGraph";
            this.Size = new System.Drawing.Size(1117, 209);
            this.PanelMain.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
