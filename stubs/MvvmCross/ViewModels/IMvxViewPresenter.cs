// Stand-in for MvvmCross 4 (MvvmCross.Core.Views.IMvxViewPresenter): the platform's presenter, which
// ShowViewModel and Close hand their requests to. Register one in Mvx (see Mvx.cs).
using MvvmCross.Core.ViewModels;

namespace MvvmCross.Core.Views
{
    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);

        void Close(IMvxViewModel toClose);
    }
}
