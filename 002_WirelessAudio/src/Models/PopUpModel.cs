/*
 * Title and content of a pop-up; each setter raises a model change event on every assignment,
 * including the two the constructor makes.
 */
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models
{
    public class PopUpModel : ModelBase,IPopUpModel
    {
        private string _title;
        private string _content;


        public string Title
        {
            get { return _title;}
            set
            {
                _title = value;
                OnModelPropertyChanged("Title");
            }
        }

        public string Content
        {
            get { return _content;}
            set
            {
                _content = value;
                OnModelPropertyChanged("Content");
            }
        }

        /// <summary>
        /// PopUpFactory treats two models with equal Title and Content as the same open pop-up.
        /// </summary>
        public PopUpModel(string title, string content)
        {
            Title = title;
            Content = content;
        }
    }
}
