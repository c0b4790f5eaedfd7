/*
 * Publishes RemoteObject through .NET Remoting on a named IPC channel so other local processes can
 * call it.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Permissions;
using com.dormetro.annotator;

namespace com.dormetro.iw_driver.IPC
{
    public class IPC_Server
    {
        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public IPC_Server()
        {
            try
            {
                IpcChannel ipcch = new IpcChannel("DORMETRO_Annotator_Ch");
                ChannelServices.RegisterChannel(ipcch, true);

                // Singleton mode makes every client share one RemoteObject instance.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteObject), "RemoteObject.rem", WellKnownObjectMode.Singleton);
            }
            catch (Exception e)
            {
                // Errors are only logged, so construction still succeeds without a channel.
                DrawingAppMainWindow.myNLog.Debug("IPC_Server exception: " + e.ToString());
            }
        }
    }
}
