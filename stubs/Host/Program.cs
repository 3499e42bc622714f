// Stand-in for the Android host: the console front of HostRunner. Usage:
//   dotnet run --project stubs/Host -- <device file> [<sd card folder>] [--bluetooth-off]
// Commands: tap <id or text>, type <id> <text>, row <list or wheel id> <n>, seek <id> <n>, show <button id>, pick <row>,
// press positive|negative|neutral, back, screen, wait <ms>,
// bluetooth on|off, quit.
using System;
using System.IO;
using System.Threading;
using Android.Bluetooth;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Host <device file> [<sd card folder>]");
                return 2;
            }
            DongleStandIn.DeviceFile = Path.GetFullPath(args[0]);
            if (args.Length > 1 && args[1] != "--bluetooth-off") Environment.SetEnvironmentVariable("ANDROID_EXTERNAL_STORAGE", Path.GetFullPath(args[1]));
            if (Array.IndexOf(args, "--bluetooth-off") > 0) BluetoothAdapter.DefaultAdapter.Disable();
            var host = new HostRunner();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                switch (parts[0])
                {
                    case "tap": Console.WriteLine(host.Tap(line.Trim().Substring(3).Trim())); break;
                    case "type": Console.WriteLine(host.Type(parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : "")); break;
                    case "row": Console.WriteLine(host.Row(parts.Length > 1 ? parts[1] : "", parts.Length > 2 && int.TryParse(parts[2], out int n) ? n : -1)); break;
                    case "show": Console.WriteLine(host.Show(parts.Length > 1 ? parts[1] : "")); break;
                    case "seek": Console.WriteLine(host.Seek(parts.Length > 1 ? parts[1] : "", parts.Length > 2 && int.TryParse(parts[2], out int p) ? p : 0)); break;
                    case "pick": Console.WriteLine(host.Pick(parts.Length > 1 && int.TryParse(parts[1], out int row) ? row : -1)); break;
                    case "press": Console.WriteLine(host.Press(parts.Length > 1 ? parts[1] : "positive")); break;
                    case "back": host.Back(); Console.WriteLine("back"); break;
                    case "screen": Console.Write(host.Screen()); break;
                    case "wait": Thread.Sleep(parts.Length > 1 && int.TryParse(parts[1], out int ms) ? ms : 1000); break;
                    case "bluetooth":
                        if (parts.Length > 1 && parts[1] == "off") BluetoothAdapter.DefaultAdapter.Disable(); else BluetoothAdapter.DefaultAdapter.Enable();
                        Console.WriteLine("bluetooth " + (BluetoothAdapter.DefaultAdapter.IsEnabled ? "on" : "off"));
                        break;
                    // As on a phone, ending the run ends the app's process, with the threads it left running.
                    case "quit": Environment.Exit(0); break;
                    default: Console.WriteLine("commands: tap <id or text>, type <id> <text>, row <list id> <n>, seek <id> <n>, show <button id>, pick <row>, press positive|negative|neutral, back, screen, wait <ms>, bluetooth on|off, quit"); break;
                }
            }
            return 0;
        }
    }
}
