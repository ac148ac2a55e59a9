  /*
   * Creates and registers the .NET Remoting IPC channels used by the publishing and messaging
   * classes, through one lazily created shared instance. Server channels are cached per
   * application name under a lock, so each receiver or publisher for the same name gets the same
   * channel object. Entries are never removed, so a channel that was unregistered earlier is
   * handed out again and re-registered. Client channels are made new on each request, and callers
   * register and unregister them around a single remote call.
   */
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.Remoting.Channels;
  using System.Runtime.Remoting.Channels.Ipc;
  using System.Runtime.Serialization.Formatters;
  using System.Security.AccessControl;
  using System.Security.Principal;

  namespace CalneVex
  {
    public class NamedIpcChannel
    {
      private static NamedIpcChannel _namedIpcChannel;
      public static NamedIpcChannel Instance
      {
        get
        {
          if (_namedIpcChannel == null)
          {
            _namedIpcChannel = new NamedIpcChannel();
          }

          return _namedIpcChannel;
        }
      }

      private readonly Dictionary<string, IpcServerChannel> _channels = new Dictionary<string, IpcServerChannel>();
      private readonly object _synclock = new object();

      private NamedIpcChannel()
      {
      }

      /// <summary>
      /// Registers an IPC channel.
      /// Ignoring exceptions in case a channel was already registered before.
      /// </summary>
      public void RegisterIpcChannel(IChannel ipcChannel)
      {
        try
        {
          ChannelServices.RegisterChannel(ipcChannel, false);
        }
        catch
        { }
      }

      /// <summary>
      /// Creates an IPC channel.
      /// </summary>
      public IpcClientChannel GetIpcClientChannel()
      {
        var ipcClientChannel = new IpcClientChannel();

        return ipcClientChannel;
      }

      /// <summary>
      /// Unregisters an IPC channel
      /// </summary>
      public void UnregisterIpcChannel(IChannel ipcChannel)
      {
        // Unlike registration, failures here are not caught, so unregistering a channel that is
        // not registered throws to the caller.
        ChannelServices.UnregisterChannel(ipcChannel);
      }

      /// <summary>
      /// Gets an IPC channel.
      /// <remarks>Only creates a new IPC channel if none exists for the application name.</remarks>
      /// </summary>
      public IpcServerChannel GetIpcServerChannel(string applicationName)
      {
        lock (_synclock)
        {
          if (_channels.ContainsKey(applicationName))
          {
            return _channels[applicationName];
          }

          // Builds the pipe's DACL: the SID in wellKnownSid is denied, and the built-in
          // Administrators, Power Users, Users and Guests groups are allowed. An access mask of -1
          // sets every bit, so each entry covers all rights.
          string wellKnownSid = "S-1-5-2";
          SecurityIdentifier sidAdministrator = new SecurityIdentifier(
              WellKnownSidType.BuiltinAdministratorsSid, null);
          SecurityIdentifier sidPowerUser = new SecurityIdentifier(
              WellKnownSidType.BuiltinPowerUsersSid, null);
          SecurityIdentifier sidUsers = new SecurityIdentifier(
              WellKnownSidType.BuiltinUsersSid, null);
          SecurityIdentifier sidGuest = new SecurityIdentifier(
              WellKnownSidType.BuiltinGuestsSid, null);
          SecurityIdentifier sidNetworkUser = new SecurityIdentifier(wellKnownSid);
          DiscretionaryAcl acl = new DiscretionaryAcl(false, false, 1);
          acl.AddAccess(
              AccessControlType.Deny,
              sidNetworkUser,
              -1,
              InheritanceFlags.None,
              PropagationFlags.None);
          acl.AddAccess(
              AccessControlType.Allow,
              sidAdministrator,
              -1,
              InheritanceFlags.None,
              PropagationFlags.None);
          acl.AddAccess(
              AccessControlType.Allow,
              sidPowerUser,
              -1,
              InheritanceFlags.None,
              PropagationFlags.None);
          acl.AddAccess(
              AccessControlType.Allow,
              sidUsers,
              -1,
              InheritanceFlags.None,
              PropagationFlags.None);
          acl.AddAccess(
              AccessControlType.Allow,
              sidGuest,
              -1,
              InheritanceFlags.None,
              PropagationFlags.None);
          // Owner and group are null with their Defaulted flags set, and no SACL is given, so only
          // the DACL above is carried to the channel.
          CommonSecurityDescriptor secDescriptor = new CommonSecurityDescriptor(false, false,
                                                                          ControlFlags.OwnerDefaulted | ControlFlags.GroupDefaulted | ControlFlags.DiscretionaryAclPresent,
                                                                          null, null, null, acl);

          //setup the using type filter level
          var serverProvider = new BinaryServerFormatterSinkProvider();
          // Low limits the binary formatter to its basic set of types when it deserializes
          // incoming calls.
          serverProvider.TypeFilterLevel = TypeFilterLevel.Low;

          //create the channel
          var serverChannel = new IpcServerChannel(
              new Hashtable { { "portName", applicationName } }, serverProvider, secDescriptor);

          // The application name is also the channel's IPC portName. The entry is added inside the
          // lock, so concurrent callers with the same name cannot create two channels.
          _channels.Add(applicationName, serverChannel);

          return serverChannel;
        }
      }
    }
  }
