/*
 * Declares a view model that has only an empty constructor. It adds no state, properties or
 * commands of its own beyond what MvxViewModel provides.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.WeakSubscription;
using MvvmCross.Plugins.Messenger;

using Dratevik.MobileFramework.Core.Util;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;


namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class FiltrosOperacaoProgramadaViewModel : MvxViewModel
    {

        public FiltrosOperacaoProgramadaViewModel()
        {
        }
    }
}
