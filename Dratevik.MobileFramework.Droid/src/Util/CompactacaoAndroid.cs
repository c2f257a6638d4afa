/*
 * Gzip compression and decompression of whole byte arrays in memory. Both methods log any
 * exception and return null instead of throwing, so callers must check for null.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Dratevik.MobileFramework.Droid.Util
{
    public class CompactacaoAndroid
    {
        public static byte[] Descompacta(byte[] dados)
        {

            try
            {
                using (MemoryStream memorystream = new MemoryStream(dados))
                {
                    using (GZipStream gzipstream = new GZipStream(memorystream, CompressionMode.Decompress))
                    {
                        using (MemoryStream outputstream = new MemoryStream())
                        {
                            // Data that is not valid gzip fails here and ends as a null result.
                            gzipstream.CopyTo(outputstream);
                            gzipstream.Close();
                            return outputstream.ToArray();
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return null;
        }
        public static byte[] Compacta(byte[] dados)
        {
            try
            {
                using (var memstream = new MemoryStream())
                {
                    using (var zipstream = new GZipStream(memstream, CompressionMode.Compress))
                    {
                        // A null input throws here and also yields null.
                        zipstream.Write(dados, 0, dados.Length);
                        // The gzip stream must be closed before ToArray so its final block and
                        // trailer reach memstream. Read any earlier, the output would be cut
                        // short.
                        zipstream.Close();
                        dados = memstream.ToArray();
                    }
                }
                return dados;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
            return null;
        }
    }
}
