using System;
using System.Collections.Generic;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Base of the two stop screens: the stop tab, and the supplies tab while the chosen stop
    /// takes supplies (the stop tab calls AddInsumo / RemoverInsumo).
    /// </summary>
    public abstract class BaseParadaTabActivity<TViewModel> : MvxAppCompatActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        private ViewPager _viewPager;
        private List<MvxFragmentPagerAdapter.FragmentInfo> _fragments;
        private MvxFragmentPagerAdapter.FragmentInfo _abaInsumos;
        private Type _fragmentInsumos;
        private Type _viewModelInsumos;

        /// <summary>
        /// Shows the stop tab; AddInsumo adds a supplies tab of the given fragment and view model.
        /// </summary>
        protected void PreparaAbas(Type fragmentParada, Type viewModelParada, Type fragmentInsumos, Type viewModelInsumos)
        {
            _fragmentInsumos = fragmentInsumos;
            _viewModelInsumos = viewModelInsumos;
            _fragments = new List<MvxFragmentPagerAdapter.FragmentInfo>
            {
                new MvxFragmentPagerAdapter.FragmentInfo(GetText(Resource.String.aba_parada), fragmentParada, viewModelParada)
            };
            _viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            _viewPager.Adapter = new MvxFragmentPagerAdapter(this, SupportFragmentManager, _fragments);
            FindViewById<TabLayout>(Resource.Id.tabs).SetupWithViewPager(_viewPager);
        }

        public void AddInsumo()
        {
            if (_abaInsumos == null)
            {
                _abaInsumos = new MvxFragmentPagerAdapter.FragmentInfo(GetText(Resource.String.aba_insumos), _fragmentInsumos, _viewModelInsumos);
                _fragments.Add(_abaInsumos);
                _viewPager.Adapter.NotifyDataSetChanged();
            }
        }

        public void RemoverInsumo()
        {
            if (_abaInsumos != null)
            {
                _fragments.Remove(_abaInsumos);
                _abaInsumos = null;
                _viewPager.Adapter.NotifyDataSetChanged();
            }
        }
    }
}
