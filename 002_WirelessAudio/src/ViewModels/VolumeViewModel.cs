/*
 * View model for one speaker's volume and mute. It queries both values at start, listens for the
 * speaker's replies, and pushes user changes to that speaker, to linked grouped speakers and to an
 * extra Sync list used for surround output. Each volume write is remembered in _volumeResponces,
 * so later replies carrying those same levels are not mistaken for outside changes. Grouped
 * speakers are found by scanning SelectSpeakerHelper's speaker list for GroupedSpeakerViewModel
 * entries whose Sync contains this communicator. Dispose detaches the response handlers.
 */
namespace WirelessAudio.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Forms;
  using System.Windows.Input;
  using System.Xml.Linq;
  using WirelessAudio.Controllers.Communicators;
  using WirelessAudio.Controllers.Communicators.UicCpm;
  using WirelessAudio.Devices;
  using WirelessAudio.Helpers;
  using WirelessAudio.PrimitivesMVVM;
  using WirelessAudio.Services._Helpers;

  public class VolumeViewModel : ViewModelBase, IVolumeViewModel, IDisposable
  {
    /// <summary>
    /// Milliseconds to wait before a volume change is sent to the main speaker.
    /// </summary>
    private const int delayTime = 200;

    /// <summary>
    /// The communicator
    /// </summary>
    private readonly ISpeakerCommunicator _communicator;

    /// <summary>
    /// The volume responses
    /// </summary>
    private readonly List<int> _volumeResponces;

    /// <summary>
    /// Upper bound of the slider; a value of exactly 50 also makes surround sync send scaled
    /// levels.
    /// </summary>
    private int _maxVolumeLevel;

    /// <summary>
    ///   The Sync group member with the speaker communicator
    /// </summary>
    private List<ISpeakerCommunicator> _sync = null;

    /// <summary>
    /// The volume
    /// </summary>
    private int _volume = 0;

    /// <summary>
    /// The linked
    /// </summary>
    private bool _linked = false;

    /// <summary>
    /// The mute
    /// </summary>
    private bool _mute;

    /// <summary>
    /// Created on first read of AddToSyncCommand.
    /// </summary>
    private ICommand _addtoSyncCommand;

    /// <summary>
    /// Initializes a new instance of the <see cref="VolumeViewModel" /> class.
    /// </summary>
    /// <param name="communicator">The communicator.</param>
    /// <param name="maxVolumeLevel">Maximum level of the volume.</param>
    public VolumeViewModel(ISpeakerCommunicator communicator, int maxVolumeLevel)
    {
      this._communicator = communicator;
      this._maxVolumeLevel = maxVolumeLevel;
      this._volumeResponces = new List<int>();
      // Handlers are attached before the first queries are queued, so the replies to them are
      // processed.
      this._communicator.SpeakerResponseEventProvider.OnVolumeLevelResponse += this.VolumeLevelResponse;
      this._communicator.SpeakerResponseEventProvider.OnMuteStatusResponse += this.MuteStatusResponse;
      // SendRequestUic would also reach Sync members, but _sync is still null here, so only the
      // main speaker is asked.
      this.SendRequestUic(RequestsFactoryUic.GetVolume());
      this.SendRequestUic(RequestsFactoryUic.GetMute());
    }

    /// <summary>
    ///   Gets the maximum level of the volume.
    /// </summary>
    /// <value>The maximum level of the volume.</value>
    public int MaxVolumeLevel
    {
      get
      {
        return this._maxVolumeLevel;
      }
    }

    /// <summary>
    ///   Gets the communicator.
    /// </summary>
    /// <value>The communicator.</value>
    public ISpeakerCommunicator Communicator
    {
      get
      {
        return this._communicator;
      }
    }

    /// <summary>
    ///   Gets the sync.
    /// </summary>
    /// <value>
    ///   The sync.
    /// </value>
    public List<ISpeakerCommunicator> Sync
    {
      get
      {
        // Reading Sync creates the list, which makes _sync non-null; from then on SendRequestUic
        // also sends to its members.
        return this._sync ?? (this._sync = new List<ISpeakerCommunicator>());
      }
    }

    /// <summary>
    /// Gets or sets the volume.
    /// </summary>
    /// <value>The volume.</value>
    public int Volume
    {
      get
      {
        return this._volume;
      }

      set
      {
        // If the current speaker is a LinkMateViewModel with its output status off, the volume is
        // pinned to the maximum and nothing is sent.
        LinkMateViewModel linkDevice = SelectSpeakerHelper.Instance.CurrentSpeaker as LinkMateViewModel;
        if (linkDevice != null)
        {
          if (!linkDevice.LinkMateOutputStatus)
          {
            this._volume = MaxVolumeLevel;
            this.OnPropertyChanged("Volume");
            return;
          }
        }
        if (this._volume != value)
        {
          this._volume = value;
          // Recorded so ProcessVolumeResponce can recognise the speaker's reply to this write.
          this._volumeResponces.Add(this._volume);
          // The lambda reads _volume when the timer fires, so it sends the newest value rather
          // than the one current at this point.
          Action action = () => _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetVolume(_volume), ActionPriority.Normal, true);
          // Each change starts its own timer. Dragging from 10 through 11 to 12 within 200 ms
          // therefore queues two delayed sends, and both carry 12.
          Delayed(delayTime, action);
          // For every grouped speaker whose Sync holds this communicator and whose _linkup is set,
          // SyncVolume spreads the level. A true result stops scanning that group's members.
          foreach (IDevice d in SelectSpeakerHelper.Instance.SpeakerList)
          {
            GroupedSpeakerViewModel g = d as GroupedSpeakerViewModel;
            if (g != null)
            {
              foreach (ISpeakerCommunicator s in g.Sync)
              {
                if (s == this.Communicator)
                {
                  if (g._linkup)
                  {
                    if (g.SyncVolume(this._volume, this.Communicator))
                    {
                      break;
                    }
                  }
                }
              }
            }
          }
          // Surround sync happens only while the selected speaker is a SurroundViewModel and a
          // Sync list has been created.
          if (_sync != null && SpeakerListViewModel.getInstance().SelectedSpeaker is SurroundViewModel)
          {
            if (_mute)
            {
              // Muted surround members are switched on first, because a volume change counts as
              // unmuting.
              this._sync.ForEach((ISpeakerCommunicator c) => c.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetMute("off"), ActionPriority.Normal, false));
            }
            // With a maximum of 50, the level is scaled by 3/5 in integer arithmetic, so 50 gives
            // 30 and 7 gives 4; any other maximum passes the level unchanged.
            int syncLevel = MaxVolumeLevel == 50 ? _volume * 3 / 5 : _volume;
            this._sync.ForEach((ISpeakerCommunicator c) => c.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetVolume(syncLevel), ActionPriority.Normal, true));
          }
          // Any accepted volume change clears mute locally, so both properties are raised.
          _mute = false;
          this.OnPropertyChanged("Volume");
          this.OnPropertyChanged("Mute");
        }
      }
    }

    /// <summary>
    /// Gets or sets the linked.
    /// </summary>
    /// <value>The linked.</value>
    public bool Linked
    {
      get
      {
        return this._linked;
      }

      set
      {
        this._linked = value;
        this.OnPropertyChanged("Linked");
      }
    }

    /// <summary>
    /// Runs action once after delay milliseconds on a Windows Forms timer. Its Tick fires on the
    /// thread that started it, and the timer stops after that first tick.
    /// </summary>
    public void Delayed(int delay, Action action)
    {
      System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
      timer.Interval = delay;
      timer.Tick += (s, e) =>
      {
        action();
        timer.Stop();
      };
      timer.Start();
    }

    /// <summary>
    /// Gets or sets a value indicating whether [mute status].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [mute status]; otherwise, <c>false</c>.
    /// </value>
    public bool Mute
    {
      get
      {
        return this._mute;
      }

      set
      {
        if (this._mute != value)
        {
          this._mute = value;
          // SendRequestUic sends the new mute state to the main speaker and to every Sync member.
          this.SendRequestUic(RequestsFactoryUic.SetMute(this._mute ? "on" : "off"));
          foreach (IDevice d in SelectSpeakerHelper.Instance.SpeakerList)
          {
            GroupedSpeakerViewModel g = d as GroupedSpeakerViewModel;
            if (g != null)
            {
              foreach (ISpeakerCommunicator c in g.Sync)
              {
                if (c == this.Communicator)
                {
                  // Grouped mute depends on this view model's Linked flag, while grouped volume
                  // depends on the group's _linkup.
                  if (this._linked)
                  {
                    if (g.SyncMute(value))
                    {
                      break;
                    }
                  }
                }
              }
            }
          }
          this.OnPropertyChanged("Mute");
        }
      }
    }

    /// <summary>
    /// Mutes the status response.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    private void MuteStatusResponse(object parameter)
    {
      XElement xelement = parameter as XElement;
      if (xelement == null)
      {
        return;
      }

      string muteXml = XmlServiceHelper.GetElementValue(xelement, "mute");
      // Any value other than exactly "on" counts as unmuted.
      this._mute = muteXml == "on";
      this.OnPropertyChanged("Mute");
      // Volume is raised too, so bindings that depend on both values refresh.
      this.OnPropertyChanged("Volume");
    }

    /// <summary>
    /// Volumes the level response.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    private void VolumeLevelResponse(object parameter)
    {
      XElement xelement = parameter as XElement;
      if (xelement == null)
      {
        return;
      }

      int levelXml = XmlServiceHelper.GetIntValue(xelement, "volume");
      this.ProcessVolumeResponce(levelXml);
    }

    /// <summary>
    /// Processes the volume responce.
    /// </summary>
    /// <param name="level">The level.</param>
    private void ProcessVolumeResponce(int level)
    {
      // A level matching an earlier write is taken as the reply to it, and that write and all
      // older ones are dropped. For example, pending [10, 12, 15] and a reply of 12 leave [15],
      // with no UI update.
      if (this._volumeResponces.Contains(level))
      {
        int index = this._volumeResponces.IndexOf(level);
        this._volumeResponces.RemoveRange(0, index + 1);
        return;
      }

      // A level that was never written here came from elsewhere, so it replaces the value and
      // clears mute.
      this._mute = false;
      this._volume = level;
      this.OnPropertyChanged("Mute");
      this.OnPropertyChanged("Volume");
    }

    /// <summary>
    /// Sends the request uic.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="priority">The priority.</param>
    /// <param name="filterSameRequests">if set to <c>true</c> [filter same requests].</param>
    private void SendRequestUic(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
    {
      // Every request goes to the main speaker first, then to each Sync member with the same
      // priority and filtering.
      this._communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
      if (this._sync != null)
      {
        this._sync.ForEach(c => c.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests));
      }
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      this._communicator.SpeakerResponseEventProvider.OnVolumeLevelResponse -= this.VolumeLevelResponse;
      this._communicator.SpeakerResponseEventProvider.OnMuteStatusResponse -= this.MuteStatusResponse;
    }

    public ICommand AddToSyncCommand
    {
      get
      {
        return this._addtoSyncCommand ?? ( this._addtoSyncCommand = new RelayCommand( AddtoSyncListCommand ) );
      }
    }

    private void AddtoSyncListCommand( object parameter )
    {
      // The parameter is expected to be a BaseSpeakerViewModel.
      BaseSpeakerViewModel s = parameter as BaseSpeakerViewModel;
      foreach ( IDevice d in SelectSpeakerHelper.Instance.SpeakerList )
      {
        GroupedSpeakerViewModel g = d as GroupedSpeakerViewModel;
        if ( g != null )
        {
          // A group matches when its master IP equals either the speaker's master IP or the
          // speaker's own IP.
          if ( g.MasterSpeakerIp == s.MasterSpeakerIp || g.MasterSpeakerIp == s.SpeakerIp )
          {
            int i = g.Sync.IndexOf( s.Communicator );
            int j = g.SyncSpeaker.IndexOf( s );
            // A speaker found in both lists is already synced, so this command toggles it off;
            // otherwise it is added.
            if ( i >= 0 && j >= 0 )
            {
              g.Sync.RemoveAt( i );
              g.SyncSpeaker.RemoveAt( j );
              this.Linked = false;
            }
            else
            {
              // When the group already has synced speakers, the newcomer is first given the
              // master's current mute state.
              if ( g.SyncSpeaker.Count > 0 )
              {
                s.VolumeViewModel.Communicator.RequestsQueueManager.EnqueueRequest( RequestsFactoryUic.SetMute( g.Master.VolumeViewModel.Mute ? "on" : "off" ), ActionPriority.Normal, true );
              }

              g.Sync.Add( s.Communicator );
              g.SyncSpeaker.Add( s );
              this.Linked = true;
            }
          }
        }
      }
    }
  }
}
