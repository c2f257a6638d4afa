/*
 * Empty view model with no state or behavior beyond what MvxViewModel supplies.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using MvvmCross.Core.ViewModels;

using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ServidorBluetoothViewModel : MvxViewModel
    {
        public ServidorBluetoothViewModel()
        {
        }
    }
}
