/*
 * Downloads a new app package from the hub, saves it and hands it to the Android installer.
 * BaixaAtualiza checks the battery, gets the gzip-compressed package from BaseHubAndroidService
 * and passes it to SalvaAtualizacao. SalvaAtualizacao decompresses the package, writes it to the
 * public Downloads folder and starts the install intent. Every failure in that path reaches the
 * caller as one of three localized messages. GetArquivoDeAtualizacaoDoDispositivo reads the saved
 * file back from the same path and compresses it again.
 */
using System;
using Android.OS;
using Android.Support.V4.Content;
using Dratevik.MobileFramework.Core.Service;
using Dratevik.MobileFramework.Droid.Util;
using Plugin.Battery;
using BatteryStatus = Plugin.Battery.Abstractions.BatteryStatus;

namespace Dratevik.MobileFramework.Droid.Service
{
    /// <summary>
    /// Classe que cuida da atualização da versão do aplicativo
    /// </summary>
    public class AtualizacaoAppAndroidService : IAtualizacaoAppService
    {
        public void BaixaAtualiza(string nomeArquivoAPK, string nameSpace)
        {
            try
            {
                // && binds tighter than ||, so 10% or less always blocks and 11 to 15% blocks
                // unless charging. At 12% while charging the download goes ahead; at 12% on
                // battery it stops.
                if (CrossBattery.Current.RemainingChargePercent <= 10 ||
                    CrossBattery.Current.RemainingChargePercent <= 15 &&
                    !CrossBattery.Current.Status.Equals(BatteryStatus.Charging))
                {
                    throw new Exception(Android.App.Application.Context.GetText(Resource.String.mensagemBateriaBaixaParaDownload));
                }

                var baseHubService = new BaseHubAndroidService();
                var buffer = baseHubService.BaixaAtualizacaoDoAplicativo(nameSpace);

                // A null buffer raises an exception with no useful message, which the catch below
                // turns into the generic download error.
                if (buffer != null)
                {
                    SalvaAtualizacao(buffer, nomeArquivoAPK);
                }
                else
                    throw new Exception();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                System.Console.WriteLine(ex.StackTrace);

                // Messages are compared against localized resources. The hub's no-version error
                // keeps its text and the battery error is rethrown unchanged. Anything else,
                // including failures while saving or installing, becomes the generic download
                // error.
                if (ex.Message.Contains(Android.App.Application.Context.GetText(Resource.String.mensagemErroDownloadHubApk)))
                {
                    throw new Exception(Android.App.Application.Context.GetText(Resource.String.mensagemErroDownloadHubApk));
                }
                else if (ex.Message.Equals(Android.App.Application.Context.GetText(Resource.String.mensagemBateriaBaixaParaDownload)))
                {
                    throw;
                }
                else
                {
                    throw new Exception(Android.App.Application.Context.GetText(Resource.String.mensagemErroDownloadApk));
                }
            }
        }

        public void SalvaAtualizacao(byte[] apk, string nomeArquivoAPK)
        {
            // Descompacta returns null on bad data, and writing null throws, so a corrupt download
            // ends as an exception here.
            apk = CompactacaoAndroid.Descompacta(apk);

            string destino = GetPath(nomeArquivoAPK);

            using System.IO.BinaryWriter bw = new System.IO.BinaryWriter(System.IO.File.Open(destino, System.IO.FileMode.Create));

            bw.Write(apk);
            bw.Flush();
            bw.Close();

            var intent = new Android.Content.Intent(Android.Content.Intent.ActionInstallPackage);

            Android.Net.Uri apkUri = null;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                apkUri = FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.PackageName + ".provider", new Java.IO.File(destino));
                intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission | Android.Content.ActivityFlags.NewTask);
            }
            else
            {
                apkUri = Android.Net.Uri.FromFile(new Java.IO.File(destino));
                // NewTask is needed because the activity is started from the application context
                // rather than from an Activity.
                intent.SetFlags(Android.Content.ActivityFlags.NewTask);
            }

            intent.SetData(apkUri);
            Android.App.Application.Context.StartActivity(intent);

        }

        private string GetPath(string nomeArquivo)
        {
            var path = new System.Text.StringBuilder();

            path.Append(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads));
            path.Append(Java.IO.File.Separator);
            path.Append(nomeArquivo);

            return path.ToString();
        }

        public byte[] GetArquivoDeAtualizacaoDoDispositivo(string nomeArquivoApk)
        {
            return CompactacaoAndroid.Compacta(System.IO.File.ReadAllBytes(GetPath(nomeArquivoApk)));
        }
    }
}
