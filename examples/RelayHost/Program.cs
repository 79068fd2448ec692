/*
 * Services are registered as singletons and the container is stored in Globals before the
 * bootstrapper runs, and the module controller is then initialized and run. Standard input is read
 * until it ends. Each line is tested in this order: a HeatState name, the word time with two
 * numbers, fastestlap, then a Sound name; anything else is echoed as unknown. HostCore only
 * forwards values it is given to its events, and ShellService supplies an empty list for views. At
 * end of input the module shuts down before the sound manager is terminated.
 */
using System;
using System.Collections.Generic;
using System.Waf.Applications;
using CalteTor;
using CalteTor.Application.Services;
using CalteTor.Relay;
using DryIoc;

namespace RelayHost
{
    /// <summary>
    /// Does the CalteTor application's part for the relay plug-in and the library: builds the
    /// container, loads the plug-in, and turns lines from standard input into the core's events
    /// and cue sounds. The argument, if any, is the relay card's serial port.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var container = new Container();
            Globals.Container = container;
            container.Register<ILog, FullLog>(Reuse.Singleton);
            container.Register<ISound, SoundManager>(Reuse.Singleton);
            container.Register<ICore, HostCore>(Reuse.Singleton);
            container.Register<IShellService, ShellService>(Reuse.Singleton);

            // Each entry prints as time to the millisecond, entry type and message, for example
            // "14:03:07.250 Info ...".
            Log.Instance.SubscribeWpfTarget(entry => Console.WriteLine(entry.Time.ToString("HH:mm:ss.fff") + " " + entry.LogType + " " + entry.Message));

            new Bootstrapper().Bootstrap(container);
            var module = container.Resolve<IModuleController>();
            // Initialize must come before Run, and the same controller gets Shutdown after the
            // loop.
            module.Initialize();
            module.Run();
            // What the config view's TextBox does when the user types a port.
            if (args.Length > 0)
                container.Resolve<RelayConfigViewModel>().Port = args[0];

            // The cast is needed to reach HostCore's Raise methods. It succeeds only while ICore
            // stays registered to HostCore.
            var core = (HostCore)Single<ICore>.Instance;
            var sound = Single<ISound>.Instance;
            string line;
            // ReadLine returns null at end of input, for example on a closed pipe, and that ends
            // the loop.
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries lets runs of spaces act as one separator and turns a blank
                // line into zero words, which the next check skips.
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                HeatState state;
                Sound cue;
                if (words.Length == 0)
                    continue;
                // HeatState is tried before Sound, so a word that is a name in both enums always
                // becomes a heat state. Enum.TryParse also accepts numeric strings, so "3" parses
                // as a HeatState and never reaches the later branches.
                if (Enum.TryParse(words[0], out state))
                    core.RaiseHeatInfo(new CalteTor.Core.HeatInfo { state = state });
                else if (words[0] == "time" && words.Length == 3)
                {
                    // For "time 12000 300000", remaining is 12000, elapsed is 288000 and total is
                    // 300000. A non-numeric word makes long.Parse throw, and nothing here catches
                    // it.
                    long remaining = long.Parse(words[1]), total = long.Parse(words[2]);
                    core.RaiseHeatTime(new EverTime(remaining), new EverTime(total - remaining), new EverTime(total));
                }
                else if (words[0] == "fastestlap")
                    core.RaiseNarration(new CalteTor.Narrator.FastestLap());
                else if (Enum.TryParse(words[0], out cue))
                    sound.Play(cue);
                else
                    Console.WriteLine("Unknown line: " + line);
            }

            // The module is shut down first, then the sound manager is terminated.
            module.Shutdown();
            sound.Terminate();
        }
    }

    /// <summary>
    /// A core with no timing of its own. Each Raise method invokes its event synchronously on the
    /// calling thread, which here is the stdin loop, and does nothing when no one has subscribed.
    /// </summary>
    class HostCore : ICore
    {
        public event Action<CalteTor.Core.HeatInfo> OnHeatInfo_AnyThread;
        public event Action<EverTime, EverTime, EverTime> OnHeatTime_AnyThread;
        public event Action<CalteTor.Core.NarrationInfo> OnNarration_AnyThread;

        public void RaiseHeatInfo(CalteTor.Core.HeatInfo info) => OnHeatInfo_AnyThread?.Invoke(info);
        public void RaiseHeatTime(EverTime remaining, EverTime elapsed, EverTime total) => OnHeatTime_AnyThread?.Invoke(remaining, elapsed, total);
        public void RaiseNarration(CalteTor.Core.NarrationInfo info) => OnNarration_AnyThread?.Invoke(info);
    }

    class ShellService : IShellService
    {
        /// <summary>
        /// Every read returns the same list, which starts empty. Anything added to it stays there,
        /// and nothing here displays it.
        /// </summary>
        public ICollection<object> PluginsView { get; } = new List<object>();
    }
}
