/*
 * Turns XML responses from a speaker into typed events, picking the event by the response name.
 * The constructor fills a dictionary that maps each response-name string to a lambda, and each
 * lambda hands the element to RaiseEvent together with one specific event. Callers drive
 * everything through TryInvokeAction, which looks up the name and runs the matching lambda.
 * RaiseEvent logs and drops the element when nobody is subscribed, and it logs handler exceptions
 * instead of letting them reach the caller. Because the lambdas read each event field only when
 * they run, handlers subscribed after construction are still reached.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using WirelessAudio.Logging;

namespace WirelessAudio.Controllers.Communicators.UicCpm
{
  public class SpeakerResponseEventProvider : ISpeakerResponseEventProvider, IDisposable
  {
    
    /// <summary>
    /// Maps response names to dispatch lambdas, using the default case-sensitive string comparer.
    /// So "7BandEQList" and "7bandEQMode" are separate keys, and a name sent with different casing
    /// is treated as unknown. Several keys differ from the names of the events they raise. For
    /// example, "PCMusicList" raises OnMusicListResponse, "NetworkStandByMode" raises
    /// OnSoundbarNetworkStandbyResponse, "SelectCpService" raises OnSpotifyChangeStatus and
    /// "IpInfo" raises OnSetIpInfo. Rename the key only if the speaker's response name changes, not
    /// when an event is renamed.
    /// </summary>
    private Dictionary<string, Action<XElement>> _uicResponsesActionsDictionary;
    /// <summary>
    /// Set once from the constructor argument without a null check.
    /// </summary>
    private readonly IXmlResponseProvider _xmlResponseProvider;

    /// <summary>
    /// Every event declared here is raised through exactly one dictionary key in InitDictionaries.
    /// Handlers receive the same XElement instance that was passed to TryInvokeAction, so a handler
    /// that changes it affects any handler that runs after it.
    /// </summary>
    public event Action<XElement> OnMainInfoResponse;
    public event Action<XElement> OnGroupNameResponse;
    public event Action<XElement> OnCurrentFuncResponse;
    public event Action<XElement> OnSpkNameResponse;
    public event Action<XElement> OnSpkIconResponse;
    public event Action<XElement> OnVolumeLevelResponse;
    public event Action<XElement> OnDmsListResponse;
    public event Action<XElement> OnReturnDmsResponse;
    public event Action<XElement> OnCurrentDmsResponse;
    public event Action<XElement> OnMusicListResponse;
    public event Action<XElement> OnApListResponse;
    public event Action<XElement> OnPlayStatusResponseUic;
    public event Action<XElement> OnMusicInfoResponse;
    public event Action<XElement> OnSearchMusicListResponse;
    public event Action<XElement> OnPlaybackStatusResponse;
    public event Action<XElement> OnMuteStatusResponse;
    public event Action<XElement> OnRepeatModeResponse;
    public event Action<XElement> OnShuffleModeResponse;
    public event Action<XElement> OnMusicPlayTimeResponse;
    public event Action<XElement> OnPlayListResponse;
    public event Action<XElement> OnStartPlaybackEventResponse;
    public event Action<XElement> OnLastMusicEventResponse;
    public event Action<XElement> OnSkipPlaybackEventResponse;
    public event Action<XElement> OnStopPlaybackEventResponse;
    public event Action<XElement> OnEndPlaybackEventResponse;
    public event Action<XElement> OnPausePlaybackEventResponse;
    public event Action<XElement> OnMediaBufferStartEventResponse;
    public event Action<XElement> OnMediaBufferEndEventResponse;
    public event Action<XElement> OnConnectionStatusResponse;
    public event Action<XElement> OnMultispkGroupStartEvent;
    public event Action<XElement> OnMultispkGroup;
    public event Action<XElement> OnUngroupResponse;
    public event Action<XElement> OnPartyModeResponse;
    public event Action<XElement> OnEQModeResponse;
    public event Action<XElement> OnEQBassResponse;
    public event Action<XElement> OnEQTrebleResponse;
    public event Action<XElement> OnEQBalanceResponse;
    public event Action<XElement> OnEQDrcResponse;
    public event Action<XElement> OnStereoStatusResponse;
    public event Action<XElement> OnSleepTimeResponse;
    public event Action<XElement> OnSleepTimeEventResponse;
    public event Action<XElement> OnSpeakerTimeResponse;
    public event Action<XElement> OnAllAlarmInfoResponse;
    public event Action<XElement> OnAlarmOnOffResponse;
    public event Action<XElement> OnAlarmInfoResponse;
    public event Action<XElement> OnDelAlarmResponse;
    public event Action<XElement> OnLedStatusResponse;
    public event Action<XElement> OnSoftwareVersionResponse;
    public event Action<XElement> OnValidAppVersionResponse;
    public event Action<XElement> OnSubSoftwareVersionResponse;
    public event Action<XElement> OnAutoUpdateResponse;
    public event Action<XElement> OnAudioUIResponse;
    public event Action<XElement> OnLinkMateOutputResponse;
    public event Action<XElement> OnSoundbarNetworkStandbyResponse;
    public event Action<XElement> OnErrorEventResponse;
    public event Action<XElement> OnDMSAddedEventResponse;
    public event Action<XElement> OnDMSDeletedEventResponse;
    public event Action<XElement> OnPartyErrEventResponse;
    public event Action<XElement> OnMultichGroup;
    public event Action<XElement> OnTesttoneChVolMultich;
    public event Action<XElement> OnStationData;
    public event Action<XElement> OnUsbPlaybackStatus;
    public event Action<XElement> OnUsbTrickMode;
    public event Action<XElement> OnUsbRepeatMode;
    public event Action<XElement> OnSpeakerBuyerResponse;
    public event Action<XElement> OnSpeakerWifiRegionResponse;
    public event Action<XElement> OnAvSourceAll;
    public event Action<XElement> OnAvSourceAddedEvent;
    public event Action<XElement> OnAvSourceDeletedEvent;
    public event Action<XElement> OnAcmMode;
    public event Action<XElement> OnChVolMultich;
    public event Action<XElement> OnHtsMultispkGroup;
    public event Action<XElement> OnHtsMainInfo;
    public event Action<XElement> OnHtsUngroup;
    public event Action<XElement> OnHtsVolumeLevel;
    public event Action<XElement> OnHtsMuteStatus;
    public event Action<XElement> OnGetCpInfoResponce;
    public event Action<XElement> OnSpotifyChangeStatus;
    public event Action<XElement> OnManualSpeakerUpgrade;
    public event Action<XElement> OnSpeakerUpgradeEvent;
    public event Action<XElement> OnSpeakerUpgradeStatus;
    public event Action<XElement> OnManualSpeakerUpgradeErrorEvent;
    public event Action<XElement> OnUniversalSearchResponse;
    public event Action<XElement> On7BandEQListResponse;
    public event Action<XElement> OnCurrentEQModeResponse;
    public event Action<XElement> OnApInfoResponse;
    public event Action<XElement> OniHeartRadioPlaybackStatusResponse;
    public event Action<XElement> OnSet7bandEQModeResponse;
    public event Action<XElement> OnReset7bandEQValueResponse;
    public event Action<XElement> OnSet7bandEQValueResponse;
    public event Action<XElement> OnAddCustomEQModeResponse;
    public event Action<XElement> OnDelCustomEQModeResponse;
    public event Action<XElement> OnQueueListResponse;
    public event Action<XElement> OnDeleteStationStatus;
    public event Action<XElement> OnAddSongsToMultiQueueResult;
    public event Action<XElement> OnDelSongsFromMultiQueueResult;
    public event Action<XElement> OnMoveSongFromMultiQueueResult;
    public event Action<XElement> OnSetIpInfo;
    public event Action<XElement> OnFeatureResponse;

    /// <summary>
    /// The provider is stored exactly as passed, with no validation. The order of the two steps
    /// does not matter, because the lambdas capture this and not the event values.
    /// </summary>
    public SpeakerResponseEventProvider(IXmlResponseProvider xmlResponseProvider)
    {
      // The dictionary has to exist before TryInvokeAction is called, because TryInvokeAction does
      // not check the field for null; building it here makes every instance ready to dispatch as
      // soon as it is constructed.
      InitDictionaries();

      _xmlResponseProvider = xmlResponseProvider;
    }

    /// <summary>
    /// Releases nothing and clears no subscriptions, so the events and TryInvokeAction keep working
    /// after Dispose is called.
    /// </summary>
    public void Dispose()
    {
      
    }

    /// <summary>
    /// The shared end point for every dictionary lambda. It receives the current delegate value of
    /// one event and invokes it with the element, so failures in handlers are contained here rather
    /// than in TryInvokeAction.
    /// </summary>
    private void RaiseEvent(Action<XElement> action, XElement element)
    {
      try
      {
        // A null delegate means the event has no subscribers. The element is dropped and only a
        // generic error is logged, and that message does not say which response was lost.
        if (action == null)
        {
          Logger.GetLogger.Error("There is no method subscribed on event ");
          return;
        }
        // This invokes the event's whole multicast invocation list in subscription order. If one
        // handler throws, the handlers after it in the list do not run for this element.
        action(element);
      }
      catch (Exception ex)
      {
        // Logs the inner exception when one exists, for example the real cause inside a wrapping
        // exception, and otherwise the exception itself. The exception is then swallowed, so
        // TryInvokeAction returns normally to its caller.
        Logger.GetLogger.Error(ex.InnerException ?? ex);
      }
    }

    /// <summary>
    /// Builds the name-to-lambda table. It is called only from the constructor, and it replaces the
    /// whole dictionary each time it runs.
    /// </summary>
    private void InitDictionaries()
    {
      // The collection initializer calls Add for each entry, so adding a duplicate key would throw
      // ArgumentException during construction. Each lambda reads its event field at call time. For
      // example, if a handler subscribes to OnMainInfoResponse after construction, a later
      // TryInvokeAction("MainInfo", e) reads the current delegate and the handler runs. A new
      // response type needs both an event declaration and an entry here; without the entry the
      // event is never raised.
      _uicResponsesActionsDictionary =
        new Dictionary<string, Action<XElement>>
        {
          {"MainInfo", xml => { RaiseEvent(OnMainInfoResponse, xml); }},
          {"GroupName", xml => { RaiseEvent(OnGroupNameResponse, xml); }},
          {"CurrentFunc", xml => { RaiseEvent(OnCurrentFuncResponse, xml); }},
          {"CurrentDms", xml => { RaiseEvent(OnCurrentDmsResponse, xml); }},
          {"DmsList", xml => { RaiseEvent(OnDmsListResponse, xml); }},
          {"ReturnDms", xml => { RaiseEvent(OnReturnDmsResponse, xml); }},
          {"SpkName", xml => { RaiseEvent(OnSpkNameResponse, xml); }},
          {"SpkIcon", xml => { RaiseEvent(OnSpkIconResponse, xml); }},
          {"VolumeLevel", xml => { RaiseEvent(OnVolumeLevelResponse, xml); }},
          {"PCMusicList", xml => { RaiseEvent(OnMusicListResponse, xml); }},
          {"ApList", xml => { RaiseEvent(OnApListResponse, xml); }},
          {"ApInfo", xml => { RaiseEvent(OnApInfoResponse, xml); }},
          {"PlayStatus", xml => { RaiseEvent(OnPlayStatusResponseUic, xml); }},
          {"MusicInfo", xml => { RaiseEvent(OnMusicInfoResponse, xml); }},
          {"PCSearchMusicList", xml => { RaiseEvent(OnSearchMusicListResponse, xml); }},
          {"PlaybackStatus", xml => { RaiseEvent(OnPlaybackStatusResponse, xml); }},
          {"MuteStatus", xml => { RaiseEvent(OnMuteStatusResponse, xml); }},
          {"RepeatMode", xml => { RaiseEvent(OnRepeatModeResponse, xml); }},
          {"ShuffleMode", xml => { RaiseEvent(OnShuffleModeResponse, xml); }},
          {"MusicPlayTime", xml => { RaiseEvent(OnMusicPlayTimeResponse, xml); }},
          {"PlayList", xml => { RaiseEvent(OnPlayListResponse, xml); }},
          {"StartPlaybackEvent", xml => { RaiseEvent(OnStartPlaybackEventResponse, xml); }},
          {"PausePlaybackEvent", xml => { RaiseEvent(OnPausePlaybackEventResponse, xml); }},
          {"LastMusicEvent", xml => { RaiseEvent(OnLastMusicEventResponse, xml); }},
          {"SkipPlaybackEvent", xml => { RaiseEvent(OnSkipPlaybackEventResponse, xml); }},
          {"StopPlaybackEvent", xml => { RaiseEvent(OnStopPlaybackEventResponse, xml); }},
          {"EndPlaybackEvent", xml => { RaiseEvent(OnEndPlaybackEventResponse, xml); }},
          {"MediaBufferStartEvent", xml => { RaiseEvent(OnMediaBufferStartEventResponse, xml); }},
          {"MediaBufferEndEvent", xml => { RaiseEvent(OnMediaBufferEndEventResponse, xml); }},
          {"ConnectionStatus", xml => { RaiseEvent(OnConnectionStatusResponse, xml); }},
          {"MultispkGroupStartEvent", xml => { RaiseEvent(OnMultispkGroupStartEvent, xml); }},
          {"MultispkGroup", xml => { RaiseEvent(OnMultispkGroup, xml); }},
          {"Ungroup", xml => { RaiseEvent(OnUngroupResponse, xml); }},
          {"PartyMode", xml => { RaiseEvent(OnPartyModeResponse, xml); }},
          {"EQMode", xml => { RaiseEvent(OnEQModeResponse, xml); }},
          {"EQBass", xml => { RaiseEvent(OnEQBassResponse, xml); }},
          {"EQTreble", xml => { RaiseEvent(OnEQTrebleResponse, xml); }},
          {"EQBalance", xml => { RaiseEvent(OnEQBalanceResponse, xml); }},
          {"EQDrc", xml => { RaiseEvent(OnEQDrcResponse, xml); }},
          {"StereoStatus", xml => { RaiseEvent(OnStereoStatusResponse, xml); }},
          {"SleepTime", xml => { RaiseEvent(OnSleepTimeResponse, xml); }},
          {"SleepTimeEvent", xml => { RaiseEvent(OnSleepTimeEventResponse, xml); }},
          {"SpeakerTime", xml => { RaiseEvent(OnSpeakerTimeResponse, xml); }},
          {"AllAlarmInfo", xml => { RaiseEvent(OnAllAlarmInfoResponse, xml); }},
          {"AlarmOnOff", xml => { RaiseEvent(OnAlarmOnOffResponse, xml); }},
          {"AlarmInfo", xml => { RaiseEvent(OnAlarmInfoResponse, xml); }},
          {"DelAlarm", xml => { RaiseEvent(OnDelAlarmResponse, xml); }},
          {"LedStatus", xml => { RaiseEvent(OnLedStatusResponse, xml); }},
          {"SoftwareVersion", xml => { RaiseEvent(OnSoftwareVersionResponse, xml); }},
          {"ValidAppVersion", xml => { RaiseEvent(OnValidAppVersionResponse, xml); }},
          {"SubSoftwareVersion", xml => { RaiseEvent(OnSubSoftwareVersionResponse, xml); }},
          {"AutoUpdate", xml => { RaiseEvent(OnAutoUpdateResponse, xml); }},
          {"AudioUI", xml => { RaiseEvent(OnAudioUIResponse, xml); }},
          {"LinkMateOutput", xml => { RaiseEvent(OnLinkMateOutputResponse, xml); }},
          {"NetworkStandByMode", xml => { RaiseEvent(OnSoundbarNetworkStandbyResponse, xml); }},
          {"ErrorEvent", xml => { RaiseEvent(OnErrorEventResponse, xml); }},
          {"DMSAddedEvent", xml => { RaiseEvent(OnDMSAddedEventResponse, xml); }},
          {"DMSDeletedEvent", xml => { RaiseEvent(OnDMSDeletedEventResponse, xml); }},
          {"PartyErrEvent", xml => { RaiseEvent(OnPartyErrEventResponse, xml); }},
          {"MultichGroup", xml => { RaiseEvent(OnMultichGroup, xml); }},
          {"TesttoneChVolMultich", xml => { RaiseEvent(OnTesttoneChVolMultich, xml); }},
          {"StationData", xml => { RaiseEvent(OnStationData, xml); }},
          {"UsbPlaybackStatus", xml => { RaiseEvent(OnUsbPlaybackStatus, xml); }},
          {"UsbTrickMode", xml => { RaiseEvent(OnUsbTrickMode, xml); }},
          {"UsbRepeatMode", xml => { RaiseEvent(OnUsbRepeatMode, xml); }},
          {"SpeakerBuyer", xml => { RaiseEvent(OnSpeakerBuyerResponse, xml); }},
          {"SpeakerWifiRegion", xml => { RaiseEvent(OnSpeakerWifiRegionResponse, xml); }},
          {"AvSourceAll", xml => { RaiseEvent(OnAvSourceAll, xml); }},
          {"AvSourceAddedEvent", xml => { RaiseEvent(OnAvSourceAddedEvent, xml); }},
          {"AvSourceDeletedEvent", xml => { RaiseEvent(OnAvSourceDeletedEvent, xml); }},
          {"AcmMode", xml => { RaiseEvent(OnAcmMode, xml); }},
          {"ChVolMultich", xml => { RaiseEvent(OnChVolMultich, xml); }},
          {"HtsMultispkGroup", xml => { RaiseEvent(OnHtsMultispkGroup, xml); }},
          {"HtsMainInfo", xml => { RaiseEvent(OnHtsMainInfo, xml); }},
          {"HtsUngroup", xml => { RaiseEvent(OnHtsUngroup, xml); }},
          {"HtsVolumeLevel", xml => { RaiseEvent(OnHtsVolumeLevel, xml); }},
          {"HtsMuteStatus", xml => { RaiseEvent(OnHtsMuteStatus, xml); }},
          {"CpInfo", xml => { RaiseEvent(OnGetCpInfoResponce, xml); }},
          {"SelectCpService", xml => { RaiseEvent(OnSpotifyChangeStatus, xml); }},
          {"ManualSpeakerUpgrade", xml => { RaiseEvent(OnManualSpeakerUpgrade, xml); }},
          {"SpeakerUpgradeEvent", xml => { RaiseEvent(OnSpeakerUpgradeEvent, xml); }},
          {"SpeakerUpgradeStatus", xml => { RaiseEvent(OnSpeakerUpgradeStatus, xml); }},
          {"ManualSpeakerUpgradeErrorEvent", xml => { RaiseEvent(OnManualSpeakerUpgradeErrorEvent, xml); }},
          {"UniversalSearchMusicList", xml => { RaiseEvent(OnUniversalSearchResponse, xml); }},
          {"7BandEQList", xml => { RaiseEvent(On7BandEQListResponse, xml); }},
          {"CurrentEQMode", xml => { RaiseEvent(OnCurrentEQModeResponse, xml); }},
          {"iHeartRadioPlaybackStatus", xml => { RaiseEvent(OniHeartRadioPlaybackStatusResponse, xml); }},
          {"7bandEQMode", xml => { RaiseEvent(OnSet7bandEQModeResponse, xml); }},
          {"Reset7bandEQValue", xml => { RaiseEvent(OnReset7bandEQValueResponse, xml); }},
          {"7bandEQValue", xml => { RaiseEvent(OnSet7bandEQValueResponse, xml); }},
          {"AddCustomEQMode", xml => { RaiseEvent(OnAddCustomEQModeResponse, xml); }},
          {"DelCustomEQMode", xml => { RaiseEvent(OnDelCustomEQModeResponse, xml); }},
          {"MultiQueueList", xml => { RaiseEvent(OnQueueListResponse, xml); }},
          {"DeleteStationStatus", xml => { RaiseEvent(OnDeleteStationStatus, xml); }},
          {"AddSongsToMultiQueueResult", xml => { RaiseEvent(OnAddSongsToMultiQueueResult, xml); }},
          {"DelSongsFromMultiQueueResult", xml => { RaiseEvent(OnDelSongsFromMultiQueueResult, xml); }},
          {"MoveSongFromMultiQueueResult", xml => { RaiseEvent(OnMoveSongFromMultiQueueResult, xml); }},
          {"IpInfo", xml => { RaiseEvent(OnSetIpInfo, xml); }},
          {"Feature", xml => { RaiseEvent(OnFeatureResponse, xml); }},
        };
    }

    /// <summary>
    /// The public entry point that routes one parsed response element to its event by name. An
    /// unknown name is logged and ignored without throwing. A null key makes the dictionary lookup
    /// throw ArgumentNullException, which is not caught here. A null metadata passes straight
    /// through to the subscribers.
    /// </summary>
    public void TryInvokeAction(string key, XElement metadata)
    {
      // The containment check keeps the indexer below from throwing KeyNotFoundException for
      // response names that have no entry. That way, unrecognised speaker responses only produce a
      // log line.
      if (!_uicResponsesActionsDictionary.ContainsKey(key))
      {
        Logger.GetLogger.Error(key + " - there is no such key in actions dicionary");
        return;
      }

      // Runs the lambda for the key, which forwards to RaiseEvent. Handler exceptions are caught
      // there, so this call does not propagate them.
      _uicResponsesActionsDictionary[key](metadata);
    }
  }
}
