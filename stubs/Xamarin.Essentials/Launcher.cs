// Stand-in for Xamarin.Essentials' Launcher, which NuGet does not serve: hands the address
// to the system's URL opener, as the players open web links.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            return Task.CompletedTask;
        }
    }
}
