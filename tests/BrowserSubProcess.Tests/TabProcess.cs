using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows.Forms;
using BrowserSubProcess;
using CalneVex.Service;
using Xunit;

// The tab process as Program starts it, its window on a thread of its own (the engine calls the handlers off that
// thread), and the main window's message receiver in another AppDomain, as in another process.
public sealed class TabProcess : IDisposable
{
    public class MainWindow : MarshalByRefObject
    {
        private readonly List<string> _received = new List<string>();

        public string[] Received
        {
            get { lock (_received) return _received.ToArray(); }
        }

        public void Listen(string channel)
        {
            ChannelServices.RegisterChannel(new IpcServerChannel(channel), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(MessageService), "Service", WellKnownObjectMode.SingleCall);
            MessageService.MessageReceived += m => { lock (_received) _received.Add(m); };
        }
    }

    private readonly XDisplay _display = new XDisplay();
    private readonly string _channel = "BrowserSubProcessTest" + Guid.NewGuid().ToString("N");
    private readonly AppDomain _domain;
    public readonly MainWindow Window;

    public TabProcess()
    {
        _domain = AppDomain.CreateDomain(_channel, null, AppDomain.CurrentDomain.SetupInformation);
        Window = (MainWindow)_domain.CreateInstanceAndUnwrap(typeof(MainWindow).Assembly.FullName, typeof(MainWindow).FullName);
        Window.Listen(_channel);
        var ui = new Thread(() => Program.Main(new[] { "about:blank", _channel })) { IsBackground = true };
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        Until(() => Program.mainForm != null && Program.mainForm.IsHandleCreated);
    }

    public static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++)
        {
            Thread.Sleep(50);
        }
        Assert.True(condition());
    }

    public void Dispose()
    {
        Program.mainForm.Invoke((MethodInvoker)Program.mainForm.Close);
        AppDomain.Unload(_domain);
        File.Delete(Path.Combine(Path.GetTempPath(), _channel)); // Mono's IPC channel is a socket file
        _display.Dispose();
    }
}
