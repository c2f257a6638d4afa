/*
 * Key strings for values kept in preferences; changing one leaves values saved under the old key
 * unreadable.
 */
namespace Dratevik.MobileFramework.Core.Util
{
    public class Constantes
    {
        public static string CredencialLoginKey = "LoginUsuarioKey";
        public static string CredencialSenhaKey = "SenhaUsuarioKey";
        public static string DeviceSerialKey = "DEV_SERIAL_IMEI";
        public static string CodigoEmpresaKey = "CD_EMPRESA";
    }
}
