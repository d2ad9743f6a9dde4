/*
 * Tests two UDP receivers by sending ASCII datagrams to the loopback address and collecting their
 * events in blocking queues, which the test thread reads with a five-second limit. UDPServer2 runs
 * in a separate mono process that executes this assembly's Main. The fact itself checks only that
 * this process exits with code 0, and it reports stderr otherwise. Both servers go through two
 * start/stop cycles, and each cycle must take a burst of 30 datagrams within 1.5 s.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.sybeno.DSELib;
using Xunit;

public class UDPServerTest
{
    private static void send(int port, String text)
    {
        using (UdpClient client = new UdpClient())
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            client.Send(data, data.Length, "127.0.0.1", port);
        }
    }

    private static T take<T>(BlockingCollection<T> events)
    {
        T item;
        // The timeout turns a missing event into a failure instead of a hang.
        Assert.True(events.TryTake(out item, 5000), "no event within 5 s");
        return item;
    }

    // A burst must be handled at once, not at about ten datagrams a second.
    private static void burst(int port, BlockingCollection<byte[]> received)
    {
        Stopwatch watch = Stopwatch.StartNew();
        for (int i = 0; i < 30; i++) send(port, "burst");
        for (int i = 0; i < 30; i++) take(received);
        Assert.True(watch.ElapsedMilliseconds < 1500, watch.ElapsedMilliseconds + " ms");
    }

    // Runs Main below as a program of its own: an exception left on the receive thread ends such a
    // program, as it would a user's, while the test host outlives it.
    [Fact]
    public void UDPServer2_receives_in_two_start_stop_cycles()
    {
        // CodeBase is a URI, so it is turned into a local path and quoted in case it holds spaces.
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + new Uri(typeof(UDPServerTest).Assembly.CodeBase).LocalPath + "\"");
        start.UseShellExecute = false;
        start.RedirectStandardError = true;
        Process program = Process.Start(start);
        bool ended = program.WaitForExit(30000);
        // Kills a stuck program so that the test host does not wait on it.
        if (!ended) program.Kill();
        Assert.True(ended, "the program did not end");
        // A failed Assert in Main goes uncaught, which gives a nonzero exit code with its message
        // on stderr.
        Assert.True(program.ExitCode == 0, program.StandardError.ReadToEnd());
    }

    public static void Main()
    {
        BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
        BlockingCollection<bool> states = new BlockingCollection<bool>();
        // The payloads asserted below are zero-padded to 8 bytes, the second argument here.
        UDPServer2 server = new UDPServer2(47411, 8);
        server.OnRecivedData += (sender, e) =>
        {
            // A first byte of '!' makes the handler throw, for the last check below.
            if (e.Data[0] == '!') throw new InvalidOperationException("handler failed");
            received.Add(e.Data);
        };
        server.OnStateChanged += (sender, e) => states.Add(e.Running);
        for (int cycle = 0; cycle < 2; cycle++)
        {
            server.Start();
            // A second Start while running must raise no second running event, or the take(states)
            // after Stop would receive true.
            server.Start();
            Assert.True(take(states));
            send(server.Port, "one");
            send(server.Port, "three");
            Assert.Equal(Encoding.ASCII.GetBytes("one\0\0\0\0\0"), take(received));
            Assert.Equal(Encoding.ASCII.GetBytes("three\0\0\0"), take(received));
            burst(server.Port, received);

            // Stopped while the receive thread waits in Receive again.
            Thread.Sleep(300);
            server.Stop();
            Assert.False(server.IsRunning);
            Assert.False(take(states));
            while (states.TryTake(out bool late, 500)) Assert.False(late);
        }

        // A handler's exception stops the server, and the program goes on.
        server.Start();
        Assert.True(take(states));
        send(server.Port, "!");
        // A handler exception is expected to raise a stopped event.
        Assert.False(take(states));
        Thread.Sleep(300);
        Assert.False(server.IsRunning);
    }

    [Fact]
    public void UDP_Server_receives_payloads_and_listens_again_after_Stop()
    {
        BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
        BlockingCollection<bool> states = new BlockingCollection<bool>();
        UDP_Server server = new UDP_Server();
        // The port is set before Start, and the same port is bound again in the second cycle.
        server.ClientPort = 47412;
        server.OnRecivedData += (sender, e) => received.Add(e.Data);
        server.OnStateChanged += (sender, e) => states.Add(e.Running);
        for (int cycle = 0; cycle < 2; cycle++)
        {
            server.Start();
            send(server.ClientPort, "one");
            send(server.ClientPort, "three");
            // Unlike UDPServer2, the payloads here are expected exactly as sent, with no padding.
            Assert.Equal("one", Encoding.ASCII.GetString(take(received)));
            Assert.Equal("three", Encoding.ASCII.GetString(take(received)));
            burst(server.ClientPort, received);
            // Stopped while the receive thread waits in Receive, whose failure reports the state.
            Thread.Sleep(300);
            server.Stop();
            // Each Stop must report one stopped state.
            Assert.False(take(states));
        }
    }
}
