// Stand-in for Mono.Android's Android.Bluetooth: not the real Android. The adapter is on and has one
// paired device, a thermal printer; a socket to it appends every byte written to printer.bin in the
// data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        static readonly BluetoothAdapter Default = new BluetoothAdapter();

        readonly List<BluetoothDevice> _bonded = new List<BluetoothDevice>
        {
            new BluetoothDevice("Impressora", "00:11:22:33:44:55", true)
        };

        BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter => Default;

        /// <summary>
        /// The adapter always reports itself on in this stub, whereas Android's isEnabled follows
        /// the real radio state and turns false when the user switches Bluetooth off.
        /// </summary>
        public bool IsEnabled => true;

        public bool IsDiscovering { get; private set; }

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                lock (_bonded)
                {
                    return _bonded.FindAll(d => d.Bonded);
                }
            }
        }

        /// <summary>
        /// Starts a scan: each device in range (the printer) is broadcast as ActionFound.
        /// </summary>
        public bool StartDiscovery()
        {
            IsDiscovering = true;
            // Discovery here only re-announces the already known device list at once and never
            // ends by itself, so IsDiscovering stays true until CancelDiscovery; Android scans
            // asynchronously, finishes on its own and lowers isDiscovering afterwards.
            foreach (var device in _bonded.ToArray())
            {
                var found = new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, device);
                Android.App.Application.Context.SendBroadcast(found);
            }
            return true;
        }

        public bool CancelDiscovery()
        {
            IsDiscovering = false;
            return true;
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string name, string address, bool bonded)
        {
            Name = name;
            Address = address;
            Bonded = bonded;
        }

        public string Name { get; }

        public string Address { get; }

        internal bool Bonded { get; private set; }

        /// <summary>
        /// Starts pairing; false when the device is already paired.
        /// </summary>
        public bool CreateBond()
        {
            if (Bonded)
            {
                return false;
            }
            // Pairing completes instantly in this stub, whereas Android's createBond only starts
            // an asynchronous bonding process whose outcome arrives later as a bond-state
            // broadcast.
            Bonded = true;
            return true;
        }

        /// <summary>
        /// The UUID is ignored here, where Android uses it to look up the remote service record.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this, uuid);

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this, uuid);

        public override string ToString() => Address;
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        readonly PrinterStream _stream;

        internal BluetoothSocket(BluetoothDevice device, Java.Util.UUID uuid)
        {
            RemoteDevice = device ?? throw new ArgumentNullException(nameof(device));
            _stream = new PrinterStream(this);
        }

        public BluetoothDevice RemoteDevice { get; }

        public bool IsConnected { get; private set; }

        public Stream OutputStream => _stream;

        public void Connect()
        {
            if (!RemoteDevice.Bonded)
            {
                throw new Java.Net.SocketException("read failed, socket might closed or timeout");
            }
            IsConnected = true;
        }

        public Task ConnectAsync() => Task.Run(Connect);

        public void Close()
        {
            IsConnected = false;
        }

        /// <summary>
        /// What the printer receives: each write is appended to printer.bin in the data folder.
        /// </summary>
        sealed class PrinterStream : Stream
        {
            static readonly object PathLock = new object();

            readonly BluetoothSocket _socket;
            bool _closed;

            public PrinterStream(BluetoothSocket socket)
            {
                _socket = socket;
            }

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => !_closed;

            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (_closed || !_socket.IsConnected)
                {
                    throw new Java.Net.SocketException("socket closed");
                }
                string path = Path.Combine(DataFolder.Get(), "printer.bin");
                lock (PathLock)
                {
                    using (var file = new FileStream(path, FileMode.Append, FileAccess.Write))
                    {
                        file.Write(buffer, offset, count);
                    }
                }
            }

            public override void Flush()
            {
                if (_closed || !_socket.IsConnected)
                {
                    throw new Java.Net.SocketException("socket closed");
                }
            }

            protected override void Dispose(bool disposing)
            {
                _closed = true;
                base.Dispose(disposing);
            }

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
