/*
 * A user control for one device tile. It plays named storyboards to open, close and connect, shows
 * an optional connection count and spinner, and switches between a normal view and an edit view
 * where the name can be changed and the tile hidden. Open and Close marshal onto the application
 * dispatcher, and both do nothing while isLocked is set, which LockOpen sets after opening.
 * Confirming an edit with a changed name stores it in FriendlyName and raises the bubbling
 * FriendlyNameChanged routed event.
 */
using NorvaVan.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for UserDevice.xaml
    /// </summary>
    public partial class UserDevice : UserControl
    {
        private bool mOkCancelShown;
        private bool mIsEditMode;

        /// <summary>
        /// The registered name "device" matches the CLR property name, so bindings by name reach
        /// this property.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty =
           DependencyProperty.Register("device", typeof(Device), typeof(UserDevice), new FrameworkPropertyMetadata(null) { });

        public Device device
        {
            get { return (Device)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        private bool spin = false;
        public bool isLocked { get; set; }
        public bool isOpen { get; set; }
        public bool isConnected { get; set; }
        public UserDevice()
        {
            isOpen = false;
            InitializeComponent();
            // Setting DataContext to the control itself lets the XAML bind directly to its own
            // properties, such as device and FriendlyName.
            DataContext = this;
        }

        public Grid getActiveBar()
        {
            return grid1;
        }

        public void Close()
        {
            // Invoke is synchronous, so the close state and animation are in place when Close
            // returns, even when it is called from a background thread.
            System.Windows.Application.Current.Dispatcher.Invoke(
                    new System.Action(() =>
                    {
                        // A locked tile stays open: the flags and the animation are left
                        // unchanged.
                        if (isLocked)
                            return;
                        isOpen = false;
                        isConnected = false;
                        ((Storyboard)FindResource("closeAnimation")).Begin(this);
                    }
                ));
        }

        public bool isOkCancelShown
        {
            get { return mOkCancelShown; }
            // Hidden keeps the buttons' layout space, unlike Collapsed.
            set { mOkCancelShown = value;
                if (mOkCancelShown)
                {
                    OkCancelButtons.Visibility = Visibility.Visible;
                    return;
                }
                OkCancelButtons.Visibility = Visibility.Hidden;
            }
        }

        public bool isEditMode
        {
            get { return mIsEditMode; }
            // This flag only decides whether deviceButton shows outside the edit view. EditMode()
            // does not set it, and NormalMode reads it to restore the button.
            set
            {
                mIsEditMode = value;
                if (mIsEditMode)
                {
                    deviceButton.Visibility = Visibility.Visible;
                    return;
                }
                deviceButton.Visibility = Visibility.Hidden;

            }
        }

        public void ShowConnectionCount(int count)
        {
            // Concatenating with an empty string turns a count of 3 into "3".
            countText.Text = "" + count;
            countText.Visibility = System.Windows.Visibility.Visible;
        }

        public void DismissConnectionCount()
        {
            // Collapsed, rather than Hidden, frees the count's layout space.
            countText.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void LockOpen()
        {
            // Open must run before the lock is set, because Open returns early once isLocked is
            // true. Invoke has finished the opening by the time the flag is set.
            Open();
            isLocked = true;
        }

        private void Open()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                new System.Action(() =>
                {
                    if (isLocked)
                        return;
                    isOpen = true;
                    ((Storyboard)FindResource("openAnimation")).Begin(this);
                }
            ));
        }

        public bool isSpinning
        {
            get { return spin; }
        }

        public bool isHidden { get; set; }

        public void toggleSpinner()
        {
            spin = !spin;
            // Each call flips the state, so two calls leave the spinner as it was; isSpinning
            // reports the current state.
            Spinner.Visibility = spin ? Visibility.Visible : Visibility.Hidden;
        }

        public void Connect()
        {
            // Unlike Open and Close, this method is not marshalled, so it must be called on the UI
            // thread.
            isConnected = true;
          ((Storyboard)FindResource("connectAnimation")).Begin(this);
        }

        public string FriendlyName
        {
            get { return (string)GetValue(FriendlyNameProperty); }
            set { SetValue(FriendlyNameProperty, value); }
        }

        /// <summary>
        /// The FriendlyNameChanged event below is raised by this control's OK handler, not by the
        /// property system when this value changes.
        /// </summary>
        public static readonly DependencyProperty FriendlyNameProperty =
            DependencyProperty.Register("FriendlyName", typeof(string), typeof(UserDevice));

        public event RoutedEventHandler FriendlyNameChanged
        {
            // Add the event handler to the routed event
            add { AddHandler(FriendlyNameChangedEvent, value); }
            // Remove the event handler
            remove { RemoveHandler(FriendlyNameChangedEvent, value); }
        }

        /// <summary>
        /// Bubble routing lets a parent element handle the event for any tile inside it.
        /// </summary>
        public static readonly RoutedEvent FriendlyNameChangedEvent =
            EventManager.RegisterRoutedEvent("FriendlyNameChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(UserDevice));


        private void OkButton_Click(object e, System.Windows.Input.MouseButtonEventArgs f)
        {
            // Marking the click handled keeps it from bubbling to parent handlers.
            f.Handled = true;

            // IsChecked is nullable, so this expects a two-state checkbox holding true or false.
            isHidden = Hide_CheckBox.IsChecked.Value;
            if (isHidden)
            {
                Visibility = Visibility.Hidden;
            }
            // The view returns to normal mode before the name check, so the edit controls close
            // even when the name is unchanged.
            NormalMode();

            // set the property only if changed
            if (NameTextBlock.Text == NameEditBox.Text)
            {
                // When the displayed text already matches the edit box, the property set and the
                // event are both skipped.
                return;
            }

            // else the name has been changed
            FriendlyName = NameEditBox.Text;
            // The display is updated from FriendlyName after it is set, so both hold the new name
            // before listeners receive the event.
            NameTextBlock.Text = FriendlyName;

            // notify others
            RoutedEventArgs newEventArgs = new RoutedEventArgs(FriendlyNameChangedEvent);
            RaiseEvent(newEventArgs);
        }
        private void CancelButton_Click(object e, System.Windows.Input.MouseButtonEventArgs f)
        {
            f.Handled = true;

            NormalMode();
        }

        public void NormalMode()
        {
            NameEditBox.Visibility = Visibility.Hidden;
            NameTextBlock.Visibility = Visibility.Visible;
            Message_TextBlock.Visibility = Visibility.Visible;
            Hide_CheckBox.Visibility = Visibility.Hidden;
            // Restores deviceButton according to the isEditMode flag, undoing what EditMode() hid.
            if (isEditMode)
            {
                deviceButton.Visibility = Visibility.Visible;
            }
            else
            {
                deviceButton.Visibility = Visibility.Hidden;
            }
            // Going through the property also hides OkCancelButtons, not just the flag.
            isOkCancelShown = false;
        }

        public void EditMode()
        {
            NameEditBox.Visibility = Visibility.Visible;
            NameTextBlock.Visibility = Visibility.Hidden;
            Message_TextBlock.Visibility = Visibility.Hidden;
            Hide_CheckBox.Visibility = Visibility.Visible;
            deviceButton.Visibility = Visibility.Hidden;
            isOkCancelShown = true;
        }

    }
}
