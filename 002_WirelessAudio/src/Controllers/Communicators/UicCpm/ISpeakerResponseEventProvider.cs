/*
 * Declares the contract through which speaker responses reach subscribers. Its only method takes a
 * string key and an XElement. Every event shares the Action<XElement> signature, so any one
 * dispatch routine can raise any of them with the element it was given. Handlers get just that
 * element and must pull out their own fields. The interface is IDisposable, so its owner controls
 * how long the provider lives.
 */
using System;
using System.Xml.Linq;

namespace WirelessAudio.Controllers.Communicators.UicCpm
{
    /// <summary>
    /// Because it is IDisposable, subscribers that outlive an instance should detach from its
    /// events before the owner disposes it.
    /// </summary>
    public interface ISpeakerResponseEventProvider : IDisposable
    {
        /// <summary>
        /// Returns void, so a caller cannot tell from the call itself whether the key matched an
        /// event or whether that event had any listeners.
        /// </summary>
        void TryInvokeAction(string key, XElement metadata);

        //0
        event Action<XElement> OnMainInfoResponse;
        /// <summary>
        /// A handler receives only the element, not the key. A single method attached to several of
        /// these events therefore cannot tell which one fired unless it inspects the element.
        /// </summary>
        event Action<XElement> OnGroupNameResponse;
        event Action<XElement> OnCurrentFuncResponse;
        event Action<XElement> OnSpkNameResponse;
        event Action<XElement> OnSpkIconResponse;
        event Action<XElement> OnVolumeLevelResponse;
        event Action<XElement> OnDmsListResponse;
        event Action<XElement> OnReturnDmsResponse;
        event Action<XElement> OnCurrentDmsResponse;
        event Action<XElement> OnMusicListResponse;

        //10
        event Action<XElement> OnApListResponse;
        event Action<XElement> OnPlayStatusResponseUic;
        event Action<XElement> OnMusicInfoResponse;
        event Action<XElement> OnSearchMusicListResponse;
        event Action<XElement> OnPlaybackStatusResponse;
        event Action<XElement> OnMuteStatusResponse;
        event Action<XElement> OnRepeatModeResponse;
        event Action<XElement> OnShuffleModeResponse;
        event Action<XElement> OnMusicPlayTimeResponse;
        event Action<XElement> OnPlayListResponse;

        //20
        event Action<XElement> OnStartPlaybackEventResponse;
        /// <summary>
        /// The signature only guarantees that an XElement arrives. Which child elements or
        /// attributes a payload carries must be read from the parsing code in each handler.
        /// </summary>
        event Action<XElement> OnLastMusicEventResponse;
        event Action<XElement> OnSkipPlaybackEventResponse;
        event Action<XElement> OnStopPlaybackEventResponse;
        event Action<XElement> OnEndPlaybackEventResponse;
        event Action<XElement> OnPausePlaybackEventResponse;
        event Action<XElement> OnMediaBufferStartEventResponse;
        event Action<XElement> OnMediaBufferEndEventResponse;
        event Action<XElement> OnConnectionStatusResponse;
        event Action<XElement> OnUngroupResponse;

        //30
        event Action<XElement> OnMultispkGroupStartEvent;
        event Action<XElement> OnMultispkGroup;
        event Action<XElement> OnPartyModeResponse;
        event Action<XElement> OnEQModeResponse;
        event Action<XElement> OnEQBassResponse;
        event Action<XElement> OnEQTrebleResponse;
        event Action<XElement> OnEQBalanceResponse;
        event Action<XElement> OnEQDrcResponse;
        event Action<XElement> OnStereoStatusResponse;
        event Action<XElement> OnSleepTimeResponse;

        //40
        event Action<XElement> OnSleepTimeEventResponse;
        event Action<XElement> OnSpeakerTimeResponse;
        event Action<XElement> OnAllAlarmInfoResponse;
        event Action<XElement> OnAlarmOnOffResponse;
        event Action<XElement> OnAlarmInfoResponse;
        event Action<XElement> OnDelAlarmResponse;
        event Action<XElement> OnLedStatusResponse;
        event Action<XElement> OnLinkMateOutputResponse;
        event Action<XElement> OnSoundbarNetworkStandbyResponse;
        event Action<XElement> OnSoftwareVersionResponse;
        event Action<XElement> OnValidAppVersionResponse;

        //50
        event Action<XElement> OnSubSoftwareVersionResponse;
        event Action<XElement> OnAutoUpdateResponse;
        event Action<XElement> OnAudioUIResponse;
        event Action<XElement> OnErrorEventResponse;
        event Action<XElement> OnDMSAddedEventResponse;
        event Action<XElement> OnDMSDeletedEventResponse;
        event Action<XElement> OnPartyErrEventResponse;
        event Action<XElement> OnMultichGroup;
        event Action<XElement> OnTesttoneChVolMultich;
        event Action<XElement> OnStationData;

        //60
        event Action<XElement> OnUsbPlaybackStatus;
        event Action<XElement> OnUsbTrickMode;
        event Action<XElement> OnUsbRepeatMode;
        event Action<XElement> OnSpeakerBuyerResponse;
        event Action<XElement> OnSpeakerWifiRegionResponse;
        event Action<XElement> OnAvSourceAll;
        event Action<XElement> OnAvSourceAddedEvent;
        event Action<XElement> OnAvSourceDeletedEvent;
        event Action<XElement> OnAcmMode;
        event Action<XElement> OnChVolMultich;

        //70
        event Action<XElement> OnHtsMultispkGroup;
        event Action<XElement> OnHtsMainInfo;
        event Action<XElement> OnHtsUngroup;
        event Action<XElement> OnHtsVolumeLevel;
        event Action<XElement> OnHtsMuteStatus;
        event Action<XElement> OnGetCpInfoResponce;
        event Action<XElement> OnSpotifyChangeStatus;
        event Action<XElement> OnManualSpeakerUpgrade;
        event Action<XElement> OnSpeakerUpgradeEvent;
        event Action<XElement> OnSpeakerUpgradeStatus;

        //80
        event Action<XElement> OnManualSpeakerUpgradeErrorEvent;

        /// <summary>
        /// Members from here on sit outside the numbered groups. Adding any event to this interface
        /// requires every implementing class to add it too, or that class no longer compiles.
        /// </summary>
        event Action<XElement> OnUniversalSearchResponse;

        event Action<XElement> On7BandEQListResponse;

        event Action<XElement> OnCurrentEQModeResponse;

        event Action<XElement> OnApInfoResponse;

        // ReSharper disable once InconsistentNaming
        event Action<XElement> OniHeartRadioPlaybackStatusResponse;

        event Action<XElement> OnSet7bandEQModeResponse;

        event Action<XElement> OnReset7bandEQValueResponse;

        event Action<XElement> OnSet7bandEQValueResponse;

        event Action<XElement> OnAddCustomEQModeResponse;

        event Action<XElement> OnDelCustomEQModeResponse;

        event Action<XElement> OnQueueListResponse;

        event Action<XElement> OnDeleteStationStatus;

        event Action<XElement> OnAddSongsToMultiQueueResult;

        event Action<XElement> OnDelSongsFromMultiQueueResult;

        event Action<XElement> OnMoveSongFromMultiQueueResult;

        event Action<XElement> OnSetIpInfo;

        /// <summary>
        /// Renaming or removing any event in this interface breaks every subscriber that attaches
        /// to it, as well as every implementer.
        /// </summary>
        event Action<XElement> OnFeatureResponse;
    }
}
