  /*
   * Sends one text message to a process that listens through MessageReceiver. It registers a new
   * IPC client channel, gets a proxy to the "Service" endpoint under the target application's port
   * name, calls Operation, and then unregisters the channel.
   */
  using System;
  using CalneVex.Service;

  namespace CalneVex
  {
    public static class MessageSender
    {
      public static void SendMessage(string applicationName, string message)
      {
        var channel = NamedIpcChannel.Instance.GetIpcClientChannel();

        NamedIpcChannel.Instance.RegisterIpcChannel(channel);

        var obj = (IService)Activator.GetObject(typeof(IService), "ipc://" + string.Format("{0}/Service", applicationName));
        obj.Operation(message);

        NamedIpcChannel.Instance.UnregisterIpcChannel(channel);
      }

      [Obsolete("The port value doesn't get used in the method body, therefore I created a method without this")]
      public static void SendMessage(string applicationName, int port, string message)
      {
        var channel = NamedIpcChannel.Instance.GetIpcClientChannel();

        NamedIpcChannel.Instance.RegisterIpcChannel(channel);

        var obj = (IService)Activator.GetObject(typeof(IService), "ipc://" + string.Format("{0}/Service", applicationName));
        obj.Operation(message);

        NamedIpcChannel.Instance.UnregisterIpcChannel(channel);
      }
    }
  }
