/*
 * Maps a culture name to one of two app languages: Portuguese for pt-BR and pt-PT, English for
 * every other culture.
 */
using System.Globalization;

namespace Dratevik.MobileFramework.Core.Modelo.Types
{
    public enum IdiomaType
    {
        Ingles,
        Portugues
    }

    public static class IdiomaTypeExtensions
    {
        public static IdiomaType GetEnumValue(CultureInfo currentCulture)
        {
            return GetEnumValue(currentCulture.Name);
        }

        public static IdiomaType GetEnumValue(this string linguaCultura)
        {
            // Underscores become hyphens so pt_BR matches; the comparison is case-sensitive, so
            // pt-br or a bare pt fall to English, and a null string throws here.
            linguaCultura = linguaCultura.Replace('_', '-');
            switch (linguaCultura)
            {
                case "pt-BR":
                    return IdiomaType.Portugues;
                case "pt-PT":
                    return IdiomaType.Portugues;
            }
            return IdiomaType.Ingles;
        }
    }
}
