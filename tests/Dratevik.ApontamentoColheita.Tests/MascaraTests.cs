/*
 * Checks the numeric mask on an EditText. Each typed digit is appended, and the mask reformats the
 * field as a two-decimal number entered from the cents. Once the digit count passes the maximum,
 * it stops reformatting.
 */
using System.Globalization;
using Android.App;
using Android.Widget;
using Dratevik.ApontamentoColheita.Droid.Util;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>J8: the numeric mask of the manual log fields (dosage, hour meter, fuel), as the user types.</summary>
    public class MascaraTests
    {
        private static EditText Campo(int? tamanhoMaximo, params string[] digitacao)
        {
            var culturaAnterior = CultureInfo.DefaultThreadCurrentUICulture;
            // pt-BR gives the comma decimal and dot thousands the asserts expect. The previous
            // culture comes back in finally, since this setting is process-wide.
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");
            try
            {
                var campo = new EditText(Application.Context);
                campo.AddTextChangedListener(new Mask(campo, "N2", Mask.TipoDados.Double, tamanhoMaximo));
                foreach (var tecla in digitacao)
                    campo.Text += tecla;
                return campo;
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentUICulture = culturaAnterior;
            }
        }

        [Fact]
        public void Double_CadaDigitoEntraPelosCentavos()
        {
            Assert.Equal("0,01", Campo(7, "1").Text);
            Assert.Equal("1.234,56", Campo(7, "1", "2", "3", "4", "5", "6").Text);
        }

        [Fact]
        public void Double_AlemDoTamanhoMaximoOuZero_FicaComoDigitado()
        {
            // With a maximum of 5, digits one to five reach "123,45"; the sixth turns it into
            // "123,456", and the mask leaves that unformatted.
            Assert.Equal("123,456", Campo(5, "1", "2", "3", "4", "5", "6").Text);
            Assert.Equal("0", Campo(7, "0").Text);
            Assert.Equal("123456", Mask.Unmask("1.234,56"));
        }
    }
}
