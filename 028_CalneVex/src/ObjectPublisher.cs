  using System;
  using System.Runtime.Remoting;
  using System.Runtime.Remoting.Channels.Ipc;

  namespace CalneVex
  {
    public class ObjectPublisher : IObjectPublisher
    {
      private IpcServerChannel _channel;

      private readonly Type _remoteType;
      private readonly string _serviceName;
      private readonly string _applicationName;

      public ObjectPublisher(string applicationName, string serviceName, Type remoteType)
      {
        _serviceName = serviceName;
        _remoteType = remoteType;
        _serviceName = serviceName;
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
        _channel = NamedIpcChannel.Instance.GetIpcServerChannel(_applicationName);

        NamedIpcChannel.Instance.RegisterIpcChannel(_channel);
        RemotingConfiguration.RegisterWellKnownServiceType(_remoteType, _serviceName, WellKnownObjectMode.SingleCall);
      }

      /// <summary>
      /// Destructor, it unregisters the IPC channel
      /// </summary>
      ~ObjectPublisher()
      {
        if (_channel != null)
        {
          try
          {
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
