/*
 * View model holding the chosen serial port name; Port raises a change only when the value
 * differs, and RelayManager saves it and reopens the board on each change.
 */
using System.Waf.Applications;
using CalteTor.Application.Services;
using System.IO.Ports;

namespace CalteTor.Relay
{
    public class RelayConfigViewModel : ViewModel<IRelayConfigView>
    {
        private string _port;
        public RelayConfigViewModel(IRelayConfigView view)
            : base(view)
        {
        }

        public string Port
        {
            get { return _port; }
            set
            {
                if (value != _port)
                {
                    _port = value;
                    RaisePropertyChanged("Port");
                }
            }
        }

    }
}
