using System;
using System.Windows.Forms;

namespace CommonControls.Forms
{
    /// <summary>
    /// A window that shows a web page (a device's configuration page); HomeUri is the page it
    /// returns to.
    /// </summary>
    public class DialogWebBrowser : FormBase
    {
        private WebBrowser webBrowser;

        public string HomeUri { get; set; }

        public void Navigate(string uri)
        {
            if (webBrowser == null)
            {
                webBrowser = new WebBrowser();
                webBrowser.Dock = DockStyle.Fill;
                PanelMain.Controls.Add(webBrowser);
            }

            if (string.IsNullOrEmpty(uri) || uri == "blank")
                webBrowser.Navigate("about:blank");
            else
                webBrowser.Navigate(new Uri(uri));
        }
    }
}
