/*
 * Two drop-down lists show and write back the compression and sample rate of an
 * IAudioDeviceManager. LoadOptionSettings fills them from the enum values and selects the
 * manager's current choices; it runs whenever a manager is assigned or PcmCompressionOnly really
 * changes. A user's pick reaches SaveOptionSettings through the SelectedIndexChanged handler the
 * two lists share. The loading flag keeps the selection changes caused by filling the lists from
 * being written back.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.UserControls;
using CommonLibrary;
using NAudio.Telvotec.AudioIo;

namespace NAudioControls.UserControls.AudioIo
{
    /// <summary>
    /// The advanced row of the audio input/output settings: the compression and sample rate the
    /// acquired device is used with, handed to its device manager as they are picked.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserControlAudioDeviceAdvanced : UserControlBase
    {
        private const string className = "UserControlAudioDeviceAdvanced";

        /// <summary>
        /// While this is null both lists stay empty and SaveOptionSettings does nothing.
        /// </summary>
        private IAudioDeviceManager audioDeviceManager;
        private bool pcmCompressionOnly;
        /// <summary>
        /// True only while LoadOptionSettings rebuilds the lists. Clearing and setting SelectedItem
        /// raise SelectedIndexChanged, and this flag keeps those events from writing to the
        /// manager.
        /// </summary>
        private bool loading;
        private ComboBox comboBoxCompressionType;
        private ComboBox comboBoxSampleRate;

        public UserControlAudioDeviceAdvanced()
        {
            comboBoxCompressionType = new ComboBox();
            comboBoxCompressionType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxCompressionType.Location = new Point(0, 0);
            comboBoxCompressionType.Size = new Size(150, 21);
            // Both lists share one handler, so a pick in either list saves both values.
            comboBoxCompressionType.SelectedIndexChanged += comboBox_SelectedIndexChanged;
            comboBoxSampleRate = new ComboBox();
            comboBoxSampleRate.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxSampleRate.Location = new Point(154, 0);
            comboBoxSampleRate.Size = new Size(143, 21);
            comboBoxSampleRate.SelectedIndexChanged += comboBox_SelectedIndexChanged;
            PanelMain.Controls.Add(comboBoxCompressionType);
            PanelMain.Controls.Add(comboBoxSampleRate);
            PanelMain.Dock = DockStyle.Fill;
        }

        [Description("Gets or sets a value indicating whether PCM is the only compression allowed."),
        Category("Values"),
        DefaultValue(false)]
        public bool PcmCompressionOnly
        {
            get { return pcmCompressionOnly; }
            set
            {
                // Only a real change refills the lists; setting the same value again does nothing.
                if (pcmCompressionOnly != value)
                {
                    pcmCompressionOnly = value;
                    LoadOptionSettings();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IAudioDeviceManager AudioDeviceManager
        {
            get { return audioDeviceManager; }
            set
            {
                audioDeviceManager = value;
                // The lists are refilled on every assignment, including a repeat of the same
                // manager or null, which empties them.
                LoadOptionSettings();
            }
        }

        /// <summary>
        /// Shows the manager's compression (PCM alone when PcmCompressionOnly) and sample rate.
        /// </summary>
        public void LoadOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::LoadOptionSettings");
            // Set before Clear, because clearing a list with a selection raises
            // SelectedIndexChanged.
            loading = true;
            comboBoxCompressionType.Items.Clear();
            comboBoxSampleRate.Items.Clear();
            if (audioDeviceManager != null)
            {
                foreach (CompressionTypesSupportedType compressionType in Enum.GetValues(typeof(CompressionTypesSupportedType)))
                {
                    // Example: with PcmCompressionOnly true, PCM is the only entry; otherwise
                    // every CompressionTypesSupportedType value is listed in enum order.
                    if (!pcmCompressionOnly || compressionType == CompressionTypesSupportedType.PCM)
                    {
                        comboBoxCompressionType.Items.Add(compressionType);
                    }
                }
                foreach (SampleRatesSupportedType sampleRate in Enum.GetValues(typeof(SampleRatesSupportedType)))
                {
                    comboBoxSampleRate.Items.Add(sampleRate);
                }
                // Under PcmCompressionOnly, PCM is selected even when the manager holds another
                // compression. The manager itself keeps that other value until a save writes PCM
                // to it.
                comboBoxCompressionType.SelectedItem = pcmCompressionOnly ? CompressionTypesSupportedType.PCM : audioDeviceManager.CompressionType;
                comboBoxSampleRate.SelectedItem = audioDeviceManager.SampleRate;
            }
            loading = false;
        }

        /// <summary>
        /// Hands the picked compression and sample rate to the manager (which stores them).
        /// </summary>
        public void SaveOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::SaveOptionSettings");
            if (audioDeviceManager == null)
            {
                return;
            }
            // SelectedItem is null when a list is empty or nothing is selected. Casting that null
            // to the enum would throw, so a missing value is skipped rather than written.
            if (comboBoxCompressionType.SelectedItem != null)
            {
                audioDeviceManager.CompressionType = (CompressionTypesSupportedType)comboBoxCompressionType.SelectedItem;
            }
            if (comboBoxSampleRate.SelectedItem != null)
            {
                audioDeviceManager.SampleRate = (SampleRatesSupportedType)comboBoxSampleRate.SelectedItem;
            }
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes made by LoadOptionSettings are skipped; only a user's pick is saved.
            if (!loading)
            {
                SaveOptionSettings();
            }
        }
    }
}
