// Replacement for the time server that GameController asks (pool.ntp.org, UDP 123): answers each
// 48-byte NTP request on 127.0.0.1 with a server reply carrying this machine's clock.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class NtpServer : IDisposable
{
    readonly UdpClient udp;
    readonly Thread thread;

    public NtpServer(int port = 123)
    {
        udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        thread = new Thread(Serve) { IsBackground = true };
        thread.Start();
    }

    public static void Main(string[] args)
    {
        using (new NtpServer(args.Length > 0 ? int.Parse(args[0]) : 123))
        {
            Console.WriteLine("NTP server on 127.0.0.1 UDP " + (args.Length > 0 ? args[0] : "123"));
            Thread.Sleep(Timeout.Infinite);
        }
    }

    void Serve()
    {
        try
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                var request = udp.Receive(ref from);
                if (request.Length < 48)
                    continue;
                var reply = Reply(request, DateTime.UtcNow);
                udp.Send(reply, reply.Length, from);
            }
        }
        catch (ObjectDisposedException)
        {
        }
        catch (SocketException)
        {
        }
    }

    /// <summary>A mode 4 (server) reply of the request's version, stratum 1, with the given time.</summary>
    public static byte[] Reply(byte[] request, DateTime now)
    {
        var reply = new byte[48];
        reply[0] = (byte)((request[0] & 0x38) | 4);
        reply[1] = 1;
        reply[2] = request[2];
        reply[3] = unchecked((byte)-20);
        reply[12] = (byte)'L';
        reply[13] = (byte)'O';
        reply[14] = (byte)'C';
        reply[15] = (byte)'L';
        // Reference, receive and transmit timestamps (offsets 16, 32 and 40) all get the one time
        // read after the request arrived, unlike a real NTP server, which stamps receive and
        // transmit separately and gives its last clock update as reference.
        Write(reply, 16, now);
        Array.Copy(request, 40, reply, 24, 8);
        Write(reply, 32, now);
        Write(reply, 40, now);
        return reply;
    }

    /// <summary>Writes an NTP timestamp: seconds since 1900 and the fraction, big-endian.</summary>
    static void Write(byte[] buffer, int offset, DateTime time)
    {
        var since = time - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        ulong seconds = (ulong)since.TotalSeconds;
        ulong fraction = (ulong)((since.TotalSeconds - seconds) * 4294967296.0);
        ulong value = (seconds << 32) | fraction;
        for (int i = 7; i >= 0; i--, value >>= 8)
            buffer[offset + i] = (byte)value;
    }

    public void Dispose()
    {
        udp.Close();
    }
}
