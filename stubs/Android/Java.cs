// Stand-in for Mono.Android's Java.IO, Java.Util, Java.Security and Android.Bluetooth peers, done
// with .NET's own file, hash and stream classes.
using System;
using System.Collections.Generic;
using System.IO;

namespace Java.IO
{
    public partial class IOException : Exception { public IOException(string message) : base(message) { } }

    public partial class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";
        readonly string path;
        public File(string pathname) { path = pathname; }
        /// <summary>
        /// Path.Combine returns the child alone when it is rooted, unlike java.io.File, which still
        /// places an absolute child under the parent.
        /// </summary>
        public File(File parent, string child) { path = System.IO.Path.Combine(parent.path, child); }
        public string Path { get { return path; } }
        public string AbsolutePath { get { return System.IO.Path.GetFullPath(path); } }
        public bool Exists() { return System.IO.File.Exists(path) || Directory.Exists(path); }
        public bool Mkdirs() { if (Directory.Exists(path)) return false; Directory.CreateDirectory(path); return true; }
        public bool CreateNewFile()
        {
            if (Exists()) return false;
            using (System.IO.File.Create(path)) { }
            return true;
        }
        public bool Delete()
        {
            if (System.IO.File.Exists(path)) { System.IO.File.Delete(path); return true; }
            // Directory.Delete throws for a non-empty directory, whereas java.io.File.delete
            // returns false.
            if (Directory.Exists(path)) { Directory.Delete(path); return true; }
            return false;
        }
        public override string ToString() { return path; }
    }
}


namespace Java.Util
{
    public partial class UUID : Java.Lang.Object
    {
        public Guid Value { get; private set; }
        public static UUID FromString(string name) { return new UUID { Value = Guid.Parse(name) }; }
        public override string ToString() { return Value.ToString(); }
    }
}

namespace Java.Security
{
    public partial class MessageDigest : Java.Lang.Object
    {
        readonly System.Security.Cryptography.IncrementalHash hash;
        MessageDigest(System.Security.Cryptography.HashAlgorithmName name) { hash = System.Security.Cryptography.IncrementalHash.CreateHash(name); }
        public static MessageDigest GetInstance(string algorithm)
        {
            // A name such as "SHA-256" becomes "SHA256"; an unknown name throws a .NET
            // cryptographic exception here rather than Java's NoSuchAlgorithmException.
            return new MessageDigest(new System.Security.Cryptography.HashAlgorithmName(algorithm.Replace("-", "").ToUpperInvariant()));
        }
        public void Update(byte[] input) { hash.AppendData(input); }
        public byte[] Digest() { return hash.GetHashAndReset(); }
    }
}

namespace Android.Bluetooth
{
    /// <summary>Classic Bluetooth: the bonded devices are the ones the stand-in device is given.</summary>
    public partial class BluetoothAdapter : Java.Lang.Object
    {
        public static readonly List<BluetoothDevice> Bonded = new List<BluetoothDevice>();
        public static bool Enabled = true;
        public static BluetoothAdapter DefaultAdapter { get { return new BluetoothAdapter(); } }
        public bool IsEnabled { get { return Enabled; } }
        public ICollection<BluetoothDevice> BondedDevices { get { lock (Bonded) return new List<BluetoothDevice>(Bonded); } }
    }

    public partial class BluetoothDevice : Java.Lang.Object
    {
        public BluetoothDevice(string name) { Name = name; }
        public string Name { get; }
        /// <summary>What the device received over its serial port.</summary>
        public MemoryStream Received { get; } = new MemoryStream();
        public bool InRange { get; set; } = true;
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) { return new BluetoothSocket(this); }
    }

    public partial class BluetoothSocket : Java.Lang.Object
    {
        readonly BluetoothDevice device;
        internal BluetoothSocket(BluetoothDevice device) { this.device = device; }
        public bool IsConnected { get; private set; }
        public void Connect()
        {
            if (!device.InRange) throw new Java.IO.IOException("read failed, socket might closed or timeout");
            IsConnected = true;
        }
        public Stream OutputStream { get { if (!IsConnected) throw new Java.IO.IOException("socket not connected"); return device.Received; } }
        public void Close() { IsConnected = false; }
    }
}


namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            // The absolute path goes straight into the content URI, whereas AndroidX maps the file
            // through the provider's configured paths and throws for files outside them.
            return Android.Net.Uri.Parse("content://" + authority + "/" + file.AbsolutePath.TrimStart('/'));
        }
    }
}
