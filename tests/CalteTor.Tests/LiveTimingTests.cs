using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace CalteTor.Tests
{
    public class LiveTimingTests
    {
        /// <summary>
        /// WPF does not run under Mono, so this reads the program's compiled XAML: App's StartupUri,
        /// MainWindow.xaml, is served from the resource mainwindow.baml.
        /// </summary>
        [Fact]
        public void LiveTimingHoldsTheWindowItStartsWith()
        {
            var exe = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LiveTiming.exe"));
            using (var reader = new ResourceReader(exe.GetManifestResourceStream("LiveTiming.g.resources")))
                Assert.Contains("mainwindow.baml", reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
        }
    }
}
