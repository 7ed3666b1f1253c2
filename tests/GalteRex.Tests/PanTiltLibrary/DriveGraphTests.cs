/*
 * Feeds pan samples into the current and health graph forms on the UI thread, builds their charts,
 * and reads the summary text from the properties control inside each pan graph. It then clears the
 * current form and rebuilds it to check that the sample count returns to zero.
 */
using System;
using System.Windows.Forms;
using PanTiltControls.Forms;
using PanTiltControls.UserControls.Graphs;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The drive current and health graphs sum up the samples the debug control feeds them.
    /// </summary>
    [Collection("CommonControls UI")]
    public class DriveGraphTests
    {
        /// <summary>
        /// Find searches every nested control; indexing [0] throws if no control of that name
        /// exists.
        /// </summary>
        private static string figures(Control graph, string name)
        {
            return graph.Controls.Find(name, true)[0].Text;
        }

        [Fact]
        public void CurrentAndHealthFiguresAreComputed()
        {
            // WinForms work runs on the tests' one UI thread.
            global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
            {
                using (FormDriveCurrentGraph current = new FormDriveCurrentGraph())
                using (FormDriveHealthGraph health = new FormDriveHealthGraph())
                {
                    // The samples fall at 0, 2 and 4 seconds with values 3, -4 and 0, which gives
                    // 3 samples, positive maximum 3, negative maximum -4 and a span of 00:00:04.
                    DateTime start = new DateTime(2026, 1, 1, 12, 0, 0);
                    current.AddPanCurrent(3.0, start);
                    current.AddPanCurrent(-4.0, start.AddSeconds(2));
                    current.AddPanCurrent(0.0, start.AddSeconds(4));
                    // Only the first value differs between the two health samples: (100 + 300) / 2
                    // gives the expected average of 200.
                    health.AddPanData(100, start, 0, 0, 0);
                    health.AddPanData(300, start.AddSeconds(1), 0, 0, 0);
                    current.GenerateCharts();
                    health.GenerateCharts();

                    string currentFigures = figures(current.PanGraph, "userControlDriveCurrentProperties");
                    Assert.Contains("Samples: 3", currentFigures);
                    Assert.Contains("Positive maximum: 3", currentFigures);
                    Assert.Contains("Negative maximum: -4", currentFigures);
                    Assert.Contains("Time: 00:00:04", currentFigures);

                    string healthFigures = figures(health.PanGraph, "userControlDriveHealthProperties");
                    Assert.Contains("Samples: 2", healthFigures);
                    Assert.Contains("Average: 200", healthFigures);

                    current.Clear();
                    current.GenerateCharts();
                    Assert.Contains("Samples: 0", figures(current.PanGraph, "userControlDriveCurrentProperties"));
                }
            });
        }
    }
}
