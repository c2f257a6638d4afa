using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Dratevik.ApontamentoColheita.Core;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Droid.Bootstrap;
using Dratevik.MobileFramework.Droid.Dao;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace Dratevik.ApontamentoColheita.Droid
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext)
            : base(applicationContext)
        {
        }

        protected override IMvxApplication CreateApp()
        {
            return new CoreApplication();
        }

        /// <summary>
        /// Runs before the app is created: AppStart already reads the stored settings, and every
        /// DAO opens the main database.
        /// </summary>
        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();
            RegistroTipos.Registra();
            ControleArquivoBanco.NomeArquivoSqlite = "colheita.sqlite";
            ControleArquivoBanco.Instance.ControleNativo = new ControleArquivoBancoAndroid();
        }

        /// <summary>
        /// The Json and Messenger plugin bootstraps live in the framework's assembly.
        /// </summary>
        protected override IEnumerable<Assembly> GetBootstrapOwningAssemblies()
        {
            return base.GetBootstrapOwningAssemblies().Union(new[] { typeof(JsonPluginBootstrap).Assembly });
        }

        /// <summary>
        /// Screens marked [MvxFragment] are shown inside their host activity.
        /// </summary>
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxFragmentsPresenter(AndroidViewAssemblies);
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            return presenter;
        }
    }
}
