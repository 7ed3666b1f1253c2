/*
 * Provides a Windows Forms control that keeps X/Y pairs of doubles in a two-column DataTable and
 * draws them as one line series in a Chart placed inside a panel. AddData appends a row, then
 * passes the newest Y value to running statistics and the zoom step. GenerateChart, which OnLayout
 * also runs whenever rows exist, disposes whatever the panel holds and builds a new Chart sized to
 * the panel. ZoomIn and ZoomOut move the visible X span held in size by the current step and
 * redraw. Renaming either axis rebuilds the table's columns, which also empties the data and the
 * statistics.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using System.Data;
using System.ComponentModel;


namespace CommonControls.UserControls
    {
    /// <summary>
    /// All state is per instance: one shared DataTable whose column names come from horizontalAxis
    /// and verticalAxis, the statistics fields, and the size and zoomFactor pair used for zooming.
    /// </summary>
    [ComVisible(false)]
    public class UserControlGraphBase : UserControlBase
    {
    #region Class Data
        /// <summary>
        /// Put in front of each method name in trace messages, and also used as the control's Name
        /// in InitializeComponent.
        /// </summary>
        private const string className = "UserControlGraphBase";
        #endregion Class Data
    #region Private Member Data
        /// <summary>
        /// Default names for the X and Y columns, set by the constructor; the axis properties can
        /// replace them.
        /// </summary>
        public const string COLUMN_HORIZONTAL = "horizontal";
        public const string COLUMN_VERTICAL = "vertical";
        /// <summary>
        /// Acts both as the smallest zoom step and as the divisor in UpdateZoom, so the step stays
        /// at 100 up to 10,000 rows.
        /// </summary>
        private const double DEFAULT_ZOOM_FACTOR = 100;
        private SeriesChartType chartType;
        private Color color;
        private bool enable3D;
        /// <summary>
        /// Width of the visible X range in axis units, passed to GetChartArea as the scale view
        /// size; it starts at 500 and moves in zoomFactor steps.
        /// </summary>
        private double size;
        /// <summary>
        /// Running statistics kept by UpdateStatistics: the Average fields hold sums of the
        /// positive and negative Y values, the Samples fields count them, and Y values of exactly
        /// zero fall into neither group.
        /// </summary>
        private int negativeSamples;
        private double negativeAverage;
        /// <summary>
        /// Keeps the lowest Y value seen, found with Math.Min from a starting value of 0, so it
        /// stays 0 until a negative value arrives.
        /// </summary>
        private double negativeMax;
        private int positiveSamples;
        private double positiveAverage;
        private double positiveMax;
        /// <summary>
        /// Accumulates the sum of squared Y values.
        /// </summary>
        private double rms;
        /// <summary>
        /// Step by which ZoomIn and ZoomOut change size; UpdateZoom recomputes it each time a point
        /// is added.
        /// </summary>
        private double zoomFactor;
        /// <summary>
        /// Every chart method draws into this panel. By default it is PanelMain, and a derived
        /// class can override it to render somewhere else.
        /// </summary>
        protected virtual Panel Panel
        {
            get
            {
                return PanelMain;
            }
        }
        private string horizontalAxis;
        private string verticalAxis;
        #endregion Private Member Data
    #region Public Member Properties
        /// <summary>
        /// Optional prefix for the series name; when it is empty, the series is named after the
        /// horizontal column alone.
        /// </summary>
        public string Axis { get; set; }
        /// <summary>
        /// Palette copied onto each newly generated chart.
        /// </summary>
        public ChartColorPalette ChartColorPalette { get; set; }
        /// <summary>
        /// Created in the constructor and never replaced here, so its column layout changes only
        /// through InitializeDataColumns.
        /// </summary>
        public DataTable DataTable { get; private set; }
        public string HorizontalAxis
        {
            get
            {
                return horizontalAxis;
            }

            set
            {
                // Assigning the same name does nothing; a new name rebuilds both columns, which
                // drops every row and resets the statistics. The same rule applies to
                // VerticalAxis.
                if (horizontalAxis != value)
                {
                    horizontalAxis = value;
                    InitializeDataColumns();
                }
            }
        }
        public string VerticalAxis
        {
            get
            {
                return verticalAxis;
            }

            set
            {
                if (verticalAxis != value)
                {
                    verticalAxis = value;
                    InitializeDataColumns();
                }
            }
        }

        #endregion Public Member Properties
    #region Constructors
        public UserControlGraphBase()
        {
            const string method = "::UserControlGraphBase";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // InitializeComponent configures PanelMain, so it must run before anything that
            // touches Panel.
            InitializeComponent();
            chartType = SeriesChartType.Line;
            color = Color.FromName("Active Caption");
            enable3D = false;
            size = 500;
            negativeSamples = 0;
            negativeAverage = 0;
            negativeMax = 0;
            positiveSamples = 0;
            positiveAverage = 0;
            positiveMax = 0;
            rms = 0;
            zoomFactor = DEFAULT_ZOOM_FACTOR;
            // The table must exist before VerticalAxis is assigned below, because that setter
            // builds the columns, and InitializeDataColumns does nothing while DataTable is null.
            DataTable = new DataTable();
            // The horizontal name goes straight into the field so that no rebuild happens yet. The
            // VerticalAxis setter that follows sees a change from null and builds both columns
            // once, with both names already in place.
            horizontalAxis = COLUMN_HORIZONTAL;
            VerticalAxis = COLUMN_VERTICAL;
            Axis = String.Empty;
            ChartColorPalette = ChartColorPalette.BrightPastel;
        }
    #endregion Constructors
    #region Public Functions

        /// <summary>
        /// Adds an X, Y data pair to the graph's data table.
        /// Re-generates the statistics for the graph.
        /// </summary>
        /// <param name="x">The X value for graph.</param>
        /// <param name="y">The Y value for graph.</param>
        public virtual void AddData(double x, double y)
        {
            const string method = "::AddData";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Zero Y values are dropped while the table is still empty, so the data starts at the
            // first nonzero Y. For example, AddData(0, 0) followed by AddData(1, 5) stores only
            // the second pair, while a later AddData(2, 0) is kept.
            if ((y == 0) && (!(DataTable.Rows.Count > 0)))
            {
                return;
            }

            // Values are stored by column name, so HorizontalAxis and VerticalAxis must name the
            // current columns. The row is added before UpdateStatistics runs, because that method
            // reads the last row.
            DataRow dr = DataTable.NewRow();
            dr[HorizontalAxis] = x;
            dr[VerticalAxis] = y;
            DataTable.Rows.Add(dr);
            UpdateStatistics();
        }

        /// <summary>
        /// Generates a graphical representation (chart) of the data in the graph's data table.
        /// </summary>
        public virtual void GenerateChart()
        {
            const string method = "::GenerateChart";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Layout is suspended while the old chart is removed and the new one is added, so the
            // panel lays out once at the end.
            Panel.SuspendLayout();
            // GetChart returns null when the table has no rows or when building the chart fails.
            Panel.Controls.Add(GetChart());
            Panel.ResumeLayout();
        }

        /// <summary>
        /// Reduces the viewed size by the zoom factor and regenerates the chart.
        /// </summary>
        public void ZoomIn()
        {
            const string method = "::ZoomIn";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Shrinks the view only while it is larger than one step; with the default step of
            // 100, size goes 500, 400, 300, 200, 100 and then stays.
            if (size > zoomFactor)
            {
                size -= zoomFactor;
                GenerateChart();
            }
        }

        /// <summary>
        /// Enlarges the viewed size by the zoom factor and regenerates the chart.
        /// </summary>
        public void ZoomOut()
        {
            const string method = "::ZoomOut";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Widens the view only while it is below the row count, so it can pass the count by at
            // most one step: with 520 rows, 500 becomes 600 and further calls do nothing.
            if (size < DataTable.Rows.Count)
            {
                size += zoomFactor;
                GenerateChart();
            }
        }

        /// <summary>
        /// Resets the graph's data and statistics.
        /// </summary>
        public virtual void ClearData()
        {
            const string method = "::ClearData";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Resets the rows and statistics but keeps the columns, size and zoomFactor, and does
            // not redraw, so the panel keeps showing the last chart until GenerateChart runs.
            DataTable.Rows.Clear();
            negativeSamples = 0;
            negativeAverage = 0;
            negativeMax = 0;
            positiveSamples = 0;
            positiveAverage = 0;
            positiveMax = 0;
            rms = 0;
        }
    #endregion Public Functions
    #region Protected Functions

        /// <summary>
        /// Updates the statistics with the most recently added data point.
        /// </summary>
        protected void UpdateStatistics()
        {
            const string method = "::UpdateStatistics";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Zoom is recalculated first, from a row count that already includes the new row.
            UpdateZoom();

            // Reads the newest row, so this must only run after a row has been added; on an empty
            // table the index would be -1 and the indexer would throw. The cast works because both
            // columns are typed double.
            double dataValue = (double)DataTable.Rows[DataTable.Rows.Count - 1][VerticalAxis];
            rms += (dataValue * dataValue);
            if (dataValue > 0)
            {
                positiveAverage += dataValue;
                positiveMax = Math.Max(positiveMax, dataValue);
                ++positiveSamples;
            }
            else if (dataValue < 0)
            {
                negativeAverage += dataValue;
                negativeMax = Math.Min(negativeMax, dataValue);
                ++negativeSamples;
            }
        }

        /// <summary>
        /// Calculates the zoom factor.
        /// </summary>
        protected void UpdateZoom()
        {
            const string method = "::UpdateZoom";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Rows.Count is divided as a double: 25,050 rows give a step of 250.5, while any count
            // up to 10,000 rows is raised to the minimum of 100.
            zoomFactor = DataTable.Rows.Count / DEFAULT_ZOOM_FACTOR;
            if (zoomFactor < DEFAULT_ZOOM_FACTOR)
            {
                zoomFactor = DEFAULT_ZOOM_FACTOR;
            }
        }

        /// <summary>
        /// Generates a graphical representation of the graph's data table.
        /// </summary>
        /// <returns>A graphical representation of the graph's data table.</returns>
        protected Chart GetChart()
        {
            const string method = "::GetChart";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Stays null when the table is empty or when generateChart throws.
            Chart chart = null;
            try
            {
                // Each control in the panel is disposed and the collection is cleared, so the
                // previous chart is gone before a new one is added.
                foreach (Control c in Panel.Controls)
                {
                    c.Dispose();
                }
                Panel.Controls.Clear();
                Panel.Visible = true;
                //
                // If there's no data, just return a null chart.
                //
                if (!(DataTable.Rows.Count > 0))
                {
                    return chart;
                }
                // The chart takes the panel's current size, which is why OnLayout regenerates it.
                chart = generateChart(DataTable, Panel.Width, Panel.Height, this.color, this.chartType);
                // Only one chart area exists, the one GetChartArea builds, so index 0 is that
                // area.
                chart.ChartAreas[0].Area3DStyle.Enable3D = this.enable3D;
                Panel.Visible = true;
            }
            catch (Exception ex)
            {
                // A failure is logged as a warning and not rethrown; if it happens after
                // generateChart, the chart built so far is still returned.
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning,
                                                    4,
                                                    className + method + ": " + ex.ToString());
            }
            return chart;
        }

        /// <summary>
        /// Gets the structure that the chart's data will be layed out within.
        /// </summary>
        /// <param name="bgColor">The color that the background of the chart will be rendered in.</param>
        /// <param name="chartSize">The number of data points that will be viewed in the chart at one time.</param>
        /// <returns>A object which defines everything about a chart which needs rendered and painted.</returns>
        protected virtual ChartArea GetChartArea(Color bgColor, double chartSize)
        {
            const string method = "::GetChartArea";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            ChartArea ca = new ChartArea
            {
                Name = "ChartArea"
            };
            ca.AxisX.MajorGrid.LineWidth = 0;           // turn off Vertical Axis lines
            ca.AxisY.MajorGrid.LineWidth = 1;           // turn on Horizontal Axis lines (default width = 1)
            ca.BackColor = bgColor;
            // The X axis begins at zero rather than at the smallest X value.
            ca.AxisX.IsStartedFromZero = true;
            ca.AxisX.ScaleView.Zoomable = true;
            // Tick spacing is a tenth of the view, so a 500-unit view gets a label every 50 units.
            ca.AxisX.Interval = (chartSize / 10);
            // User cursor selection, together with the zoomable scale view, lets the user zoom by
            // dragging across the chart.
            ca.CursorX.IsUserEnabled = true;
            ca.CursorX.IsUserSelectionEnabled = true;
            // Only chartSize units of X are shown at once; the rest is reached by scrolling.
            ca.AxisX.ScaleView.Size = chartSize;
            return ca;
        }

        /// <summary>
        /// Defines the layout of the data table.
        /// </summary>
        protected virtual void InitializeDataColumns()
        {
            const string method = "::InitializeDataColumns";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Covers calls made before the constructor has created DataTable.
            if (DataTable == null)
            {
                return;
            }
            // Rows are cleared before the columns are dropped, and ClearData also zeroes the
            // statistics.
            ClearData();
            DataTable.Columns.Clear();

            // Both columns are typed double, which the cast in UpdateStatistics relies on. If both
            // axis names are equal, adding the second column throws DuplicateNameException.
            DataColumn dataHorizontal = new DataColumn
            {
                ColumnName = horizontalAxis,
                DataType = typeof(double)
            };
            DataTable.Columns.Add(dataHorizontal);

            DataColumn dataVertical = new DataColumn
            {
                ColumnName = verticalAxis,
                DataType = typeof(double)
            };
            DataTable.Columns.Add(dataVertical);
        }

        #endregion Protected Functions
    #region Protected Member Functions

        /// <summary>
        /// Raises the Layout event.
        /// </summary>
        /// <param name="e">A LayoutEventArgs that contains the event data.</param>
        protected override void OnLayout(LayoutEventArgs e)
        {
            const string method = "::OnLayout";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Base layout runs first, so the panel has its final size before the chart is rebuilt
            // to match it.
            base.OnLayout(e);

            if (DataTable == null)
            {
                return;
            }
            // With no rows, the panel contents are left as they are.
            if (!(DataTable.Rows.Count > 0))
            {
                return;
            }
            // Each layout pass with data builds a completely new chart.
            this.GenerateChart();
        }

        #endregion Protected Member Functions
    #region Private Member Functions
        /// <summary>
        /// Cleanup the chart.
        /// </summary>
        private void disposeChart()
        {
            const string method = "::disposeChart";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Disposes every control the panel holds, which is the chart that GenerateChart added.
            if (Panel != null)
            {
                foreach (Control c in Panel.Controls)
                {
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a new chart using the values defined in the pass in DataTable.
        /// </summary>
        /// <param name="dtChartDataSource">The DataTable with the data to be represented.</param>
        /// <param name="width">The width of the chart.</param>
        /// <param name="height">The height of the chart.</param>
        /// <param name="bgColor">The background color for the chart.</param>
        /// <param name="chartType">The type of SeriesChartType to be used.</param>
        /// <returns>A generated chart.</returns>
        private Chart generateChart(DataTable dtChartDataSource, int width, int height,
                                    Color bgColor, SeriesChartType chartType)
        {
            const string method = "::generateChart";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                                16,
                                                className + method);
            // Width and height come from the caller, which passes the panel's size.
            Chart chart = new Chart
            {
                Width = width,
                Height = height
            };
            chart.Legends.Add(new Legend
            {
                Name = "Legend"
            });
            // The legend is docked below the plot area.
            chart.Legends[0].Docking = Docking.Bottom;
            // The view width is the current zoom size, which ZoomIn and ZoomOut adjust.
            chart.ChartAreas.Add(GetChartArea(bgColor, size));

            if (dtChartDataSource != null)
            {
                Series series = new Series();

                // With the default columns, an empty Axis names the series "horizontal", while an
                // Axis of "Left" gives "Left horizontal".
                if (string.IsNullOrEmpty(Axis))
                {
                    series.Name = HorizontalAxis;
                }
                else
                {
                    series.Name = Axis + " " + HorizontalAxis;
                }
                chart.Palette = ChartColorPalette;
                // The series is drawn as FastLine with double X values.
                series.ChartType = SeriesChartType.FastLine;
                series.XValueType = ChartValueType.Double;
                chart.Series.Add(series);
                // The series is looked up by the name just set. DataBind reads X from the
                // horizontal column and Y from the vertical column of every row, with no extra
                // point properties.
                chart.Series[series.Name].Points.DataBind(dtChartDataSource.Rows,
                                                           horizontalAxis, verticalAxis,
                                                           String.Empty);
            }
            return chart;
        }
    #endregion Private Member Functions
    #region Windows Designer Functions
#pragma warning disable IDE1006 // Naming Styles
        private System.ComponentModel.IContainer components = null;
#pragma warning restore IDE1006 // Naming Styles

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal, while the chart cleanup after
            // base.Dispose runs on both the disposing and finalizing paths.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
            disposeChart();
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Docks PanelMain to fill the control, at a designer size of 341 by 209.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            PanelMain.Dock = DockStyle.Fill;
            PanelMain.Size = new Size(341, 209);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Name = className;
            this.Size = new Size(341, 209);
            this.ResumeLayout(false);
        }

    #endregion Windows Designer Functions
    }
#pragma warning restore IDE1006 // Naming Styles
}
