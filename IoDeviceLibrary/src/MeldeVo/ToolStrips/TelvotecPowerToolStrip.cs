using System;
using System.Diagnostics;
using System.Drawing;
using CommonControls.Components.ToolStripControlHosts;
using CommonLibrary;
using CommonLibrary.Devices;

namespace MeldeVo.ToolStrips
{
    /// <summary>
    /// A Telvotec device tool strip with a power toggle (toolStripButtonPower) for its device, as
    /// the Laser and MaxaBeam toolbars have: the toggle shows the power state the device last
    /// reported, and a click turns the power over.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class TelvotecPowerToolStrip : TelvotecDeviceToolStrip
    {
        private const string className = "TelvotecPowerToolStrip";

        private ToolStripControlHostPictureBoxBinaryState toolStripButtonPower;

        /// <summary>
        /// The device the toggle switches: the bound device when it is of the strip's kind, else null.
        /// </summary>
        protected abstract IControlInterfaceDevice PowerDevice { get; }

        /// <summary>
        /// Creates the power toggle, showing trueStateImage while the power is on; the caller adds
        /// it to the items.
        /// </summary>
        protected ToolStripControlHostPictureBoxBinaryState CreatePowerButton(Image trueStateImage)
        {
            this.toolStripButtonPower = new ToolStripControlHostPictureBoxBinaryState();
            this.toolStripButtonPower.Name = "toolStripButtonPower";
            this.toolStripButtonPower.TrueStateImage = trueStateImage;
            this.toolStripButtonPower.FalseStateImage = (Image)CommonControls.Properties.Resources.bluecircle40x40x32;
            this.toolStripButtonPower.TrueStateToolTipText = CommonControls.StringResourceManager.GetString("StringPowerOff");
            this.toolStripButtonPower.FalseStateToolTipText = CommonControls.StringResourceManager.GetString("StringPowerOn");
            this.toolStripButtonPower.Click += new EventHandler(toolStripButtonPower_Click);
            return this.toolStripButtonPower;
        }

        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            const string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.HandleDevicePropertyChanged(propertyName);

            // The toggle shows the power state the device last reported.
            IControlInterfaceDevice device = PowerDevice;
            toolStripButtonPower.State = DeviceConnected && device != null && device.PowerState;
        }

        private void toolStripButtonPower_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripButtonPower_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            IControlInterfaceDevice device = PowerDevice;
            if (device == null)
            {
                return;
            }
            device.PowerState = !device.PowerState;
        }
    }
}
