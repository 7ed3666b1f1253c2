/*
 * Shows a label in a tool strip or status strip and passes one INotifyPropertyChanged source down
 * to the child controls that accept it. Assigning Object detaches the shared handler from the old
 * source and attaches it to the new one. It then walks the control tree to hand the source down
 * and calls HandleObjectPropertyChanged with an empty name. Later notifications are moved onto the
 * UI thread before they reach HandleObjectPropertyChanged, which derived classes override. Text is
 * copied into the label, and disposal detaches the handler from the current source.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using CommonControls.UserControls;
using CommonLibrary;

#pragma warning disable 1591

namespace CommonControls.Components.ToolStripControlHosts
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                                       ToolStripItemDesignerAvailability.StatusStrip)]
    [ComVisible(false)]
    public class TschNotifyPropertyChanged : ToolStripControlHostBase, INotifyPropertyChangedUserControl, IUserControlBase
    {
        private const string className = "TschNotifyPropertyChanged";

        private IContainer components = null;
        private System.Windows.Forms.Label labelName;

        /// <summary>
        /// Shared by the DefaultValue attribute, ResetText and ShouldSerializeText, so the designer
        /// treats an empty string as the default.
        /// </summary>
        private const string DEFAULT_TEXT = "";
        [Description("Sets the labelName text")]
        [Category("Values")]
        [DefaultValue(DEFAULT_TEXT)]
        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                // Skips setText when nothing changed, so base.Text and labelName.Text are only
                // written together.
                if (base.Text != value)
                {
                    setText(value);
                }
            }
        }

        /// <summary>
        /// One stored delegate instance, so the -= in UnsubscribeObjectEvents removes exactly the
        /// one added by +=. BeginInvoke also uses it to re-enter object_PropertyChanged on the UI
        /// thread.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerObjectPropertyChanged;

        private INotifyPropertyChanged obj;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public INotifyPropertyChanged Object
        {
            get
            {
                return obj;
            }

            set
            {
                // Reassigning the same reference is a no-op, so children are not re-initialised
                // and the handler is not detached and reattached.
                if (obj == value)
                {
                    return;
                }

                setObject(value);
            }
        }

        public TschNotifyPropertyChanged()
        {
            String strMethodName = "::TschNotifyPropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            InitializeComponent();

            // Created after InitializeComponent; it must exist before Object is first set, because
            // SubscribeObjectEvents attaches this instance.
            eventHandlerObjectPropertyChanged = new PropertyChangedEventHandler(object_PropertyChanged);
        }

        #region Virtual Methods

        protected virtual void HandleObjectChanged()
        {
            String strMethodName = "::HandleObjectChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // Each direct child either takes the object or has its own children searched, so
            // nested controls get it too.
            foreach (System.Windows.Forms.Control control in this.Controls)
            {
                initializeControlData(control);
            }

            // An empty name follows the INotifyPropertyChanged convention that all properties may
            // have changed, so overrides can refresh everything.
            HandleObjectPropertyChanged(string.Empty);
        }

        protected virtual void HandleObjectPropertyChanged(string propertyName)
        {
            String strMethodName = "::HandleObjectPropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);
        }

        #region INotifyPropertyChanged
        protected virtual void SubscribeObjectEvents(INotifyPropertyChanged value)
        {
            String strMethodName = "::SubscribeObjectEvents";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // A null source is allowed, which lets Object be cleared; there is simply nothing to
            // attach to.
            if (value == null)
            {
                return;
            }

            value.PropertyChanged += eventHandlerObjectPropertyChanged;
        }

        protected virtual void UnsubscribeObjectEvents(INotifyPropertyChanged value)
        {
            String strMethodName = "::UnsubscribeObjectEvents";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            if (value == null)
            {
                return;
            }

            value.PropertyChanged -= eventHandlerObjectPropertyChanged;
        }
        #endregion
        #endregion

        #region Private

        private void dispose()
        {
            String strMethodName = "::dispose";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // Detaches from the current source so it no longer keeps a reference to this control
            // through the handler.
            UnsubscribeObjectEvents(Object);
        }

        #region Text

        private void setText(string value)
        {
            String strMethodName = "::setText";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            base.Text = value;
            // Keeps the visible label equal to Text; labelName must already exist when Text is
            // first assigned.
            labelName.Text = value;
        }

        #endregion

        #region Object

        private void initializeControlData(System.Windows.Forms.Control control)
        {
            String strMethodName = "::initializeControlData";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // Hand the object to controls that accept it.
            if (control is INotifyPropertyChangedUserControl)
            {
                ((INotifyPropertyChangedUserControl)control).Object = this.Object;
            }
            else
            {
                // If the control does not accept it, traverse nested controls.

                foreach (System.Windows.Forms.Control nestedControl in control.Controls)
                {
                    // Recursion stops at the first control that accepts the object, so controls
                    // nested inside an accepting control are left to that control. For example, a
                    // plain panel holding an accepting control is searched, and that inner control
                    // receives Object.
                    initializeControlData(nestedControl);
                }
            }
        }

        #region Object INotifyPropertyChanged
        private void setObject(INotifyPropertyChanged value)
        {
            String strMethodName = "::setObject";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // Detaching must happen before obj is overwritten; otherwise the old reference is lost
            // and the old source keeps calling this control.
            UnsubscribeObjectEvents(obj);

            obj = value;

            SubscribeObjectEvents(obj);

            // Runs after subscribing, so the children and the full refresh see the new source, or
            // null when Object was cleared.
            HandleObjectChanged();
        }

        private void object_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String strMethodName = "::object_PropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // Notifications that arrive before the window handle exists are dropped, since
            // BeginInvoke needs a handle.
            if (!Created)
            {
                return;
            }

            if (InvokeRequired)
            {
                try
                {
                    // Queues the same handler on the UI thread and returns at once. The second
                    // call then takes the else branch with the same sender and args.
                    BeginInvoke(eventHandlerObjectPropertyChanged, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    // A failed marshal, for example when the handle is gone, is only traced, and
                    // that notification is lost.
                    String strData = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2,
                        className + strMethodName + strData);
                }
            }
            else
            {
                string propertyName = string.Empty;

                // A null args object is treated like an empty property name, that is, as a full
                // refresh.
                if (e != null)
                {
                    propertyName = e.PropertyName;
                }

                HandleObjectPropertyChanged(propertyName);
            }
        }
        #endregion
        #endregion
        #endregion

        #region Reset and serialization
        public void ResetText()
        {
            Text = DEFAULT_TEXT;
        }

        public bool ShouldSerializeText()
        {
            // The designer writes Text into generated code only when it differs from the empty
            // default.
            return Text != DEFAULT_TEXT;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            // Runs after base disposal and unsubscribes whatever Object currently holds.
            dispose();
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelName = new System.Windows.Forms.Label();

            this.labelName.Name = "labelName";

            this.Add(this.labelName);

            Text = StringResourceManager.Instance.Object;
        }

        #endregion
    }
}
