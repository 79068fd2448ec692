using System.Windows.Controls;

namespace CalteTor.Relay
{
    /// <summary>
    /// The relay board's page in the plug-in settings: the serial port of the card.
    /// </summary>
    public partial class RelayConfig : UserControl, IRelayConfigView
    {
        public RelayConfig()
        {
            InitializeComponent();
        }
    }
}
