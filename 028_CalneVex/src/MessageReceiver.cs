  /*
   * Receives text messages from other processes over .NET Remoting IPC. StartListening subscribes
   * the caller's handler to MessageService's static MessageReceived event and registers the shared
   * server channel named after the application. It then exposes MessageService under the URI
   * "Service" in SingleCall mode, so each incoming call gets a fresh MessageService that raises
   * the static event. The stored handler and channel let StopListening undo the subscription and
   * the channel registration. StartListening calls StopListening first, and the finalizer calls it
   * last.
   */
  using System.Runtime.Remoting;
  using System.Runtime.Remoting.Channels.Ipc;
  using CalneVex.Service;

  namespace CalneVex
  {
    public class MessageReceiver : IMessageReceiver
    {
      private MessageService.MessageReceivedDelegate _messageReceivedHandler;
      private IpcServerChannel _channel;
      private readonly string _applicationName;

      public MessageReceiver(string applicationName)
      {
        _applicationName = applicationName;
        try
        {
          RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
          RemotingConfiguration.ApplicationName = applicationName;
        }
        catch { } //Ignoring exceptions thrown because of the remoting configuration already done.
      }

      public void StartListening(MessageService.MessageReceivedDelegate messageReceivedHandler)
      {
        // Dropping any earlier handler first keeps repeated calls from leaving two handlers on the
        // static event.
        StopListening();

        _messageReceivedHandler = messageReceivedHandler;
        MessageService.MessageReceived += messageReceivedHandler;

        _channel = NamedIpcChannel.Instance.GetIpcServerChannel(_applicationName);
        NamedIpcChannel.Instance.RegisterIpcChannel(_channel);
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(MessageService), "Service", WellKnownObjectMode.SingleCall);
      }

      private void StopListening()
      {
        if (_channel != null)
        {
          try
          {
            NamedIpcChannel.Instance.UnregisterIpcChannel(_channel);
          }
          catch { }
        }

        try
        {
          MessageService.MessageReceived -= _messageReceivedHandler;
        }
        catch { }
        _messageReceivedHandler = null;
      }

      ~MessageReceiver()
      {
        StopListening();
      }
    }
  }
