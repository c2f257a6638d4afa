/*
 * Declares an empty MvvmCross view model, so derived classes inherit only what MvxViewModel
 * provides.
 */
using MvvmCross.Core;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

using Plugin.Battery;
using Plugin.Battery.Abstractions;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;

using Version.Plugin;
using Version.Plugin.Abstractions;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{    
    public class BaseLoginViewModel : MvxViewModel
    {        
        /// <summary>
        /// Performs no setup, leaving any initialisation to subclasses or MvxViewModel lifecycle
        /// methods.
        /// </summary>
        public BaseLoginViewModel()
        {
        }
    }
}
