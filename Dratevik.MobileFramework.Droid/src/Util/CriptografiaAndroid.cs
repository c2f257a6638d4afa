/*
 * Encrypts strings with a symmetric algorithm chosen at construction and returns Base64 text;
 * decryption takes that Base64 text back. Each call derives the key from the Key string through
 * GetKey and assigns it, then sets a fixed IV with SetIV, all on the shared _algorithm. The
 * parameterless constructor uses TripleDES with a fixed key. The other constructor picks the
 * algorithm and does not assign Key.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.MobileFramework.Droid.Util
{
    public class CriptografiaAndroid : ICriptografia
    {
        private CryptProviderType _cryptProvider;

        private SymmetricAlgorithm _algorithm;

        private void SetIV()
        {
            // The IV length must equal the block size: 16 bytes for Rijndael's default 128-bit
            // block, and 8 bytes for DES, TripleDES and RC2.
            if (_cryptProvider == Core.Modelo.Types.CryptProviderType.RijndaelManaged)
            {
                _algorithm.IV = new byte[] { 0x0F, 0x6F, 0x13, 0x2E, 0x35, 0xC2, 0xCD, 0xF9, 0x05, 0x46, 0x9C, 0xEA, 0xA8, 0x4B, 0x73, 0xCC };
            }
            else
            {
                _algorithm.IV = new byte[] { 0x0F, 0x6F, 0x13, 0x2E, 0x35, 0xC2, 0xCD, 0xF9 };
            }
        }

        public string Key
		{
			get
			{
				return this._key;
			}
			set
			{
				this._key = value;
			}
		}

		private string _key = string.Empty;

		public CriptografiaAndroid()
		{
            _algorithm = new TripleDESCryptoServiceProvider();
            _cryptProvider = CryptProviderType.TripleDES;
			_key = "CHAVE_PLACEHOLDER";
            _algorithm.Mode = CipherMode.CBC;
        }

        public CriptografiaAndroid(CryptProviderType cryptProvider)
        {
            switch (cryptProvider)
            {
                case CryptProviderType.RijndaelManaged:
                    _algorithm = new RijndaelManaged();
                    _cryptProvider = CryptProviderType.RijndaelManaged;
                    break;
                case CryptProviderType.RC2:
                    _algorithm = new RC2CryptoServiceProvider();
                    _cryptProvider = CryptProviderType.RC2;
                    break;
                case CryptProviderType.DES:
                    _algorithm = new DESCryptoServiceProvider();
                    _cryptProvider = CryptProviderType.DES;
                    break;
                case CryptProviderType.TripleDES:
                    _algorithm = new TripleDESCryptoServiceProvider();
                    _cryptProvider = CryptProviderType.TripleDES;
                    break;
            }
            _algorithm.Mode = CipherMode.CBC;
        }

        protected virtual byte[] GetKey()
        {
            string salt = string.Empty;

            // Only the first LegalKeySizes entry is used. For TripleDES (128 to 192 bits, step
            // 64), a 10-character key is 80 bits and is padded with '*' to 16 characters. A
            // 20-character key (160 bits) rounds up to 192 bits and becomes 24 characters, and a
            // 30-character key is cut to 24. The adjusted text is stored back in _key, so Key
            // returns it afterwards.
            if (_algorithm.LegalKeySizes.Length > 0)
            {
                int keySize = _key.Length * 8;
                int minSize = _algorithm.LegalKeySizes[0].MinSize;
                int maxSize = _algorithm.LegalKeySizes[0].MaxSize;
                int skipSize = _algorithm.LegalKeySizes[0].SkipSize;

                if (keySize > maxSize)
                    _key = _key.Substring(0, maxSize / 8);
                else if (keySize < maxSize)
                {
                    int validSize = (keySize <= minSize) ? minSize : (keySize - keySize % skipSize) + skipSize;
                    if (keySize < validSize)
                        _key = _key.PadRight(validSize / 8, '*');
                }
            }

            // PasswordDeriveBytes derives as many bytes as the adjusted key has characters, 16 or
            // 24 for TripleDES, which is a legal key length.
            PasswordDeriveBytes key = new PasswordDeriveBytes(_key, ASCIIEncoding.ASCII.GetBytes(salt));
            return key.GetBytes(_key.Length);
        }

        public virtual string Criptografa(string plainText)
        {
            // ASCII encoding turns any non-ASCII character into '?', so such text does not
            // round-trip.
            byte[] bytarrayinput = Encoding.ASCII.GetBytes(plainText);
            byte[] key = this.GetKey();
            _algorithm.Key = key;
            this.SetIV();

            using var criptografador = _algorithm.CreateEncryptor();
            var objmemorystream = new MemoryStream();
            using var objcryptostream = new System.Security.Cryptography.CryptoStream(objmemorystream, criptografador, CryptoStreamMode.Write);

            objcryptostream.Write(bytarrayinput, 0, bytarrayinput.Length);

            // FlushFinalBlock writes the padded last block; without it the output would lack its
            // final bytes.
            objcryptostream.FlushFinalBlock();

            byte[] bytarrayresult = objmemorystream.ToArray();

            return System.Convert.ToBase64String(bytarrayresult, 0, bytarrayresult.GetLength(0));
        }

        public virtual string Descriptografa(string cryptoText)
        {
            byte[] bytArrayInput = System.Convert.FromBase64String(cryptoText);
            byte[] key = this.GetKey();
            _algorithm.Key = key;
            this.SetIV();

            using var descriptografador = _algorithm.CreateDecryptor();
            var objcryptostream = new System.Security.Cryptography.CryptoStream(new MemoryStream(bytArrayInput, 0, bytArrayInput.Length), descriptografador, System.Security.Cryptography.CryptoStreamMode.Read);

            using var sr = new System.IO.StreamReader(objcryptostream);

            // Only read errors become null, such as bad padding from a wrong key. Invalid Base64
            // throws from FromBase64String above.
            try
            {
                return sr.ReadToEnd();
            }
            catch
            {
                return null;
            }
        }
    }
}
