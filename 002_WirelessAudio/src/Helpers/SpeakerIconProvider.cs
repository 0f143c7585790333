/*
 * Maps icon index numbers to speaker image paths. It builds a fixed table of ten entries, each
 * pairing a default-name string from the Common resources with a number and an image path. Callers
 * can read the whole table through SpeakerInfoList or resolve one icon with GetIcon. GetIcon
 * searches the table by IconIndex and falls back to the generic speaker image.
 */
namespace WirelessAudio.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using Resources;

    public class SpeakerIconProvider
    {
        private const string homeImage = @"/Resources/Images/SpeakersIcons/speakers_icon_home_02_nor.png";

        private const string livingroomImage = @"/Resources/Images/SpeakersIcons/speakers_icon_livingroom_02_nor.png";

        private const string bedroomImage = @"/Resources/Images/SpeakersIcons/speakers_icon_bedroom_02_nor.png";

        private const string officeImage = @"/Resources/Images/SpeakersIcons/speakers_icon_office_02_nor.png";

        private const string kitchenImage = @"/Resources/Images/SpeakersIcons/speakers_icon_kitchen_02_nor.png";

        private const string bathroomImage = @"/Resources/Images/SpeakersIcons/speakers_icon_bathroom_02_nor.png";

        private const string libraryImage = @"/Resources/Images/SpeakersIcons/speakers_icon_library_02_nor.png";

        private const string roomImage = @"/Resources/Images/SpeakersIcons/speakers_icon_room_02_nor.png";

        private const string speakerImage = @"/Resources/Images/SpeakersIcons/speakers_icon_seaker_02_nor.png";

        /// <summary>
        /// Filled once in the constructor; SpeakerInfoList hands out this same instance, so changes
        /// a caller makes to it also change what GetIcon finds.
        /// </summary>
        private readonly List<SpeakerInfo> _speakerInfos;

        public SpeakerIconProvider()
        {
            // Two entries share the room image, so different default names can map to the same
            // picture.
            _speakerInfos = new List<SpeakerInfo>
            {
                new SpeakerInfo(Common.Speaker_DefaultName_LivingRoom, 0, livingroomImage),
                new SpeakerInfo(Common.Speaker_DefaultName_BedRoom, 1, bedroomImage),
                new SpeakerInfo(Common.Speaker_DefaultName_BathRoom, 2, bathroomImage),
                new SpeakerInfo(Common.Speaker_DefaultName_Room, 3, roomImage),
                new SpeakerInfo(Common.Speaker_DefaultName_SmallRoom, 4, roomImage),
                new SpeakerInfo(Common.Speaker_DefaultName_Kitchen, 5, kitchenImage),
                new SpeakerInfo(Common.Speaker_DefaultName_Library, 6, libraryImage),
                new SpeakerInfo(Common.Speaker_DefaultName_Home, 7, homeImage),
                new SpeakerInfo(Common.Speaker_DefaultName_Office, 8, officeImage),
                new SpeakerInfo(Common.Speaker_DefaultName_Speaker, 9, speakerImage),
            };
        }

        public List<SpeakerInfo> SpeakerInfoList { get { return _speakerInfos; } }

        public string GetIcon(int iconIndex)
        {
            // The first entry with a matching IconIndex wins if several share one.
            SpeakerInfo speakerInfo = _speakerInfos.FirstOrDefault(o => o.IconIndex == iconIndex);

            if (speakerInfo != null)
                return speakerInfo.IconPath;

            // An index with no entry, such as -1, yields the generic speaker image instead of
            // null.
            return speakerImage;
         }
    }
}
