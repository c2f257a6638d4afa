using System;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.MobileFramework.Droid.Dao;

namespace Dratevik.ApontamentoColheita.Droid.Dao
{
    /// <summary>
    /// Database of the service orders offered for selection, kept beside the main database.
    /// </summary>
    public class ControleArquivoBancoOSAndroid : ControleArquivoBancoAndroid
    {
        public override string Path { get => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ConstantesColheita.NomeArquivoBancoOS); }
    }
}
