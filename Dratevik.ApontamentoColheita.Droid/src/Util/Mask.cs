/*
 * A text watcher that reformats an EditText as the user types. OnTextChanged strips mask
 * characters, checks the digit string, and writes back the value formatted for its data type.
 * Writing the text triggers OnTextChanged again, and the isUpdating flag lets that nested call
 * return without reformatting.
 */
namespace Dratevik.ApontamentoColheita.Droid.Util
{
    using Android.Text;
    using Android.Widget;
    using Java.Lang;
    using System;
    using System.Globalization;

    public class Mask : Java.Lang.Object, ITextWatcher
    {
        public enum TipoDados
        {
            Double,
            Integer,
            DateTime,
        }


        private readonly EditText _editText;
        private readonly string _format;
        private readonly TipoDados _tipo;
        private readonly int? _maxLenght;


        /// <summary>
        /// Set just before the watcher writes to the EditText, so the nested OnTextChanged caused
        /// by that write is skipped.
        /// </summary>
        private bool isUpdating;
        private string old = string.Empty;

        public Mask(EditText editText, string format, TipoDados tipo, int? MaxLenght)
        {

            _editText = editText;
            _format = format;
            _tipo = tipo;
            _maxLenght = MaxLenght;
        }

        /// <summary>
        /// Removes the punctuation the formats may insert; for example "1.234,56" becomes "123456".
        /// </summary>
        public static string Unmask(string s)
        {
            return s.Replace(".", string.Empty)
                        .Replace(",", string.Empty)
                        .Replace("-", string.Empty)
                        .Replace("/", string.Empty)
                        .Replace("(", string.Empty)
                        .Replace(")", string.Empty);
        }

        public void AfterTextChanged(IEditable s)
        {

        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {

        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            var str = Unmask(s.ToString());

            if (!IsValidFormat(str))
                return;

            if (isUpdating)
            {
                old = str;
                isUpdating = false;
                return;
            }

            isUpdating = true;
            _editText.Text = ConvertValorTipo(str);
            _editText.SetSelection(str.Length);
        }

        private bool IsValidFormat(string str)
        {
            // Empty and lone-zero strings are left as typed, so a cleared field is not
            // reformatted.
            if (string.IsNullOrEmpty(str) || str == "0")
                return false;

            // With a maximum of 5, a six-digit string such as "123456" is rejected and the text
            // stays as typed.
            if (_maxLenght.HasValue && _maxLenght.Value < str.Length)
                return false;

            return true;
        }

        private string ConvertValorTipo(string str)
        {
            try
            {
                switch (_tipo)
                {
                    case TipoDados.Double:
                        // The last two digits become decimals: "1234" parses to 1234 and divides
                        // to 12.34, which is then formatted with _format in the default UI
                        // culture.
                        double temp = double.Parse(str) / (100);
                        return temp.ToString(_format, CultureInfo.DefaultThreadCurrentUICulture);
                    case TipoDados.Integer:
                        break;
                    case TipoDados.DateTime:
                        break;
                    default:
                        return str;
                }
            }

            catch (System.Exception ex)
            {
                throw ex;
            }

            return string.Empty;
        }
    }
}
