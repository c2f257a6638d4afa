// Plays Android's part for the app, and no more: gives it a data folder (the first argument, or
// "dados" beside this program), starts it as the launcher does (Application, then the
// MainLauncher activity) and prints the screen that comes up.
using System;
using System.IO;
using Android.App;
using Dratevik.ApontamentoColheita.Droid;
using MvvmCross.Core.Views;

var pasta = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "dados"));
AndroidHost.UseDataFolder(pasta);
AndroidHost.Start(typeof(SplashScreen).Assembly);
AndroidHost.WaitFor(() => !(AndroidHost.TopActivity is SplashScreen));

var activity = AndroidHost.TopActivity;
Console.WriteLine($"Dados:      {pasta}");
Console.WriteLine($"Activity:   {activity?.GetType().FullName}  ViewModel: {(activity as IMvxView)?.ViewModel?.GetType().FullName}");
foreach (var fragment in AndroidHost.VisibleFragments)
{
    Console.WriteLine($"Fragment:   {fragment.GetType().FullName}  ViewModel: {(fragment as IMvxView)?.ViewModel?.GetType().FullName}");
}
