/*
 * Hosts the relay module: registers its config view, loads and saves the port setting, and runs
 * the relay board on a dedicated thread with its own WPF dispatcher. Core events arrive on any
 * thread and are queued with BeginInvoke onto that dispatcher, so StateManager, RelayController's
 * timer and the board are only touched from the relay thread. Initialize must run before Shutdown,
 * which queues the teardown and ends the dispatcher loop.
 */
using System;
using CalteTor.Application.Services;
using System.Waf.Applications;
using System.Windows;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Threading;

namespace CalteTor.Relay
{
    class RelayManager : IModuleController
    {
        private Thread _relayThread;
        private Dispatcher _relayDispatcher;
        public const string RELAY_THREAD_NAME = "RELAY";

        private RelayConfigViewModel _relayConfigViewModel;
        private StateManager _stateManager;
        private IRelayBoard _board;

        public RelayManager(IShellService shellService, RelayConfigViewModel relayConfigViewModel)
        {
            _relayConfigViewModel = relayConfigViewModel;
            // PropertyChangedEventManager holds the handler weakly; an empty property name
            // subscribes to every property change.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(relayConfigViewModel, ConfigViewModelPropertyChanged, string.Empty);
            shellService.PluginsView.Add(relayConfigViewModel.View);
            // This raises the Port change, whose handler writes the same value back to settings;
            // the board is not opened because the dispatcher does not exist yet.
            relayConfigViewModel.Port = Relay.Properties.RelaySettings.Default.Port;
        }

        private void ConfigViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Port":
                    // Captured into a local so the queued Open uses the name as it was at this
                    // change.
                    var port = _relayConfigViewModel.Port;
                    Relay.Properties.RelaySettings.Default.Port = port;
                    if (_relayDispatcher != null && _board != null)
                    {
                        _relayDispatcher.BeginInvoke(new Action(() => { _board.Open(port); }));
                    }
                    break;
            }
        }

        public void Initialize()
        {
            Log.Trace("INIT RELAY", LogSection._HEAP);

            Single<ICore>.Instance.OnHeatInfo_AnyThread += OnHeatInfo;
            Single<ICore>.Instance.OnHeatTime_AnyThread += OnHeatTime;
            Single<ICore>.Instance.OnNarration_AnyThread += OnNarration;

            _relayThread = new Thread(new ThreadStart(() => {
                Log.Trace("RELAY THREAD RUNNING", LogSection._HEAP);
                // Work queued before Dispatcher.Run only executes once the loop starts, after
                // _board and _stateManager are assigned below.
                _relayDispatcher = Dispatcher.CurrentDispatcher;
                _relayDispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler((object sender, DispatcherUnhandledExceptionEventArgs e) => { 
                    Log.ErrorException("RelayDispatcher", e.Exception, LogSection._HEAP);
                    // Marks dispatcher exceptions as handled so one failing queued action does not
                    // end the relay loop.
                    e.Handled = true;
                });
                _board = new ConradBoard();
                _board.Open(Relay.Properties.RelaySettings.Default.Port);
                _stateManager = new StateManager(_board);
                try
                {
                    Dispatcher.Run();
                }
                catch (Exception e)
                {
                    Log.ErrorException("RelayThreadThread", e, LogSection._HEAP);
                }
            }));
            _relayThread.Name = RELAY_THREAD_NAME;
            _relayThread.Start();
        }

        public void Run()
        {
            Log.Trace("RUN RELAY", LogSection._HEAP);
        }

        public void Shutdown()
        {
            Log.Trace("SHUTDOWN RELAY", LogSection._HEAP);
            _relayDispatcher.BeginInvoke(new Action(() =>{
                try { _stateManager.Shutdown(); } catch { }
                try { _board.Shutdown(); } catch { }
                // Ends Dispatcher.Run so the relay thread finishes after the board is shut down.
                Dispatcher.ExitAllFrames();
            }));
            // Runs on the calling thread right away, without waiting for the queued teardown.
            Relay.Properties.RelaySettings.Default.Save();
        }

        private void OnHeatInfo(CalteTor.Core.HeatInfo heatState)
        {
            // Events raised before the relay thread sets the dispatcher are dropped by the null
            // check.
            _relayDispatcher?.BeginInvoke(new Action(() =>{ _stateManager.OnHeatInfo(heatState); }));
        }

        private void OnHeatTime(EverTime stateRemaining, EverTime heatElapsed, EverTime heatTotal)
        {
            _relayDispatcher?.BeginInvoke(new Action(() =>{ _stateManager.OnHeatTime(stateRemaining, heatElapsed, heatTotal); }));
        }

        private void OnNarration(CalteTor.Core.NarrationInfo info)
        {
            _relayDispatcher?.BeginInvoke(new Action(() => { _stateManager.OnNarration(info); }));
        }
    }
}
