/*
 * Holds the text a loading spinner shows, which falls back to "Loading..." when the constructor or
 * SetWaitMessage gets no argument.
 */
using System.ComponentModel;
using Microsoft.SceReader;

namespace Wpf.ViewModels
{
	public class SpinnerDataVM : INotifyPropertyChanged
	{
		private const string DefaultMessage = "Loading...";

		public event PropertyChangedEventHandler PropertyChanged;

		private string _waitMessage;
		public string WaitMessage
		{
			get { return _waitMessage; }
			set
			{
				_waitMessage = value;
				// Raised on every set, even when the new message equals the old one.
				NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => WaitMessage);
			}
		}

		#region Constructor

		public SpinnerDataVM(string waitMessage = DefaultMessage)
		{
			WaitMessage = waitMessage;
		}

		#endregion


		public void SetWaitMessage(string waitMessage = DefaultMessage)
		{
			WaitMessage = waitMessage;
		}
	}
}
