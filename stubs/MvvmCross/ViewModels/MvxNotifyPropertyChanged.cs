// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels.MvxNotifyPropertyChanged): INotifyPropertyChanged
// with RaisePropertyChanged by expression or name. Raised through IMvxMainThreadDispatcher when one
// is registered in Mvx, directly otherwise.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        void RaisePropertyChanged(string whichProperty);
    }

    public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(NomeDaPropriedade(property));
        }

        public void RaisePropertyChanged(string whichProperty)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        }

        /// <summary>
        /// A registered dispatcher is always used here, with no per-object switch, unlike
        /// MvvmCross, where ShouldAlwaysRaiseInpcOnUserInterfaceThread can let the event be raised
        /// on the calling thread.
        /// </summary>
        public virtual void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            Action raise = () =>
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, changedArgs);
            };
            IMvxMainThreadDispatcher dispatcher;
            if (Mvx.TryResolve(out dispatcher))
                dispatcher.RequestMainThreadAction(raise);
            else
                raise();
        }

        /// <summary>Raised with an empty property name: every property may have changed.</summary>
        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        private static string NomeDaPropriedade<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            var unary = body as UnaryExpression;
            if (unary != null)
                body = unary.Operand;
            var member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("A property expression is expected, as () => Property", nameof(property));
            return member.Member.Name;
        }
    }
}
