/*
 * Control bound to any INotifyPropertyChanged object through its Object property.
 */
using System;
using System.ComponentModel;

namespace CommonControls.UserControls
{
    public interface INotifyPropertyChangedUserControl : IUserControlBase
    {
        INotifyPropertyChanged Object { get; set; }
    }
}
