/*
 * Replaces the SQLite database file, found under the ApplicationData folder with the name from
 * ControleArquivoBanco.NomeArquivoSqlite, by writing the given bytes over it in full. Path is
 * virtual so a subclass can move the file.
 */
using System;
using System.IO;
using Dratevik.MobileFramework.Core.Dao;

namespace Dratevik.MobileFramework.Droid.Dao
{
    public class ControleArquivoBancoAndroid : IControleArquivoBanco
    {
        public virtual string Path { get => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ControleArquivoBanco.NomeArquivoSqlite); }

        public void SubstituiBancoDeDados(byte[] bancoSqlite)
        {
            using BinaryWriter bw = new BinaryWriter(File.Open(this.Path, FileMode.Create));
            bw.Write(bancoSqlite);
            bw.Flush();
            bw.Close();
        }
    }
}
