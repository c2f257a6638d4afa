// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels): view model base types. MvxNavigatingObject
// turns ShowViewModel/Close into calls on the IMvxViewPresenter registered in Mvx.
using System;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), parameterValuesObject);
        }

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null)
        {
            var request = new MvxViewModelRequest(viewModelType, MvxViewModelRequest.ToSimplePropertyDictionary(parameterValuesObject));
            Presenter.Show(request);
            return true;
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            Presenter.Close(viewModel);
            return true;
        }

        private static IMvxViewPresenter Presenter
        {
            get
            {
                IMvxViewPresenter presenter;
                if (!Mvx.TryResolve(out presenter))
                    throw new MvxException("No IMvxViewPresenter is registered in Mvx");
                return presenter;
            }
        }
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        /// <summary>Called by the loader after Init, once the view model has its parameters.</summary>
        public virtual void Start()
        {
        }
    }
}
