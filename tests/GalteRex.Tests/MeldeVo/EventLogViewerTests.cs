/*
 * Tests the event log viewer attached to the program's event logger, which writes into a fresh
 * temp folder. A minimal property-change source stands in for a device and raises a volume change
 * and then a connection change. The concise grid shows the program line and the connection change,
 * 2 rows; switching on the verbose button shows all 3, with the volume change in between. After
 * unsubscribing and stopping, later changes and lines are not recorded, and the log file holds
 * those three lines. The folder is deleted once the UI work and the using blocks are done.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using global::MeldeVo.UserControls;
using global::MeldeVo.Utilities;
using Xunit;
using UiThread = global::GalteRex.Tests.CommonControls.UiThread;

namespace GalteRex.Tests.MeldeVo
{
    /// <summary>
    /// The event log viewer on the program's event logger: program lines and device property
    /// changes show up in the grid; the verbose button switches to the table with every event.
    /// </summary>
    [Collection("CommonControls UI")]
    public class EventLogViewerTests
    {
        /// <summary>
        /// Set assigns each property before raising its notification, first Volume and then
        /// ConnectionState, so each handler reads the new value.
        /// </summary>
        private sealed class Speaker : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public string Volume { get; private set; }
            public string ConnectionState { get; private set; }

            public void Set(string volume, string state)
            {
                Volume = volume;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Volume"));
                ConnectionState = state;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConnectionState"));
            }
        }

        /// <summary>
        /// Returns null, instead of throwing, when no control has the name or it is not a T.
        /// </summary>
        private static T Find<T>(Control root, string name) where T : class
        {
            return root.Controls.Find(name, true).FirstOrDefault() as T;
        }

        /// <summary>
        /// Looks only in the tool strips named "bindingNavigatorAutomationEvents"; returns null if
        /// none has the item, and the cast throws if the item is not a ToolStripButton.
        /// </summary>
        private static ToolStripButton Button(Control root, string name)
        {
            foreach (ToolStrip strip in root.Controls.Find("bindingNavigatorAutomationEvents", true).OfType<ToolStrip>())
                foreach (ToolStripItem item in strip.Items)
                    if (item.Name == name)
                        return (ToolStripButton)item;
            return null;
        }

        [Fact]
        public void ShowsLoggedLinesAndDeviceChanges()
        {
            string folder = Path.Combine(Path.GetTempPath(), "meldevo-log-" + Guid.NewGuid().ToString("N"));
            UiThread.Run(() =>
            {
                using (TelvotecEventLogger logger = new TelvotecEventLogger())
                using (Form form = new Form())
                using (EventLoggerUserControlViewer viewer = new EventLoggerUserControlViewer())
                {
                    // The folder is set before Start; the test later expects exactly one file in
                    // it.
                    logger.Path = folder;
                    viewer.Dock = DockStyle.Fill;
                    form.Controls.Add(viewer);
                    form.Show();
                    // Attached before Start, so the viewer sees everything the logger records.
                    viewer.EventLogger = logger;
                    logger.Start();

                    Speaker speaker = new Speaker();
                    // Subscribed before Set, so both property changes reach the logger.
                    logger.SubscribeDeviceEvents(speaker);
                    logger.WriteLine("GalteRex,AudioPlaybackState,Starting audio playback");
                    speaker.Set("7", "Connected");

                    DataGridView grid = Find<DataGridView>(viewer, "dataGridViewEvents");
                    // Concise: the program line and the connection change, not the volume.
                    Assert.True(UiThread.Poll(() => grid.Rows.Count == 2), "rows: " + grid.Rows.Count);
                    // Cells 2, 4 and 5 hold the source, the event name and the text; the line
                    // "GalteRex,AudioPlaybackState,Starting audio playback" maps onto them in that
                    // order.
                    Assert.Equal("GalteRex", grid.Rows[0].Cells[2].Value);
                    Assert.Equal("AudioPlaybackState", grid.Rows[0].Cells[4].Value);
                    Assert.Equal("Starting audio playback", grid.Rows[0].Cells[5].Value);
                    Assert.Equal("ConnectionState", grid.Rows[1].Cells[4].Value);
                    Assert.Equal("Connected", grid.Rows[1].Cells[5].Value);

                    // The verbose table puts the volume change at row 1 because it was logged
                    // between the program line and the connection change.
                    Button(viewer, "bindingNavigatorVerbose").Checked = true;
                    Assert.True(UiThread.Poll(() => grid.Rows.Count == 3), "rows: " + grid.Rows.Count);
                    Assert.Equal("Volume", grid.Rows[1].Cells[4].Value);
                    Assert.Equal("7", grid.Rows[1].Cells[5].Value);

                    // Unsubscribed or stopped, nothing more is logged.
                    logger.UnsubscribeDeviceEvents(speaker);
                    // Unsubscribed, these changes are not recorded; after Stop, the next line is
                    // not recorded either.
                    speaker.Set("8", "Disconnected");
                    logger.Stop();
                    logger.WriteLine("GalteRex,Ignored,line");
                    // Still the three rows from before.
                    Assert.Equal(3, logger.TableVerbose.Rows.Count);

                    // The file holds the full verbose set, one line for each recorded event.
                    string[] lines = File.ReadAllLines(Directory.GetFiles(folder).Single());
                    Assert.Equal(3, lines.Length);
                    Assert.EndsWith(",Application,GalteRex,,AudioPlaybackState,Starting audio playback", lines[0]);
                    form.Close();
                }
            });
            // Runs after the logger has been disposed by its using block.
            Directory.Delete(folder, true);
        }
    }
}
