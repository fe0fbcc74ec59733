/*
 * Base class for popup view models that run an activity and show its state through bindable
 * header, label, progress and button properties. A subclass implements Start, may override Stop
 * and WillCancel, and reports progress and success through SetProgress and DispatchSucceededEvent.
 * The constructor binds the primary button to ButtonHandler, which closes with Success, and the
 * cancel button to CancelHandler, which stops the work and closes with Failed or Cancelled. The
 * choice between those two depends on the protected Failed flag, which ShowErrorMessage sets when
 * it turns the popup into an error view.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Extensions;
using Xamarin.Forms;

namespace Common.ViewModels
{
	public abstract class ActivityPopupViewModelBase : ViewModelBase
	{
		/// <summary>
		/// The numeric values are set explicitly, so code that stores or compares the numbers keeps
		/// working if members are reordered.
		/// </summary>
		public enum ClosedEvent
		{
			Cancelled = 0,
			Failed = 1,
			Success = 2,
		};

		#region -------------------- Events --------------------

		/// <summary>
		/// Raised once per close with the reason; for Cancelled and Failed, WillCancel has already
		/// run by the time handlers see it.
		/// </summary>
		public event EventHandler<ClosedEvent> Closed;
		public event EventHandler Succeeded;
		public event EventHandler<double> ProgressChanged;
		/// <summary>
		/// Raised only by the ShowButton and ShowCancelButton setters, so a listener can re-lay out
		/// the buttons when either one's visibility changes.
		/// </summary>
		public event EventHandler ButtonsChanged;

		#endregion

		#region -------------------- Properties --------------------

		private string _HeaderLabel;
		public string HeaderLabel
		{
			get { return _HeaderLabel; }
			set
			{
				_HeaderLabel = value;
				OnPropertyChanged("HeaderLabel");
			}
		}

		private string _Label;
		public string Label
		{
			get { return _Label; }
			set
			{
				_Label = value;
				OnPropertyChanged("Label");
			}
		}

		private bool _ShowProgress = false;
		public bool ShowProgress
		{
			get { return _ShowProgress; }
			set
			{
				_ShowProgress = value;
				OnPropertyChanged("ShowProgress");
			}
		}

		private string _ButtonLabel = L.T("OK");
		public string ButtonLabel
		{
			get { return _ButtonLabel; }
			set
			{
				_ButtonLabel = value;
				OnPropertyChanged("ButtonLabel");
			}
		}

		private bool _ShowButton = false;
		public bool ShowButton
		{
			get { return _ShowButton; }
			set 
			{
				_ShowButton = value;
				OnPropertyChanged("ShowButton");
				// Raised after the property change notification, so a listener reading ShowButton
				// sees the new value.
				ButtonsChanged?.Invoke(this, EventArgs.Empty); 
			}
		}

		private bool _ButtonEnabled = true;
		public bool ButtonEnabled
		{
			get { return _ButtonEnabled; }
			set 
			{ 
				_ButtonEnabled = value; 
				OnPropertyChanged("ButtonEnabled");
			}
		}

		private bool _ShowCancelButton = true;
		public bool ShowCancelButton
		{
			get { return _ShowCancelButton; }
			set 
			{ 
				_ShowCancelButton = value; 
				OnPropertyChanged("ShowCancelButton");
				ButtonsChanged?.Invoke(this, EventArgs.Empty); 
			}
		}

		private string _CancelButtonLabel = L.T("Cancel");
		public string CancelButtonLabel
		{
			get { return _CancelButtonLabel; }
			set 
			{ 
				_CancelButtonLabel = value; 
				OnPropertyChanged("CancelButtonLabel");
			}
		}

		public ICommand ButtonCommand { get; set; }
		public ICommand CancelCommand { get; set; }

        #endregion

        #region -------------------- Constructors --------------------

        /// <summary>
        /// Set to true by ShowErrorMessage and never reset here; once set, closing through the
        /// cancel button reports Failed instead of Cancelled.
        /// </summary>
        protected bool Failed = false;
       
		protected ActivityPopupViewModelBase() : base()
		{
			ButtonCommand = new ClickCommand(ButtonHandler);
			CancelCommand = new ClickCommand(CancelHandler);
		}

        #endregion

        #region -------------------- Methods --------------------

        /// <summary>
        /// Subclasses begin their work here; nothing in this class calls it.
        /// </summary>
        public abstract void Start();
        
		/// <summary>
		/// Only clears IsBusy; overrides that stop real work should still call the base version.
		/// </summary>
		public virtual void Stop()
		{
			IsBusy = false;
		}

		public void SetProgress(double progress)
		{
			ProgressChanged?.Invoke(this, progress);
		}

        /// <summary>
        /// Bound to CancelCommand. Stop runs first so the work is halted before WillCancel and the
        /// Closed handlers run.
        /// </summary>
        protected void CancelHandler()
		{
			Stop();
			// After an error the cancel button is relabelled OK (see ShowErrorMessage), so tapping
			// it reports Failed.
			ClosedEvent closedEvent = Failed ? ClosedEvent.Failed : ClosedEvent.Cancelled;
			DispatchClosedEvent(closedEvent);
		}

		protected void ButtonHandler()
		{
			DispatchClosedEvent(ClosedEvent.Success);
		}

		/// <summary>
		/// Cleanup through WillCancel runs only for Cancelled and Failed; a Success close skips it.
		/// </summary>
		protected void DispatchClosedEvent(ClosedEvent closedEvent)
		{
			if (closedEvent == ClosedEvent.Cancelled || closedEvent == ClosedEvent.Failed)
			{
				WillCancel();
			}
			Closed?.Invoke(this, closedEvent);
		}

		protected void DispatchSucceededEvent()
		{
			Succeeded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Override this function to do cleanup, such as stopping network connections.
		/// </summary>
		protected virtual void WillCancel()
		{
		}

		#endregion

		#region -------------------- Helper Methods --------------------

		/// <summary>
		/// On no connection, shows the flight-mode message without the generic connection sentence
		/// (addGenericMessage is false) and returns false so the caller can stop early.
		/// </summary>
		protected bool HasInternetConnection()
		{
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				ShowErrorMessage(L.T("flight_mode_internet_connection", "Please make sure that you are not in flight mode and that you have an internet connection."), L.T("No connection"), null, false);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Switches the popup into an error state: busy and progress off, primary button hidden,
		/// cancel button shown and labelled OK.
		/// </summary>
		protected void ShowErrorMessage(string message = null, string title = null, Exception exception = null, bool addGenericMessage = true)
		{
			// All property changes are posted to the main thread, so this can be called from
			// background callbacks; the state changes only when the posted action runs.
			Device.BeginInvokeOnMainThread(() =>
			{
				IsBusy = false;
				ShowProgress = false;
				Failed = true;
				Label = message;
				// With a null message the label becomes a leading space followed by the generic
				// sentence.
				if (addGenericMessage)
				{
					Label = Label + " " + L.T("Please check your internet connection and try again.");
				}
				// add exception message if calbedex user.
				if (UserData.Auth.Contains("calbedex") && exception != null)
				{
					string exceptionMessage = exception.Message;
					// An AggregateException contributes every inner message, one per line; other
					// exceptions add only their direct inner exception's message, one level deep.
					if (exception is AggregateException)
					{
						exceptionMessage = string.Join("\n", (exception as AggregateException).InnerExceptions.Select(e => e.Message));
					}
					else if (exception.InnerException != null)
					{
						exceptionMessage = exceptionMessage + "\n" + exception.InnerException.Message;
					}
					Label = Label + "\n" + exceptionMessage;
				}
				// Falls back to the translated "Error" when no title is passed.
				HeaderLabel = title ?? L.T("Error");
				ShowButton = false;
				ShowCancelButton = true;
				CancelButtonLabel = L.T("OK");
			});
		}

		/// <summary>
		/// Gets the loading progress between 0 and 1.
		/// </summary>
		/// <returns>The progress.</returns>
		/// <param name="list">List.</param>
		protected double GetProgress<T>(System.Collections.Generic.IEnumerable<T> list, int downloaded, int total)
		{
			// A null list means loading has not produced anything yet, so progress is 0.
			if (list == null)
			{
				return 0;
			}
			// An empty total counts as complete and avoids a division by zero.
			if (total == 0)
			{
				return 1;
			}
			// Example: 3 downloaded of 12 gives 0.25. The result is not clamped, so downloaded
			// larger than total returns more than 1.
			return downloaded / (double)total;
		}

		#endregion
	}
}
