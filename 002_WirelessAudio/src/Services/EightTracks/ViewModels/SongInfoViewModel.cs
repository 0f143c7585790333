/*
 * Holds a song's details for display, filled from an XML response by GetSongInfo. Each property
 * raises a change notification, so bound views refresh as the values arrive. CloseCommand closes
 * the window passed in as its parameter.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Xml.Linq;

using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services.EightTracks.ViewModels
{
	public class SongInfoViewModel : ViewModelBase
	{
		#region Fields

		string _likesCount = String.Empty;
		string _playsCount = String.Empty;
		string _creationdate = String.Empty;
		string _description = String.Empty;
		string _mixName = String.Empty;
		string _tags = String.Empty;
		#endregion

		#region Properties

		public string LikesCount
		{
			get { return _likesCount; }
			set { _likesCount = value; OnPropertyChanged("LikesCount"); }
		}
		public string PlaysCount
		{
			get { return _playsCount; }
			set { _playsCount = value; OnPropertyChanged("PlaysCount"); }
		}
		public string Creationdate
		{
			get { return _creationdate; }
			set { _creationdate = value; OnPropertyChanged("Creationdate"); }
		}
		public string Description
		{
			get { return _description; }
			set { _description = value; OnPropertyChanged("Description"); }
		}
		public string MixName
		{
			get { return _mixName; }
			set { _mixName = value; OnPropertyChanged("MixName"); }
		}
		public string Tags
		{
			get { return _tags; }
			set { _tags = value; OnPropertyChanged("Tags"); }
		}
		#endregion

		#region Methods

		public void GetSongInfo(XElement root)
		{
			// A null response leaves the previous values, or the empty-string defaults, in place.
			if (root == null) return;

			// Each value is read as plain text and stored unparsed, so dates and counts appear
			// exactly as the response gives them.
			LikesCount = XmlServiceHelper.GetElementValue(root, "likescount");
			PlaysCount = XmlServiceHelper.GetElementValue(root, "playscount");
			Creationdate = XmlServiceHelper.GetElementValue(root, "creationdate");
			Description = XmlServiceHelper.GetElementValue(root, "description");
			MixName = XmlServiceHelper.GetElementValue(root, "mixname");
			Tags = XmlServiceHelper.GetElementValue(root, "tags");
		}

		#region CloseCommand

		ICommand _closeCommand;

		public ICommand CloseCommand
		{
			get { return _closeCommand ?? (_closeCommand = new RelayCommand(ExecuteCloseCommand)); }
		}

		void ExecuteCloseCommand(object parameter)
		{
			// Anything that is not a Window, including null, is ignored, so the view must bind the
			// window itself as the command parameter.
			var window = parameter as Window;
			if (window == null) return;

			window.Close();
		}
		#endregion
		#endregion
	}
}
