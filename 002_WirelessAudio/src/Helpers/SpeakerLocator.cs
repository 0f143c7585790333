/*
 * Exposes speaker collections and the current speaker, player and group as WPF dependency
 * properties, so markup can bind them onto one element, and turns the collections into views.
 * NowPlayingPlayers shows only entries whose own player, or whose group master's player, is
 * playing. Both views are the collections' default views, which WPF shares among all bindings to
 * the same collection, so a filter set here applies to every such binding.
 */
namespace WirelessAudio.Helpers {
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Data;
    using WirelessAudio.Devices;
    using WirelessAudio.Models.Enums;
    using WirelessAudio.Views.UserControls.Player;

    public class SpeakerLocator : FrameworkElement {

        /// <summary>
        /// Registered with no default value or change callback, so the views below see nothing
        /// until a binding supplies a collection.
        /// </summary>
        public static DependencyProperty SpeakersProperty = DependencyProperty.Register("Speakers", typeof(ObservableCollection<IDevice>), typeof(SpeakerLocator));

        public ObservableCollection<IDevice> Speakers {
            get {
                return (ObservableCollection<IDevice>)GetValue(SpeakersProperty);
            }
            set {
                SetValue(SpeakersProperty, value);
            }
        }

        public static DependencyProperty LeftSpeakersProperty = DependencyProperty.Register("LeftSpeakers", typeof(ObservableCollection<IDevice>), typeof(SpeakerLocator));

        public ObservableCollection<IDevice> LeftSpeakers {
            get {
                return (ObservableCollection<IDevice>)GetValue(LeftSpeakersProperty);
            }
            set {
                SetValue(LeftSpeakersProperty, value);
            }
        }

        public static DependencyProperty CurrentSpeakerProperty = DependencyProperty.Register("CurrentSpeaker", typeof(IDevice), typeof(SpeakerLocator));

        public IDevice CurrentSpeaker {
            get {
                return (IDevice)GetValue(CurrentSpeakerProperty);
            }
            set {
                SetValue(CurrentSpeakerProperty, value);
            }
        }

        public static DependencyProperty CurrentPlayerProperty = DependencyProperty.Register("CurrentPlayer", typeof(ICommonPlayer), typeof(SpeakerLocator));

        public ICommonPlayer CurrentPlayer {
            get {
                return (ICommonPlayer)GetValue(CurrentPlayerProperty);
            }
            set {
                SetValue(CurrentPlayerProperty, value);
            }
        }

        public static DependencyProperty CurrentGroupProperty = DependencyProperty.Register("CurrentGroup", typeof(IDevice), typeof(SpeakerLocator));

        public IDevice CurrentGroup {
            get {
                return (IDevice)GetValue(CurrentGroupProperty);
            }
            set {
                SetValue(CurrentGroupProperty, value);
            }
        }

        /// <summary>
        /// Returns the shared default view of LeftSpeakers without setting a filter, so the view
        /// keeps whatever filter it already has.
        /// </summary>
        public CollectionView NotCurrentSpeakers {
            get {
                var collectionView = (CollectionView)CollectionViewSource.GetDefaultView(LeftSpeakers);

                return collectionView;
            }
        }

        private bool OnFilterSpeakers(object item) {
            if (item == null) {
                return false;
            }

            var speaker = item as BaseSpeakerViewModel;

            if (CurrentSpeaker == null) {
                return false;
            }

            if (speaker != null) {
                if (speaker.SpeakerIp == CurrentSpeaker.SpeakerIp) {
                    return false;
                }
            } else if (item is GroupedSpeakerViewModel) {
                var group = item as GroupedSpeakerViewModel;
                var master = group.Master as BaseSpeakerViewModel;
                if (master != null && master.SpeakerIp == CurrentSpeaker.SpeakerIp) {
                    return false;
                }
            } else if (item is SurroundViewModel) {
                var surroond = item as SurroundViewModel;
                var master = surroond.Master as BaseSpeakerViewModel;
                if (master != null && master.SpeakerIp == CurrentSpeaker.SpeakerIp) {
                    return false;
                }
            }

            return true;
        }

        public CollectionView NowPlayingPlayers {
            get {
                // The filter is reassigned on every read. Assigning Filter makes WPF refresh the
                // view, and because the default view is shared, every other binding to the default
                // view of Speakers is filtered as well.
                var collectionView = (CollectionView)CollectionViewSource.GetDefaultView(Speakers);
                collectionView.Filter = OnFilterListItems;

                return collectionView;
            }
        }

        private bool OnFilterListItems(object item) {
            if (item == null) {
                return false;
            }

            // This is an exact type match, so subclasses of BaseSpeakerViewModel fail it and fall
            // through to the IGroup test or are hidden.
            if (item.GetType() == typeof(BaseSpeakerViewModel)) {
                var i = item as BaseSpeakerViewModel;
                return i != null && i.Player != null && i.Player.PlayStatus == PlayStatuses.play;
            } else if (item is IGroup) {
                var gr = item as IGroup;
                if (gr == null) {
                    return false;
                }

                var master = gr.Master as BaseSpeakerViewModel;
                return master != null && master.Player != null && master.Player.PlayStatus == PlayStatuses.play;
            } else {
                return false;
            }
        }
    }
}
