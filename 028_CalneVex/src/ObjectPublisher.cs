  /*
   * Exposes a remotable type over IPC under a service name for an application, and gives clients
   * proxies to it. Publishers that share an application name share one server channel from
   * NamedIpcChannel, so a static per-name count tracks how many have published. Each finalizer
   * lowers the count, and only the last one unregisters the channel. For two publishers of "App"
   * the count reaches 2; the first finalizer leaves 1 and returns, and the second removes the
   * entry and unregisters.
   */
  using System;
  using System.Collections.Generic;
  using System.Runtime.Remoting;
  using System.Runtime.Remoting.Channels.Ipc;

  namespace CalneVex
  {
    public class ObjectPublisher : IObjectPublisher
    {
      private IpcServerChannel _channel;

      private static readonly Dictionary<string, int> _publishCounts = new Dictionary<string, int>();

      private readonly Type _remoteType;
      private readonly string _serviceName;
      private readonly string _applicationName;

      public ObjectPublisher(string applicationName, string serviceName, Type remoteType)
      {
        _serviceName = serviceName;
        _remoteType = remoteType;
        _applicationName = applicationName;

        try
        {
          RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
          RemotingConfiguration.ApplicationName = applicationName;
        }
        catch (Exception) { } //Ignoring exceptions thrown because of the remoting configuration already done.
      }


      public void Publish()
      {
        // A second Publish on the same instance finds a channel already set and is not counted
        // again, so the finalizer's single decrement balances it.
        var wasPublished = _channel != null;
        _channel = NamedIpcChannel.Instance.GetIpcServerChannel(_applicationName);
        if (!wasPublished)
        {
          lock (_publishCounts)
          {
            int count;
            _publishCounts.TryGetValue(_applicationName, out count);
            _publishCounts[_applicationName] = count + 1;
          }
        }

        NamedIpcChannel.Instance.RegisterIpcChannel(_channel);
        RemotingConfiguration.RegisterWellKnownServiceType(_remoteType, _serviceName, WellKnownObjectMode.SingleCall);
      }

      /// <summary>
      /// Destructor, it unregisters the IPC channel when no other publisher of the application uses it
      /// </summary>
      ~ObjectPublisher()
      {
        // Only instances that published took part in the count.
        if (_channel != null)
        {
          try
          {
            lock (_publishCounts)
            {
              var count = _publishCounts[_applicationName] - 1;
              if (count > 0)
              {
                _publishCounts[_applicationName] = count;
                return;
              }
              _publishCounts.Remove(_applicationName);
            }
            NamedIpcChannel.Instance.UnregisterIpcChannel(_channel);
          }
          catch { }
        }
      }

      public static object ActivateRemoteObject(string applicationName, string serviceName, Type remoteType)
      {
        var ipcClientChannel = NamedIpcChannel.Instance.GetIpcClientChannel();

        NamedIpcChannel.Instance.RegisterIpcChannel(ipcClientChannel);

        var obj = Activator.GetObject(remoteType, string.Format("ipc://{0}/{1}", applicationName, serviceName));

        NamedIpcChannel.Instance.UnregisterIpcChannel(ipcClientChannel);

        return obj;
      }
    }
  }
