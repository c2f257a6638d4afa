using System;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.MobileFramework.Droid.Dao;

namespace Dratevik.ApontamentoColheita.Droid.Dao
{
    /// <summary>
    /// Database of the logs received from another device, kept beside the main database.
    /// </summary>
    public class ControleArquivoBancoApontamentos : ControleArquivoBancoAndroid, IControleArquivoBancoApontamentos
    {
        public override string Path { get => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ConstantesColheita.NomeArquivoBancoApontamentos); }
    }
}
