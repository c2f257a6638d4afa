/*
 * Registers AppStart as the launch entry point when the MvvmCross application initializes.
 */
using MvvmCross.Core.ViewModels;

namespace Dratevik.ApontamentoColheita.Core {
    public class CoreApplication : MvxApplication {
        public override void Initialize() {
            RegisterAppStart(new AppStart());
        }
    }
}
