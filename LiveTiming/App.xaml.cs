/*
 * Allows only one running copy of the app: a static constructor claims a named system mutex and,
 * if another process already holds it, shows a native warning box and exits with code -1.
 */
using System.Windows;
using System.Runtime.InteropServices;

namespace LiveTiming
{
    public partial class App : Application
    {
        private static System.Threading.Mutex mMutex;
        private const int ERROR = 0x10; //  The message box shows the "Error Message Box" icon.
        private const int EXCLAMATION = 0x30; // An exclamation-point icon appears in the message box.

        static App()
        {
            bool created;
            // created is false when the named mutex already exists, meaning another instance got
            // there first.
            mMutex = new System.Threading.Mutex(true, "_caltetorlive_instance_mutex_", out created);

            if (created == false)
            {
                MessageBox(0, "Another instance of the Live Timing application is running.\nThe program will close.", "Caltetor Live Timing Server", EXCLAMATION);
                // Static construction may run before any Application instance exists, hence the
                // Environment.Exit fallback.
                if (Current != null)
                    Current.Shutdown(-1);
                else
                    System.Environment.Exit(-1);
            }
        }

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        public static extern int MessageBox(int h, string m, string c, int type);
    }
}
