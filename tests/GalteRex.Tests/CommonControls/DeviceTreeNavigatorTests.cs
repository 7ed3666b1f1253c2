using System.Windows.Forms;
using global::CommonControls.Components;
using global::CommonControls.UserControls.DeviceNavigators;
using Xunit;

namespace GalteRex.Tests.CommonControls
{
    [Collection("CommonControls UI")]
    public class DeviceTreeNavigatorTests
    {
        private class Navigator : DeviceNavigatorTreeView
        {
            public TreeViewCheckBox Tree { get { return TreeViewCheckBoxDeviceList; } }
        }

        /// <summary>
        /// Job: show the device tree: the navigator's check-box tree loads its embedded image list
        /// (one image per key of TreeImageKeyNames) and starts on the collapsed image.
        /// </summary>
        [Fact]
        public void Navigator_CreatesTreeWithItsImageList()
        {
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                using (Navigator navigator = new Navigator { Dock = DockStyle.Fill })
                {
                    form.Controls.Add(navigator);
                    form.Show();

                    ImageList images = navigator.Tree.ImageList;
                    Assert.NotNull(images);
                    Assert.Equal(TreeViewCheckBox.TreeImageKeyNames.Length, images.Images.Count);
                    Assert.Equal(TreeViewCheckBox.TreeImageKeyNames, System.Linq.Enumerable.Cast<string>(images.Images.Keys));
                    Assert.Equal((int)TreeViewCheckBox.TreeImageIndex.Collapsed, navigator.Tree.ImageIndex);
                    form.Close();
                }
            });
        }
    }
}
