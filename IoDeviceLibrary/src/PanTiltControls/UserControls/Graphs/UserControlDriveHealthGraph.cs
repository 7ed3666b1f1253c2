/*
 * Records timestamped health readings with sine, cosine and fault values in a five-column
 * DataTable, and charts only the health column over time. Sample count, elapsed time, average,
 * minimum and maximum are shown beside the chart. AddData appends rows and updates the running
 * figures. GenerateChart, also called by ZoomIn, ZoomOut and OnLayout, disposes the old chart,
 * builds a new one at Panel1's size and refreshes the properties panel. Moving the splitter
 * rebuilds only the chart, and ClearData resets rows and figures but keeps the zoom window and
 * step.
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
    /// User control that renders drive health trend graphs.
    /// </summary>
    [ComVisible(false)]
    public class UserControlDriveHealthGraph : UserControlBase
    {
        private const string className = "UserControlDriveHealthGraph";
        private const double DEFAULT_ZOOM_FACTOR = 100d;
        public const string COLUMN_TIME = "time";
        public const string COLUMN_SINE = "sine";
        public const string COLUMN_COSINE = "cosine";
        public const string COLUMN_HEALTH = "health";
        public const string COLUMN_FAULT = "fault";
        /// <summary>
        /// Series name shown in the legend, prefixed by Axis when one is set.
        /// </summary>
        private const string AXIS_NAME = "health";

        private SeriesChartType chartType;
        private Color color;
        private bool enable3D;
        private double size;
        /// <summary>
        /// Zoom step in seconds; AddData sets it to rows / 100 with a floor of 100, so 30,000 rows
        /// give 300.
        /// </summary>
        private double zoomFactor;
        /// <summary>
        /// Sum of health readings truncated to whole numbers; GenerateChart divides it by the row
        /// count.
        /// </summary>
        private long average;
        /// <summary>
        /// min is seeded from the first row, while max starts at zero and only grows through
        /// Math.Max.
        /// </summary>
        private decimal min;
        private decimal max;
        private TimeSpan time;
        private SplitContainer splitContainer;
        private UserControlDriveHealthProperties userControlDriveHealthProperties;
        private System.ComponentModel.IContainer components = null;

        public string Axis { get; set; }

        public ChartColorPalette ChartColorPalette { get; set; }

        public DataTable DataTable { get; private set; }

        public UserControlDriveHealthGraph()
        {
            string methodName = "::UserControlDriveHealthGraph";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Creates splitContainer and the properties panel, which the lines below use, so it
            // has to come first.
            InitializeComponent();

            chartType = SeriesChartType.Line;
            color = Color.FromName("Active Caption");
            enable3D = false;
            size = 500d;
            zoomFactor = DEFAULT_ZOOM_FACTOR;
            average = 0L;
            min = default(decimal);
            max = default(decimal);
            time = TimeSpan.Zero;

            // Only time and health are plotted; sine, cosine and fault are stored for anyone
            // reading DataTable.
            DataTable = new DataTable();
            DataTable.Columns.Add(new DataColumn { ColumnName = COLUMN_TIME, DataType = typeof(DateTime) });
            DataTable.Columns.Add(new DataColumn { ColumnName = COLUMN_HEALTH, DataType = typeof(double) });
            DataTable.Columns.Add(new DataColumn { ColumnName = COLUMN_SINE, DataType = typeof(double) });
            DataTable.Columns.Add(new DataColumn { ColumnName = COLUMN_COSINE, DataType = typeof(double) });
            DataTable.Columns.Add(new DataColumn { ColumnName = COLUMN_FAULT, DataType = typeof(double) });

            // Overwrites the TimeSpan.MinValue the designer assigns, so the panel starts at zero
            // elapsed time.
            userControlDriveHealthProperties.Time = new TimeSpan(0L);
            Axis = string.Empty;
            ChartColorPalette = ChartColorPalette.BrightPastel;
        }

        public void AddData(double health, DateTime timeStamp, double sine, double cosine, double fault)
        {
            string methodName = "::AddData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // A zero health reading is discarded while the table is empty, so the record starts at
            // the first non-zero value; zeros after that are kept.
            if (health == 0d && !(DataTable.Rows.Count > 0))
            {
                return;
            }

            DataRow row = DataTable.NewRow();
            row[COLUMN_TIME] = timeStamp;
            row[COLUMN_HEALTH] = health;
            row[COLUMN_SINE] = sine;
            row[COLUMN_COSINE] = cosine;
            row[COLUMN_FAULT] = fault;
            DataTable.Rows.Add(row);

            if (DataTable.Rows.Count > 1)
            {
                // Span from the first row's timestamp to the newest: 12:00:00 to 12:01:15 gives 75
                // seconds.
                time = new TimeSpan(((DateTime)DataTable.Rows[DataTable.Rows.Count - 1][COLUMN_TIME]).Ticks - ((DateTime)DataTable.Rows[0][COLUMN_TIME]).Ticks);
            }
            else
            {
                time = new TimeSpan(0L);
            }

            // The int cast drops the fraction before summing: 10.9 adds 10.
            average += (int)health;
            max = Math.Max(max, (decimal)health);
            // On the first row min takes that value directly instead of comparing with its zero
            // default, which would hide any positive minimum.
            if (DataTable.Rows.Count == 1)
            {
                min = (decimal)health;
            }
            else
            {
                min = Math.Min(min, (decimal)health);
            }

            // Same step rule as the field: rows / 100, never below 100.
            zoomFactor = DataTable.Rows.Count / DEFAULT_ZOOM_FACTOR;
            if (zoomFactor < DEFAULT_ZOOM_FACTOR)
            {
                zoomFactor = DEFAULT_ZOOM_FACTOR;
            }
        }

        public void GenerateChart()
        {
            string methodName = "::GenerateChart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            splitContainer.SuspendLayout();
            splitContainer.Panel1.Controls.Add(getChart());

            if (DataTable.Rows.Count > 0)
            {
                userControlDriveHealthProperties.Time = time;
                // Integer division of the long sum by the row count truncates the average:
                // readings 10 and 11 sum to 21 and show 10.
                userControlDriveHealthProperties.Average = (decimal)(average / DataTable.Rows.Count);
                userControlDriveHealthProperties.Max = max;
                userControlDriveHealthProperties.Min = min;
                userControlDriveHealthProperties.Samples = DataTable.Rows.Count;
            }
            else
            {
                userControlDriveHealthProperties.Time = TimeSpan.Zero;
                userControlDriveHealthProperties.Average = decimal.Zero;
                userControlDriveHealthProperties.Max = decimal.Zero;
                userControlDriveHealthProperties.Min = decimal.Zero;
                userControlDriveHealthProperties.Samples = 0;
            }

            splitContainer.ResumeLayout();
        }

        /// <summary>
        /// Shrinks the visible window by one step while it exceeds the step; with a step of 100 it
        /// goes 500, 400, 300, 200, 100 and stops.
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
        /// Grows the window by one step while size, in seconds, is still below the row count.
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
        /// Clears rows and figures without redrawing, so GenerateChart is needed to update the
        /// display; size and zoomFactor are kept.
        /// </summary>
        public void ClearData()
        {
            string methodName = "::ClearData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            DataTable.Rows.Clear();
            average = 0L;
            min = default(decimal);
            max = default(decimal);
            time = TimeSpan.Zero;
        }

        /// <summary>
        /// Each layout pass with data regenerates the chart and figures; the null check covers
        /// layout before the constructor assigns DataTable.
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
        /// Replaces the chart in Panel1. Old controls are disposed and cleared first, null comes
        /// back when there are no rows, and failures are traced as warnings rather than thrown.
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
        /// Builds the chart: the X axis shows size seconds at a time with ten labels and a user
        /// cursor, and Y gridlines fall every 5000 units.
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
            chartArea.AxisY.Interval = 5000d;
            chartArea.BackColor = bgColor;
            chartArea.AxisX.IsStartedFromZero = true;
            chartArea.AxisX.ScaleView.Zoomable = true;
            chartArea.AxisX.ScaleView.SizeType = DateTimeIntervalType.Seconds;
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
                    series.Name = AXIS_NAME;
                }
                else
                {
                    series.Name = Axis + " " + AXIS_NAME;
                }
                chart.Palette = ChartColorPalette;
                series.ChartType = SeriesChartType.FastLine;
                series.XValueType = ChartValueType.DateTime;
                chart.Series.Add(series);
                // Only the health column is bound as Y, so the sine, cosine and fault values are
                // not drawn.
                chart.Series[series.Name].Points.DataBind(dtChartDataSource.Rows, COLUMN_TIME, COLUMN_HEALTH, string.Empty);
            }
            return chart;
        }

        /// <summary>
        /// Refits the chart to the new splitter position without touching the figures.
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
        /// Releases designer components, then the base control, then the hosted chart.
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
        /// Designer layout: the properties panel sits in the fixed Panel2, leaving the chart panel,
        /// at least 240 pixels wide, to take any resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.userControlDriveHealthProperties = new UserControlDriveHealthProperties();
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
            this.splitContainer.Panel2.Controls.Add(this.userControlDriveHealthProperties);
            this.splitContainer.Size = new System.Drawing.Size(1117, 209);
            this.splitContainer.SplitterDistance = 871;
            this.splitContainer.TabIndex = 1;
            this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer_SplitterMoved);
            //
            // userControlDriveHealthProperties
            //
            this.userControlDriveHealthProperties.BackColor = System.Drawing.Color.Transparent;
            this.userControlDriveHealthProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlDriveHealthProperties.Location = new System.Drawing.Point(0, 0);
            this.userControlDriveHealthProperties.Margin = new System.Windows.Forms.Padding(1);
            this.userControlDriveHealthProperties.Name = "userControlDriveHealthProperties";
            this.userControlDriveHealthProperties.Min = new decimal(new int[] { 0, 0, 0, 0 });
            this.userControlDriveHealthProperties.Max = new decimal(new int[] { 0, 0, 0, 0 });
            this.userControlDriveHealthProperties.Average = new decimal(new int[] { 0, 0, 0, 0 });
            this.userControlDriveHealthProperties.Samples = 0;
            this.userControlDriveHealthProperties.Size = new System.Drawing.Size(240, 207);
            this.userControlDriveHealthProperties.TabIndex = 0;
            this.userControlDriveHealthProperties.Time = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
            //
            // UserControlDriveHealthGraph
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "UserControlDriveHealthGraph";
            this.Size = new System.Drawing.Size(1117, 209);
            this.PanelMain.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
