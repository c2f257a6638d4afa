// Stand-in for Mono.Android's Android.Bluetooth: RFCOMM sockets meet over loopback TCP on 127.0.0.1, so
// two app processes on this machine (or two "devices" in one process) can talk.
//
// The devices: a folder both processes see, ANDROID_BLUETOOTH_DIR (default "<temp>/android-bluetooth").
// Each device is one file there, named after its address (':' written '-'), holding three lines: its name,
// the TCP port it listens on (0 while it does not listen; "@ADDRESS" = the port of device ADDRESS) and the
// id of the process that wrote it (files of processes no longer running are dropped).
// This process's adapter: ANDROID_BLUETOOTH_ADDRESS / ANDROID_BLUETOOTH_NAME (defaults: an address made
// from the process id, name "Dispositivo-<pid>"); its file is written when the adapter is first used and
// deleted when the process exits.
// - BondedDevices = every other device file (all are paired).
// - ListenUsingRfcommWithServiceRecord opens a TCP listener on 127.0.0.1 (free port) and writes the port
//   to this device's file; device.CreateRfcommSocketToServiceRecord(uuid).Connect() reads the device's
//   file and connects to that port (Java.IO.IOException when it does not listen).
// - StartDiscovery broadcasts ACTION_FOUND for each other device, then ACTION_DISCOVERY_FINISHED.
// - Bluetooth is on by default (Enabled = false plays it off; AndroidHost grants the enable request).
// - No ACL_DISCONNECTED broadcast is sent when a link drops: the app sees it as a stream error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    public enum Bond { None = 10, Bonded = 12 }
    public enum ScanMode { None = 20, Connectable = 21, ConnectableDiscoverable = 23 }
    public enum State { Off = 10, On = 12 }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionRequestDiscoverable = "android.bluetooth.adapter.action.REQUEST_DISCOVERABLE";
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ExtraDiscoverableDuration = "android.bluetooth.adapter.extra.DISCOVERABLE_DURATION";

        static BluetoothAdapter _padrao;
        int _porta;

        BluetoothAdapter()
        {
            var pid = System.Environment.ProcessId;
            Address = System.Environment.GetEnvironmentVariable("ANDROID_BLUETOOTH_ADDRESS") ?? $"02:00:00:{(pid >> 16) & 0xFF:X2}:{(pid >> 8) & 0xFF:X2}:{pid & 0xFF:X2}";
            Name = System.Environment.GetEnvironmentVariable("ANDROID_BLUETOOTH_NAME") ?? "Dispositivo-" + pid;
            Publish();
            var arquivo = FileOf(Address);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { File.Delete(arquivo); } catch { } };
        }

        /// <summary>Back to a fresh device's state (on, not discoverable), for AndroidHost.Reset.</summary>
        internal static void ResetState()
        {
            lock (typeof(BluetoothAdapter)) if (_padrao != null) { _padrao.Enabled = true; _padrao.ScanModeAtual = ScanMode.Connectable; }
        }

        public static BluetoothAdapter DefaultAdapter { get { lock (typeof(BluetoothAdapter)) return _padrao ??= new BluetoothAdapter(); } }

        internal static string Folder
        {
            get { var d = System.Environment.GetEnvironmentVariable("ANDROID_BLUETOOTH_DIR") ?? Path.Combine(Path.GetTempPath(), "android-bluetooth"); Directory.CreateDirectory(d); return d; }
        }
        internal static string FileOf(string address) => Path.Combine(Folder, address.Replace(':', '-'));

        void Publish() => File.WriteAllText(FileOf(Address), Name + "\n" + _porta + "\n" + System.Environment.ProcessId + "\n");

        static bool Vivo(string arquivo)
        {
            try
            {
                if (!int.TryParse(File.ReadAllLines(arquivo).Skip(2).FirstOrDefault(), out var pid)) throw new ArgumentException(arquivo);
                using var p = System.Diagnostics.Process.GetProcessById(pid);
                return !p.HasExited;
            }
            catch (ArgumentException) { try { File.Delete(arquivo); } catch (IOException) { } return false; }
            catch (IOException) { return false; }
        }

        public string Name { get; }
        public string Address { get; }
        public bool Enabled { get; set; } = true;
        public bool IsEnabled => Enabled;
        public bool IsDiscovering { get; private set; }
        internal ScanMode ScanModeAtual = ScanMode.Connectable;
        public ScanMode ScanMode => ScanModeAtual;
        public State State => Enabled ? State.On : State.Off;

        public ICollection<BluetoothDevice> BondedDevices
            => Directory.GetFiles(Folder).Where(Vivo).Select(Path.GetFileName).Where(n => n != Address.Replace(':', '-'))
                        .Select(n => new BluetoothDevice(n.Replace('-', ':'))).ToList();

        public BluetoothDevice GetRemoteDevice(string address) => new BluetoothDevice(address);

        public bool StartDiscovery()
        {
            IsDiscovering = true;
            Task.Run(() =>
            {
                AndroidHost.SendBroadcast(new Intent(ActionDiscoveryStarted));
                foreach (var d in BondedDevices) AndroidHost.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, d));
                IsDiscovering = false;
                AndroidHost.SendBroadcast(new Intent(ActionDiscoveryFinished));
            });
            return true;
        }
        public bool CancelDiscovery() { IsDiscovering = false; return true; }

        public BluetoothServerSocket ListenUsingRfcommWithServiceRecord(string name, Java.Util.UUID uuid)
        {
            if (!Enabled) throw new Java.IO.IOException("Bluetooth is off");
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            _porta = ((IPEndPoint)l.LocalEndpoint).Port;
            Publish();
            return new BluetoothServerSocket(l, () => { _porta = 0; Publish(); });
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ActionAclDisconnectRequested = "android.bluetooth.device.action.ACL_DISCONNECT_REQUESTED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string address) { Address = address; }
        public string Address { get; }
        public string Name { get { var f = BluetoothAdapter.FileOf(Address); return File.Exists(f) ? File.ReadAllLines(f).FirstOrDefault() : null; } }
        public Bond BondState => File.Exists(BluetoothAdapter.FileOf(Address)) ? Bond.Bonded : Bond.None;
        internal int Port
        {
            get
            {
                var f = BluetoothAdapter.FileOf(Address);
                var linha = File.Exists(f) ? File.ReadAllLines(f).Skip(1).FirstOrDefault() : null;
                if (linha != null && linha.StartsWith("@")) return new BluetoothDevice(linha.Substring(1)).Port;
                return int.TryParse(linha, out var p) ? p : 0;
            }
        }
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);
        public override bool Equals(object obj) => obj is BluetoothDevice d && d.Address == Address;
        public override int GetHashCode() => Address.GetHashCode();
        public override string ToString() => Address;
    }

    public sealed class BluetoothServerSocket : Java.Lang.Object, IDisposable
    {
        readonly TcpListener _listener;
        readonly Action _aoFechar;
        internal BluetoothServerSocket(TcpListener l, Action aoFechar) { _listener = l; _aoFechar = aoFechar; }
        public Task<BluetoothSocket> AcceptAsync() => AcceptAsync(-1);
        /// <summary>Waits TIMEOUT ms for the other device to connect (IOException when none does or the socket is closed).</summary>
        public async Task<BluetoothSocket> AcceptAsync(int timeout)
        {
            var aceite = _listener.AcceptTcpClientAsync();
            try
            {
                if (timeout >= 0 && await Task.WhenAny(aceite, Task.Delay(timeout)) != aceite) { Close(); throw new Java.IO.IOException("Try again"); }
                return new BluetoothSocket(await aceite);
            }
            catch (Exception e) when (!(e is Java.IO.IOException)) { throw new Java.IO.IOException(e.Message, e); }
        }
        public void Close() { try { _listener.Stop(); } catch { } _aoFechar(); }
        public new void Dispose() => Close();
    }

    public sealed class BluetoothSocket : Java.Lang.Object, IDisposable
    {
        TcpClient _cliente;
        readonly BluetoothDevice _remoto;
        internal BluetoothSocket(BluetoothDevice remoto) { _remoto = remoto; }
        internal BluetoothSocket(TcpClient cliente) { _cliente = cliente; }
        public bool IsConnected => _cliente?.Connected == true;
        public void Connect()
        {
            var porta = _remoto.Port;
            if (porta == 0) throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            try { _cliente = new TcpClient(); _cliente.Connect(IPAddress.Loopback, porta); }
            catch (SocketException e) { throw new Java.IO.IOException(e.Message, e); }
        }
        public Task ConnectAsync() => Task.Run(Connect);
        public Stream InputStream => new Fluxo(_cliente.GetStream());
        public Stream OutputStream => new Fluxo(_cliente.GetStream());
        public void Close() { try { _cliente?.Close(); } catch { } }
        public new void Dispose() => Close();

        /// <summary>The socket's stream; I/O failures come out as Java.IO.IOException, as on Android.</summary>
        class Fluxo : Stream
        {
            readonly NetworkStream _s;
            public Fluxo(NetworkStream s) { _s = s; }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() => _s.Flush();
            public override int Read(byte[] buffer, int offset, int count) { try { return _s.Read(buffer, offset, count); } catch (Exception e) { throw new Java.IO.IOException(e.Message, e); } }
            public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken ct)
            { try { return await _s.ReadAsync(buffer, offset, count, ct); } catch (Exception e) { throw new Java.IO.IOException(e.Message, e); } }
            public override void Write(byte[] buffer, int offset, int count) { try { _s.Write(buffer, offset, count); } catch (Exception e) { throw new Java.IO.IOException(e.Message, e); } }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
