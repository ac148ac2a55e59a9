using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Ipc;
using CalneVex;
using CalneVex.Service;
using Xunit;

public class RemotingTests
{
    [Fact]
    public void AMessageTravelsOverTcpOnLoopback()
    {
        var server = NamedTcpChannel.Instance.GetTcpServerChannel(0);
        var client = NamedTcpChannel.Instance.GetTcpClientChannel();
        NamedTcpChannel.Instance.RegisterTcpChannel(server);
        NamedTcpChannel.Instance.RegisterTcpChannel(client);
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(MessageService), "TcpService", WellKnownObjectMode.SingleCall);
        var port = new Uri(server.GetUrlsForUri("TcpService")[0]).Port;

        string received = null;
        MessageService.MessageReceivedDelegate handler = m => received = m;
        MessageService.MessageReceived += handler;
        try
        {
            var proxy = (MessageService)Activator.GetObject(typeof(MessageService), $"tcp://127.0.0.1:{port}/TcpService");
            proxy.Operation("hello");
        }
        finally
        {
            MessageService.MessageReceived -= handler;
            NamedTcpChannel.Instance.UnregisterTcpChannel(client);
            NamedTcpChannel.Instance.UnregisterTcpChannel(server);
        }

        Assert.Equal("hello", received);
    }

    // The listening app runs in its own AppDomain, as in another process: Mono names every IPC
    // channel "unix", so one domain can't hold a server and a client. Mono also lacks the secured
    // IpcServerChannel that MessageReceiver and ObjectPublisher build, so its channel is a plain one.
    public class Listener : MarshalByRefObject
    {
        private readonly List<string> _received = new List<string>();
        public string[] Received => _received.ToArray();

        public void Listen(string app)
        {
            ChannelServices.RegisterChannel(new IpcServerChannel(app), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(MessageService), "Service", WellKnownObjectMode.SingleCall);
            MessageService.MessageReceived += _received.Add;
        }
    }

    [Fact]
    public void IpcClientsReachAListeningApp()
    {
        var app = "CalneVexTest" + Guid.NewGuid().ToString("N");
        var domain = AppDomain.CreateDomain(app, null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            var listener = (Listener)domain.CreateInstanceAndUnwrap(typeof(Listener).Assembly.FullName, typeof(Listener).FullName);
            listener.Listen(app);

            MessageSender.SendMessage(app, "sent");
            var remote = (MessageService)ObjectPublisher.ActivateRemoteObject(app, "Service", typeof(MessageService));
            remote.Operation("activated");

            Assert.Equal(new[] { "sent", "activated" }, listener.Received);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }
}
