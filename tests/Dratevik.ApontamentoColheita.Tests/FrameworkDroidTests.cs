/*
 * Checks the Android-side utilities against a data folder that is reset and swapped for a new temp
 * path before each test. It covers encryption round trips with the default provider and with every
 * named provider, the settings store's null and optional fields, named preference stores, and
 * compression. Reads go through newly created instances, so each assertion checks what was
 * persisted in the host's data folder and not what one object kept in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Droid.Util;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>The framework Android side's crypto, settings store, preferences and compression on a fresh data folder.</summary>
    public class FrameworkDroidTests
    {
        public FrameworkDroidTests()
        {
            // Clears the host first and then points it at a new empty folder, so settings and
            // preferences saved by earlier tests cannot be seen.
            AndroidHost.Reset();
            AndroidHost.UseDataFolder(Path.Combine(Path.GetTempPath(), "dratevik-004-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void Criptografia_CadaAlgoritmoCifraEDecifraDeVolta()
        {
            // The parameterless constructor plus one instance for each CryptProviderType value, so
            // any enum member is covered without editing the test.
            var algoritmos = new[] { new CriptografiaAndroid() }
                .Concat(Enum.GetValues<CryptProviderType>().Select(tipo => new CriptografiaAndroid(tipo)));

            foreach (var criptografia in algoritmos)
            {
                var cifrado = criptografia.Criptografa("senha-1234");

                Assert.NotEqual("senha-1234", cifrado);
                // Encrypting the same text twice must give the same output. Because of this,
                // stored encrypted passwords can be compared by value.
                Assert.Equal(cifrado, criptografia.Criptografa("senha-1234"));
                Assert.Equal("senha-1234", criptografia.Descriptografa(cifrado));
            }
        }

        [Fact]
        public void ArmazenamentoConfiguracao_NuloAntesDeSalvar_ZeroEmpresaETimeoutFicamSemValor()
        {
            // A new folder has no saved settings, and the store returns null instead of an empty
            // object.
            Assert.Null(new ArmazenamentoConfiguracaoAndroid().GetConfiguracao());

            new ArmazenamentoConfiguracaoAndroid().SalvaConfiguracao(new Configuracao { NomeDispositivo = "COLETOR-01", UrlHub = "http://127.0.0.1:1", CodigoEmpresa = 0 });
            var semEmpresa = new ArmazenamentoConfiguracaoAndroid().GetConfiguracao();
            Assert.Equal("COLETOR-01", semEmpresa.NomeDispositivo);
            // Company code 0 is read back as no company, and a timeout and registry key that were
            // never set also come back null.
            Assert.Null(semEmpresa.CodigoEmpresa);
            Assert.Null(semEmpresa.TimeoutHub);
            Assert.Null(semEmpresa.ChaveRegistro);

            // A nonzero company, a timeout and a registry key must survive a save and a reload by
            // a new store instance.
            new ArmazenamentoConfiguracaoAndroid().SalvaConfiguracao(new Configuracao { UrlHub = "http://127.0.0.1:2", CodigoEmpresa = 7, TimeoutHub = 30, ChaveRegistro = "CHAVE" });
            var salva = new ArmazenamentoConfiguracaoAndroid().GetConfiguracao();
            Assert.Equal("http://127.0.0.1:2", salva.UrlHub);
            Assert.Equal(7, salva.CodigoEmpresa);
            Assert.Equal(30, salva.TimeoutHub);
            Assert.Equal("CHAVE", salva.ChaveRegistro);
        }

        [Fact]
        public void Preferencias_DuramEntreInstancias_ELimparApagaTudo()
        {
            // Preferences are keyed by store name. A second instance with the same name sees both
            // the string and the boolean, while a store with another name sees neither.
            var preferencias = new ControlePreferenciasAndroid("ColheitaPreferences");
            preferencias.ArmazenaInformacao("StringBancoSqlite", "abc");
            preferencias.ArmazenaInformacao("IsTabelaUsuariosCriada", true);

            var outra = new ControlePreferenciasAndroid("ColheitaPreferences");
            Assert.Equal("abc", outra.GetInformacao("StringBancoSqlite"));
            Assert.True(outra.GetInformacaoBooleana("IsTabelaUsuariosCriada"));
            Assert.Null(new ControlePreferenciasAndroid("OutrasPreferencias").GetInformacao("StringBancoSqlite"));

            // Clearing through one instance empties the named store for any instance created
            // afterwards.
            outra.LimparDadosLocais();
            Assert.Null(new ControlePreferenciasAndroid("ColheitaPreferences").GetInformacao("StringBancoSqlite"));
        }

        [Fact]
        public void Compactacao_DescompactaOQueCompactou()
        {
            // The token repeated 500 times gives 6000 highly redundant bytes, so the compressed
            // output has to be smaller.
            var dados = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("apontamento;", 500)));

            var compactado = CompactacaoAndroid.Compacta(dados);

            Assert.True(compactado.Length < dados.Length);
            // Decompressing must give back the original bytes exactly.
            Assert.Equal(dados, CompactacaoAndroid.Descompacta(compactado));
        }
    }
}
