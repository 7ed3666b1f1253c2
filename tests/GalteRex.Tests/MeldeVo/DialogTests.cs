/*
 * Two dialog tests on the UI thread. The tour dialog restores its place from the saved settings
 * and writes the place back when it closes; an axis stored as 0 counts as unset, and the dialog is
 * placed elsewhere. The original setting is restored and saved in finally, so the test leaves the
 * user settings as it found them. The multicast group editor saves the groups through its device
 * manager only when OK is pressed, and the test counts this with the multicaster's Saved counter.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using global::GalteRex.Tests.CommonControls;
using global::MeldeVo.Forms;
using Xunit;

namespace GalteRex.Tests.MeldeVo
{
    /// <summary>
    /// MeldeVo's dialogs as the main window and the tool strips open them.
    /// </summary>
    [Collection("CommonControls UI")]
    public class DialogTests
    {
        [Fact]
        public void TourDialogKeepsItsPlaceAcrossSessions()
        {
            UiThread.Run(() =>
            {
                global::MeldeVo.Properties.Settings settings = global::MeldeVo.Properties.Settings.Default;
                Point saved = settings.SettingTourDialogLocation;
                try
                {
                    // The dialog reads this value when it is shown.
                    settings.SettingTourDialogLocation = new Point(123, 77);
                    using (TelvotecDeviceDialogTour dialog = new TelvotecDeviceDialogTour())
                    {
                        dialog.Show();
                        Assert.Equal(new Point(123, 77), dialog.Location);
                        // Moving and closing the dialog stores the new place, checked once the
                        // dialog is disposed.
                        dialog.Location = new Point(140, 90);
                        dialog.Close();
                    }
                    Assert.Equal(new Point(140, 90), settings.SettingTourDialogLocation);

                    // An unset place (0 on an axis) falls back to a centred one.
                    settings.SettingTourDialogLocation = new Point(0, 240);
                    // With X at 0 the stored place is ignored, so the shown place differs and both
                    // coordinates are positive.
                    using (TelvotecDeviceDialogTour dialog = new TelvotecDeviceDialogTour())
                    {
                        dialog.Show();
                        Assert.NotEqual(new Point(0, 240), dialog.Location);
                        Assert.True(dialog.Location.X > 0 && dialog.Location.Y > 0);
                        dialog.Close();
                    }
                }
                finally
                {
                    // Restored even when an assertion fails, and saved so the persisted value
                    // matches too.
                    settings.SettingTourDialogLocation = saved;
                    settings.Save();
                }
            });
        }

        [Fact]
        public void GroupEditorSavesTheGroupsOnOkOnly()
        {
            UiThread.Run(() =>
            {
                MemoryMulticaster multicaster = new MemoryMulticaster();
                using (MemoryRouting routing = new MemoryRouting(multicaster))
                {
                    using (FormMulticastGroupEditor editor = new FormMulticastGroupEditor())
                    {
                        editor.DeviceManager = routing;
                        editor.Show();
                        ((Button)editor.Controls.Find("buttonCancel", true).Single()).PerformClick();
                        // After Cancel, the editor stays unmodified and the multicaster has saved
                        // nothing.
                        editor.Close();
                        Assert.False(editor.Modified);
                    }
                    Assert.Equal(0, multicaster.Saved);

                    using (FormMulticastGroupEditor editor = new FormMulticastGroupEditor())
                    {
                        editor.DeviceManager = routing;
                        editor.Show();
                        ((Button)editor.Controls.Find("buttonOk", true).Single()).PerformClick();
                        // OK marks the editor modified, sets the OK result and triggers exactly
                        // one save.
                        Assert.True(editor.Modified);
                        Assert.Equal(DialogResult.OK, editor.DialogResult);
                    }
                    Assert.Equal(1, multicaster.Saved);
                }
            });
        }
    }
}
