/*
 * A base view-model that raises PropertyChanged notifications and asks its window to close by
 * changing a nullable flag the view can observe. CloseWindow queues that change on the application
 * dispatcher.
 */
using NorvaVan;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

internal class CloseableViewModel : INotifyPropertyChanged
{
   private bool? _CloseWindowFlag;

   internal void NotifyPropertyChanged(string name)
   {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
   }

   public bool? CloseWindowFlag
   {
      get
      {
         return _CloseWindowFlag;
      }
      set
      {
         _CloseWindowFlag = value;
         NotifyPropertyChanged(gv.baz(24868));
      }
   }

   public virtual void CloseWindow(bool? blnNames = true)
   {
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
      {
         // A null flag becomes true and any other value is negated, so every call changes the flag
         // and notifies.
         CloseWindowFlag = CloseWindowFlag == null ? true : !CloseWindowFlag;
      }));
   }

   protected virtual void SetProperty<T>(ref T location, T value, [CallerMemberName] string propertyName = null)
   {
      // Equal values return early, so no notification is raised.
      if (Equals(location, value))
         return;
      location = value;
      PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
   }

   protected virtual void RaisePropertyChanged(string propertyName)
   {
      PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
   }

   /// <summary>
   /// The empty delegate lets PropertyChanged be invoked without a null check.
   /// </summary>
   public event PropertyChangedEventHandler PropertyChanged = delegate { };
}
